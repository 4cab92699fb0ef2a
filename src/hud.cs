/*
 * Draws the text overlay. Each Hud_Draw call counts a frame for the FPS figure and prints FPS,
 * camera position, yaw and debug_buffer as 8-pixel glyphs cut from the host's charset texture. The
 * SpriteBatch comes from Quake.proc's graphics device, and Draw_Char may run only between the
 * Begin and End that Hud_Draw issues.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Quake_Win32
{
    public class hud
    {
        SpriteBatch U_SpriteBatch;

        private int totalTime = 0;
        private int frameCount = 0;
        private int fps = 0;

        public String debug_buffer = "";

        public hud()
        {
            U_SpriteBatch = new SpriteBatch(Quake.proc.graphics.GraphicsDevice);
        }

        /// <summary>
        /// Frames are counted until the running sum of elapsed milliseconds passes 1000, and that
        /// count becomes fps.
        /// </summary>
        void calculateFPS(GameTime gameTime)
        {
            frameCount++;
            totalTime += (int)gameTime.ElapsedRealTime.TotalMilliseconds;

            if (totalTime > 1000)
            {
                fps = frameCount;
                frameCount = 0;
                totalTime = 0;
            }
        }

        public void Hud_Printf(String str, Vector2 position, Vector2 scale, bool style)
        {
            int i;
            char[] buffer = str.ToCharArray(0, str.Length);

            char ch = (char)0;
            // With style true, 128 is added to each character code, which picks glyphs from rows 8
            // to 15 of the charset grid.
            if (style == true)
                ch = (char)128;
            for (i = 0; i < str.Length; i++)
            {
                Draw_Char(ch + buffer[i], i, position, scale);
            }

        }

        /// <summary>
        /// The charset is a 16 by 16 grid of 8 by 8 cells. Code 65 gives row 4, column 1 and source
        /// (8, 32); with style it becomes 193, row 12, column 1.
        /// </summary>
        void Draw_Char(int num, int i, Vector2 position, Vector2 scale)
        {
            int row;
            int col;

            row = num >>4;
            col = num & 15;

            // Each character is placed 8 pixels after the previous one before scaling, so scale
            // stretches spacing too: at scale 2, character i 2 of a string at X 8 lands at X 48.
            position.X = ((int)position.X + (8 * i));

            position.X *= scale.X;
            position.Y *= scale.Y;

            int width = (int)(scale.X * 8);
            int height = (int)(scale.Y * 8);

            U_SpriteBatch.Draw(Quake.sv_host.charset, new Rectangle((int)position.X, (int)position.Y, width, height), new Rectangle(col * 8, row * 8, 8, 8), Color.White);
        }

        public void Update(GameTime gameTime)
        {
        }

        public void Hud_Draw(GameTime gameTime, GraphicsDeviceManager graphics)
        {
            U_SpriteBatch.Begin();

            calculateFPS(gameTime);

            // Rows are 10 pixels apart starting at Y 8, which leaves 2 pixels between 8-pixel
            // glyphs at scale 1.
            Hud_Printf("FPS: " + fps.ToString(), new Vector2(8, 8), new Vector2(1, 1), true);

            Hud_Printf(cl_camera.cl_position.ToString(), new Vector2(8, 18), new Vector2(1, 1), false);

            Hud_Printf(cl_camera.PlayerYaw.ToString(), new Vector2(8, 28), new Vector2(1, 1), false);

            Hud_Printf(debug_buffer , new Vector2(8, 38), new Vector2(1, 1), false);

            U_SpriteBatch.End();
        }
    }
}
