/*
 * Runs the XNA game loop for the Quake port and holds a box-against-BSP collision path. The
 * constructor sets up graphics; Initialize loads the palette, the gfx.wad pictures and the
 * lightmap effect, then creates the host; Update pushes the view matrix and forwards to the host;
 * Draw renders the world, console, menu and HUD. For movement, move slides a player through
 * repeated traces from SV_Move into SV_ClipMoveToEntity, which picks a clip hull by box size and
 * walks it with SV_RecursiveHullCheck. The traces share the instance field trace, and the static
 * proc and sv_host let other classes reach this game and its host.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Quake_Win32
{
    /// <summary>
    /// Main game class for Quake
    /// </summary>
    public class Quake : Game
    {
        /* collision contents */

        public const int MOVETYPE_NONE = 0;		// never moves
        public const int MOVETYPE_ANGLENOCLIP = 1;
        public const int MOVETYPE_ANGLECLIP = 2;
        public const int MOVETYPE_WALK = 3;		// gravity
        public const int MOVETYPE_STEP = 4;		// gravity, special edge handling
        public const int MOVETYPE_FLY = 5;
        public const int MOVETYPE_TOSS = 6;		// gravity
        public const int MOVETYPE_PUSH = 7;		// no clip to world, push and crush
        public const int MOVETYPE_NOCLIP = 8;
        public const int MOVETYPE_FLYMISSILE = 9;	// extra size to monsters
        public const int MOVETYPE_BOUNCE = 10;

        // edict.solid values

        public const int SOLID_NOT = 0;			// no interaction with other objects
        public const int SOLID_TRIGGER = 1;		// touch on edge, but not blocking
        public const int SOLID_BBOX = 2;			// touch on edge, block
        public const int SOLID_SLIDEBOX = 3;		// touch on edge, but not an onground
        public const int SOLID_BSP = 4;			// bsp clip, touch on edge, block

        /*
        ==============================================================================

        MATHLIB

        ==============================================================================
        */

        const float DIST_EPSILON = (0.03125f);

        const int CONTENTS_SOLID = -2;	// solid, but can see/shoot through it (ladder, glass)
        const int CONTENTS_EMPTY = -1;		// can be occupied
        public const String VERSION = "0.01";

        /// <summary>
        /// ClipVelocity sets any clipped velocity component between -0.1 and 0.1 to zero, so tiny
        /// leftover slides stop instead of drifting.
        /// </summary>
        private const float STOP_EPSILON = 0.1f;
        /// <summary>
        /// Capacity of the planes array in move.
        /// </summary>
        const int MAX_CLIP_PLANES = 5;

        private const int STEPSIZE = 18;

        private const int FL_ONGROUND = 512;         // At rest / on the ground

        public const int width = 800;
        public const int height = 600;

        public VertexBuffer vertexBuffer;
        public VertexBuffer traceVertexBuffer;
        public VertexDeclaration vertexDeclaration;
        public Texture2D texture;
        public Texture2D lightmap;
        public VertexPositionColor[] Vertexes;

        public short[] lineListIndices = { 
		    1,2,
	    };
        /// <summary>
        /// Holds the latest result of SV_ClipMoveToEntity, which reassigns it on every call; move
        /// reads it after each SV_Move.
        /// </summary>
        public trace_t trace = new trace_t();
        public trace_t steptrace = new trace_t();

        Vector3 vec3_origin = new Vector3(0, 0, 0);

        private server_t sv;
        
        private float scr_centertime_off = 0;
        private static hull_t box_hull;
        /// <summary>
        /// Set by the constructor so other classes, such as hud, can reach this game's graphics
        /// manager and state flags.
        /// </summary>
        public static Quake proc;
        /// <summary>
        /// Created in Initialize; Update, Game_Draw and the movement code all dereference it, so
        /// none of them may run before Initialize.
        /// </summary>
        public static host sv_host;

        /// <summary>
        /// Game_Draw reads these flags each frame to decide which layers to draw; only the HUD is
        /// on at start.
        /// </summary>
        public bool STATE_DRAWMENU = false;
        public bool STATE_DRAWCONSOLE = false;
        public bool STATE_DRAWWORLDMODEL = false;
        public bool STATE_DRAWHUD = true;

        public static bspfile worldmodel;
        public GraphicsDeviceManager graphics;
        public ContentManager content;
        public Matrix worldViewProjection = new Matrix();
        public Effect effect;

        public Quake()
            : base()
        {
            proc = this;       
            // The graphics and content managers must exist before Initialize, which loads the
            // effect through content.
            init_graphics();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
          
            // The palette is 256 RGB triples, one byte per channel. FileMode.Open throws if the
            // file is missing, so only an empty file reaches the else branch.
            FileStream fs = new FileStream("id1/gfx/palette.lmp", FileMode.Open, FileAccess.Read);
            if (fs.Length > 0)
            {
                byte[] gfx = new byte[fs.Length];
                fs.Read(gfx, 0, gfx.Length);
                fs.Close();

                MemoryStream ms = new MemoryStream(gfx);
                BinaryReader br = new BinaryReader(ms);
                
                QDraw.host_basepal = new Color[256];

                for (int i = 0; i < QDraw.host_basepal.Length; i++)
                {
                    // C# evaluates arguments left to right, so the three reads take red, green and
                    // then blue.
                    QDraw.host_basepal[i] = new Color(br.ReadByte(),
                                                      br.ReadByte(),
                                                      br.ReadByte());                    
                }
            }
            else
            {
                Console.WriteLine("Couldn't load gfx/palette.lmp");
            }

            // The palette is already filled at this point; the WAD loader converts picture lumps
            // through QDraw.r_bitmapfromlmp as it reads them.
            wad.W_LoadWadFile("id1/gfx.wad");
            // Loads through content, which init_graphics created in the constructor.
            init_effect();

             // The host is created after the WAD and the effect are loaded, and base.Initialize
             // runs last.
             sv_host = new host();
            
            base.Initialize();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Copies worldViewProjection into the effect each frame, before the host's update
            // runs.
            update_effect();
            sv_host.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            Game_Draw(gameTime, graphics);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the world one texture collection at a time. Each collection's texture is bound
        /// once, then one draw is issued per surface. A collection's vertices sit together from its
        /// offset, surface after surface, three per triangle.
        /// </summary>
        private void R_DrawWorld(GraphicsDeviceManager graphics)
        {       
            effect.Begin();

            // Texgen.textures is indexed by the same c as the collections, so the two arrays must
            // line up. Collections with no triangles, or with a texture named trigger, are
            // skipped.
            for (int c = 0; c < model.polygoneCollections.Length; c++)
                if (model.polygoneCollections[c].numtris >= 1 && Texgen.textures[c].Name != "trigger")
                {
                    effect.Parameters["UserTexture"].SetValue(Texgen.textures[c]);

                    int surf;
                    int vertexofs = 0;
                    for (surf = 0; surf < model.polygoneCollections[c].numsurfaces; surf++)
                    {
                        // A surface is lit by its lightmap only if it has one and its texture name
                        // does not begin with * or sky. All other surfaces set fullbright to 1 and
                        // leave UserLightmap as it was.
                        if (model.polygoneCollections[c].surfaces[surf].lightmap != null &&
                            !Texgen.textures[c].Name.StartsWith("*") &&
                            !Texgen.textures[c].Name.StartsWith("sky"))
                        {
                            effect.Parameters["fullbright"].SetValue(0);
                            effect.Parameters["UserLightmap"].SetValue(model.polygoneCollections[c].surfaces[surf].lightmap);
                        }
                        else
                        {
                            effect.Parameters["fullbright"].SetValue(1);
                        }

                        int numtris = model.polygoneCollections[c].surfaces[surf].numtris;

                        foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                        {
                            pass.Begin();
                            // The start vertex is the collection offset plus the vertices of
                            // earlier surfaces. With offset 100 and a first surface of 4
                            // triangles, a one-pass technique draws from 100 and then from 112.
                            graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList,
                                                    (int)model.polygoneCollections[c].offset + vertexofs,
                                                    numtris);

                            vertexofs += numtris * 3;
                            pass.End();
                        }
                    }
                }
         
            effect.End();
        }

        /// <summary>
        /// Resets device state each frame, then draws the layers in order: world, console, menu and
        /// HUD, so the HUD ends up on top.
        /// </summary>
        public void Game_Draw(GameTime gameTime, GraphicsDeviceManager graphics)
        {
            graphics.GraphicsDevice.VertexDeclaration = vertexDeclaration;
            graphics.GraphicsDevice.Clear(Color.Black);
            graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            graphics.GraphicsDevice.SamplerStates[0].MagFilter = TextureFilter.Anisotropic;
            graphics.GraphicsDevice.SamplerStates[0].MinFilter = TextureFilter.Anisotropic;
            graphics.GraphicsDevice.SamplerStates[0].MaxAnisotropy = 8;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;
            graphics.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            graphics.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

            // The world is drawn only when model.status is 1 and the flag is set. The stride comes
            // from the lightmap vertex type, so vertexBuffer must hold vertices of that format.
            if (model.status == 1 && proc.STATE_DRAWWORLDMODEL)
            {
                graphics.GraphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, global::model.VertexPositionNormalTextureLightmap.SizeInBytes);
                    R_DrawWorld(graphics);                
            }

            // The console is drawn only while model.status is 0 and the console state is above
            // CONSOLEHIDEN.
            if (model.status == 0 && sv_host.ConsoleState > host.CONSOLEHIDEN)
            {
                sv_host.Draw_Console(gameTime, graphics);
            }

            if (proc.STATE_DRAWMENU)
                menu.M_DrawMenu();

            if(proc.STATE_DRAWHUD)
                sv_host.H_hud.Hud_Draw(gameTime, graphics);
        }

        /// <summary>
        /// Replaces sv with a new server_t whose edict array is filled completely, so no slot is
        /// null after this call.
        /// </summary>
        private void SV_SpawnServer(String server)
        {
            sv = new server_t();

            // 600 edict slots, each allocated up front.
            sv.max_edicts = 600;
            sv.edicts = new edict_t[sv.max_edicts];

            for(int i = 0; i<sv.max_edicts; i++)
                sv.edicts[i] = new edict_t();
        }
      
        /// <summary>
        /// Builds a temporary player-sized box at the camera position and passes it to SV_WalkMove.
        /// The HUD debug line is cleared first, and afterwards the camera moves to
        /// steptrace.endpos.
        /// </summary>
        public void PF_droptofloor()   /* entity part */
        {
            edict_t ent = new edict_t();
            ent.v = new entvars_t();
            ent.v.origin = cl_camera.cl_position;
            
            ent.v.mins = new Vector3(-16, -16, -24);
            ent.v.maxs = new Vector3(16, 16, 32);
          
            ent.v.solid = SOLID_BSP;
            ent.v.movetype = MOVETYPE_PUSH;

            sv_host.H_hud.debug_buffer = "";
            SV_WalkMove(ent);
            cl_camera.cl_position = steptrace.endpos;
        }

        // from world.c

        /*
        ================
        SV_HullPointContents

        ================
        */
        private int SV_HullPointContents(hull_t hull, int num, Vector3 p)
        {
            // Descends the clip tree from node num until the index turns negative; that negative
            // value is the contents at point p, such as CONTENTS_SOLID or CONTENTS_EMPTY.
            float d = 0;

            while (num >= 0)
            {

                dclipnode_t node = hull.clipnodes[num];
                mplane_t plane = hull.planes[node.planenum];

                // Plane types 0, 1 and 2 need only one coordinate. For example, a type 2 plane at
                // dist 64 gives d = -16 for a point with Z 48, which then goes to children[1].
                if (plane.type < 3)
                {
                    if (plane.type == 0) d = p.X - plane.dist;
                    else if (plane.type == 1) d = p.Y - plane.dist;
                    else if (plane.type == 2) d = p.Z - plane.dist;
                }
                else
                    d = Vector3.Dot(plane.normal, p) - plane.dist;

                // A point lying exactly on the plane (d == 0) counts as in front and takes
                // children[0].
                if (d < 0)
                    num = node.children[1];
                else
                    num = node.children[0];
            }

            return num;
        }

        /// <summary>
        /// Shared by every call to SV_HullForBox, each of which replaces all six entries.
        /// </summary>
        static mplane_t[] box_planes = new mplane_t[6];

        /// <summary>
        /// Makes a new hull and sets six plane distances in the order maxs.X, mins.X, maxs.Y,
        /// mins.Y, maxs.Z, mins.Z.
        /// </summary>
        hull_t SV_HullForBox(Vector3 mins, Vector3 maxs)
        {
            box_hull = new hull_t();
            box_planes[0] = new mplane_t();
            box_planes[1] = new mplane_t();
            box_planes[2] = new mplane_t();
            box_planes[3] = new mplane_t();
            box_planes[4] = new mplane_t();
            box_planes[5] = new mplane_t();

            box_planes[0].dist = maxs.X;
            box_planes[1].dist = mins.X;
            box_planes[2].dist = maxs.Y;
            box_planes[3].dist = mins.Y;
            box_planes[4].dist = maxs.Z;
            box_planes[5].dist = mins.Z;

            return box_hull;
        }

        /*
        ============
        SV_HullForEntity

        Returns a hull that can be used for testing or clipping an object of mins/maxs
        size.
        ============
        */
        private hull_t SV_HullForEntity(edict_t self, Vector3 mins, Vector3 maxs, Vector3 offset)
        {
            // SOLID_BSP entities get a world hull chosen by the moving box's X extent. Any other
            // solidity gets a box hull made from self's box grown by the mover's box.
            Vector3 size;
            Vector3 hullmins, hullmaxs;
            hull_t hull = new hull_t();

            //special case for bsp models

            if (self.v.solid == SOLID_BSP)
            {
                size = maxs - mins;
                bspfile model = sv_host.H_worldmodel.worldmodel;

                // mins (-16,-16,-24) and maxs (16,16,32) give size.X 32, which selects hulls[1]; a
                // point-sized trace with size.X 0 uses hulls[0].
                if (size.X < 3)
                    hull = model.hulls[0];
                else if (size.X <= 32)
                    hull = model.hulls[1];
                else
                    hull = model.hulls[2];

                // calculate an offset value to center the origin
                offset = hull.clip_mins - mins;
                Vector3.Add(ref offset, ref self.v.origin, out offset);
            }
            else
            {
                //create a temp hull from bounding box sizes
                hullmins = self.v.mins - maxs;
                hullmaxs = self.v.maxs - mins;
                hull = SV_HullForBox(hullmins, hullmaxs);

                VectorCopy(self.v.origin, out offset);
            }

            return hull;
        }
        
        
        /// <summary>
        /// VectorCopy, VectorScale and VectorSubtract pass results back by out parameter or return
        /// value; Vector3 is a struct, so every result is a copy.
        /// </summary>
        public static void VectorCopy(Vector3 a, out Vector3 b)
        {
            b = a;
            return;
        }

        public static Vector3 VectorScale(Vector3 a, float scale)
        {
            Vector3 b = a;

            b.X = a.X * scale;
            b.Y = a.Y * scale;
            b.Z = a.Z * scale;

            return b;
        }

        public static void VectorSubtract(Vector3 a, Vector3 b, out Vector3 c)
        {
            c = Vector3.Subtract(a, b);

            return;
        }

        /// <summary>
        /// Traces p1 to p2 through clip node num, where p1f and p2f are the fractions of the whole
        /// move at those points. It returns true when this piece is not stopped and false when it
        /// stops. When it stops and the trace is not all solid, it records the hit plane, fraction
        /// and end point.
        /// </summary>
        bool SV_RecursiveHullCheck(hull_t hull, int num, float p1f, float p2f, Vector3 p1, Vector3 p2, trace_t trace)
        {
            // At a leaf, a non-solid leaf clears allsolid and marks the trace as open or in water,
            // while a solid leaf only sets startsolid. Both return true so the caller keeps
            // tracing.
            if (num < 0)
            {
                if (num != CONTENTS_SOLID)
                {
                    trace.allsolid = false;

                    if (num == CONTENTS_EMPTY)
                        trace.inopen = true;
                    else
                        trace.inwater = true;
                }
                else
                {
                    trace.startsolid = true;
                }

                return true;	// empty
            }

            float t1, t2;
            dclipnode_t node = hull.clipnodes[num];
            mplane_t plane = hull.planes[node.planenum];


            if (plane.type < 3)
            {
                if (plane.type == 0)
                {
                    t1 = p1.X - plane.dist;
                    t2 = p2.X - plane.dist;
                }
                else if (plane.type == 1)
                {
                    t1 = p1.Y - plane.dist;
                    t2 = p2.Y - plane.dist;
                }
                else
                {
                    t1 = p1.Z - plane.dist;
                    t2 = p2.Z - plane.dist;
                }
            }
            else
            {
                t1 = Vector3.Dot(plane.normal, p1) - plane.dist;
                t2 = Vector3.Dot(plane.normal, p2) - plane.dist;
            }

            // When both ends lie on one side, the whole segment descends into that child without
            // being split.
            if (t1 >= 0 && t2 >= 0)
                return SV_RecursiveHullCheck(hull, node.children[0], p1f, p2f, p1, p2, trace);

            if (t1 < 0 && t2 < 0)
                return SV_RecursiveHullCheck(hull, node.children[1], p1f, p2f, p1, p2, trace);

            // put the crosspoint DIST_EPSILON pixels on the near side
            float frac;
            // The split point is pulled back 1/32 unit toward p1. For t1 = 10 and t2 = -10, frac =
            // (10 - 0.03125) / 20 = 0.4984375, so with p1f 0 and p2f 1, midf is 0.4984375.
            if (t1 < 0)
                frac = (t1 + DIST_EPSILON) / (t1 - t2);
            else
                frac = (t1 - DIST_EPSILON) / (t1 - t2);

            // Clamping keeps mid on the segment when the epsilon pushes frac outside 0..1. For
            // example, t1 0.01 and t2 -1 give a negative frac, which becomes 0.
            if (frac < 0) frac = 0;
            if (frac > 1) frac = 1;

            float midf = p1f + (p2f - p1f) * frac;
            Vector3 mid;
            mid.X = p1.X + frac * (p2.X - p1.X);
            mid.Y = p1.Y + frac * (p2.Y - p1.Y);
            mid.Z = p1.Z + frac * (p2.Z - p1.Z);

            // side is the child that holds p1; side ^ 1 is the far child.
            int side;
            if (t1 < 0)
                side = 1;
            else
                side = 0;

            // move up to the node
            if (!SV_RecursiveHullCheck(hull, node.children[side], p1f, midf, p1, mid, trace))
                return false;

            // If the far side is not solid at mid, tracing continues there from mid to p2, and
            // that result becomes this call's result.
            if (SV_HullPointContents(hull, (node.children[side ^ 1]), mid) != CONTENTS_SOLID)
                return SV_RecursiveHullCheck(hull, (node.children[side ^ 1]), midf, p2f, mid, p2, trace);

            if (trace.allsolid)
                return false;

            // The stored plane faces the start point: it is copied when p1 is in front, and it and
            // its distance are negated when p1 is behind.
            if (side == 0)
            {
                VectorCopy(plane.normal, out trace.plane.normal);
                trace.plane.dist = plane.dist;

            }
            else
            {
                trace.plane.normal = Vector3.Subtract(vec3_origin, plane.normal);
                trace.plane.dist = -plane.dist;
            }

            trace.fraction = midf;
            trace.endpos = mid;

            return false;
        }

        /// <summary>
        /// Traces a box from start to end against the world BSP, using a local edict marked
        /// SOLID_BSP and MOVETYPE_PUSH as the thing hit.
        /// </summary>
        public trace_t SV_ClipMoveToEntity(Vector3 start, Vector3 mins, Vector3 maxs, Vector3 end, player self)
        {
            Vector3 offset;
            offset = new Vector3();
            hull_t hull;
            edict_t touched = new edict_t();
            touched.v = new entvars_t();
            touched.v.movetype = MOVETYPE_PUSH;
            touched.v.solid = SOLID_BSP;

            // These defaults must be set before the recursive check, which clears allsolid and
            // lowers fraction only when the trace is open or blocked; the flags start cleared.
            trace = new trace_t();
            trace.fraction = 1;
            trace.allsolid = true;
            VectorCopy(end, out trace.endpos);
            trace.plane = new plane_t();

            //find the right bsp-hull to check against	
            hull = SV_HullForEntity(touched, mins, maxs, offset);
           
            // Starts at the hull's first clip node, with fractions 0 and 1 for start and end.
            SV_RecursiveHullCheck(hull, hull.firstclipnode, 0, 1, start, end, trace);

            // endpos is shifted by offset only when the move was cut short; an unblocked trace
            // keeps endpos equal to end.
            if (trace.fraction != 1)
            {
                Vector3.Add(ref trace.endpos, ref offset, out trace.endpos);
            }
            
            // The local edict is reported as hit when the move was blocked or began inside solid.
            if (trace.fraction < 1 || trace.startsolid == true)
                trace.ent = touched;

            return trace;
        }

        /// <summary>
        /// Checks against the world BSP only; the result is both returned and left in the shared
        /// trace field.
        /// </summary>
        trace_t SV_Move(Vector3 start, Vector3 mins, Vector3 maxs, Vector3 end, int type, player self)
        {
            trace = SV_ClipMoveToEntity(start, mins, maxs, end, self);
            return trace;
        }

        private void SV_Impact(edict_t e1, edict_t e2)
        {
            return;
        }

        /*
        ============
        ClipVelocity

        Slide off of the impacting object
        returns the blocked flags (1 = floor, 2 = step / wall)
        ============
        */
        private int ClipVelocity(Vector3 _in, Vector3 normal, ref Vector3 _out, float overbounce)
        {
            // Removes the part of _in along normal, scaled by overbounce. For _in (10,0,-5),
            // normal (0,0,1) and overbounce 1, backoff is -5, _out is (10,0,0) and blocked is 1.
            float backoff;
            float change;
            int blocked;
            blocked = 0;

            // A normal with positive Z sets bit 1 and an exactly vertical one (Z 0) sets bit 2; a
            // normal facing downward sets neither.
            if (normal.Z > 0)
                blocked |= 1;		// floor
            if (normal.Z == 0)
                blocked |= 2;	    // step

            backoff = Vector3.Dot(_in, normal) * overbounce;

            change = normal.X * backoff;
            _out.X = _in.X - change;
            if (_out.X > -STOP_EPSILON && _out.X < STOP_EPSILON)
                _out.X = 0;

            change = normal.Y * backoff;
            _out.Y = _in.Y - change;
            if (_out.Y > -STOP_EPSILON && _out.Y < STOP_EPSILON)
                _out.Y = 0;

            change = normal.Z * backoff;
            _out.Z = _in.Z - change;
            if (_out.Z > -STOP_EPSILON && _out.Z < STOP_EPSILON)
                _out.Z = 0;

            return blocked;
        }

        /*
        ============
        SV_FlyMove

        ============
        */
        private int SV_FlyMove(edict_t ent, float time, trace_t steptrace)
        {
           	int blocked = 0;

            return blocked;
        }

        /*
        =====================
        SV_WalkMove

        ======================
        */
        public void SV_WalkMove(edict_t ent)
        {
        }

        #region NEW

        #region pre_def

        /// <summary>
        /// Slides the player through up to four traces along its velocity, moving to each contact
        /// point and bending velocity along the planes hit. It returns 7 when stuck in a corner it
        /// cannot follow, otherwise 0.
        /// </summary>
        public int move(player self, trace_t steptrace)
        {
            int i, j, blocked = 0;
            int numplanes = 0;
            Vector3 primal_velocity = new Vector3(0, 0, 0);
            Vector3[] planes = new Vector3[MAX_CLIP_PLANES];

            Vector3 end;
            Vector3 new_velocity;
            Vector3 dir;
            float d;

            //begin moving our velocity vector into a local var.
            new_velocity = new Vector3(0, 0, 0);
            end = new Vector3(0, 0, 0);

            VectorCopy(self.velocity, out primal_velocity);                     // save original velocity

            sv_host.H_hud.debug_buffer = primal_velocity.ToString();

            // Each bump aims at origin plus 0.9 times velocity; a zero velocity or an unblocked
            // trace ends the loop early.
            for (int bumpcount = 0; bumpcount < 4; bumpcount++)
            {
                if (self.velocity.X == 0 && self.velocity.Y == 0 && self.velocity.Z == 0)
                    break;

                // calculate our velocity per gameframe
                end.X = self.origin.X + 0.9f * self.velocity.X;
                end.Y = self.origin.Y + 0.9f * self.velocity.Y;
                end.Z = self.origin.Z + 0.9f * self.velocity.Z;

                trace = SV_Move(self.origin, self.mins, self.maxs, end, 0, self);

                // Any progress moves origin to the hit point and clears the plane list, so only
                // planes met without moving in between are combined. primal_velocity then takes
                // the current velocity, which may already be clipped.
                if (trace.fraction > 0)
                {
                    VectorCopy(trace.endpos, out self.origin);                  // move to collision point
                    VectorCopy(self.velocity, out primal_velocity);
                    numplanes = 0;
                }

                if (trace.fraction == 1)
                    break;

                // Each bump adds at most one plane and there are at most four bumps, so numplanes
                // is at most three here and the five-slot array cannot overflow.
                VectorCopy(trace.plane.normal, out planes[numplanes]);	// plane we hit
                numplanes++;

                // Looks for a stored plane whose clipped velocity does not run into any other
                // stored plane. An early break in the inner loop leaves j below numplanes, and the
                // search moves on.
                for (i = 0; i < numplanes; i++)
                {
                    ClipVelocity(primal_velocity, planes[i], ref new_velocity, 1);

                    for (j = 0; j < numplanes; j++)
                    {
                        if (j != i)
                        {
                            if (Vector3.Dot(new_velocity, planes[j]) < 0)
                                break;	// not ok
                        }
                    }
                    if (j == numplanes)
                        break;
                }

                // i below numplanes means a usable plane was found, and new_velocity holds the
                // velocity clipped to it.
                if (i != numplanes)
                {	// go along this plane
                    VectorCopy(new_velocity, out self.velocity);
                }
                else
                {	// go along the crease
                    // Only a two-plane crease can be followed; any other count here stops the
                    // player and returns 7.
                    if (numplanes != 2)
                    {
                        VectorCopy(vec3_origin, out self.velocity);
                        return 7;
                    }

                    // Velocity is projected onto the crease line. Planes (1,0,0) and (0,1,0) give
                    // dir (0,0,1), so velocity (3,4,5) becomes (0,0,5).
                    dir = Vector3.Cross(planes[0], planes[1]);
                    d = Vector3.Dot(dir, self.velocity);
                    self.velocity = VectorScale(dir, d);
                }
            }

            return blocked;
        }

        /// <summary>
        /// Runs one slide with the shared steptrace and then zeroes velocity, so each call moves
        /// only by the velocity set since the previous call.
        /// </summary>
        public void walk(player self)
        {
            move(self, steptrace);
            self.velocity = new Vector3(0, 0, 0);

        }
        #endregion
        #endregion

        #region graphics

        /// <summary>
        /// Loads the lightmap effect, seeds its parameters from the current fields and selects
        /// TransformAndTexture. R_DrawWorld later overwrites UserTexture, UserLightmap and
        /// fullbright for each surface.
        /// </summary>
        private void init_effect()
        {
            effect = content.Load<Effect>("id1/shaders/lightmap");
            effect.Parameters["WorldViewProj"].SetValue(this.worldViewProjection);

            effect.Parameters["UserTexture"].SetValue(this.texture);
            effect.Parameters["UserLightmap"].SetValue(this.lightmap);
            effect.Parameters["fullbright"].SetValue(0);
            effect.CurrentTechnique = effect.Techniques["TransformAndTexture"];
        }

        private void update_effect()
        {
            effect.Parameters["WorldViewProj"].SetValue(this.worldViewProjection);
        }

        /// <summary>
        /// Runs from the constructor, before Initialize, so the back buffer size and multisampling
        /// preference are set before the device is created.
        /// </summary>
        private void init_graphics()
        {
            graphics = new GraphicsDeviceManager(this);
            content = new ContentManager(Services);
            graphics.PreferMultiSampling = true;
            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
        }
        #endregion
        
    }

    /// <summary>
    /// Only num_edicts, max_edicts and edicts are public; SV_SpawnServer fills the last two.
    /// </summary>
    public class server_t
    {
        bool active;
        bool paused;
        bool loadgame;

        double time;
        int lastcheck;
        double lastchecktime;
        bspfile worldmodel;

        public int num_edicts;
        public int max_edicts;

        char[] name = new char[64];
        char[] modelname = new char[64];

        public edict_t[] edicts;
    }
}
