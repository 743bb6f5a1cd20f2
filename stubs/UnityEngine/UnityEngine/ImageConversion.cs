// Stand-in for the engine's ImageConversion: PNG files to and from Texture2D pixels (8-bit
// non-interlaced PNG is read; other images are refused, as the engine refuses data it can't read).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class ImageConversion
    {
        static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] s_crcTable;

        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            return LoadImage(tex, data, false);
        }

        /// <summary>
        /// Unity's markNonReadable drops the CPU copy of the pixels so they can no longer be read
        /// back; this stub ignores the flag and always stores the decoded pixels on the texture.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null || data == null)
                return false;
            Color32[] pixels;
            int width, height;
            try
            {
                if (!DecodePng(data, out width, out height, out pixels))
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
            tex.SetDecoded(width, height, pixels);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            Color32[] pixels = tex.GetPixels32();
            int w = tex.width;
            int h = tex.height;
            byte[] raw = new byte[(w * 4 + 1) * h];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    raw[o++] = c.r;
                    raw[o++] = c.g;
                    raw[o++] = c.b;
                    raw[o++] = c.a;
                }
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
                z.Write(raw, 0, raw.Length);

            MemoryStream png = new MemoryStream();
            png.Write(s_signature, 0, s_signature.Length);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)w);
            WriteBigEndian(header, 4, (uint)h);
            header[8] = 8;
            // Colour type 6 gives every file an alpha channel, whatever the texture's format;
            // Unity leaves alpha out for an RGB24 texture.
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteBigEndian(byte[] b, int o, uint v)
        {
            b[o] = (byte)(v >> 24);
            b[o + 1] = (byte)(v >> 16);
            b[o + 2] = (byte)(v >> 8);
            b[o + 3] = (byte)v;
        }

        static uint ReadBigEndian(byte[] b, int o)
        {
            return (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteBigEndian(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
                body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            byte[] crc = new byte[4];
            WriteBigEndian(crc, 0, Crc32(body));
            s.Write(crc, 0, 4);
        }

        static uint Crc32(byte[] data)
        {
            if (s_crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                s_crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in data)
                crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        static bool DecodePng(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data.Length < 8)
                return false;
            for (int i = 0; i < 8; i++)
            {
                if (data[i] != s_signature[i])
                    return false;
            }
            int colorType = 0, bitDepth = 0, interlace = 0;
            byte[] palette = null;
            byte[] paletteAlpha = null;
            MemoryStream idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int len = (int)ReadBigEndian(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (type == "IHDR")
                {
                    width = (int)ReadBigEndian(data, body);
                    height = (int)ReadBigEndian(data, body + 4);
                    bitDepth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "PLTE")
                {
                    palette = new byte[len];
                    Array.Copy(data, body, palette, 0, len);
                }
                else if (type == "tRNS")
                {
                    paletteAlpha = new byte[len];
                    Array.Copy(data, body, paletteAlpha, 0, len);
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, body, len);
                }
                else if (type == "IEND")
                {
                    break;
                }
                pos = body + len + 4;
            }
            if (width <= 0 || height <= 0 || bitDepth != 8 || interlace != 0)
                return false;
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            if (colorType == 3 && palette == null)
                return false;

            int stride = width * channels;
            byte[] raw = new byte[(stride + 1) * height];
            idat.Position = 0;
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                int read = 0;
                while (read < raw.Length)
                {
                    int n = z.Read(raw, read, raw.Length - read);
                    if (n <= 0)
                        return false;
                    read += n;
                }
            }

            byte[] prev = new byte[stride];
            byte[] line = new byte[stride];
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int rowStart = y * (stride + 1);
                int filter = raw[rowStart];
                for (int i = 0; i < stride; i++)
                {
                    int x = raw[rowStart + 1 + i];
                    int a = i >= channels ? line[i - channels] : 0;
                    int b = prev[i];
                    int c = i >= channels ? prev[i - channels] : 0;
                    switch (filter)
                    {
                        case 1: x += a; break;
                        case 2: x += b; break;
                        case 3: x += (a + b) / 2; break;
                        case 4:
                            int p = a + b - c;
                            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                            x += (pa <= pb && pa <= pc) ? a : (pb <= pc ? b : c);
                            break;
                    }
                    line[i] = (byte)x;
                }
                int row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    int i = x * channels;
                    Color32 col;
                    switch (colorType)
                    {
                        case 0: col = new Color32(line[i], line[i], line[i], 255); break;
                        case 2: col = new Color32(line[i], line[i + 1], line[i + 2], 255); break;
                        case 3:
                            int e = line[i];
                            byte alpha = paletteAlpha != null && e < paletteAlpha.Length ? paletteAlpha[e] : (byte)255;
                            col = new Color32(palette[e * 3], palette[e * 3 + 1], palette[e * 3 + 2], alpha);
                            break;
                        case 4: col = new Color32(line[i], line[i], line[i], line[i + 1]); break;
                        default: col = new Color32(line[i], line[i + 1], line[i + 2], line[i + 3]); break;
                    }
                    pixels[row + x] = col;
                }
                byte[] t = prev;
                prev = line;
                line = t;
            }
            return true;
        }
    }
}
