using System;
using System.IO;
using Microsoft.Xna.Framework;
using Quake_Win32;
using Xunit;

namespace Game.Tests
{
    public class LoaderTests
    {
        /// <summary>
        /// The map is refused before anything is built from it.
        /// </summary>
        [Theory]
        [InlineData(-1, 4 + 8 * 8 + 4, 1 << 20)] // the lighting lump's length reaches past the end of the file
        [InlineData(2, 16 + 16, 4096)]           // the first miptex, 16 bytes into the texture lump, is 4096 wide
        public void AMapThatReachesPastItsDataIsRefused(int lump, int offset, int value)
        {
            byte[] map = File.ReadAllBytes(Path.Combine(GameRun.Root, "id1/maps/e1m1.bsp"));
            BitConverter.GetBytes(value).CopyTo(map, (lump < 0 ? 0 : BitConverter.ToInt32(map, 4 + 8 * lump)) + offset);
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, map);

            Assert.Throws<InvalidDataException>(() => new bspfile().LoadBSPFile(new FileInfo(path)));
            File.Delete(path);
        }

        /// <summary>
        /// Each texture is read from its own offset in the lump, wherever the records stand; one left
        /// out (-1) keeps its slot.
        /// </summary>
        [Theory]
        [InlineData(new[] { 396, 16, 776 }, new[] { "sky1", "wall", "trigger" })]
        [InlineData(new[] { -1, 396, 776 }, new[] { "", "sky1", "trigger" })]
        public void TexturesAreReadFromTheirOwnOffsets(int[] offsets, string[] names)
        {
            GameRun.Frames("");
            byte[] map = File.ReadAllBytes(Path.Combine(GameRun.Root, "id1/maps/e1m1.bsp"));
            for (int i = 0; i < offsets.Length; i++)
            {
                BitConverter.GetBytes(offsets[i]).CopyTo(map, BitConverter.ToInt32(map, 4 + 8 * 2) + 4 + 4 * i);
            }
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, map);

            Texgen.numtextures = 0;
            new bspfile().LoadBSPFile(new FileInfo(path));
            File.Delete(path);

            Assert.Equal(names, Array.ConvertAll(Texgen.textures[..3], texture => texture.Name));
        }

        /// <summary>
        /// The north wall has five corners and faces the back of its plane; the floor faces the front.
        /// </summary>
        [Fact]
        public void EachFaceIsAFanOfTrianglesWithTheNormalItsSideGives()
        {
            GameRun.Frames("Start", "A");
            surface floor = Quake_Win32.model.polygoneCollections[0].surfaces[0];
            surface north = Quake_Win32.model.polygoneCollections[0].surfaces[3];

            Assert.Equal(new Vector3(0, 0, 1), floor.Vertexes[0].Normal);
            Assert.Equal(new Vector3(0, -1, 0), north.Vertexes[0].Normal);
            Assert.Equal(new[] { 256f, 256, 512, 256, 512, 768, 256, 768, 768 }, Array.ConvertAll(north.Vertexes, v => v.Position.X));
            Assert.Equal(new[] { 0f, 256, 256, 0, 256, 256, 0, 256, 0 }, Array.ConvertAll(north.Vertexes, v => v.Position.Z));
            // Texture coordinates are the texinfo's over the 16-pixel texture, lightmap coordinates
            // the middle of the face's own samples.
            Assert.Equal(new Vector2(32, 16), north.Vertexes[2].TextureCoordinate);
            Assert.Equal(new Vector2(16.5f / 33, 16.5f / 17), north.Vertexes[2].LightmapCoordinate);
        }
    }
}
