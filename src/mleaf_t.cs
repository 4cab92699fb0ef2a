/*
 * Holds one leaf record from the map's leaf lump; its arrays are preallocated so LoadLeafs can
 * fill them element by element.
 */
using Microsoft.Xna.Framework;

namespace Quake_Win32
{
	public class mleaf_t
	{
        public int contents;
        public int visofs;
        public short[] mins = new short[3];
        public short[] maxs = new short[3];
        public short firstmarksurface;
        public short nummarksurfaces;
        public byte[] ambient_level = new byte[4];
    }
}
