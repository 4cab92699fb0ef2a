using Microsoft.Xna.Framework;

/*
==============================================================================

                        BOUNDING BOXES

==============================================================================
*/
namespace Quake_Win32
{
    public class plane_t
    {
        public Vector3 normal = new Vector3();
        /// <summary>
        /// A point p is on the plane when Vector3.Dot(normal, p) equals dist.
        /// </summary>
        public float dist;
    }

    public class trace_t
    {
        public bool allsolid;    // if true, plane is not valid
        public bool startsolid;  // if true, the initial point was in a solid area
        public bool inopen, inwater;
        /// <summary>
        /// Fraction of the start-to-end move completed, from 0 to 1.
        /// </summary>
        public float fraction;           // time completed, 1.0 = didn't hit anything
        public Vector3 endpos = new Vector3();        // final position
        /// <summary>
        /// Left null until a trace fills it; check allsolid before reading it.
        /// </summary>
        public plane_t plane;          // surface normal at impact
        public edict_t ent;            // entity the surface is on
    }

    public class moveclip_t
    {
        /// <summary>
        /// Box covering the mover at both start and end, so anything outside it cannot be hit.
        /// </summary>
        public Vector3 boxmins = new Vector3(), boxmaxs = new Vector3();// enclose the test object along entire move
        public Vector3 mins = new Vector3(), maxs = new Vector3();       // size of the moving object
        public Vector3 mins2 = new Vector3(), maxs2 = new Vector3();     // size when clipping against mosnters
        public Vector3 start = new Vector3(), end = new Vector3();
        public trace_t trace;
        public int type;
        public edict_t passedict;
    }
}
