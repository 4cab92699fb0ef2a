using Microsoft.Xna.Framework;

namespace Quake_Win32
{
    /// <summary>
    /// One 8-byte clip record. The arrays are preallocated so loaders fill them in place.
    /// </summary>
    public class dclipnode_t
    {
        // <summary>
        // 4 bytes
        // </summary>
        public int planenum;

        // <summary>
        // 4 bytes
        // </summary>
        public short[] children = new short[2];
    }
}
