/*
 * Declares the model kinds and an item that keeps a name and a bounding box as two corners.
 */
using Microsoft.Xna.Framework;

namespace Quake_Win32
{
    #region ENUMS
    public enum modtype_t
    {
	    mod_brush,
	    mod_sprite,
	    mod_alias
    };

    #endregion



    public class item
    {
        private string netname;
        private Vector3[] size = new Vector3[2];

        /// <summary>
        /// size[0] holds the minimum corner and size[1] the maximum.
        /// </summary>
        item(Vector3 min, Vector3 max, string netname)
        {
            size[0] = min;
            size[1] = max;
            
            this.netname = netname;
        }

        void PlaceItem()
        {

        }

        void StartItem()
        {

        }


    }
}
