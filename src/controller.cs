/*
 * Reads gamepad one once per frame and turns its buttons into game actions. Back exits the game,
 * Start opens the menu and B closes it. While the menu is open, the D-pad moves the selection one
 * step per press and A runs the selected item; during play, X resets the player's origin and the
 * camera is updated. The state is saved at the end so the next frame can spot releases.
 */
using Microsoft.Xna.Framework.Input;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Quake_Win32
{
    public class controller
    {
        Quake Q = Quake.proc;

        private const int BUTTON_FREE = 0;
        private const int BUTTON_PRESSED = 1;

        private bool pressed = false;

        private bool CTRL_BUTTON_A = false;
        private bool CTRL_BUTTON_B = false;
        private bool CTRL_BUTTON_X = false;
        private bool CTRL_BUTTON_Y = false;

        /// <summary>
        /// Latches that let a held D-pad direction move the selection once; each is cleared only
        /// after the previous frame saw the direction released.
        /// </summary>
        private bool CTRL_DPAD_UP = false;
        private bool CTRL_DPAD_DOWN = false;
        private bool CTRL_DPAD_LEFT = false;
        private bool CTRL_DPAD_RIGHT = false;

        private GamePadState ControllerStateOne;
        private GamePadState ControllerPreviousStateOne;

        public void Update(GameTime gameTime)
        {
            //One
            ControllerStateOne = GamePad.GetState(PlayerIndex.One);

            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                Q.Exit(); //Exit from game
            }
            // Start only opens a closed menu and B only closes an open one; since B is checked in
            // the else branch, it is ignored in a frame where Start opens the menu.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Start == ButtonState.Pressed && !Q.STATE_DRAWMENU)
            {
                Q.STATE_DRAWMENU = true;
            }
            else if (GamePad.GetState(PlayerIndex.One).Buttons.B == ButtonState.Pressed && Q.STATE_DRAWMENU)
            {
                Q.STATE_DRAWMENU = false;
            }

            if (Q.STATE_DRAWMENU)
            {
                // Holding Up moves the selection once and sets the latch; later frames with Up
                // still held are blocked by the latch, and the frame after a release clears it.
                if (GamePad.GetState(PlayerIndex.One).DPad.Up == ButtonState.Pressed && menu.M_Position > 0 && CTRL_DPAD_UP == false)
                {
                    CTRL_DPAD_UP = true;
                    menu.M_Position--;
                }
                else if (ControllerPreviousStateOne.DPad.Up == ButtonState.Released)
                {
                    CTRL_DPAD_UP = false;
                }
                if (GamePad.GetState(PlayerIndex.One).DPad.Down == ButtonState.Pressed && menu.M_Position < menu.M_list[menu.M_Current].items.Length - 1 && CTRL_DPAD_DOWN == false)
                {
                    CTRL_DPAD_DOWN = true;
                    menu.M_Position++;
                }
                else if (ControllerPreviousStateOne.DPad.Down == ButtonState.Released)
                {
                    CTRL_DPAD_DOWN = false;
                }
                // A has no latch, but M_ExecItem hides the menu, so a held A does not run the item
                // again on the next frame.
                if (GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed)
                {
                    menu.M_ExecItem();
                }

            }
            else if (Q.STATE_DRAWCONSOLE == false && Q.STATE_DRAWWORLDMODEL && Q.STATE_DRAWMENU == false)
            {
                if (GamePad.GetState(PlayerIndex.One).Buttons.X == ButtonState.Pressed)
                {
                    // X puts the player, whose origin the camera follows, back at a fixed world position.
                    Quake.sv_host.client.origin = new Vector3(544, 288, 32);
                }

                cl_camera.Update();
            }

            // Saved only after every check, so the release tests above compare against the frame
            // before.
            ControllerPreviousStateOne = ControllerStateOne;
        }   
    }
}
