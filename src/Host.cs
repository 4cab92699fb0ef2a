/*
 * Holds the game-wide host state: a console-variable table, frame timing, the player, world model,
 * controller and HUD, and the console's textures, line buffers and sprite batch. The constructor
 * loads the console graphics first, then initialises the menu and creates the controller, HUD and
 * world model. Update runs the controller first, so menu and state flags changed this frame
 * already steer the player and HUD updates after it. Console text is drawn by indexing the 128 by
 * 128 character sheet as a 16 by 16 grid of 8-pixel glyphs, with ConsoleBackBatch doing all
 * drawing between Begin and End.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Quake_Win32
{
    public class host
    {
        public delegate void xcommand_t(string param);

        /// <summary>
        /// A console-variable record; an unused slot has null name and _string, which Cvar_FindVar
        /// skips and Cvar_VariableString turns into a null result.
        /// </summary>
        public struct cvar_t
        {
            public char[] name;
            public char[] _string;
            public bool server;
            public float value;
        };

        public const int CONSOLEHIDEN = 0;
        public const int CONSOLEFULL = 1;
        public const int CONSOLEGAME = 2;
        public const int CONSOLEWRITEBALE = 1;

        /// <summary>
        /// A fixed table of 1024 slots; slots never assigned stay default records with a null name.
        /// </summary>
        public cvar_t[] cvar_vars = new cvar_t[1024];
        private char[] cvar_null_string = "".ToCharArray();
        
        public char[] cmd_text;

        public double host_time;
        public double host_frametime = 1.0;
        public double realtime;
        public double oldrealtime;
        public int host_framecount;

        public bool host_initialized;

        public player client = new player();
        public model H_worldmodel;
        public controller H_controller;
        public hud H_hud;

        //Console related, temporary
        public Texture2D conback;
        public Texture2D charset;
        public SpriteBatch ConsoleBackBatch;
        public string[] ConsoleBuffer;
        public string[] ConsoleHistory;
        public string ConsoleInputBuffer;
        public int ConsoleState;
        public Boolean ConsoleWritable;

        /// <summary>
        /// Milliseconds summed by keytime, one truncated frame time at a time.
        /// </summary>
        private int time;

        /// <summary>
        /// Pairs the plain and shifted character produced by one XNA key.
        /// </summary>
        private struct keyname_t
        {
            public char name_l;
            public char name_u;
            public Keys keynum;

            public keyname_t(char name_l, char name_u, Keys keynum)
            {
                this.name_l = name_l;
                this.name_u = name_u;
                this.keynum = keynum;
            }
        }

        private keyname_t[] keynames;
        /// <summary>
        /// Scans every slot in order and stops at the first match; because cvar_t is a struct, the
        /// caller gets a copy, so changes to it do not reach cvar_vars.
        /// </summary>
        private cvar_t Cvar_FindVar(char[] var_name)
        {
            int i;
            cvar_t var = new cvar_t();

            for (i = 0; i < cvar_vars.Length; i++)
            {
                var = cvar_vars[i];
                // Names are compared character by character. When nothing matches, the last slot
                // scanned is returned.
                if (var.name != null && new string(var_name) == new string(var.name))
                {
                    break;
                }
            }

            return var;
        }

        /// <summary>
        /// Since a miss returns the table's last slot, an unknown name yields that slot's string,
        /// which is null while the slot is unused.
        /// </summary>
        private char[] Cvar_VariableString(char[] var_name)
        {
            cvar_t var = Cvar_FindVar(var_name);
            if (var._string == null)
            {
                return null;
            }
            else
            {
                return var._string;
            }
        }

        /// <summary>
        /// Ends the game by calling Exit on the running Quake instance.
        /// </summary>
        public static void Sys_Error(string errmsg)
        {
            Quake.proc.Exit();
        }

        private void Cmd_ExecuteString(char[] text)
        {
        }

        /** <summary>Execute the commands in the command buffer.</summary>**/
        public void Cbuf_Execute()
        {
        }


        /** <summary>Main container for host-things.</summary>**/
        public host()
        {
            // Must run before the next line, because it creates ConsoleBuffer, and it also loads
            // the charset that console and menu text are cut from.
            init_console();
            ConsoleState = CONSOLEFULL;
            ConsoleBuffer[0] = "";
            ConsoleWritable = true;
            // Loads the menu border pictures and builds the debug menu, using the graphics device
            // reached through Quake.proc.
            menu.menu_init();
            H_controller = new controller();
            H_hud = new hud();
            H_worldmodel = new model();
            // Offsets the player's starting origin by the camera's position.
            client.origin += cl_camera.cl_position;
            // Set only after every part above has been created.
            host_initialized = true;
        }

        public void Update(GameTime gameTime)
        {
            // Runs first, so a menu opened or closed this frame already blocks or allows the
            // player update below.
            H_controller.Update(gameTime);

            // Update necessities of player, only when we're in game.
            if ((Quake.proc.STATE_DRAWWORLDMODEL) && (!Quake.proc.STATE_DRAWMENU) && (!Quake.proc.STATE_DRAWCONSOLE))
            {
                client.update();
            }

            if (Quake.proc.STATE_DRAWHUD)
            {
                H_hud.Update(gameTime);
            }
        }

        /// <summary>
        /// Static so a menu item can hold it as an xcommand_t; the item's param is the map name,
        /// for the debug menu "e1m1".
        /// </summary>
        public static void Host_Map_f(string loadmodel)
        {
            // Loads into the host's world model, which the collision code reads.
            Quake.sv_host.H_worldmodel.LoadWorldModel(loadmodel);
        }

        private void Cmd_AddCommand(char[] cmd_name, xcommand_t function)
        {
        }

        public void Host_InitCommands()
        {
        }

        //Load Conback.
        private Texture2D LoadConback()
        {
            FileStream fs;
            Texture2D returnvalue = null;


            // FileMode.Open throws when the file is missing, so the else branch only handles a
            // file of zero length.
            fs = new FileStream(@"id1/gfx/conback.lmp", FileMode.Open, FileAccess.Read);

            if (fs.Length > 0)
            {
                byte[] buffer;
                qpic_t qpicbuffer = new qpic_t();

                buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);
                fs.Close();

                MemoryStream memorystream = new MemoryStream(buffer);
                BinaryReader binaryreader = new BinaryReader(memorystream);
                memorystream.Position = 0;

                // The lump is two Int32 values, width then height, followed by one palette index
                // per pixel; taking buffer.Length minus 8 bytes reads everything after that 8-byte
                // header.
                qpicbuffer.width = binaryreader.ReadInt32();
                qpicbuffer.height = binaryreader.ReadInt32();
                qpicbuffer.data = binaryreader.ReadBytes(buffer.Length - 8);

                // The false and true flags skip QDraw's debug file write and turn on its
                // colour-key transparency.
                returnvalue = QDraw.r_bitmapfromlmp(qpicbuffer.data, qpicbuffer.width, qpicbuffer.height, "conback",false,true);
            }
            else
            {
                fs.Close();
                Console.WriteLine("Couldn't load gfx/conback.lmp");
            }

            return returnvalue;
        }

private Texture2D LoadCharset()
{
     int i;
                // The conchars lump is raw pixel indices with no width or height header, so the
                // size is fixed at 128 by 128 below.
                byte[] buffer = wad.W_GetLumpName("conchars");
                Texture2D returnvalue = null;

                if (buffer.Length > 0)
                {
                    // Every zero index becomes 0xff before conversion, so those pixels take
                    // palette entry 255's colour rather than entry 0's.
                    for (i = 0; i < 128 * 128; i++)
                    {
                        if (buffer[i] == 0)
                        {
                            buffer[i] = 0xff;
                        }
                    }

                    // A 128 by 128 sheet is a 16 by 16 grid of 8 by 8 glyphs, which
                    // Draw_CharToConback indexes by character code.
                    returnvalue = QDraw.r_bitmapfromlmp(buffer, 128, 128, "charset",false,true);
                }

                return returnvalue;
}


        //Initialize console.
        public void init_console()
        {
            conback = LoadConback();
            charset = LoadCharset();
            // Holds 256 output lines, which Draw_Console draws, and 64 history entries.
            ConsoleBuffer = new string[256];
            ConsoleHistory = new string[64];
            ConsoleInputBuffer = "";
            // Shared by Draw_Console and Con_Printf, so both draw into one batch.
            ConsoleBackBatch = new SpriteBatch(Quake.proc.graphics.GraphicsDevice);
        }

        /// <summary>
        /// Draws only, and stores nothing in ConsoleBuffer; it must be called between
        /// ConsoleBackBatch's Begin and End. With a scale of one, character i lands at x = 20 + 8i
        /// and y = 24, because only the position uses the zoom factors.
        /// </summary>
        public void Con_Printf(string fmt)
        {
            float zoomx = 2.50f;
            float zoomy = 3.00f;
            Draw_String(fmt, new Vector2(8 * zoomx, 8 * zoomy), Vector2.One, false);
        }

        /// <summary>
        /// With style set, 0x80 is added to each character code to pick the sheet's lower half: 'A'
        /// (65) becomes 193, which is row 12, column 1.
        /// </summary>
        private void Draw_String(string str, Vector2 position, Vector2 scale, bool style)
        {
            int i;
            char[] tmp = str.ToCharArray(0, str.Length);

            char ofs = '\x00';

            if (style)
            {
                ofs = '\x80';
            }

            for (i = 0; i < str.Length; i++)
            {
                Draw_CharToConback(ofs+tmp[i], i, position, scale);
            }
        }

        private void Draw_CharToConback(int num,int i, Vector2 position, Vector2 scale)
        {
            // The high four bits pick the row and the low four the column: 'A' (65) gives row 4,
            // column 1, so the source is the 8 by 8 block at (8, 32).
            int row = num >> 4;
            int col = num & 15;

            // The unscaled x is truncated and stepped by 8 per character, then x and y are both
            // multiplied by the scale, so the step grows with the scale as well.
            position.X = (int)position.X + 8 * i;
            position.X = scale.X*position.X;
            position.Y = scale.Y*position.Y;
            
            // The glyph is as large as the step, so 2.5 gives a 20-pixel width.
            int width = (int)(scale.X * 8);
            int height = (int)(scale.Y * 8);

            Quake.sv_host.ConsoleBackBatch.Draw(Quake.sv_host.charset,
           new Rectangle((int)position.X, (int)position.Y, width, height),
            new Rectangle(col * 8, row * 8, 8, 8), Color.White);
        }

        //Draw console.
        public void Draw_Console(GameTime gameTime, GraphicsDeviceManager graphics)
        {
            float zoomx = 2.50f;
            float zoomy = 3.00f;
            // Begin must come before any Draw_String call below, since each glyph is drawn through
            // this batch.
            Quake.sv_host.ConsoleBackBatch.Begin();
            // Stretched to the game's width and height, whatever the actual back-buffer size is.
            Quake.sv_host.ConsoleBackBatch.Draw(Quake.sv_host.conback,  new Rectangle(0,0,Quake.width,Quake.height), null,Color.White);
            // The version string is right-aligned: its last glyph starts at unscaled x 301 and
            // ends at 309, which is 772.5 pixels after the 2.5 zoom. Its y of 186 becomes 558.
            Draw_String(Quake.VERSION, new Vector2(309-(8*Quake.VERSION.Length), 186), new Vector2(zoomx,zoomy), true);

                // Null slots are skipped; slot i is drawn unscaled at y = 8i + 16, so slot 0 sits
                // at y 16.
                for (int i = 0; i < Quake.sv_host.ConsoleBuffer.Length; i++)
                {
                    if (Quake.sv_host.ConsoleBuffer[i] != null)
                    {
                        Draw_String(Quake.sv_host.ConsoleBuffer[i], new Vector2(0, i*8+16), new Vector2(1.00f,1.00f), false);
                    }
                }

            Quake.sv_host.ConsoleBackBatch.End();
       }

        private void init_keyboard()
        {
            // 37 entries: 26 letters, 10 digit keys with their shifted symbols, and space.
            keynames = new keyname_t[37]; //26 + 10 keyboard + space
            keynames[0] = new keyname_t('a', 'A', Keys.A); //Alphabet
            keynames[1] = new keyname_t('b', 'B', Keys.B);
            keynames[2] = new keyname_t('c', 'C', Keys.C);
            keynames[3] = new keyname_t('d', 'D', Keys.D);
            keynames[4] = new keyname_t('e', 'E', Keys.E);
            keynames[5] = new keyname_t('f', 'F', Keys.F);
            keynames[6] = new keyname_t('g', 'G', Keys.G);
            keynames[7] = new keyname_t('h', 'H', Keys.H);
            keynames[8] = new keyname_t('i', 'I', Keys.I);
            keynames[9] = new keyname_t('j', 'J', Keys.J);
            keynames[10] = new keyname_t('k', 'K', Keys.K);
            keynames[11] = new keyname_t('l', 'L', Keys.L);
            keynames[12] = new keyname_t('m', 'M', Keys.M);
            keynames[13] = new keyname_t('n', 'N', Keys.N);
            keynames[14] = new keyname_t('o', 'O', Keys.O);
            keynames[15] = new keyname_t('p', 'P', Keys.P);
            keynames[16] = new keyname_t('q', 'Q', Keys.Q);
            keynames[17] = new keyname_t('r', 'R', Keys.R);
            keynames[18] = new keyname_t('s', 'S', Keys.S);
            keynames[19] = new keyname_t('t', 'T', Keys.T);
            keynames[20] = new keyname_t('u', 'U', Keys.U);
            keynames[21] = new keyname_t('v', 'V', Keys.V);
            keynames[22] = new keyname_t('w', 'W', Keys.W);
            keynames[23] = new keyname_t('x', 'X', Keys.X);
            keynames[24] = new keyname_t('y', 'Y', Keys.Y);
            keynames[25] = new keyname_t('z', 'Z', Keys.Z);
            keynames[26] = new keyname_t('0', ')', Keys.D0); //Numbers keyboard
            keynames[27] = new keyname_t('1', '!', Keys.D1);
            keynames[28] = new keyname_t('2', '@', Keys.D2);
            keynames[29] = new keyname_t('3', '#', Keys.D3);
            keynames[30] = new keyname_t('4', '$', Keys.D4);
            keynames[31] = new keyname_t('5', '%', Keys.D5);
            keynames[32] = new keyname_t('6', '^', Keys.D6);
            keynames[33] = new keyname_t('7', '&', Keys.D7);
            keynames[34] = new keyname_t('8', '*', Keys.D8);
            keynames[35] = new keyname_t('9', '(', Keys.D9);
            keynames[36] = new keyname_t(' ', ' ', Keys.Space);
        }

        private void keytime(GameTime gameTime)
        {
            time += (int)gameTime.ElapsedRealTime.TotalMilliseconds;
        }
        
        public void UpdateInput(GameTime gameTime)
        {
        }
    }
}
