/*
 * Builds the first-person view and projection each frame: Update copies the server client's origin
 * into cl_position, then UpdateCameraFirstPerson turns that position and PlayerYaw into matrices.
 * PlayerYaw is written from outside, so the view uses whatever yaw was set before Update runs. The
 * product view*projection goes into Quake.proc.worldViewProjection with no separate world matrix.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Quake_Win32
{
    class cl_camera
    {
        float rotationSpeed = 1.0f / 60.0f;
        float forwardSpeed = 500 / 60.0f;
        public static Matrix view;

        static Vector3 PlayerEyePosition = new Vector3(0.0f, 0.0f, 0.0f);
        public static float PlayerYaw = 0.0f;
        static float PlayerPitch = 0.0f;

        //Testing stuff
        static float viewAngle = 0.9f;
        public static Vector3 cl_position = new Vector3(482, -352, 90);
        public static Vector3 cameraReference = new Vector3(0, 1, 0);
        static float nearClip = 5f;
        static float farClip = 8000f;
        //End Testing

        public static void Update()
        {
            cl_position = Quake.sv_host.client.origin;
            UpdateCameraFirstPerson();
        }
        public static void UpdateCameraFirstPerson()
        {
            Matrix cameraYaw = Matrix.CreateRotationZ(PlayerYaw);

            Vector3 eyePosition = Vector3.Transform(PlayerEyePosition, cameraYaw);
            Vector3 cameraPosition = cl_position + eyePosition;

            // The reference direction (0,1,0) rotated about Z: with yaw 0 the camera looks along
            // +Y, and with yaw π/2 it looks along -X.
            Vector3 lookAt = Vector3.Transform(cameraReference, cameraYaw);
            lookAt += cameraPosition;

            view = Matrix.CreateLookAt(
                cameraPosition,
                lookAt,
                new Vector3(0, 0, 1)
            );

            Viewport viewport = Quake.proc.graphics.GraphicsDevice.Viewport;
            float aspectRatio = viewport.Width / (float)viewport.Height;

            Matrix projection = Matrix.CreatePerspectiveFieldOfView(
                viewAngle, aspectRatio, nearClip, farClip);

            Quake.proc.worldViewProjection = view * projection;
        }
    }
}
