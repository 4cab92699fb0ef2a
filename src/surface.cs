/*
 * Plain data holders for drawing: a surface keeps one face's texinfo and miptex indices, vertex
 * array, triangle count and lightmap texture, and a PolygoneCollection groups surfaces together
 * with an offset and counts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using model;

namespace Quake_Win32
{
    public class surface
    {
        public short texinfo;
        public int miptex;
        public VertexPositionNormalTextureLightmap[] Vertexes;
        public int numtris;
        public Texture2D lightmap;
    }

    public class PolygoneCollection
    {
        public uint offset;
        public uint numsurfaces;
        public uint numvertexes;
        public VertexPositionNormalTextureLightmap[] Vertexes;
        public int numtris;
        public surface[] surfaces;
    }
}
