using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quake_Win32
{
    /// <summary>
    /// textures is indexed by the same number as the model's polygon collections in R_DrawWorld. It
    /// has 256 slots, and unset slots are null.
    /// </summary>
    class Texgen
    {
        private struct HEADER
        {
            public byte[] type; //bitmap type
            public int size; //bytes
            public short reserved1; //No use
            public short reserved2; //No use
            //start of the picture data
            public int offset;

        }

        private struct INFOHEADER
        {
            public int size;                         //structure size
            public int width;                       //width of the picture 
            public int height;                     //height of the picture
            public short planes;
            public short bits;
            public int compression;
            public int imagesize;
            public int xresolution;
            public int yresolution;
            public int ncolours;
            public int importantcolours;
        }

        public static Texture2D[] textures = new Texture2D[256];
        public static int numtextures = 0;
    }
}
