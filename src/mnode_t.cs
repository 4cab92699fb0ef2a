using Microsoft.Xna.Framework;

namespace Quake_Win32
{
    /// <summary>
    /// Arrays are preallocated so loaders write into them directly. A negative child p refers to
    /// leaf -p - 1, so -1 is leaf 0.
    /// </summary>
    public class mnode_t
    {
        public int contents;			// <summary>0, since it is common with leaves</summary>
        public int visframe;			// <summary>node needs to be traversed if current</summary>
        public mnode_t parent;			// <summary>Set after the tree gets loaded, since it is not in the file</summary> 

        public int plane;				// <summary>index into mod->planes[]</summary> 
        public short firstsurface;
        public short numsurfaces;

        public short[] mins = new short[3];		// <summary>for bounding box culling</summary>
        public short[] maxs = new short[3];		// <summary>for bounding box culling</summary>
        public short[] children = new short[2];	// <summary>negative numbers are leafs</summary>
    }
}
