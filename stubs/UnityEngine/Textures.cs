// Part of the stand-in for the Unity engine: textures. Texture2D and RenderTexture hold real
// pixels in memory (row 0 at the bottom, as in the engine); Texture2D reads a render texture's
// pixels and encodes itself as a real PNG file (RGBA, 8 bits a channel).
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        internal Color[] pixels;

        public static RenderTexture active { get; set; }

        /// <summary>
        /// The depth argument is ignored here; Unity gives the render texture a depth buffer with
        /// that many bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        internal override Object Clone()
        {
            RenderTexture t = (RenderTexture)base.Clone();
            t.pixels = (Color[])pixels.Clone();
            return t;
        }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;
        private readonly bool noAlpha;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // RGB24 keeps no alpha: its pixels read back opaque.
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
            // The mipChain flag is ignored: this stub keeps a single level of pixels, whereas
            // Unity builds mipmaps when it is true.
            noAlpha = format == TextureFormat.RGB24;
        }

        private Color Stored(Color c)
        {
            if (noAlpha)
                c.a = 1f;
            return c;
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
                pixels[y * width + x] = Stored(color);
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = Stored(colors[i]);
        }

        // The content after a resize is undefined in the engine; here it is cleared.
        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        // Uploads to the graphics card in the engine; the pixels here are already the texture.
        public void Apply() { }

        // Copies the source rectangle of the active render texture to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            // With no active render texture, this stub leaves the pixels unchanged, whereas Unity
            // reads from the screen instead.
            if (rt == null)
                return;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    if (sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height)
                        SetPixel(destX + i, destY + j, rt.pixels[sy * rt.width + sx]);
                }
        }

        public byte[] EncodeToPNG()
        {
            byte[] raw = new byte[height * (1 + width * 4)];
            int k = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[k++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    raw[k++] = ToByte(c.r);
                    raw[k++] = ToByte(c.g);
                    raw[k++] = ToByte(c.b);
                    raw[k++] = ToByte(c.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
                zs.Write(raw, 0, raw.Length);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width);
            BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float v) { return (byte)Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255); }

        private static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] b = new byte[12 + data.Length];
            BigEndian(b, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
                b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            BigEndian(b, 8 + data.Length, ~crc);
            s.Write(b, 0, b.Length);
        }

        internal override Object Clone()
        {
            Texture2D t = (Texture2D)base.Clone();
            t.pixels = (Color[])pixels.Clone();
            return t;
        }
    }
}
