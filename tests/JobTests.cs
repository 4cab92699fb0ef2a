/*
 * Each test runs the whole game through GameRun.Frames with a few input lines, one per frame, and
 * checks the frames it traces. HUD and menu text is read back with GameRun.Text, where
 * GameRun.High marks high-intensity glyphs.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jobs as a new user tries them: the game run with a few input lines, read from its trace.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void StartDrawsTheConsoleAndTheHud()
        {
            // A single empty input line gives the frame before any key is pressed.
            List<string> frame = GameRun.Frames("")[0];

            Assert.Contains("Draw conback 0,0,800,600 0,0,32,20", frame);
            Assert.Equal(GameRun.High("0.01"), GameRun.Text(frame, 558));
            Assert.Equal(GameRun.High("FPS: 0"), GameRun.Text(frame, 8));
            // The reset camera position that GameRun.Frames sets before each run.
            Assert.Equal("{X:482 Y:-352 Z:90}", GameRun.Text(frame, 18));
            Assert.Equal("0", GameRun.Text(frame, 28));
        }

        [Fact]
        public void StartOpensTheMenuWhoseCursorStaysOnItsItemUntilBClosesIt()
        {
            // Down then Up leave the menu cursor where it started.
            List<List<string>> frames = GameRun.Frames("Start", "DPadDown", "DPadUp", "B");

            // The frames for Start, DPadDown and DPadUp all show the same box and a single cursor.
            foreach (List<string> frame in frames.Take(3))
            {
                Assert.Contains("Draw id1/gfx/box_tl.lmp 128,128,8,8 0,0,8,8", frame);
                Assert.Contains("Draw id1/gfx/box_br.lmp 392,264,8,8 0,0,8,8", frame);
                Assert.Equal(GameRun.High("Debug menu"), GameRun.Text(frame, 144));
                Assert.Equal("E1M1", GameRun.Text(frame, 160));
                Assert.Single(frame, line => line.StartsWith("Draw sb_quad "));
                // The cursor is on row 160, the same row as the only item, E1M1.
                Assert.Contains("Draw sb_quad 144,160,8,8 0,0,8,8", frame);
            }
            Assert.DoesNotContain(frames[3], line => line.StartsWith("Draw sb_quad ") || line.StartsWith("Draw id1/gfx/box_"));
            Assert.Contains("Draw conback 0,0,800,600 0,0,32,20", frames[3]);
        }

        [Fact]
        public void BackEndsTheGameBeforeTheInputDoes()
        {
            // Four input lines give only two frames, so Back ends the run and the last two lines
            // are never read.
            Assert.Equal(2, GameRun.Frames("", "Back", "", "").Count);
        }

        [Fact]
        public void ChoosingE1M1DrawsTheWorldSurfaceBySurfaceUnderTheHud()
        {
            List<List<string>> frames = GameRun.Frames("Start", "A", "");
            string[] world =
            {
                "DrawPrimitives TriangleList 0 2 wall 33x65 fullbright=0",
                "DrawPrimitives TriangleList 6 2 wall 65x17 fullbright=0",
                "DrawPrimitives TriangleList 12 2 wall 65x17 fullbright=0",
                "DrawPrimitives TriangleList 18 3 wall 33x17 fullbright=0",
                "DrawPrimitives TriangleList 27 2 wall 33x17 fullbright=1",
                "DrawPrimitives TriangleList 33 2 sky1 33x17 fullbright=1"
            };

            foreach (List<string> frame in frames.Skip(1))
            {
                // Each surface's first vertex is the previous one's plus three per triangle, so 18
                // + 3 * 3 = 27.
                Assert.Equal(world, frame.Where(line => line.StartsWith("DrawPrimitives ")));
                Assert.DoesNotContain(frame, line => line.StartsWith("Draw conback ") || line.StartsWith("Draw sb_quad "));
                // Without stick input the camera stays where it started.
                Assert.Equal("{X:482 Y:-352 Z:90}", GameRun.Text(frame, 18));
            }
        }
    }
}
