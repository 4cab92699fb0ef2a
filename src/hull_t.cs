/*
 * Groups one collision hull's clip nodes and planes with its clip-node index range and bounds.
 */
using Microsoft.Xna.Framework;

namespace Quake_Win32
{
    public class hull_t
    {
        public dclipnode_t[] clipnodes;
        public mplane_t[] planes;
        public int firstclipnode;
        public int lastclipnode;
        public Vector3 clip_mins;
        public Vector3 clip_maxs;
    }
}
