/*
 * Reads the first gamepad once per update, turns sticks and triggers into yaw and velocity
 * changes, pushes yaw to cl_camera and hands the player to Quake.proc.walk. Velocity is only added
 * to here; nothing in this method clears or caps it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

/*
==============================================================================

				EDICT FIELDS

==============================================================================
*/
namespace Quake_Win32
{
    public class player
    {
        public Vector3 origin = new Vector3(0, 0, 0);
        public Vector3 view_ofs = new Vector3(0, 0, 0);

        /// <summary>
        /// A 32×32×64 box whose bottom sits at origin.
        /// </summary>
        public Vector3 mins = new Vector3(-16, -16, 0);
        public Vector3 maxs = new Vector3(16, 16, 64);

        public float solid = Quake.SOLID_SLIDEBOX;
        public float movetype = Quake.MOVETYPE_WALK;

        public Vector3 angles;
        public float yaw = 0.0f;
        public float pitch = 0.0f;

        public Vector3 velocity = new Vector3(0, 0, 0);

        public void update()
        {
            
            GamePadState state = GamePad.GetState(PlayerIndex.One);

            // Full right-stick deflection (X = 1) lowers yaw by 0.05 rad per call.
            yaw += -state.ThumbSticks.Right.X / 20.0f;
            cl_camera.PlayerYaw = yaw;

            Vector3 gamepadMove;
            Vector3 cameraMoveUp;
            Vector3 cameraMoveDown;
            Matrix rotationMatrix;


            gamepadMove = new Vector3(-(state.ThumbSticks.Left.Y * 10), -(state.ThumbSticks.Left.X * 10), 0);
            cameraMoveUp = new Vector3(0, 0, state.Triggers.Right * 10);
            cameraMoveDown = new Vector3(0, 0, state.Triggers.Left * 10);

            //Make the cameraYaw matrix for move forward/backward and left/right for xbox controller since the camera is in a new rotation.
            rotationMatrix = Matrix.CreateRotationZ(-yaw);
            // Transforming by the negated matrix gives the negation of the vector rotated by -yaw;
            // its X then feeds velocity.Y and its Y feeds velocity.X.
            gamepadMove = Vector3.Transform(gamepadMove, -rotationMatrix);

            velocity.Y += gamepadMove.X;
            velocity.X += gamepadMove.Y;
            velocity.Z += cameraMoveUp.Z;
            velocity.Z -= cameraMoveDown.Z;

            Quake.proc.walk(this);
        }
    }
}
