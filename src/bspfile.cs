/*
 * Loads a BSP map file into arrays for drawing and collision. LoadBSPFile reads the whole file
 * into one byte buffer through SafeRead, which also parses the 15-entry lump directory and rejects
 * any lump that lies outside the file. Each Load method then opens its own reader at its lump's
 * offset and divides the lump length by a fixed record size to get a count. The calls run in a
 * fixed order because later loaders index arrays that earlier ones filled: faces need lighting,
 * texinfo, surfedges, edges and vertexes; nodes need leafs; and the clip hulls need planes.
 * Textures go into Texgen's shared list through GenTexture, and Mod_MakeHull0 finally derives
 * collision hull 0 from the render nodes.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Quake_Win32
{
    public class bspfile
    {
        /// <summary>
        /// Number of directory entries after the version int in the header; SafeRead reads this
        /// many offset/length pairs of 8 bytes each, so the header spans 4 + 15 * 8 = 124 bytes.
        /// </summary>
        const int HEADER_LUMPS = 15;

        const int BSPVERSION = 29;

        const int MAX_MAP_HULLS = 4;
        const int MAX_MAP_MODELS = 256;
        const int MAX_MAP_BRUSHES = 4096;
        const int MAX_MAP_ENTITIES = 1024;
        const int MAX_MAP_ENTSTRING = 65536;

        const int MAX_MAP_PLANES = 8192;
        const int MAX_MAP_NODES = 32767;	// <summary>because negative shorts are contents</summary>
        const int MAX_MAP_CLIPNODES = 32767;
        const int MAX_MAP_LEAFS = 32767;
        const int MAX_MAP_VERTS = 65535;
        const int MAX_MAP_FACES = 65535;
        const int MAX_MAP_MARKSURFACES = 65535;
        const int MAX_MAP_TEXINFO = 4096;
        const int MAX_MAP_EDGES = 256000;
        const int MAX_MAP_SURFEDGES = 512000;
        const int MAX_MAP_MIPTEX = 2097152;
        const int MAX_MAP_LIGHTING = 1048576;
        const int MAX_MAP_VISIBILITY = 1048576;

        const int MAX_KEY = 32;
        const int MAX_VALUE = 1024;

        /// <summary>
        /// Indices into header.lumps, in the directory order that SafeRead reads; LoadBSPFile
        /// passes each one to the loader for that lump.
        /// </summary>
        const int LUMP_ENTITIES = 0;
        const int LUMP_PLANES = 1;
        const int LUMP_TEXTURES = 2;
        const int LUMP_VERTEXES = 3;
        const int LUMP_VISIBILITY = 4;
        const int LUMP_NODES = 5;
        const int LUMP_TEXINFO = 6;
        const int LUMP_FACES = 7;
        const int LUMP_LIGHTING = 8;
        const int LUMP_CLIPNODES = 9;
        const int LUMP_LEAFS = 10;
        const int LUMP_MARKSURFACES = 11;
        const int LUMP_EDGES = 12;
        const int LUMP_SURFEDGES = 13;
        const int LUMP_MODELS = 14;

        /// <summary>
        /// Bit flags, each a distinct power of two, so several can share one int and be tested with
        /// bitwise AND.
        /// </summary>
        const int SURF_PLANEBACK = 2;
        const int SURF_DRAWSKY = 4;
        const int SURF_DRAWSPRITE = 8;
        const int SURF_DRAWTURB = 16;
        const int SURF_DRAWTILED = 32;
        const int SURF_DRAWBACKGROUND = 64;
        const int SURF_UNDERWATER = 128;

        /// <summary>
        /// MAXLIGHTMAPS sizes each face's styles array, MIPLEVELS the mip offsets per texture, and
        /// NUM_AMBIENTS the ambient bytes per leaf; the loaders read exactly that many values per
        /// record.
        /// </summary>
        const int MAXLIGHTMAPS = 4;
        const int MIPLEVELS = 4;
        const int NUM_AMBIENTS = 4;

        /// <summary>
        /// Parsed file header; SafeRead fills lumps, and every loader reads its offset and length
        /// from it.
        /// </summary>
        private struct dheader_t
        {
            public int version;
            public lump_t[] lumps;
        }

        /// <summary>
        /// Start of the texture lump: a count followed by that many offsets, each relative to the
        /// lump start, or -1 for a texture the map leaves out.
        /// </summary>
        public struct dmiptexlump_t
        {
            public int nummiptex;
            public int[] dataofs;
        }

        /// <summary>
        /// Directory entry; the file stores fileofs before filelen, which is the order SafeRead
        /// reads them in.
        /// </summary>
        private struct lump_t
        {
            public int filelen;
            public int fileofs;
        }

        public struct medge_t
        {
            // <summary>4 bytes</summary>
            public ushort[] v;
        }

        public struct miptex_t
        {
            // <summary>16 bytes</summary>
            public char[] name;
            // <summary>4 bytes</summary>
            public uint width;
            // <summary>4 bytes</summary>
            public uint height;
            // <summary>16 bytes</summary>
            // <summary>Four mip maps stored</summary>
            public uint[] offsets;
        }

        /// <summary>
        /// One face as read by LoadFaces; texturemins and extents are not stored in the file and
        /// are derived by CalcSurfaceExtents.
        /// </summary>
        public struct msurface_t
        {
            public short planenum;             // <summary>normal vector</summary>
            public short side;			       // <summary>Which side of the node plane are we on? 0 = front, 1 = back</summary>
            public int firstedge;		       // <summary>Look up in model->surfedges[], negative numbers are backwards edges.</summary> 
            public short numedges;
            public short texinfo;			   // <summary>Which texture coords etc should be used?</summary> 

            public int[] texturemins;          //		<summary>smallest texture coordinate</summary> 
            public int[] extents;

            public int light_s, light_t;             //      <summary>Gl lightmap coordinates</summary>  
            public int lightmaptexturenum;
            public byte[] styles;
            public int lightofs;             //			<summary>start of [numstyles*surfsize] samples</summary> 
            public byte sample;
        }

        public struct mtexinfo_t
        {
            // <summary>40 bytes</summary>
            public float[,] vecs;		// [s/t][xyz offset] 32 bytes
            public int miptex;		// 4 bytes
            public int flags;			// 4 bytes
        }

        public struct mvertex_t
        {
            // <summary>12 bytes</summary>
            public Vector3 point;
        }

        public struct texture_t
        {
            public char[] name;				// <summary>16 bytes</summary>
            public uint width;				// <summary>4 bytes</summary>
            public uint height;				// <summary>4 bytes</summary>
            public int anim_total;
            public int anim_min;			// <summary>4 bytes</summary>
            public int anim_max;			// <summary>4 bytes</summary>
            public uint[] offsets;				// <summary>16 bytes, 4, 4*uint(4bytes) - Four mip maps stored</summary>
        }

        /// <summary>
        /// Record counts, set by each loader as lump length divided by record size; integer
        /// division drops any trailing partial record, so a 25-byte vertex lump gives 2 vertexes.
        /// </summary>
        public int numvertexes;
        public int numtextures;
        public int numedges;
        public int numsurfaces;
        public int numplanes;
        public int numtextinfo;
        public int numleafs;
        public int nummarksurfaces;
        public int numsurfedges;
        public int numnodes;
        public int numclipnodes;

        /// <summary>
        /// Face indices from the mark-surface lump, read as 16-bit values and kept unsigned.
        /// </summary>
        public ushort[] dmarksurfaces;

        /// <summary>
        /// Signed edge references per face: a value e &gt;= 0 uses edges[e] forwards, and a
        /// negative one uses edges[-e] reversed, as CalcSurfaceExtents reads them.
        /// </summary>
        public int[] surfedges;

        dheader_t header;
        public mvertex_t[] vertexes;
        public mplane_t[] planes;
        public mtexinfo_t[] texinfo;
        public msurface_t[] surfaces;
        public mleaf_t[] leafs;
        public medge_t[] edges;
        public texture_t[] textures;
        public mnode_t[] nodes;
        public dclipnode_t[] clipnodes;

        public char[] entities;
        public byte[] lightdata;
        /// <summary>
        /// The entire map file as read by SafeRead; each loader wraps it in its own MemoryStream
        /// and seeks to its lump, so the loaders share no stream position.
        /// </summary>
        byte[] buffer;

        /// <summary>
        /// Cuts the padded name at its first NUL, builds a bitmap from the pixel bytes with
        /// QDraw.r_bitmapfromlmp and stores it in the next free Texgen slot, so textures land in
        /// Texgen in call order.
        /// </summary>
        static public void GenTexture(byte[] tex, miptex_t mt)
        {
            string name = "";
            for (int i = 0; i < mt.name.Length; i++)
            {
                if (mt.name[i] == '\0')
                    break;
                name += mt.name[i];
            }
            Texgen.textures[Texgen.numtextures] = QDraw.r_bitmapfromlmp(tex, (int)mt.width, (int)mt.height, name, false, false);
            Texgen.textures[Texgen.numtextures].Name = name;
            Texgen.numtextures++;
        }

        /// <summary>
        /// Each 12-byte record is three little-endian floats for X, Y and Z; a 120-byte lump yields
        /// 10 vertexes.
        /// </summary>
        private void LoadVertexes(int lump, int size)
        {
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            numvertexes = filelen / size;
            vertexes = new mvertex_t[numvertexes];

            MemoryStream ms = new MemoryStream(buffer);
            ms.Position = fileofs;
            BinaryReader br = new BinaryReader(ms);

            for (int i = 0; i < numvertexes; i++)
            {
                vertexes[i].point.X = br.ReadSingle();
                vertexes[i].point.Y = br.ReadSingle();
                vertexes[i].point.Z = br.ReadSingle();
            }
            br.Close();
            ms.Close();
        }

        /// <summary>
        /// Each 4-byte record holds two 16-bit vertex indices. They are read as signed values and
        /// cast to ushort, which keeps the bit pattern, so an index such as 40000 survives the
        /// round trip.
        /// </summary>
        private void LoadEdges(int lump, int size)
        {
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            numedges = filelen / size;
            edges = new medge_t[numedges];

            MemoryStream ms = new MemoryStream(buffer);
            ms.Position = fileofs;
            BinaryReader br = new BinaryReader(ms);

            for (int i = 0; i < numedges; i++)
            {
                edges[i].v = new ushort[2];

                edges[i].v[0] = (ushort)br.ReadInt16();
                edges[i].v[1] = (ushort)br.ReadInt16();
            }
            br.Close();
            ms.Close();
        }

        /// <summary>
        /// One int per entry; the sign carries the edge direction and is resolved later by
        /// CalcSurfaceExtents.
        /// </summary>
        private void LoadSurfedges(int lump, int size)
        {
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            numsurfedges = filelen / size;
            surfedges = new int[numsurfedges];
            MemoryStream ms = new MemoryStream(buffer);
            ms.Position = fileofs;
            BinaryReader br = new BinaryReader(ms);

            for (int i = 0; i < numsurfedges; i++)
            {
                surfedges[i] = br.ReadInt32();
            }
            br.Close();
            ms.Close();
        }

        /// <summary>
        /// Reads the miptex directory, then seeks to each entry and reads a 40-byte header (16 name
        /// chars, width, height and four mip offsets) followed by the pixels. The pixels are taken
        /// from directly after that header, not through the stored mip offsets.
        /// </summary>
        private void LoadTextures(int lump, int size)
        {
            miptex_t mt = new miptex_t();
            dmiptexlump_t mtl = new dmiptexlump_t();
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            // An empty texture lump leaves textures null and numtextures unchanged, and adds
            // nothing to Texgen.
            if (filelen < 1)
            {
                textures = null;
                return;
            }

            MemoryStream ms = new MemoryStream(buffer);
            BinaryReader br = new BinaryReader(ms);
            ms.Position = fileofs;

            mtl.nummiptex = br.ReadInt32();
            mtl.dataofs = new int[mtl.nummiptex];
            for (int i = 0; i < mtl.nummiptex; i++)
            {
                mtl.dataofs[i] = br.ReadInt32();
            }

            numtextures = mtl.nummiptex;

            for (int i = 0; i < mtl.nummiptex; i++)
            {
                // Each texture stands at its own offset in the lump; -1 marks one the map leaves
                // out, which keeps its slot as a blank 16 by 16 texture.
                if (mtl.dataofs[i] == -1)
                {
                    mt.name = new char[0];
                    mt.width = mt.height = 16;
                    GenTexture(new byte[16 * 16], mt);
                    continue;
                }
                // Offsets are relative to the texture lump start, so a texture at dataofs 100 in a
                // lump at byte 5000 starts at byte 5100.
                ms.Position = header.lumps[LUMP_TEXTURES].fileofs + mtl.dataofs[i];
                mt.name = br.ReadChars(16);
                mt.width = br.ReadUInt32();
                mt.height = br.ReadUInt32();
                mt.offsets = new uint[MIPLEVELS];

                for (int j = 0; j < MIPLEVELS; j++)
                {
                    mt.offsets[j] = br.ReadUInt32();
                }

                // Size of all four mip levels together. Each level has a quarter of the previous
                // level's pixels, so the total is w*h*(1 + 1/4 + 1/16 + 1/64) = w*h*85/64. For 64
                // by 64: 4096 / 64 * 85 = 5440 = 4096 + 1024 + 256 + 64. It is computed as a long
                // so that a large width times height cannot overflow.
                long pixelsLength = (long)mt.width * mt.height / 64 * 85;
                // Rejects a size larger than the bytes left in the whole file buffer, before the
                // int cast and the allocation in ReadBytes.
                if (pixelsLength > ms.Length - ms.Position)
                {
                    throw new InvalidDataException("Texture size exceeds map data.");
                }
                byte[] lmp = br.ReadBytes((int)pixelsLength);
                GenTexture(lmp, mt);
            }
        }

        /// <summary>
        /// Copies the lighting lump byte for byte; LoadFaces indexes into lightdata, so this must
        /// run before it. An empty lump gives an empty array.
        /// </summary>
        private void LoadLighting(int lump, int size)
        {
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            lightdata = new byte[filelen];

            MemoryStream ms = new MemoryStream(buffer);
            ms.Position = fileofs;
            BinaryReader br = new BinaryReader(ms);

            for (int i = 0; i < filelen; i++)
            {
                lightdata[i] = br.ReadByte();
            }
            br.Close();
            ms.Close();
        }

        /// <summary>
        /// Each 20-byte record is a normal of three floats, a distance and an int type; signbits
        /// and pad are not filled here.
        /// </summary>
        private void LoadPlanes(int lump, int size)
        {
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            numplanes = filelen / size;
            planes = new mplane_t[numplanes];

            MemoryStream ms = new MemoryStream(buffer);
            ms.Position = fileofs;
            BinaryReader br = new BinaryReader(ms);

            for (int i = 0; i < numplanes; i++)
            {
                planes[i] = new mplane_t();
                planes[i].normal.X = br.ReadSingle();
                planes[i].normal.Y = br.ReadSingle();
                planes[i].normal.Z = br.ReadSingle();
                planes[i].dist = br.ReadSingle();

                planes[i].type = br.ReadInt32();
            }
            br.Close();
            ms.Close();
        }

        /// <summary>
        /// Each 40-byte record is two rows of four floats, s then t, followed by the miptex index
        /// and flags.
        /// </summary>
        private void LoadTexinfo(int lump, int size)
        {
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            numtextinfo = filelen / size;

            texinfo = new mtexinfo_t[numtextinfo];

            MemoryStream ms = new MemoryStream(buffer);
            ms.Position = fileofs;
            BinaryReader br = new BinaryReader(ms);

            for (int i = 0; i < numtextinfo; i++)
            {
                texinfo[i].vecs = new float[2, 4];

                for (int j = 0; j < 4; j++)
                {
                    texinfo[i].vecs[0, j] = br.ReadSingle();
                }
                for (int j = 0; j < 4; j++)
                {
                    texinfo[i].vecs[1, j] = br.ReadSingle();
                }
                texinfo[i].miptex = br.ReadInt32();
                texinfo[i].flags = br.ReadInt32();
            }
            br.Close();
            ms.Close();
        }

        /// <summary>
        /// Each entry is a 2-byte face index, read as signed and cast so that values above 32767
        /// keep their bits.
        /// </summary>
        private void LoadMarksurfaces(int lump, int size)
        {
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            nummarksurfaces = filelen / size;
            dmarksurfaces = new ushort[nummarksurfaces];

            MemoryStream ms = new MemoryStream(buffer);
            ms.Position = fileofs;

            BinaryReader br = new BinaryReader(ms);

            for (int i = 0; i < nummarksurfaces; i++)
            {
                dmarksurfaces[i] = (ushort)br.ReadInt16();
            }
            br.Close();
            ms.Close();
        }

        /// <summary>
        /// Each 28-byte record holds the contents and visofs ints, six shorts for the bounding box,
        /// the first mark-surface index and count, and four ambient bytes. mleaf_t preallocates its
        /// arrays, so their elements can be assigned directly.
        /// </summary>
        private void LoadLeafs(int lump, int size)
        {
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            numleafs = filelen / size;
            leafs = new mleaf_t[numleafs];

            MemoryStream ms = new MemoryStream(buffer);
            ms.Position = fileofs;
            BinaryReader br = new BinaryReader(ms);

            for (int i = 0; i < numleafs; i++)
            {
                leafs[i] = new mleaf_t();
                leafs[i].contents = br.ReadInt32();
                leafs[i].visofs = br.ReadInt32();
                for (int j = 0; j < 3; j++)
                {
                    leafs[i].mins[j] = br.ReadInt16();
                }
                for (int j = 0; j < 3; j++)
                {
                    leafs[i].maxs[j] = br.ReadInt16();
                }
                leafs[i].firstmarksurface = br.ReadInt16();
                leafs[i].nummarksurfaces = br.ReadInt16();
                for (int j = 0; j < NUM_AMBIENTS; j++)
                {
                    leafs[i].ambient_level[j] = br.ReadByte();
                }
            }
            br.Close();
            ms.Close();
        }

        /// <summary>
        /// Reads the 24-byte node records, then links each child node to its parent. LoadLeafs must
        /// run first because leaf children index into leafs.
        /// </summary>
        private void LoadNodes(int lump, int size)
        {
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            numnodes = filelen / size;
            nodes = new mnode_t[numnodes];

            MemoryStream ms = new MemoryStream(buffer);
            ms.Position = fileofs;
            BinaryReader br = new BinaryReader(ms);

            int i, j;

            // Every node object is created before any record is read, so the parent pass below can
            // refer to nodes later in the array.
            for (i = 0; i < numnodes; i++)
            {
                nodes[i] = new mnode_t();
            }

            for (i = 0; i < numnodes; i++)
            {
                nodes[i].plane = br.ReadInt32();
                nodes[i].children[0] = br.ReadInt16();
                nodes[i].children[1] = br.ReadInt16();
                for (j = 0; j < 3; j++)
                {
                    nodes[i].mins[j] = br.ReadInt16();
                }
                for (j = 0; j < 3; j++)
                {
                    nodes[i].maxs[j] = br.ReadInt16();
                }
                nodes[i].firstsurface = br.ReadInt16();
                nodes[i].numsurfaces = br.ReadInt16();
                // Zero marks this as a node; Mod_MakeHull0 treats only negative contents as a
                // leaf.
                nodes[i].contents = 0;
            }
            br.Close();
            ms.Close();

            for (i = 0; i < numnodes; i++)
            {
                for (j = 0; j < 2; j++)
                {
                    // A negative child p refers to leaf -p - 1, so -1 is leaf 0 and -5 is leaf 4;
                    // a non-negative child is a node index, and that node's parent becomes
                    // nodes[i].
                    int p = nodes[i].children[j];
                    if (p < 0)
                    {
                        mnode_t temp = new mnode_t();

                        temp.plane = leafs[-p - 1].contents;
                        temp.visframe = leafs[-p - 1].visofs;
                        temp.mins = leafs[-p - 1].mins;
                        temp.maxs = leafs[-p - 1].maxs;
                        temp.parent = nodes[i];
                    }
                    else
                    {
                        nodes[p].parent = nodes[i];
                    }
                }
            }
        }

        /// <summary>
        /// Each 8-byte record is a plane index and two child shorts. Hulls 1 and 2 both use the
        /// whole clipnode array and the planes array, which must already be loaded, and differ only
        /// in box size: hull 1 spans 32 by 32 by 56 units and hull 2 spans 64 by 64 by 88.
        /// </summary>
        private void LoadClipnodes(int lump, int size)
        {
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            numclipnodes = filelen / size;
            clipnodes = new dclipnode_t[numclipnodes];

            int i;

            MemoryStream ms = new MemoryStream(buffer);
            ms.Position = fileofs;
            BinaryReader br = new BinaryReader(ms);

            for (i = 0; i < numclipnodes; i++)
            {
                clipnodes[i] = new dclipnode_t();
                clipnodes[i].planenum = br.ReadInt32();
                clipnodes[i].children[0] = br.ReadInt16();
                clipnodes[i].children[1] = br.ReadInt16();
            }

            hulls[1] = new hull_t();
            hulls[2] = new hull_t();

            hulls[1].clipnodes = clipnodes;
            hulls[1].firstclipnode = 0;
            hulls[1].lastclipnode = numclipnodes - 1;
            hulls[1].planes = planes;
            hulls[1].clip_mins.X = -16;
            hulls[1].clip_mins.Y = -16;
            hulls[1].clip_mins.Z = -24;
            hulls[1].clip_maxs.X = 16;
            hulls[1].clip_maxs.Y = 16;
            hulls[1].clip_maxs.Z = 32;

            hulls[2].clipnodes = clipnodes;
            hulls[2].firstclipnode = 0;
            hulls[2].lastclipnode = numclipnodes - 1;
            hulls[2].planes = planes;
            hulls[2].clip_mins.X = -32;
            hulls[2].clip_mins.Y = -32;
            hulls[2].clip_mins.Z = -24;
            hulls[2].clip_maxs.X = 32;
            hulls[2].clip_maxs.Y = 32;
            hulls[2].clip_maxs.Z = 64;
            br.Close();
            ms.Close();
        }

        /// <summary>
        /// Builds hull 0 from the render nodes, with one clipnode per node and the same plane
        /// index. A child node index is copied as it is. A leaf child is replaced by the leaf's
        /// contents when that value is negative: a child of -3 whose leaf 2 has contents -2 is
        /// stored as -2. A leaf with contents of zero or more keeps the raw negative child
        /// reference. LoadNodes and LoadLeafs must have run.
        /// </summary>
        private void Mod_MakeHull0()
        {
            hulls[0] = new hull_t();

            mnode_t child;
            dclipnode_t[] out_;
            int i, j;

            int count = numnodes;
            out_ = new dclipnode_t[count];

            for (i = 0; i < count; i++)
            {
                out_[i] = new dclipnode_t();
            }

            hulls[0].clipnodes = out_;
            hulls[0].firstclipnode = 0;
            hulls[0].lastclipnode = count - 1;
            hulls[0].planes = planes;

            for (i = 0; i < count; i++)
            {
                out_[i].planenum = nodes[i].plane;

                for (j = 0; j < 2; j++)
                {
                    int p = nodes[i].children[j];

                    child = new mnode_t();

                    if (p < 0)
                    {
                        child.plane = leafs[-p - 1].contents;
                        child.contents = leafs[-p - 1].contents;
                        child.visframe = leafs[-p - 1].visofs;
                        child.mins = leafs[-p - 1].mins;
                        child.maxs = leafs[-p - 1].maxs;
                        child.parent = nodes[i];
                    }
                    else
                    {
                        child = nodes[nodes[i].children[j]];
                    }

                    if (child.contents < 0)
                    {
                        out_[i].children[j] = (short)child.contents;
                    }
                    else
                    {
                        out_[i].children[j] = nodes[i].children[j];
                    }
                }
            }
        }

        /// <summary>
        /// Projects each vertex of the face onto the texinfo s and t axes (a dot product plus an
        /// offset) and keeps the min and max per axis, then widens both outward to multiples of 16.
        /// For example, s values from -40 to 70 give floor(-2.5) = -3 and ceil(4.375) = 5, so
        /// texturemins is -48 and extents is 128.
        /// </summary>
        private void CalcSurfaceExtents(ref msurface_t s)
        {
            float[] mins = new float[2], maxs = new float[2];
            float val;
            int i, j, e;
            mvertex_t pt;
            mtexinfo_t tex;
            int[] bmins = new int[2], bmaxs = new int[2];

            // Sentinels that the first projected vertex replaces; a face with no edges keeps them
            // and gets a negative extent.
            mins[0] = mins[1] = 999999;
            maxs[0] = maxs[1] = -99999;

            tex = texinfo[s.texinfo];

            for (i = 0; i < s.numedges; i++)
            {
                e = surfedges[s.firstedge + i];
                // Takes the first vertex of each edge in the face's winding order: v[0] for a
                // forward edge and v[1] for a reversed one.
                if (e >= 0)
                {
                    pt = vertexes[edges[e].v[0]];
                }
                else
                {
                    pt = vertexes[edges[-e].v[1]];
                }

                for (j = 0; j < 2; j++)
                {
                    val = pt.point.X * tex.vecs[j, 0] + pt.point.Y * tex.vecs[j, 1] +
                        pt.point.Z * tex.vecs[j, 2] + tex.vecs[j, 3];
                    if (val < mins[j])
                        mins[j] = val;
                    if (val > maxs[j])
                        maxs[j] = val;
                }

            }
            s.texturemins = new int[2];
            s.extents = new int[2];
            for (i = 0; i < 2; i++)
            {
                bmins[i] = (int)(Math.Floor(mins[i] / 16));
                bmaxs[i] = (int)(Math.Ceiling(maxs[i] / 16));

                s.texturemins[i] = bmins[i] * 16;
                s.extents[i] = (bmaxs[i] - bmins[i]) * 16;
            }
        }

        /// <summary>
        /// Each 20-byte record holds the plane index, side, first surfedge, edge count, texinfo
        /// index, four light style bytes and the light offset. Needs lightdata, texinfo, surfedges,
        /// edges and vertexes already loaded.
        /// </summary>
        private void LoadFaces(int lump, int size)
        {
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            numsurfaces = filelen / size;

            surfaces = new msurface_t[numsurfaces];

            MemoryStream ms = new MemoryStream(buffer);
            ms.Position = fileofs;
            BinaryReader br = new BinaryReader(ms);

            for (int i = 0; i < numsurfaces; i++)
            {
                surfaces[i].planenum = br.ReadInt16();
                surfaces[i].side = br.ReadInt16();
                surfaces[i].firstedge = br.ReadInt32();
                surfaces[i].numedges = br.ReadInt16();
                surfaces[i].texinfo = br.ReadInt16();

                surfaces[i].styles = new byte[MAXLIGHTMAPS];
                for (int j = 0; j < MAXLIGHTMAPS; j++)
                {
                    surfaces[i].styles[j] = br.ReadByte();
                }

                surfaces[i].lightofs = br.ReadInt32();

                // A lightofs of -1 means the face has no lightmap; otherwise sample takes the
                // first lighting byte at lightofs.
                if (surfaces[i].lightofs != -1)
                {
                    surfaces[i].sample = lightdata[surfaces[i].lightofs];
                }

                CalcSurfaceExtents(ref surfaces[i]);
            }
            br.Close();
            ms.Close();
        }

        /// <summary>
        /// With a size of 1 this reads filelen characters of entity text through BinaryReader's
        /// default UTF-8 decoding.
        /// </summary>
        private void LoadEntities(int lump, int size)
        {
            int filelen = header.lumps[lump].filelen;
            int fileofs = header.lumps[lump].fileofs;

            entities = new char[filelen / size];

            MemoryStream ms = new MemoryStream(buffer);
            ms.Position = fileofs;
            BinaryReader br = new BinaryReader(ms);

            entities = br.ReadChars(entities.Length);
            br.Close();
            ms.Close();
        }

        /// <summary>
        /// Loads the whole file into buffer, closes the stream and parses the header: a version
        /// int, then fileofs and filelen for each of the 15 lumps.
        /// </summary>
        public void SafeRead(FileStream f, long count)
        {
            buffer = new byte[f.Length];
            f.Read(buffer, 0, buffer.Length);
            f.Close();

            MemoryStream ms = new MemoryStream(buffer);
            BinaryReader br = new BinaryReader(ms);

            header.version = br.ReadInt32();

            header.lumps = new lump_t[HEADER_LUMPS];
            for (int i = 0; i < HEADER_LUMPS; i++)
            {
                header.lumps[i].fileofs = br.ReadInt32();
                header.lumps[i].filelen = br.ReadInt32();
            }
            br.Close();
            ms.Close();

            for (int i = 0; i < HEADER_LUMPS; i++)
            {
                int ofs = header.lumps[i].fileofs;
                int len = header.lumps[i].filelen;
                // Written as ofs > Length - len rather than ofs + len > Length so that the sum
                // cannot overflow. For example, with a 1000-byte file, a 200-byte lump at offset
                // 900 fails because 900 > 800.
                if (ofs < 0 || len < 0 || ofs > buffer.Length - len)
                {
                    throw new InvalidDataException("Lump " + i + " lies outside the map file.");
                }
            }
        }

        /// <summary>
        /// Opens the file read-only; SafeRead takes the stream and closes it. Returns the file
        /// length in bytes.
        /// </summary>
        private long LoadFile(string filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            long length = fs.Length;

            SafeRead(fs, length);
            return length;
        }

        public void LoadBSPFile(System.IO.FileInfo fi_model)
        {
            // The second argument of each loader is the record size. The order matters: lighting,
            // texinfo, surfedges, edges and vertexes come before faces; leafs before nodes; planes
            // before clipnodes; and nodes and leafs before Mod_MakeHull0. The texture load order
            // also sets the Texgen slot order.
            LoadFile(fi_model.FullName);

            LoadVertexes(LUMP_VERTEXES, 12);
            LoadEdges(LUMP_EDGES, 4);
            LoadSurfedges(LUMP_SURFEDGES, 4);
            LoadTextures(LUMP_TEXTURES, 1);
            LoadLighting(LUMP_LIGHTING, 1);
            LoadPlanes(LUMP_PLANES, 20);
            LoadTexinfo(LUMP_TEXINFO, 40);
            LoadFaces(LUMP_FACES, 20);
            LoadMarksurfaces(LUMP_MARKSURFACES, 2);
            LoadEntities(LUMP_ENTITIES, 1);
            LoadLeafs(LUMP_LEAFS, 28);
            LoadNodes(LUMP_NODES, 24);
            LoadClipnodes(LUMP_CLIPNODES, 8);

            Mod_MakeHull0();
        }

        /// <summary>
        /// Collision hulls: Mod_MakeHull0 fills slot 0 and LoadClipnodes fills slots 1 and 2; the
        /// loaders here leave slot 3 null.
        /// </summary>
        public hull_t[] hulls = new hull_t[MAX_MAP_HULLS];

        byte mod_base = BSPVERSION;
    }
}
