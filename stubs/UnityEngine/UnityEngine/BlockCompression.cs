// Stand-in helper for the engine's texture compression: encodes 4x4 pixel blocks as DXT1 colour
// blocks and DXT5 alpha blocks, with the end points taken from the block's bounds.
using System;

namespace UnityEngine
{
    internal static class BlockCompression
    {
        static ushort To565(int r, int g, int b)
        {
            return (ushort)(((r >> 3) << 11) | ((g >> 2) << 5) | (b >> 3));
        }

        static void From565(ushort c, out int r, out int g, out int b)
        {
            r = ((c >> 11) & 31) * 255 / 31;
            g = ((c >> 5) & 63) * 255 / 63;
            b = (c & 31) * 255 / 31;
        }

        public static void EncodeColor(Color32[] block, byte[] dst, int offset)
        {
            int minR = 255, minG = 255, minB = 255, maxR = 0, maxG = 0, maxB = 0;
            foreach (Color32 c in block)
            {
                minR = Math.Min(minR, c.r);
                minG = Math.Min(minG, c.g);
                minB = Math.Min(minB, c.b);
                maxR = Math.Max(maxR, c.r);
                maxG = Math.Max(maxG, c.g);
                maxB = Math.Max(maxB, c.b);
            }
            ushort c0 = To565(maxR, maxG, maxB);
            ushort c1 = To565(minR, minG, minB);
            if (c0 < c1)
            {
                ushort t = c0;
                c0 = c1;
                c1 = t;
            }
            uint indices = 0;
            if (c0 != c1)
            {
                int[,] palette = new int[4, 3];
                From565(c0, out palette[0, 0], out palette[0, 1], out palette[0, 2]);
                From565(c1, out palette[1, 0], out palette[1, 1], out palette[1, 2]);
                for (int ch = 0; ch < 3; ch++)
                {
                    palette[2, ch] = (2 * palette[0, ch] + palette[1, ch]) / 3;
                    palette[3, ch] = (palette[0, ch] + 2 * palette[1, ch]) / 3;
                }
                for (int k = 0; k < 16; k++)
                {
                    int best = 0;
                    int bestDist = int.MaxValue;
                    for (int p = 0; p < 4; p++)
                    {
                        int dr = block[k].r - palette[p, 0];
                        int dg = block[k].g - palette[p, 1];
                        int db = block[k].b - palette[p, 2];
                        int dist = dr * dr + dg * dg + db * db;
                        if (dist < bestDist)
                        {
                            bestDist = dist;
                            best = p;
                        }
                    }
                    indices |= (uint)best << (k * 2);
                }
            }
            dst[offset] = (byte)c0;
            dst[offset + 1] = (byte)(c0 >> 8);
            dst[offset + 2] = (byte)c1;
            dst[offset + 3] = (byte)(c1 >> 8);
            dst[offset + 4] = (byte)indices;
            dst[offset + 5] = (byte)(indices >> 8);
            dst[offset + 6] = (byte)(indices >> 16);
            dst[offset + 7] = (byte)(indices >> 24);
        }

        public static void EncodeAlpha(Color32[] block, byte[] dst, int offset)
        {
            int a0 = 0, a1 = 255;
            foreach (Color32 c in block)
            {
                a0 = Math.Max(a0, c.a);
                a1 = Math.Min(a1, c.a);
            }
            ulong indices = 0;
            if (a0 != a1)
            {
                int[] palette = new int[8];
                palette[0] = a0;
                palette[1] = a1;
                for (int i = 1; i < 7; i++)
                    palette[i + 1] = ((7 - i) * a0 + i * a1) / 7;
                for (int k = 0; k < 16; k++)
                {
                    int best = 0;
                    int bestDist = int.MaxValue;
                    for (int p = 0; p < 8; p++)
                    {
                        int dist = Math.Abs(block[k].a - palette[p]);
                        if (dist < bestDist)
                        {
                            bestDist = dist;
                            best = p;
                        }
                    }
                    indices |= (ulong)best << (k * 3);
                }
            }
            dst[offset] = (byte)a0;
            dst[offset + 1] = (byte)a1;
            for (int i = 0; i < 6; i++)
                dst[offset + 2 + i] = (byte)(indices >> (i * 8));
        }
    }
}
