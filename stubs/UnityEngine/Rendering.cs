// Stand-in for Unity's rendering types. Not a renderer: materials keep their values, nothing is drawn, and a
// screen capture is a blank texture of the screen's size.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always true here, while Unity reports whether the current graphics hardware can run the
        /// shader.
        /// </summary>
        public bool isSupported => true;
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool m_Own;

        public Material[] materials { get => m_Materials; set { m_Materials = value; m_Own = false; } }

        /// <summary>Gives this renderer its own copy of its first material.</summary>
        public Material material
        {
            get
            {
                if (!m_Own)
                {
                    m_Materials = m_Materials.Length == 0 ? new[] { new Material((Shader)null) } : m_Materials.Select(m => m ? new Material(m) : m).ToArray();
                    m_Own = true;
                }
                return m_Materials[0];
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Texture2D : Object
    {
        readonly Color[] m_Pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color[width * height]; }
        public int width { get; }
        public int height { get; }
        /// <summary>
        /// Does nothing here, while Unity uploads the pixel data to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>An 8-bit RGBA PNG of the texture, bottom row last.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            var row = new byte[width * 4 + 1];
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color c = m_Pixels[y * width + x];
                        row[1 + x * 4] = Byte(c.r); row[2 + x * 4] = Byte(c.g); row[3 + x * 4] = Byte(c.b); row[4 + x * 4] = Byte(c.a);
                    }
                    z.Write(row);
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            header.Write(BigEndian(width)); header.Write(BigEndian(height)); header.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte Byte(float f) => (byte)Math.Round(Math.Clamp(f, 0, 1) * 255);

        static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            s.Write(BigEndian(data.Length));
            s.Write(body);
            s.Write(BigEndian((int)~crc));
        }
    }

    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
    }
}
