// Stand-in for the XNA Framework (Microsoft.Xna.Framework), which no registry serves and which cannot
// run here: only the types and members that the game calls, written from those calls. The math is
// real and handed on to System.Numerics; Game runs one frame for each line of standard input.
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One
    }

    public class GameTime
    {
        public TimeSpan ElapsedRealTime { get; internal set; }
    }

    /// <summary>
    /// Creates the device, calls Initialize once, then Update and Draw once a frame until Exit is
    /// called or standard input ends, as if the window were shut.
    /// </summary>
    public class Game : IDisposable
    {
        /// <summary>
        /// Set from the XNA_TRACE environment variable; the trace lines go to standard output.
        /// </summary>
        internal static bool tracing;
        internal GraphicsDeviceManager graphicsDeviceManager;
        private bool exitRequested;

        public IServiceProvider Services { get; } = new ServiceContainer();

        public void Run()
        {
            tracing = Environment.GetEnvironmentVariable("XNA_TRACE") != null;
            // Unset, the preferred sizes stay 0 and so does this device's viewport, unlike XNA,
            // whose GraphicsDeviceManager defaults to an 800 by 600 back buffer.
            graphicsDeviceManager.GraphicsDevice = new GraphicsDevice(graphicsDeviceManager.PreferredBackBufferWidth,
                                                                      graphicsDeviceManager.PreferredBackBufferHeight);
            Initialize();

            GameTime gameTime = new GameTime();
            Stopwatch clock = Stopwatch.StartNew();
            for (int frame = 1; !exitRequested && GamePad.ReadFrame(Console.In); frame++)
            {
                if (tracing)
                {
                    Console.WriteLine("Frame " + frame);
                }

                // The elapsed time runs from one frame's start to the next, so it includes the
                // wait for the next input line; the first frame counts from just after Initialize.
                gameTime.ElapsedRealTime = clock.Elapsed;
                clock.Restart();
                Update(gameTime);
                Draw(gameTime);
            }
        }

        public void Exit()
        {
            exitRequested = true;
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }

        public void Dispose()
        {
        }
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            game.graphicsDeviceManager = this;
        }

        public GraphicsDevice GraphicsDevice { get; internal set; }
        /// <summary>
        /// Stored but never read in this stub, whereas XNA asks for a multisampled back buffer when
        /// it creates the device.
        /// </summary>
        public bool PreferMultiSampling { get; set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
    }

    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 One
        {
            get { return new Vector2(1, 1); }
        }
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static float Dot(Vector3 vector1, Vector3 vector2)
        {
            return System.Numerics.Vector3.Dot(vector1.ToNumerics(), vector2.ToNumerics());
        }

        public static Vector3 Cross(Vector3 vector1, Vector3 vector2)
        {
            return FromNumerics(System.Numerics.Vector3.Cross(vector1.ToNumerics(), vector2.ToNumerics()));
        }

        public static void Add(ref Vector3 value1, ref Vector3 value2, out Vector3 result)
        {
            result = value1 + value2;
        }

        public static Vector3 Subtract(Vector3 value1, Vector3 value2)
        {
            return value1 - value2;
        }

        public static Vector3 Transform(Vector3 position, Matrix matrix)
        {
            return FromNumerics(System.Numerics.Vector3.Transform(position.ToNumerics(), matrix.value));
        }

        public static Vector3 operator +(Vector3 value1, Vector3 value2)
        {
            return FromNumerics(value1.ToNumerics() + value2.ToNumerics());
        }

        public static Vector3 operator -(Vector3 value1, Vector3 value2)
        {
            return FromNumerics(value1.ToNumerics() - value2.ToNumerics());
        }

        public override string ToString()
        {
            return "{X:" + X + " Y:" + Y + " Z:" + Z + "}";
        }

        internal System.Numerics.Vector3 ToNumerics()
        {
            return new System.Numerics.Vector3(X, Y, Z);
        }

        private static Vector3 FromNumerics(System.Numerics.Vector3 value)
        {
            return new Vector3(value.X, value.Y, value.Z);
        }
    }

    /// <summary>
    /// Row vectors and a right-handed space, as System.Numerics has them; new Matrix() is all zero.
    /// </summary>
    public struct Matrix
    {
        internal System.Numerics.Matrix4x4 value;

        private Matrix(System.Numerics.Matrix4x4 value)
        {
            this.value = value;
        }

        public static Matrix CreateRotationZ(float radians)
        {
            return new Matrix(System.Numerics.Matrix4x4.CreateRotationZ(radians));
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return new Matrix(System.Numerics.Matrix4x4.CreateLookAt(cameraPosition.ToNumerics(),
                                                                     cameraTarget.ToNumerics(),
                                                                     cameraUpVector.ToNumerics()));
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return new Matrix(System.Numerics.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio,
                                                                                     nearPlaneDistance, farPlaneDistance));
        }

        public static Matrix operator *(Matrix matrix1, Matrix matrix2)
        {
            return new Matrix(matrix1.value * matrix2.value);
        }

        public static Matrix operator -(Matrix matrix)
        {
            return new Matrix(-matrix.value);
        }
    }

    public struct Color
    {
        public Color(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
            A = 255;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color White
        {
            get { return new Color(255, 255, 255); }
        }

        public static Color Black
        {
            get { return new Color(0, 0, 0); }
        }
    }

    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
}

namespace Microsoft.Xna.Framework.Media
{
}

namespace Microsoft.Xna.Framework.GamerServices
{
}
