/*
 * Keeps a static list of up to eight menus, each with a position, padding, title and items that
 * pair a label with a command and its argument. menu_init must run before drawing: it loads the
 * ten border tiles, creates the sprite batch and puts a debug menu with one map-loading item in
 * slot 0. The controller moves M_Position and calls M_ExecItem, which runs the selected item's
 * command. M_DrawMenu draws the menu chosen by M_Current as a tiled box with a cursor, its title
 * and its items.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Quake_Win32
{
    public class menu
    {
        public const uint MENU_SHOW = 1;
        public const uint MENU_HIDE = 0;
        /// <summary>
        /// Eight fixed slots; menu_init fills only slot 0, and M_Current must index a filled slot.
        /// </summary>
        public static menu[] M_list = new menu[8];
        public static uint M_status = MENU_SHOW;
        public static uint M_Current = 0;
        /// <summary>
        /// The index of the selected item in the current menu; the controller keeps it between 0
        /// and the item count minus one.
        /// </summary>
        public static int M_Position = 0;
        public static SpriteBatch M_SpriteBatch;
        private static Texture2D box_tl, box_ml, box_bl, box_tm, box_mm, box_mm2, box_bm, box_tr, box_mr, box_br;
        private static int BacktileWidth = 64;
        private static int BacktileHeight = 64;
        private static int BorderWidth = 8;
        private static int BorderHeight = 8;
        
        /// <summary>
        /// The menu's top-left corner in pixels; pad is added to it on both axes when text is
        /// drawn.
        /// </summary>
        private Vector2 position;

        private int width;
        private int height;
        private int pad;
        
        public char[] name;
        public item[] items;
        
        /// <summary>
        /// One menu entry: a label, the command to call and the string passed to that command.
        /// </summary>
        public struct item
        {
            public char[] name;
            public host.xcommand_t command;
            public String param;
            public item(char[] name, host.xcommand_t command,String param)
            {
                this.name = name;
                this.command = command;
                this.param = param;
            }

        }

        public menu parent;
        



        /** <summary>Initialize the menu.</summary>**/
        public static void menu_init()
        {
            box_tl = QDraw.Draw_CachePic("id1/gfx/box_tl.lmp");
            box_ml = QDraw.Draw_CachePic("id1/gfx/box_ml.lmp");
            box_bl = QDraw.Draw_CachePic("id1/gfx/box_bl.lmp");
            box_tm = QDraw.Draw_CachePic("id1/gfx/box_tm.lmp");
            box_mm = QDraw.Draw_CachePic("id1/gfx/box_mm.lmp");
            box_mm2 = QDraw.Draw_CachePic("id1/gfx/box_mm2.lmp");
            box_bm = QDraw.Draw_CachePic("id1/gfx/box_bm.lmp");
            box_tr = QDraw.Draw_CachePic("id1/gfx/box_tr.lmp");
            box_mr = QDraw.Draw_CachePic("id1/gfx/box_mr.lmp");
            box_br = QDraw.Draw_CachePic("id1/gfx/box_br.lmp");

            M_SpriteBatch = new SpriteBatch(Quake.proc.graphics.GraphicsDevice);

            menu tmp = new menu();

            tmp.position = new Vector2(128, 128);
            tmp.width = 16;
            tmp.height = 16;
            tmp.pad = 16;
            tmp.name = "Debug menu".ToCharArray();

            tmp.items = new item[1];

            // Selecting this item calls host.Host_Map_f with "e1m1".
            tmp.items[0] = new item("E1M1".ToCharArray(), new host.xcommand_t(host.Host_Map_f),"e1m1");

            M_list[0] = tmp;
        }

        public static void M_ExecItem()
        {
            // Calls the selected item's command with its param, for the debug menu
            // Host_Map_f("e1m1"), and then hides the menu.
            menu.M_list[menu.M_Current].items[menu.M_Position].command(menu.M_list[menu.M_Current].items[menu.M_Position].param);
            Quake.proc.STATE_DRAWMENU = false;
        }


        /** <summary>Draw a string as a part of the gui.</summary>
         * <param name="str">An array of chars.</param>
         * <param name="position">Two dimensional Vector of x and y.</param>
         * <param name="style">True for high intesity false for normal intensity.</param>**/
        private static void Draw_MenuString(char[] str, Vector2 position, bool style)
        {
            // Same character sheet layout as the console: style adds 0x80 to each code to pick the
            // sheet's lower half.
            int i;
            char ofs = '\x00';

            if (style)
            {
                ofs = '\x80';
            }

            for (i = 0; i < str.Length; i++)
            {
                Draw_Char(ofs + str[i], i, position);
            }
        }

        /** <summary>Helper function. Called from Draw_MenuString. Draw one char to the screen.</summary>
         * <param name="num">The char.</param>
         * <param name="i">Index of the drawn char with respect to Draw_MenuString's loopcounter. Used to calculate appropriate position for drawing.</param>
         * <param name="position">Vector2 containing x,y position directly from the caller.</param>**/
        
        private static void Draw_Char(int num,int i, Vector2 position)
        {
            int row = num >> 4;
            int col = num & 15;

            // The glyph is drawn unscaled at the given position plus the current menu's pad on
            // both axes, stepping 8 pixels per character: a title at (128, 128) with pad 16 puts
            // character i at (144 + 8i, 144).
            M_SpriteBatch.Draw(Quake.sv_host.charset, 
                new Rectangle((int)position.X + menu.M_list[M_Current].pad + 8*i, (int)position.Y + menu.M_list[M_Current].pad, 8, 8), // Destination
                 new Rectangle(col*8,row*8,8,8), // Source
                 Color.White);                         // Tint
        }

       /** <summary>Draw a box to desired position.</summary>
        * <param name="x">x position</param>
        * <param name="y">y position</param>
        * <param name="width">Width in 8 pixel tiles.</param>
        * <param name="lines">Number of inner lines.</param>
        **/
        private static void M_DrawTextBox(int x, int y, int width, int lines)
        {
            // Draws a left column, then width middle columns, then a right column, each being a
            // top tile, lines inner tiles and a bottom tile, so the box is (width + 2) * 8 by
            // (lines + 2) * 8 pixels.
            Texture2D p;
            int current = x;
            int cy = y;

            M_SpriteBatch.Draw(box_tl, new Rectangle(current, cy, 8, 8), Color.White);

            for (int i = 0; i < lines; i++)
            {
                cy += 8;
                M_SpriteBatch.Draw(box_ml, new Rectangle(current, cy, 8, 8), Color.White);
            }

            // After the loop cy is y + 8 * lines, so the bottom tile sits at y + 8 * (lines + 1);
            // with no lines it lies right under the top tile.
            M_SpriteBatch.Draw(box_bl, new Rectangle(current, cy + 8, 8, 8), Color.White);
            current += 8;

            while (width > 0)
            {
                cy = y;
                M_SpriteBatch.Draw(box_tm, new Rectangle(current, cy, 8, 8), Color.White);

                p = box_mm;
                for (int i = 0; i < lines; i++)
                {
                    cy += 8;

                    // Only the first inner row uses box_mm, and every row after it uses box_mm2.
                    if (i == 1)
                    {
                        p = box_mm2;
                    }

                    M_SpriteBatch.Draw(p, new Rectangle(current, cy, 8, 8), Color.White);

                }

                M_SpriteBatch.Draw(box_bm, new Rectangle(current, cy + 8, 8, 8), Color.White);
                width--;
                current += 8;
            }

            cy = y;
            M_SpriteBatch.Draw(box_tr, new Rectangle(current, cy, 8, 8), Color.White);
            for (int i = 0; i < lines; i++)
            {
                cy += 8;
                M_SpriteBatch.Draw(box_mr, new Rectangle(current, cy, 8, 8), Color.White);
            }
            M_SpriteBatch.Draw(box_br, new Rectangle(current, cy + 8, 8, 8), Color.White);
        }

        
        /** <summary>Draw a menu.</summary>**/
        public static void M_DrawMenu()
        {
            // Alpha blending lets the colour-keyed pixels of the tiles and glyphs show what is
            // behind them.
            M_SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // The box size is fixed at 32 columns by 16 rows here, so it spans 272 by 144 pixels
            // from the menu's position, whatever the menu's own width and height are.
            M_DrawTextBox((int)M_list[M_Current].position.X, (int)M_list[M_Current].position.Y, 32, 16);
            // The cursor sits at (X + pad, Y + pad + 16 + 8 * M_Position); for the debug menu's
            // first item that is (144, 160), one cell left of the item text, which starts at (152,
            // 160).
            M_SpriteBatch.Draw(wad.W_FindByName("sb_quad"), new Rectangle((int)M_list[M_Current].position.X + menu.M_list[M_Current].pad, (int)M_list[M_Current].position.Y + menu.M_list[M_Current].pad + 16 + (menu.M_Position * 8), 8, 8), Color.White);

            // The title is drawn highlighted at the menu position, which Draw_Char then offsets by
            // pad.
            Draw_MenuString(menu.M_list[M_Current].name, M_list[M_Current].position, true);
            for (int k = 0; k < M_list[M_Current].items.Length; k++)
            {
                Vector2 itemposition;
                // Item k starts 8 pixels right of the title and 8k + 16 pixels down, before
                // Draw_Char adds pad.
                int offset = 8 * k + 16;
                itemposition = menu.M_list[M_Current].position;
                itemposition.X = M_list[M_Current].position.X + 8;
                itemposition.Y = M_list[M_Current].position.Y + offset;
                Draw_MenuString(menu.M_list[M_Current].items[k].name, itemposition, false);
            }

            M_SpriteBatch.End();
        }

    }
}
