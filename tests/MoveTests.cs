using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Quake_Win32;
using Xunit;

namespace Game.Tests
{
    public class MoveTests
    {
        /// <summary>
        /// The camera position on the HUD, which follows the player's origin.
        /// </summary>
        private static Vector3 Position(List<string> frame)
        {
            Match hud = Regex.Match(GameRun.Text(frame, 18), @"^\{X:(\S+) Y:(\S+) Z:(\S+)\}$");
            Func<int, float> axis = i => float.Parse(hud.Groups[i].Value, CultureInfo.CurrentCulture);
            return new Vector3(axis(1), axis(2), axis(3));
        }

        private static IEnumerable<string> Hold(string input, int frames)
        {
            return Enumerable.Repeat(input, frames);
        }

        [Fact]
        public void ThePlayerWalksTurnsAndRisesInsideTheRoomAndXPutsItBack()
        {
            List<List<string>> frames = GameRun.Frames(new[] { "Start", "A" }
                .Concat(Hold("LeftStickY=1", 120)).Concat(Hold("RightStickX=1", 10)).Concat(Hold("LeftStickY=-1", 5))
                .Concat(Hold("RightTrigger=1", 30)).Concat(new[] { "", "X", "" }).ToArray());

            // Forward is +Y at yaw 0, 9 units a frame, until the north wall stops the player's box.
            Assert.Equal(new Vector3(482, -352 + 9 * 50, 90), Position(frames[52]));
            Assert.Equal(new Vector3(482, 496 - 1 / 32f, 90), Position(frames[122]));

            // The right stick turns the yaw, and the stick moves along it.
            float yaw = float.Parse(GameRun.Text(frames[132], 28), CultureInfo.CurrentCulture);
            Assert.Equal(-0.5f, yaw, 0.0001f);
            Vector3 back = Position(frames[137]) - Position(frames[132]);
            Assert.Equal(5 * 9 * Math.Sin(yaw), back.X, 0.01);
            Assert.Equal(-5 * 9 * Math.Cos(yaw), back.Y, 0.01);

            // The right trigger rises until the box meets the ceiling.
            Assert.Equal(224 - 1 / 32f, Position(frames[167]).Z);

            Assert.Equal(new Vector3(544, 288, 32), Position(frames[168]));
            Assert.Equal(new Vector3(544, 288, 32), Position(frames[169]));
        }

        /// <summary>
        /// The player's box is traced through the map's hull 1, whose planes stand 16 inside the
        /// walls, 24 above the floor and 32 below the ceiling.
        /// </summary>
        private static trace_t Trace(Vector3 start, Vector3 end)
        {
            GameRun.Frames("Start", "A");
            player self = new player();
            return Quake.proc.SV_ClipMoveToEntity(start, self.mins, self.maxs, end, self);
        }

        [Fact]
        public void ABlockedTraceStopsJustShortOfThePlaneWithItsNormalFacingTheMover()
        {
            trace_t trace = Trace(new Vector3(482, 480, 90), new Vector3(482, 520, 90));

            Assert.False(trace.allsolid);
            Assert.Equal((16 - 1 / 32f) / 40, trace.fraction);
            Assert.Equal(new Vector3(482, 496 - 1 / 32f, 90), trace.endpos);
            Assert.Equal(new Vector3(0, -1, 0), trace.plane.normal);
        }

        [Fact]
        public void AnOpenTraceKeepsItsEnd()
        {
            trace_t trace = Trace(new Vector3(482, 0, 90), new Vector3(500, 10, 100));

            Assert.False(trace.allsolid);
            Assert.Equal(1, trace.fraction);
            Assert.Equal(new Vector3(500, 10, 100), trace.endpos);
        }

        [Fact]
        public void ATraceThatStartsOutsideTheRoomIsAllSolid()
        {
            trace_t trace = Trace(new Vector3(0, 0, 90), new Vector3(10, 0, 90));

            Assert.True(trace.allsolid);
            Assert.True(trace.startsolid);
        }

        [Fact]
        public void AMoverWedgedIntoACornerOfThreePlanesStops()
        {
            GameRun.Frames("Start", "A");
            player self = new player();
            self.origin = new Vector3(752 - 1 / 32f, 496 - 1 / 32f, 224 - 1 / 32f);
            self.velocity = new Vector3(10, 10, 10);

            Assert.Equal(7, Quake.proc.move(self, Quake.proc.steptrace));
            Assert.Equal(new Vector3(0, 0, 0), self.velocity);
            Assert.Equal(new Vector3(752 - 1 / 32f, 496 - 1 / 32f, 224 - 1 / 32f), self.origin);
        }

        [Fact]
        public void AMoveIntoAWallSlidesAlongItKeepingTheSpeedAlongIt()
        {
            GameRun.Frames("Start", "A");
            player self = new player();
            self.origin = new Vector3(482, 480, 90);
            self.velocity = new Vector3(10, 20, 0);

            Quake.proc.move(self, Quake.proc.steptrace);

            // The first bump stops at the wall, the second goes 0.9 of the clipped velocity along it.
            float fraction = (16 - 1 / 32f) / 18;
            Assert.Equal(new Vector3(10, 0, 0), self.velocity);
            Assert.Equal(496 - 1 / 32f, self.origin.Y);
            Assert.Equal(482 + 9 * fraction + 9, self.origin.X, 0.001f);
        }
    }
}
