/*
 * Turns a one-byte-per-pixel buffer into a mipmapped Luminance8 texture. r_BuildLightmap creates
 * the texture at the requested size; if the texture reports other dimensions, ResampleTexture
 * stretches the buffer to fit before upload. When asked, the result is also saved as a bitmap.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Quake_Win32
{
    class r_light
    {
        /// <summary>
        /// Nearest-neighbour scaling: each output pixel takes the input pixel at the same
        /// fractional position, truncated. Example: outwidth 8, inwidth 5, j 3 gives 37.5 percent
        /// and targetX (int)1.875 = 1. _out must hold outwidth×outheight bytes.
        /// </summary>
        static byte[] ResampleTexture(byte[] _in, int inwidth, int inheight, byte[] _out, int outwidth, int outheight)
        {
            int i, j;
            float flerpx, flerpy;
            int targetX, targetY;
            int _index = 0;

            for (i = 0; i < outheight; i++)
            {
                for (j = 0; j < outwidth; )
                {
                    //get percentage
                    flerpx = 100.0f * (j / (float)outwidth);
                    flerpy = 100.0f * (i / (float)outheight);

                    targetX = (int)(flerpx * (inwidth / 100.0f));
                    targetY = (int)(flerpy * (inheight / 100.0f));

                    _out[_index] = _in[targetY * inwidth + targetX];


                    j++;
                    _index++;
                }
            }
            return _out;
        }

        /// <summary>
        /// Returns the smallest power of two not below value, so 17 gives 32 and any value of 1 or
        /// less gives 1.
        /// </summary>
        static int MakePowerOfTwo(int value)
        {
            int result = 1;
            for (; result < value; result *= 2)
                ;
            return result;
        }

        static public Texture2D r_BuildLightmap(byte[] buffer, int width, int height, string name, bool write)
        {
            Texture2D texture = new Texture2D(Quake.proc.graphics.GraphicsDevice, width, height, 0, ResourceUsage.AutoGenerateMipMap, SurfaceFormat.Luminance8, ResourceManagementMode.Automatic);

            //resample image into new buffer, fill with padded data
            byte[] resampledBuffer = buffer;
            if (texture.Width != width || texture.Height != height)
            {
                resampledBuffer = new byte[texture.Width * texture.Height];
                ResampleTexture(buffer, width, height, resampledBuffer, texture.Width, texture.Height);
            }

            texture.SetData(resampledBuffer);
            texture.GenerateMipMaps(TextureFilter.GaussianQuad);
            //setting this value ensures that first mipmap uppload does not occur during draw.
            texture.LevelOfDetail = texture.LevelCount;
            if (write)
            {
                string path = @"d:\quake\lightmaps\" + name + ".bmp";
                texture.Save(path, ImageFileFormat.Bmp);
            }

            return texture;
        }
    }
}
