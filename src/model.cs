using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using model;

namespace model
{
    /// <summary>
    /// A world vertex: position, normal, texture coordinates and lightmap coordinates.
    /// </summary>
    public struct VertexPositionNormalTextureLightmap
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        public Vector2 LightmapCoordinate;

        public const int SizeInBytes = 40;

        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
            new VertexElement(0, 24, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(0, 32, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 1)
        };
    }
}

namespace Quake_Win32
{
    /// <summary>
    /// The world model: the loaded map and its faces as triangle lists, one PolygoneCollection per
    /// texture.
    /// </summary>
    public class model
    {
        /// <summary>
        /// 0 while the console is drawn, 1 once a world is loaded.
        /// </summary>
        public static int status = 0;
        /// <summary>
        /// Indexed like Texgen.textures, by miptex number.
        /// </summary>
        public static PolygoneCollection[] polygoneCollections;

        public bspfile worldmodel;

        /// <summary>
        /// Reads id1/maps/name.bsp, builds the collections and fills the game's vertex buffer with
        /// their vertices, collection after collection and surface after surface.
        /// </summary>
        public void LoadWorldModel(string name)
        {
            // The map's textures are added from slot 0, so that they line up with the collections.
            Texgen.numtextures = 0;
            worldmodel = new bspfile();
            worldmodel.LoadBSPFile(new FileInfo("id1/maps/" + name + ".bsp"));

            List<VertexPositionNormalTextureLightmap> vertexes = new List<VertexPositionNormalTextureLightmap>();
            polygoneCollections = new PolygoneCollection[worldmodel.numtextures];

            for (int c = 0; c < polygoneCollections.Length; c++)
            {
                PolygoneCollection collection = new PolygoneCollection();
                List<surface> surfaces = new List<surface>();
                collection.offset = (uint)vertexes.Count;

                for (int i = 0; i < worldmodel.numsurfaces; i++)
                {
                    if (worldmodel.texinfo[worldmodel.surfaces[i].texinfo].miptex == c)
                    {
                        surface s = BuildSurface(i);
                        surfaces.Add(s);
                        vertexes.AddRange(s.Vertexes);
                        collection.numtris += s.numtris;
                    }
                }

                collection.surfaces = surfaces.ToArray();
                collection.numsurfaces = (uint)surfaces.Count;
                collection.Vertexes = vertexes.GetRange((int)collection.offset, vertexes.Count - (int)collection.offset).ToArray();
                collection.numvertexes = (uint)collection.Vertexes.Length;
                polygoneCollections[c] = collection;
            }

            GraphicsDevice device = Quake.proc.graphics.GraphicsDevice;
            Quake.proc.vertexBuffer = new VertexBuffer(device, typeof(VertexPositionNormalTextureLightmap), vertexes.Count, BufferUsage.WriteOnly);
            Quake.proc.vertexBuffer.SetData(vertexes.ToArray());
            Quake.proc.vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTextureLightmap.VertexElements);

            status = 1;
            Quake.proc.STATE_DRAWWORLDMODEL = true;
        }

        /// <summary>
        /// The face as a fan of triangles from its first corner, and its lightmap: (extents >> 4) + 1
        /// samples a side from lightofs, none where lightofs is -1.
        /// </summary>
        private surface BuildSurface(int face)
        {
            bspfile.msurface_t f = worldmodel.surfaces[face];
            bspfile.mtexinfo_t tex = worldmodel.texinfo[f.texinfo];
            Texture2D texture = Texgen.textures[tex.miptex];
            int lightwidth = (f.extents[0] >> 4) + 1;
            int lightheight = (f.extents[1] >> 4) + 1;

            // Side 1 faces the back of its plane.
            Vector3 normal = worldmodel.planes[f.planenum].normal;
            if (f.side != 0)
                normal = new Vector3(0, 0, 0) - normal;

            surface s = new surface();
            s.texinfo = f.texinfo;
            s.miptex = tex.miptex;
            s.numtris = f.numedges - 2;
            s.Vertexes = new VertexPositionNormalTextureLightmap[s.numtris * 3];

            for (int i = 0; i < s.Vertexes.Length; i++)
            {
                // Triangle t is made of corners 0, t + 1 and t + 2.
                int corner = i % 3 == 0 ? 0 : i / 3 + i % 3;
                int e = worldmodel.surfedges[f.firstedge + corner];
                Vector3 point = worldmodel.vertexes[e >= 0 ? worldmodel.edges[e].v[0] : worldmodel.edges[-e].v[1]].point;

                float u = point.X * tex.vecs[0, 0] + point.Y * tex.vecs[0, 1] + point.Z * tex.vecs[0, 2] + tex.vecs[0, 3];
                float v = point.X * tex.vecs[1, 0] + point.Y * tex.vecs[1, 1] + point.Z * tex.vecs[1, 2] + tex.vecs[1, 3];

                s.Vertexes[i].Position = point;
                s.Vertexes[i].Normal = normal;
                s.Vertexes[i].TextureCoordinate = new Vector2(u / texture.Width, v / texture.Height);
                // Sample n of the lightmap lies at texturemins + 16 * n, the middle of texel n.
                s.Vertexes[i].LightmapCoordinate = new Vector2(((u - f.texturemins[0]) / 16 + 0.5f) / lightwidth,
                                                               ((v - f.texturemins[1]) / 16 + 0.5f) / lightheight);
            }

            if (f.lightofs != -1)
            {
                byte[] samples = new byte[lightwidth * lightheight];
                Array.Copy(worldmodel.lightdata, f.lightofs, samples, 0, samples.Length);
                s.lightmap = r_light.r_BuildLightmap(samples, lightwidth, lightheight, "lightmap" + face, false);
            }

            return s;
        }
    }
}
