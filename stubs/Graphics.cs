// Stand-in for the XNA Framework (Microsoft.Xna.Framework.Graphics): nothing is rendered. Textures
// decode and keep their pixels, effects know what their file declares, and with XNA_TRACE set each
// sprite and each primitive draw is written to standard output, as README.md describes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum PrimitiveType
    {
        TriangleList
    }

    public enum CullMode
    {
        CullCounterClockwiseFace
    }

    public enum TextureFilter
    {
        Anisotropic,
        GaussianQuad
    }

    public enum TextureAddressMode
    {
        Wrap
    }

    public enum SurfaceFormat
    {
        Rgba32,
        Luminance8
    }

    public enum ImageFileFormat
    {
        Bmp,
        Tga
    }

    public enum ResourceUsage
    {
        AutoGenerateMipMap
    }

    public enum ResourceManagementMode
    {
        Automatic
    }

    public enum SpriteBlendMode
    {
        AlphaBlend
    }

    public enum BufferUsage
    {
        WriteOnly
    }

    public enum VertexElementFormat
    {
        Vector2,
        Vector3
    }

    public enum VertexElementMethod
    {
        Default
    }

    public enum VertexElementUsage
    {
        Position,
        Normal,
        TextureCoordinate
    }

    public struct Viewport
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class RenderState
    {
        public CullMode CullMode { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
    }

    public class SamplerState
    {
        public TextureFilter MagFilter { get; set; }
        public TextureFilter MinFilter { get; set; }
        public int MaxAnisotropy { get; set; }
        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
    }

    public class VertexStream
    {
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
        }
    }

    public struct VertexElement
    {
        /// <summary>
        /// Every argument is dropped here, so a declaration built from these elements carries no
        /// layout, unlike XNA, which keeps stream, offset, format and usage.
        /// </summary>
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod,
                             VertexElementUsage elementUsage, byte usageIndex)
        {
        }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
        }
    }

    public class VertexBuffer
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage)
        {
        }

        /// <summary>
        /// The vertices are discarded, unlike XNA, which copies them into the buffer; a traced draw
        /// here shows only counts and effect parameters.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct
        {
        }
    }

    public struct VertexPositionColor
    {
    }

    public class GraphicsDevice
    {
        internal GraphicsDevice(int width, int height)
        {
            Viewport = new Viewport { Width = width, Height = height };
        }

        public Viewport Viewport { get; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public RenderState RenderState { get; } = new RenderState();
        public SamplerState[] SamplerStates { get; } = new SamplerState[] { new SamplerState() };
        public VertexStream[] Vertices { get; } = new VertexStream[] { new VertexStream() };

        public void Clear(Color color)
        {
        }

        /// <summary>
        /// Traces the draw with the texture, lightmap and fullbright of the effect whose pass is
        /// begun.
        /// </summary>
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            if (Game.tracing)
            {
                Effect effect = Effect.begun;
                Texture2D texture = (Texture2D)effect.Parameters["UserTexture"].value;
                Texture2D lightmap = (Texture2D)effect.Parameters["UserLightmap"].value;
                Console.WriteLine("DrawPrimitives " + primitiveType + " " + startVertex + " " + primitiveCount + " " + texture.Name + " " +
                                  (lightmap == null ? "none" : lightmap.Width + "x" + lightmap.Height) +
                                  " fullbright=" + effect.Parameters["fullbright"].value);
            }
        }
    }

    public struct TextureCreationParameters
    {
        /// <summary>
        /// Pixels of this colour become transparent; the default, transparent black, matches none.
        /// </summary>
        public Color ColorKey;
        public SurfaceFormat Format;

        public static TextureCreationParameters Default
        {
            get { return new TextureCreationParameters(); }
        }
    }

    public class Texture2D
    {
        /// <summary>
        /// Row by row from the top.
        /// </summary>
        private Color[] pixels;

        private Texture2D(int width, int height, int levelCount)
        {
            Width = width;
            Height = height;
            LevelCount = levelCount;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// A numberLevels of 0 asks for every level down to one pixel.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, ResourceUsage usage,
                         SurfaceFormat format, ResourceManagementMode resourceManagementMode)
            : this(width, height, numberLevels != 0 ? numberLevels : Math.ILogB(Math.Max(width, height)) + 1)
        {
        }

        public string Name { get; set; }
        public int Width { get; }
        public int Height { get; }
        public int LevelCount { get; }
        public int LevelOfDetail { get; set; }

        /// <summary>
        /// Decodes a 24-bit BMP: width and height from its header, rows bottom-up, each padded to
        /// four bytes.
        /// </summary>
        public static Texture2D FromFile(GraphicsDevice graphicsDevice, Stream textureStream, TextureCreationParameters creationParameters)
        {
            // Only an uncompressed 24-bit BMP is decoded, and the header's bit depth and
            // compression are not checked, whereas XNA's FromFile reads other image formats too;
            // the texture made here has one level.
            byte[] file = new BinaryReader(textureStream).ReadBytes((int)(textureStream.Length - textureStream.Position));
            int offset = BitConverter.ToInt32(file, 10);
            int width = BitConverter.ToInt32(file, 18);
            int height = BitConverter.ToInt32(file, 22);
            int stride = (width * 3 + 3) / 4 * 4;
            Texture2D texture = new Texture2D(width, height, 1);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int at = offset + (height - 1 - y) * stride + x * 3;
                    Color color = new Color(file[at + 2], file[at + 1], file[at]);
                    texture.pixels[y * width + x] = color.Equals(creationParameters.ColorKey) ? new Color() : color;
                }
            }

            return texture;
        }

        /// <summary>
        /// One luminance byte a pixel, kept as grey.
        /// </summary>
        public void SetData(byte[] data)
        {
            // Each byte becomes an opaque grey pixel whatever format the texture was created with,
            // and only the top level is kept, whereas XNA copies the data as raw texels of the
            // texture's format.
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = new Color(data[i], data[i], data[i]);
            }
        }

        /// <summary>
        /// Builds no levels here, unlike XNA, which fills the smaller levels from the top one.
        /// </summary>
        public void GenerateMipMaps(TextureFilter filterType)
        {
        }

        /// <summary>
        /// Writes the pixels uncompressed, 32 bits each, bottom row first.
        /// </summary>
        public void Save(string filename, ImageFileFormat format)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(filename)))
            {
                if (format == ImageFileFormat.Tga)
                {
                    writer.Write(new byte[] { 0, 0, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
                    writer.Write((short)Width);
                    writer.Write((short)Height);
                    writer.Write((short)0x0820);
                }
                else
                {
                    writer.Write(new byte[] { 0x42, 0x4D });
                    writer.Write(54 + pixels.Length * 4);
                    writer.Write(0);
                    writer.Write(54);
                    writer.Write(40);
                    writer.Write(Width);
                    writer.Write(Height);
                    writer.Write((short)1);
                    writer.Write((short)32);
                    writer.Write(new byte[24]);
                }

                for (int y = Height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        Color color = pixels[y * Width + x];
                        writer.Write(new byte[] { color.B, color.G, color.R, color.A });
                    }
                }
            }
        }
    }

    public class SpriteBatch
    {
        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
        }

        public void Begin()
        {
        }

        public void Begin(SpriteBlendMode blendMode)
        {
        }

        public void End()
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            Draw(texture, destinationRectangle, null, color);
        }

        /// <summary>
        /// Traces the destination, then the source rectangle: the whole texture where none is given.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            // Draw needs no Begin here and ignores the colour, unlike XNA, which throws
            // InvalidOperationException when Draw comes before Begin.
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }

            if (Game.tracing)
            {
                Rectangle source = sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
                Console.WriteLine("Draw " + texture.Name + " " + Trace(destinationRectangle) + " " + Trace(source));
            }
        }

        private static string Trace(Rectangle rectangle)
        {
            return rectangle.X + "," + rectangle.Y + "," + rectangle.Width + "," + rectangle.Height;
        }
    }

    public class EffectParameter
    {
        internal object value;

        public void SetValue(object value)
        {
            this.value = value;
        }
    }

    public class EffectPass
    {
        private Effect effect;

        internal EffectPass(Effect effect)
        {
            this.effect = effect;
        }

        public void Begin()
        {
            Effect.begun = effect;
        }

        public void End()
        {
            Effect.begun = null;
        }
    }

    public class EffectTechnique
    {
        public List<EffectPass> Passes { get; } = new List<EffectPass>();
    }

    /// <summary>
    /// Parameters or techniques by name; an unknown name gives null, as the framework does.
    /// </summary>
    public class EffectCollection<T> : Dictionary<string, T> where T : class
    {
        public new T this[string name]
        {
            get
            {
                T item;
                TryGetValue(name, out item);
                return item;
            }
        }
    }

    /// <summary>
    /// Knows the parameters, techniques and passes that its effect file declares.
    /// </summary>
    public class Effect
    {
        /// <summary>
        /// The effect whose pass is begun, which DrawPrimitives draws with.
        /// </summary>
        internal static Effect begun;

        /// <summary>
        /// Parameters are the declarations outside any braces ("type name" before ';', '=', ':' or
        /// '<'); techniques hold their passes.
        /// </summary>
        internal Effect(string source)
        {
            string code = Regex.Replace(source, @"//[^\n]*|/\*.*?\*/", "", RegexOptions.Singleline);
            StringBuilder outside = new StringBuilder();
            int depth = 0;

            foreach (char c in code)
            {
                if (c == '{')
                {
                    depth++;
                }
                else if (c == '}')
                {
                    depth--;
                    // Closing an outer block ends a statement, so "technique Main { pass P0 { } }"
                    // leaves "technique Main ;" and "sampler S = sampler_state { };" leaves
                    // "sampler S = sampler_state ;;", from which S becomes a parameter; a function
                    // gives none, as '(' follows its name.
                    outside.Append(depth == 0 ? ";" : "");
                }
                else if (depth == 0)
                {
                    outside.Append(c);
                }
            }

            foreach (string statement in outside.ToString().Split(';'))
            {
                Match declaration = Regex.Match(statement, @"^\s*(?:uniform\s+)?(\w+)\s+(\w+)\s*(?:[=:<]|$)");
                if (declaration.Success && declaration.Groups[1].Value != "struct" && declaration.Groups[1].Value != "technique")
                {
                    Parameters.Add(declaration.Groups[2].Value, new EffectParameter());
                }
            }

            foreach (Match technique in Regex.Matches(code, @"technique\s+(\w+)\s*\{((?:[^{}]|\{[^{}]*\})*)\}"))
            {
                EffectTechnique effectTechnique = new EffectTechnique();
                foreach (Match pass in Regex.Matches(technique.Groups[2].Value, @"pass\s+\w+"))
                {
                    // Passes are only counted in order and carry no names here, unlike XNA's pass
                    // collection, which can also be indexed by name.
                    effectTechnique.Passes.Add(new EffectPass(this));
                }

                Techniques.Add(technique.Groups[1].Value, effectTechnique);
                CurrentTechnique = CurrentTechnique ?? effectTechnique;
            }
        }

        public EffectCollection<EffectParameter> Parameters { get; } = new EffectCollection<EffectParameter>();
        public EffectCollection<EffectTechnique> Techniques { get; } = new EffectCollection<EffectTechnique>();
        public EffectTechnique CurrentTechnique { get; set; }

        /// <summary>
        /// Does nothing here; only EffectPass.Begin marks the effect that DrawPrimitives reads.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }
    }
}
