using System;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Quake_Win32
{
    /// <summary>
    /// Converts palette-indexed .lmp images into Texture2D objects through an in-memory 24-bit BMP.
    /// host_basepal must be filled before any conversion runs.
    /// </summary>
    public class QDraw
    {
        /* An array in which each entry represents one RGB color of the Quake palette */
        public static Color[] host_basepal;
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        public static byte[] host_colormap;

        /** <summary>Parse 'cachepics' and produce a bitmap from the file.</summary>
         * <param name="path">A valid path to a .lmp file.</param>**/
        public static Texture2D Draw_CachePic(String path)
        {
            Texture2D returnvalue = null;

            // Throws if the file is missing. The empty-file branch only handles a file that exists
            // with zero length, and then the method returns null.
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            if (fs.Length == 0)
            {
                fs.Close();
                Console.WriteLine("Couldn't load " + path);
            }
            else
            {  
                byte[] buffer;
                qpic_t qpicbuffer = new qpic_t();

                // Reads the whole file in one call. The first 8 bytes are the width and height
                // header, and the rest is one palette index per pixel.
                buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);
                fs.Close();


                MemoryStream memorystream = new MemoryStream(buffer);
                BinaryReader binaryreader = new BinaryReader(memorystream);
                memorystream.Position = 0;

                qpicbuffer.width = binaryreader.ReadInt32();
                qpicbuffer.height = binaryreader.ReadInt32();

                // Everything after the 8-byte header is taken as pixel data, so a 16x16 picture
                // yields 256 bytes. Trailing bytes would shift the row indexing in
                // r_bitmapfromlmp.
                qpicbuffer.data = binaryreader.ReadBytes(buffer.Length - 8);

                // Pictures loaded here are never written to disk, and they always get the
                // color-key (alpha) treatment.
                returnvalue = r_bitmapfromlmp(qpicbuffer.data, qpicbuffer.width, qpicbuffer.height, path,false,true);

            }

            return returnvalue;
        }

        public static void dump_palette()
        {
            int bufferlength;
            Texture2D destination;
            // This is a 54-byte BMP header followed by 256 palette entries of 3 bytes each, laid
            // out as a 16x16 24-bit image with one pixel per palette entry. A 16-pixel row is 48
            // bytes, which is a multiple of 4, so no row padding is needed.
            bufferlength =  (256 * 3 + 54);
            byte[] palettebuffer = new byte[bufferlength];

            MemoryStream palettebufferstream = new MemoryStream(palettebuffer,true);
            BinaryWriter palettebufferwriter = new BinaryWriter(palettebufferstream);
            
            palettebufferwriter.Write((byte)0x42);
            palettebufferwriter.Write((byte)0x4D);
            // The file size field equals the whole buffer length, 822 bytes.
            palettebufferwriter.Write((int)(bufferlength));
            palettebufferwriter.Write((int)0);
            // Pixel data starts right after the 14-byte file header and the 40-byte info header.
            palettebufferwriter.Write((int)54);
            palettebufferwriter.Write((int)40);

            palettebufferwriter.Write((int)16);
            palettebufferwriter.Write((int)16);

            palettebufferwriter.Write((short)1);
            palettebufferwriter.Write((short)24);
            palettebufferwriter.Write((int)0);
            palettebufferwriter.Write((int)0);

            // Fills the last four info-header ints so that the header is exactly 40 bytes.
            palettebufferwriter.Write(new byte[16]);

            for (int i = 0; i < 256; i++)
            {
                // BMP stores each pixel as blue, green, red, so the channel order is reversed
                // here.
                palettebufferwriter.Write(host_basepal[i].B);
                palettebufferwriter.Write(host_basepal[i].G);
                palettebufferwriter.Write(host_basepal[i].R);
            }

            TextureCreationParameters tcp = TextureCreationParameters.Default;
            palettebufferstream.Position = 0;
            // The stream must be rewound to 0 after writing, or the loader would start reading at
            // the end of the data.
            destination = Texture2D.FromFile(Quake.proc.graphics.GraphicsDevice, palettebufferstream, tcp);

            string filepath = "d:\\palette.bmp";
            destination.Save(filepath, ImageFileFormat.Bmp);

            palettebufferwriter.Close();
            palettebufferstream.Close();
        }

        /** <summary>Quake's internal image format to .bmp converter.</summary>
         * <param name="buffer">The buffer containing the source image.</param>
         * <param name="width">The width of the source image.</param>
         * <param name="height">The height of the source image.</param>
         * <param name="name">The name of the source image.</param>
         * <param name="write">Write out a .tga of the source image. (See: path variable.)</param>
         * <remarks>Internally used to convert .lmp files used in Quake to Microsoft Bitmap -format.</remarks>**/
        public static Texture2D  r_bitmapfromlmp (byte[] buffer, int width, int height, string name, bool write, bool alpha)
        {
            Texture2D returnvalue;

            // Create a memory buffer for us to write bitmap to
            int bufferlength = ((buffer.Length * 3) + 54 + (height * 3));
            byte[] bitmapbuffer = new byte[bufferlength];

            // Open a memory stream to the buffer, and convert it to BinaryWriter
            MemoryStream memorystreamforbitmap = new MemoryStream(bitmapbuffer,true);
            BinaryWriter binarywriter = new BinaryWriter(memorystreamforbitmap);

            // Create a BITMAPFILEHEADER
            // 14 bytes long

            // BitmapType, two bytes of type byte
            binarywriter.Write((byte)0x42);
            binarywriter.Write((byte)0x4D);

            // bffsize, one int
            binarywriter.Write((Int32)bufferlength);
            
            // reserver4, two shorts
            binarywriter.Write((Int32)0);

            // Offset to data from start of file, one int

            binarywriter.Write((Int32)54);

            // Create a BITMAPINFOHEADER
            // 40 bytes long

            // Size of this header, one int
            binarywriter.Write((Int32)40);

            // Width of bitmap, one int
            binarywriter.Write((Int32)width);
            
            // Height of bitmap, one int
            binarywriter.Write((Int32)height);
            
            // Planes, one short
            binarywriter.Write((short)1);

            // bitsperpixel, one short
            binarywriter.Write((short)24);

            // compression, value 0, one int
            binarywriter.Write((Int32)0);

            // imagesize, value, one int
            binarywriter.Write((Int32)0);

            // Remaining header fields, left at zero
            binarywriter.Write(new byte[16]);

            // Write out the bitmap data as 24-bit bitmap.
            int total = 0;
            // BMP rows must be a multiple of 4 bytes long. A width of 5 gives 15 % 4 = 3, so pad =
            // 1. A width of 4 gives pad = 4, which is reset to 0.
            int pad = 4 - (width * 3) % 4;
            if (pad == 4)
            {
                pad = 0;
            }

            // BMP rows are stored bottom-up, so this walks the source rows from last to first.
            for (int i = height; i > 0; i--)
            {
                for (int j = 0; j < width; j++)
                {
                    // This is the row-major index into the source. Every byte must be a valid
                    // palette index below host_basepal.Length.
                    total = (i - 1) * width + j;
                    binarywriter.Write(host_basepal[buffer[total]].B);
                    binarywriter.Write(host_basepal[buffer[total]].G);
                    binarywriter.Write(host_basepal[buffer[total]].R);
                }

                for (int j = 1; j <= pad; j++)
                {
                    binarywriter.Write((byte)0);
                }
            }

            // We're done with writing, now we need to initialize the bitmap as Texture2D
            TextureCreationParameters tcp = TextureCreationParameters.Default;

            if (alpha == true)
            {
                // Pixels of this exact color become transparent when the texture is created.
                tcp.ColorKey = new Color(0x9f,0x5b,0x53);
                tcp.Format = SurfaceFormat.Rgba32;
            }

                // Rewinds so the texture loader reads the bitmap from its header.
                memorystreamforbitmap.Position = 0;

            returnvalue = Texture2D.FromFile(Quake.proc.graphics.GraphicsDevice, memorystreamforbitmap,tcp);
            returnvalue.Name = name;

            // Hack to help debugging Quake for .lmp that doesn't display properly,

            if (write == true)
            {
                // The output name comes straight from the name argument, so the name must be valid
                // as a file name.
                string path = "d:\\quake\\textures\\" + name + ".tga";

                returnvalue.Save(path, ImageFileFormat.Tga);
            }

            binarywriter.Close();
            memorystreamforbitmap.Close();

            return returnvalue;
        }
}

}
