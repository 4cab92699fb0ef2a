using Microsoft.Xna.Framework;

namespace Quake_Win32
{
    /// <summary>
    /// Only normal, dist and type come from the 20-byte file record; signbits and pad are left at
    /// their defaults.
    /// </summary>
    public class mplane_t
    {
        public Vector3 normal;      // <summary>12 bytes</summary>
        public float dist;          // <summary>4 bytes</summary>
        public int type;            // <summary>4 bytes</summary>
        public byte signbits;       // <summary>1 byte</summary>
        public byte[] pad;          // <summary>3 bytes</summary>
    }
}
