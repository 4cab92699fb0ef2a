// Stand-in for the XNA Framework (Microsoft.Xna.Framework.Input): pad one is read from standard input,
// one line a frame, the words of the buttons held and the axes set, as README.md describes.
using System;
using System.Globalization;
using System.IO;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed
    }

    public enum Keys
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        Space
    }

    public struct GamePadButtons
    {
        public ButtonState Back;
        public ButtonState Start;
        public ButtonState A;
        public ButtonState B;
        public ButtonState X;
    }

    public struct GamePadDPad
    {
        public ButtonState Up;
        public ButtonState Down;
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left;
        public Vector2 Right;
    }

    public struct GamePadTriggers
    {
        public float Left;
        public float Right;
    }

    public struct GamePadState
    {
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;
    }

    public static class GamePad
    {
        private static GamePadState state;

        /// <summary>
        /// The player index is ignored: the state is the one parsed from the current input line,
        /// whereas XNA polls that player's controller.
        /// </summary>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return state;
        }

        /// <summary>
        /// Reads the state of pad one for the next frame; false once the input has ended.
        /// </summary>
        internal static bool ReadFrame(TextReader input)
        {
            string line = input.ReadLine();
            // Reset for each line, so a held button must be named again on every line.
            state = new GamePadState();

            if (line == null)
            {
                return false;
            }

            foreach (string word in line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = word.Split('=');
                float value = pair.Length > 1 ? float.Parse(pair[1], CultureInfo.InvariantCulture) : 0;

                switch (pair[0])
                {
                    case "Back": state.Buttons.Back = ButtonState.Pressed; break;
                    case "Start": state.Buttons.Start = ButtonState.Pressed; break;
                    case "A": state.Buttons.A = ButtonState.Pressed; break;
                    case "B": state.Buttons.B = ButtonState.Pressed; break;
                    case "X": state.Buttons.X = ButtonState.Pressed; break;
                    case "DPadUp": state.DPad.Up = ButtonState.Pressed; break;
                    case "DPadDown": state.DPad.Down = ButtonState.Pressed; break;
                    case "LeftStickX": state.ThumbSticks.Left.X = value; break;
                    case "LeftStickY": state.ThumbSticks.Left.Y = value; break;
                    case "RightStickX": state.ThumbSticks.Right.X = value; break;
                    case "LeftTrigger": state.Triggers.Left = value; break;
                    case "RightTrigger": state.Triggers.Right = value; break;
                }
            }

            return true;
        }
    }
}
