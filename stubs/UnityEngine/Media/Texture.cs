// Stand-in for Unity's Texture, Texture2D (a real pixel array) and RenderTexture; nothing is uploaded to a GPU.
namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9 }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        protected Texture() { }
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        byte[] m_Data;
        static Texture2D s_White, s_Black;

        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width; m_Height = height; format = textureFormat;
            m_Pixels = new Color[System.Math.Max(0, width * height)];
        }

        public TextureFormat format { get; private set; }
        public override int width { get => m_Width; set { } }
        public override int height { get => m_Height; set { } }

        public static Texture2D whiteTexture => s_White ??= Filled(Color.white);
        public static Texture2D blackTexture => s_Black ??= Filled(new Color(0f, 0f, 0f, 0f));
        static Texture2D Filled(Color c)
        {
            var t = new Texture2D(4, 4);
            for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = c;
            return t;
        }

        public bool Resize(int width, int height)
        {
            m_Width = width; m_Height = height; m_Pixels = new Color[width * height]; return true;
        }

        int Index(int x, int y)
        {
            x = Wrap(x, m_Width); y = Wrap(y, m_Height);
            return y * m_Width + x;
        }
        int Wrap(int v, int size) => wrapMode == TextureWrapMode.Repeat ? ((v % size) + size) % size : Mathf.Clamp(v, 0, size - 1);

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }
        public Color GetPixel(int x, int y) => m_Pixels.Length == 0 ? new Color(0f, 0f, 0f, 0f) : m_Pixels[Index(x, y)];
        public Color GetPixelBilinear(float u, float v) => GetPixel(Mathf.FloorToInt(u * m_Width), Mathf.FloorToInt(v * m_Height));

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var a = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) a[j * blockWidth + i] = GetPixel(x + i, y + j);
            return a;
        }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_Pixels.Length) throw new UnityException("SetPixels called with invalid number of pixels in the array");
            m_Pixels = (Color[])colors.Clone();
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public Color32[] GetPixels32()
        {
            var a = new Color32[m_Pixels.Length];
            for (int i = 0; i < a.Length; i++) a[i] = m_Pixels[i];
            return a;
        }
        public void SetPixels32(Color32[] colors)
        {
            var a = new Color[colors.Length];
            for (int i = 0; i < a.Length; i++) a[i] = colors[i];
            SetPixels(a);
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        // Keeps the bytes; a PNG's size is read from its header, other encodings keep the current size.
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            m_Data = (byte[])data.Clone();
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                if (w > 0 && h > 0 && (long)w * h < 1 << 26) Resize(w, h);
            }
            return true;
        }

        // RGBA32/ARGB32/RGB24 raw bytes become pixels; other formats are kept as bytes only.
        public void LoadRawTextureData(byte[] data)
        {
            m_Data = (byte[])data.Clone();
            int bpp = format == TextureFormat.RGB24 ? 3 : (format == TextureFormat.RGBA32 || format == TextureFormat.ARGB32 || format == TextureFormat.BGRA32) ? 4 : 0;
            if (bpp == 0) return;
            if (data.Length < m_Pixels.Length * bpp) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                int o = i * bpp;
                byte r = data[o], g = data[o + 1], b = data[o + 2], a = bpp == 4 ? data[o + 3] : (byte)255;
                if (format == TextureFormat.ARGB32) { a = data[o]; r = data[o + 1]; g = data[o + 2]; b = data[o + 3]; }
                else if (format == TextureFormat.BGRA32) { b = data[o]; r = data[o + 2]; }
                m_Pixels[i] = new Color32(r, g, b, a);
            }
        }

        public byte[] GetRawTextureData()
        {
            var bytes = new byte[m_Pixels.Length * 4];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                Color32 c = m_Pixels[i];
                bytes[i * 4] = c.r; bytes[i * 4 + 1] = c.g; bytes[i * 4 + 2] = c.b; bytes[i * 4 + 3] = c.a;
            }
            return bytes;
        }

        // Not a real PNG/JPG encoder: returns the loaded bytes if any, else the raw RGBA32 pixels.
        public byte[] EncodeToPNG() => m_Data != null ? (byte[])m_Data.Clone() : GetRawTextureData();
        public byte[] EncodeToJPG() => EncodeToPNG();
        public byte[] EncodeToJPG(int quality) => EncodeToPNG();
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format;
        }
        internal RenderTexture() : this(256, 256, 24) { }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool IsCreated() => created;
        bool created;
        public bool Create() { created = true; return true; }
        public void Release() => created = false;
    }
}
