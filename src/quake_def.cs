/*
 * Loads a WAD2 archive into memory and keeps its lump directory in static fields, turning each
 * picture lump into a texture at load time. W_LoadWadFile must run first: it fills gfx with the
 * whole file, reads the header and directory, and then visits each lump's data. W_FindByName
 * returns a prepared texture by exact name, while W_GetLumpName copies a lump's raw bytes out of
 * gfx after W_GetLumpinfo finds it by substring.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace Quake_Win32
{
    public class qpic_t
    {
        public int width;
        public int height;
        public byte[] data;
    }

    public class wad
    {
        public struct wadinfo_t
        {
            public char[] identification;
            public int numlumps;
            public int infotableofs;
        }

        public struct lumpinfo_t
        {
            public int filepos;
            public int disksize;
            public int size;
            public char type;
            public char compression;
            public char pad1;
            public char pad2;
            public string name;
            public Microsoft.Xna.Framework.Graphics.Texture2D bitmap;
        }
        const int CMP_NONE = 0;
        const int CMP_LZSS = 1;

        const int TYP_NONE = 0;
        const int TYP_LABEL = 1;

        const int TYP_LUMPY = 64;
        const int TYP_PALETTE = 64;
        const int TYP_QTEX = 65;
        public const int TYP_QPIC = 66;
        const int TYP_SOUND = 67;
        const int TYP_MIPTEX = 68;

        public static int wad_numlumps;
        public static lumpinfo_t[] wad_lumps;
        public static byte wad_base;

        public static byte[] gfx;

        /// <summary>
        /// Exact match on the lowercased name; returns null when the name is missing or the lump
        /// was not of type TYP_QPIC.
        /// </summary>
        public static Texture2D W_FindByName(string name)
        {
            for (int i = 0; i < wad_lumps.Length; i++)
            {
                if (wad_lumps[i].name == name)
                    return wad_lumps[i].bitmap;
            }

            return null;
        }

        /// <summary>
        /// Keeps the characters before the first NUL and lowercases them, so a 16-char field
        /// holding PAUSE followed by zeros gives pause.
        /// </summary>
        public static string W_CleanupName(char[] input)
        {
            string str = "";

            for (int i = 0; i < input.Length; i++)
            {
                if (input[i] == 0)
                    break;

                str += input[i];
            }

            return str.ToLower();
        }

        public static void W_LoadWadFile(string filename)
        {
            wadinfo_t header = new wadinfo_t();
            int infotableofs;

            int i;

            // FileMode.Open throws when the file is missing; only an empty file takes the else
            // branch, which leaves wad_lumps unchanged.
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

            if (fs.Length > 0)
            {
                gfx = new byte[fs.Length];
                fs.Read(gfx, 0, gfx.Length);
                fs.Close();
            }
            else
            {
                fs.Close();
                Console.WriteLine("W_LoadWadFile: couldn't load " + filename);
                return;
            }

            MemoryStream ms = new MemoryStream(gfx);
            BinaryReader br = new BinaryReader(ms);

            header.identification = new char[4];

            for (i = 0; i < 4; i++)
                header.identification[i] = br.ReadChar();

            // A wrong magic is only reported; loading continues with the header fields that
            // follow.
            if (header.identification[0] != 'W' || header.identification[1] != 'A' ||
                header.identification[2] != 'D' || header.identification[3] != '2')
            {
                Console.WriteLine("Wad file " + filename + " doesn't have WAD2 id\n");
            }

            // After the four magic chars come the lump count and the directory's byte offset, both
            // read as little-endian 32-bit ints.
            header.numlumps = br.ReadInt32();
            header.infotableofs = br.ReadInt32();

            wad_numlumps = header.numlumps;
            infotableofs = header.infotableofs;

            ms.Position = infotableofs;

            wad_lumps = new lumpinfo_t[header.numlumps];

            // Each directory entry is read in this order from infotableofs: three ints (file
            // position, disk size, size), four chars (type, compression and two pads) and a
            // 16-char name.
            for (i = 0; i < wad_numlumps; i++)
            {
                wad_lumps[i] = new lumpinfo_t();

                wad_lumps[i].filepos = br.ReadInt32();
                wad_lumps[i].disksize = br.ReadInt32();
                wad_lumps[i].size = br.ReadInt32();
                wad_lumps[i].type = br.ReadChar();
                wad_lumps[i].compression = br.ReadChar();
                wad_lumps[i].pad1 = br.ReadChar();
                wad_lumps[i].pad2 = br.ReadChar();
                wad_lumps[i].name = wad.W_CleanupName(br.ReadChars(16));
            }

            // Every lump's first eight bytes are read as width and height, but only TYP_QPIC lumps
            // become bitmaps.
            for (i = 0; i < wad_numlumps; i++)
            {
                qpic_t tmp = new qpic_t();
                ms.Position = wad_lumps[i].filepos;
                tmp.width = br.ReadInt32();
                tmp.height = br.ReadInt32();
                // After the 8 bytes of width and height, disksize bytes are taken as the pixel
                // data.
                tmp.data = br.ReadBytes(wad_lumps[i].disksize);

                if (wad_lumps[i].type == TYP_QPIC)
                {
                    wad_lumps[i].bitmap = QDraw.r_bitmapfromlmp(tmp.data, tmp.width, tmp.height, wad_lumps[i].name, false , true);
                }
            }

            br.Close();
            ms.Close();
        }

        /// <summary>
        /// Returns the first lump whose name contains name, so a short query can match a longer
        /// name. When nothing matches, it prints a message and returns a default entry with
        /// disksize 0.
        /// </summary>
        static lumpinfo_t W_GetLumpinfo(string name)
        {
            int i;
            
            for (i = 0; i < wad_numlumps; i++)
            {
                if (wad_lumps[i].name.Contains(name))
                    return wad_lumps[i];
            }
            Console.WriteLine("W_GetLumpinfo: " + name + " not found");
            lumpinfo_t er = new lumpinfo_t();
            return er;
        }

        /// <summary>
        /// Copies disksize bytes from gfx starting at the lump's filepos; a lump that is not found
        /// gives an empty array.
        /// </summary>
        public static byte[] W_GetLumpName(string name)
        {
            lumpinfo_t temp = W_GetLumpinfo(name);

            byte[] bytedata = new byte[temp.disksize];

            for (int i = 0; i < temp.disksize; i++)
                bytedata[i] = gfx[temp.filepos + i];
            
            return bytedata;
        }
    }
}
