/*
 * Declares per-entity records: entvars_t holds position, motion, bounding box and numeric kind
 * fields, entity_state_t holds an integer snapshot of what is drawn, and edict_t joins a baseline
 * and vars with leaf data and a free flag. None has behaviour; other code reads and writes the
 * public fields directly.
 */
using Microsoft.Xna.Framework;

namespace Quake_Win32
{
    public class entvars_t
    {

        public float modelindex;                                    // model index in the precached list
        public Vector3 absmin = new Vector3(), absmax = new Vector3();           // origin + mins / maxs
        public float ltime;                                         // local time for entity
        public float movetype;
        /// <summary>
        /// Kept as a float like flags and movetype, so integer constants compared or assigned here
        /// go through float conversion.
        /// </summary>
        public float solid;                                         // edict_t.SOLID_NOT, SOLID_TRIGGER, SOLID_BBOX, SOLID_SLIDEBOX, SOLID_BSP

        public float flags;                                         // edict_t.FL_ONGROUND, edict_t.FL_FLY, edict_t.FL_SWIM

        public Vector3 origin = new Vector3();
        public Vector3 oldorigin = new Vector3();
        public Vector3 velocity = new Vector3();
        public Vector3 angles = new Vector3();
        public Vector3 avelocity = new Vector3();

        public Vector3 mins = new Vector3();
        public Vector3 maxs = new Vector3();					// bounding box extents relative to origin
        public Vector3 size = new Vector3();					// maxs - mins
    }

    public class entity_state_t
    {
        public Vector3 origin = new Vector3();
        public Vector3 angles = new Vector3();
        public int modelindex;
        public int frame;
        public int colormap;
        public int skin;
        public int effects;
    }
    public class link_t { }

    public class edict_t {

        public bool free;

        public link_t area;
        public int num_leafs;
        /// <summary>
        /// Sized at 16 slots when the edict is created; nothing here resizes it.
        /// </summary>
        public short[] leafnums = new short[16];

        public entity_state_t baseline;
        public float freetime;

        public entvars_t v;

        public edict_t() { }
    }
}
