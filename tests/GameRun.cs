using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Quake_Win32;
using Xunit;

// The game keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs the game as Program.Main does, from the repository's root, with standard input set to
    /// the frames and XNA_TRACE set, and splits what it traced into frames.
    /// </summary>
    static class GameRun
    {
        public static readonly string Root = FindRoot(AppContext.BaseDirectory);

        private static string FindRoot(string folder)
        {
            return Directory.Exists(Path.Combine(folder, "id1")) ? folder : FindRoot(Path.GetDirectoryName(folder));
        }

        public static List<List<string>> Frames(params string[] input)
        {
            Directory.SetCurrentDirectory(Root);
            Environment.SetEnvironmentVariable("XNA_TRACE", "1");
            // The statics a new process starts with.
            Quake_Win32.model.status = 0;
            menu.M_Position = 0;
            cl_camera.cl_position = new Vector3(482, -352, 90);
            cl_camera.PlayerYaw = 0;

            TextReader standardInput = Console.In;
            TextWriter standardOutput = Console.Out;
            StringWriter trace = new StringWriter();
            Console.SetIn(new StringReader(string.Join("", Array.ConvertAll(input, line => line + "\n"))));
            Console.SetOut(trace);
            try
            {
                using (Quake game = new Quake())
                {
                    game.Run();
                }
            }
            finally
            {
                Console.SetIn(standardInput);
                Console.SetOut(standardOutput);
            }

            List<List<string>> frames = new List<List<string>>();
            foreach (string line in trace.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.StartsWith("Frame "))
                {
                    frames.Add(new List<string>());
                }
                else if (frames.Count > 0)
                {
                    frames[frames.Count - 1].Add(line);
                }
            }

            return frames;
        }

        /// <summary>
        /// What the charset glyphs drawn at row y spell; a high-intensity glyph is its character
        /// plus 128.
        /// </summary>
        public static string Text(List<string> frame, int y)
        {
            string text = "";
            foreach (string line in frame)
            {
                string[] draw = line.Split(' ');
                if (draw[0] == "Draw" && draw[1] == "charset" && int.Parse(draw[2].Split(',')[1]) == y)
                {
                    string[] source = draw[3].Split(',');
                    text += (char)(int.Parse(source[1]) / 8 * 16 + int.Parse(source[0]) / 8);
                }
            }

            return text;
        }

        public static string High(string text)
        {
            return string.Concat(Array.ConvertAll(text.ToCharArray(), c => (char)(c + 128)));
        }
    }
}
