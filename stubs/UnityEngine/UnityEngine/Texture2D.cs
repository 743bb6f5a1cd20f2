// Stand-in for the engine's Texture2D: the pixels live in memory as the raw bytes of the texture's
// format, with the whole mip chain, as the engine lays them out; nothing is uploaded to a device.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        DXT1 = 10,
        DXT5 = 12
    }

    public class Texture2D : Texture
    {
        static Texture2D s_black;

        TextureFormat m_format;
        bool m_mipChain;
        int m_mipCount;
        byte[] m_data;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_format = textureFormat;
            m_mipChain = mipChain;
            Resize(width, height);
        }

        // The engine's own black texture: transparent black, 4 by 4.
        public static Texture2D blackTexture
        {
            get
            {
                if (s_black == null)
                {
                    s_black = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                    s_black.name = "UnityBlack";
                }
                return s_black;
            }
        }

        internal void Resize(int width, int height)
        {
            m_width = Math.Max(1, width);
            m_height = Math.Max(1, height);
            m_mipCount = 1;
            if (m_mipChain)
            {
                for (int size = Math.Max(m_width, m_height); size > 1; size >>= 1)
                    m_mipCount++;
            }
            m_data = new byte[DataSize(m_format)];
        }

        int MipWidth(int mip) => Math.Max(1, m_width >> mip);

        int MipHeight(int mip) => Math.Max(1, m_height >> mip);

        static bool IsCompressed(TextureFormat f) => f == TextureFormat.DXT1 || f == TextureFormat.DXT5;

        static int BytesPerPixel(TextureFormat f) => f == TextureFormat.RGB24 ? 3 : 4;

        int MipSize(TextureFormat f, int mip)
        {
            int w = MipWidth(mip);
            int h = MipHeight(mip);
            if (IsCompressed(f))
                return ((w + 3) / 4) * ((h + 3) / 4) * (f == TextureFormat.DXT1 ? 8 : 16);
            return w * h * BytesPerPixel(f);
        }

        int MipOffset(TextureFormat f, int mip)
        {
            int offset = 0;
            for (int i = 0; i < mip; i++)
                offset += MipSize(f, i);
            return offset;
        }

        int DataSize(TextureFormat f) => MipOffset(f, m_mipCount);

        void CheckReadable()
        {
            if (IsCompressed(m_format))
                throw new InvalidOperationException($"Texture '{name}' is in compressed format {m_format}; its pixels cannot be read or written.");
        }

        Color32 ReadPixel(int offset)
        {
            switch (m_format)
            {
                case TextureFormat.RGB24:
                    return new Color32(m_data[offset], m_data[offset + 1], m_data[offset + 2], 255);
                case TextureFormat.ARGB32:
                    return new Color32(m_data[offset + 1], m_data[offset + 2], m_data[offset + 3], m_data[offset]);
                default:
                    return new Color32(m_data[offset], m_data[offset + 1], m_data[offset + 2], m_data[offset + 3]);
            }
        }

        void WritePixel(int offset, Color32 c)
        {
            switch (m_format)
            {
                case TextureFormat.RGB24:
                    m_data[offset] = c.r;
                    m_data[offset + 1] = c.g;
                    m_data[offset + 2] = c.b;
                    break;
                case TextureFormat.ARGB32:
                    m_data[offset] = c.a;
                    m_data[offset + 1] = c.r;
                    m_data[offset + 2] = c.g;
                    m_data[offset + 3] = c.b;
                    break;
                default:
                    m_data[offset] = c.r;
                    m_data[offset + 1] = c.g;
                    m_data[offset + 2] = c.b;
                    m_data[offset + 3] = c.a;
                    break;
            }
        }

        public void SetPixel(int x, int y, Color color)
        {
            CheckReadable();
            if (x < 0 || y < 0 || x >= m_width || y >= m_height)
                return;
            WritePixel((y * m_width + x) * BytesPerPixel(m_format), color);
        }

        public void SetPixels(Color[] colors)
        {
            CheckReadable();
            if (colors == null || colors.Length != m_width * m_height)
                throw new ArgumentException("Array size must be width * height.");
            int bpp = BytesPerPixel(m_format);
            for (int i = 0; i < colors.Length; i++)
                WritePixel(i * bpp, colors[i]);
        }

        public void SetPixels32(Color32[] colors)
        {
            CheckReadable();
            if (colors == null || colors.Length != m_width * m_height)
                throw new ArgumentException("Array size must be width * height.");
            int bpp = BytesPerPixel(m_format);
            for (int i = 0; i < colors.Length; i++)
                WritePixel(i * bpp, colors[i]);
        }

        public Color32[] GetPixels32()
        {
            CheckReadable();
            int bpp = BytesPerPixel(m_format);
            Color32[] result = new Color32[m_width * m_height];
            for (int i = 0; i < result.Length; i++)
                result[i] = ReadPixel(i * bpp);
            return result;
        }

        // Reads from RenderTexture.active. Nothing is ever drawn into a render target here, so
        // the region read is transparent black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            CheckReadable();
            int w = (int)source.width;
            int h = (int)source.height;
            Color32 empty = new Color32(0, 0, 0, 0);
            for (int y = destY; y < destY + h && y < m_height; y++)
            {
                for (int x = destX; x < destX + w && x < m_width; x++)
                {
                    if (x >= 0 && y >= 0)
                        WritePixel((y * m_width + x) * BytesPerPixel(m_format), empty);
                }
            }
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            // makeNoLongerReadable is ignored, so pixels stay readable after Apply. The engine
            // instead drops its memory copy, after which reads and writes fail.
            if (!updateMipmaps || IsCompressed(m_format))
                return;
            int bpp = BytesPerPixel(m_format);
            for (int mip = 1; mip < m_mipCount; mip++)
            {
                int src = MipOffset(m_format, mip - 1);
                int dst = MipOffset(m_format, mip);
                int sw = MipWidth(mip - 1);
                int sh = MipHeight(mip - 1);
                int w = MipWidth(mip);
                int h = MipHeight(mip);
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        int r = 0, g = 0, b = 0, a = 0;
                        for (int k = 0; k < 4; k++)
                        {
                            int sx = Math.Min(x * 2 + (k & 1), sw - 1);
                            int sy = Math.Min(y * 2 + (k >> 1), sh - 1);
                            Color32 c = ReadPixel(src + (sy * sw + sx) * bpp);
                            r += c.r;
                            g += c.g;
                            b += c.b;
                            a += c.a;
                        }
                        WritePixel(dst + (y * w + x) * bpp, new Color32((byte)(r / 4), (byte)(g / 4), (byte)(b / 4), (byte)(a / 4)));
                    }
                }
            }
        }

        public byte[] GetRawTextureData()
        {
            return (byte[])m_data.Clone();
        }

        public void LoadRawTextureData(byte[] data)
        {
            if (data == null || data.Length < m_data.Length)
                throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            Array.Copy(data, m_data, m_data.Length);
        }

        // As the engine does: RGB24 becomes DXT1 and the formats with alpha become DXT5, every mip
        // level encoded as 4x4 blocks.
        public void Compress(bool highQuality)
        {
            // highQuality is ignored and the same encoding is always used, whereas the engine
            // picks a slower, higher-quality compressor when it is true.
            if (IsCompressed(m_format))
                return;
            TextureFormat target = m_format == TextureFormat.RGB24 ? TextureFormat.DXT1 : TextureFormat.DXT5;
            byte[] packed = new byte[DataSize(target)];
            Color32[] block = new Color32[16];
            int bpp = BytesPerPixel(m_format);
            for (int mip = 0; mip < m_mipCount; mip++)
            {
                int src = MipOffset(m_format, mip);
                int dst = MipOffset(target, mip);
                int w = MipWidth(mip);
                int h = MipHeight(mip);
                for (int by = 0; by < h; by += 4)
                {
                    for (int bx = 0; bx < w; bx += 4)
                    {
                        for (int k = 0; k < 16; k++)
                        {
                            int x = Math.Min(bx + (k & 3), w - 1);
                            int y = Math.Min(by + (k >> 2), h - 1);
                            block[k] = ReadPixel(src + (y * w + x) * bpp);
                        }
                        if (target == TextureFormat.DXT5)
                        {
                            BlockCompression.EncodeAlpha(block, packed, dst);
                            dst += 8;
                        }
                        BlockCompression.EncodeColor(block, packed, dst);
                        dst += 8;
                    }
                }
            }
            m_format = target;
            m_data = packed;
        }

        internal void SetDecoded(int width, int height, Color32[] pixels)
        {
            if (IsCompressed(m_format))
                m_format = TextureFormat.RGBA32;
            Resize(width, height);
            SetPixels32(pixels);
            Apply();
        }
    }
}
