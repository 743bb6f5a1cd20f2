// Stand-in for the engine's RenderTexture: a render target described by its descriptor; nothing is
// ever drawn into it. Temporary targets are pooled by descriptor as the engine does.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat) : this()
        {
            this.width = width;
            this.height = height;
            this.colorFormat = colorFormat;
            dimension = TextureDimension.Tex2D;
            volumeDepth = 1;
            msaaSamples = 1;
            autoGenerateMips = true;
        }

        public int width { get; set; }
        public int height { get; set; }
        public RenderTextureFormat colorFormat { get; set; }
        public int depthBufferBits { get; set; }
        public TextureDimension dimension { get; set; }
        public int volumeDepth { get; set; }
        public int msaaSamples { get; set; }
        public bool sRGB { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }
        public bool enableRandomWrite { get; set; }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_pool = new List<RenderTexture>();

        RenderTextureDescriptor m_descriptor;
        bool m_created;

        public RenderTexture(RenderTextureDescriptor desc)
        {
            m_descriptor = desc;
            m_width = desc.width;
            m_height = desc.height;
        }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// Only sets a flag and always reports success. Unlike the engine, no device memory is
        /// allocated, so creation here never fails.
        /// </summary>
        public bool Create()
        {
            m_created = true;
            return true;
        }

        public bool IsCreated() => m_created;

        public void Release()
        {
            m_created = false;
        }

        public static RenderTexture GetTemporary(RenderTextureDescriptor desc)
        {
            for (int i = 0; i < s_pool.Count; i++)
            {
                RenderTexture rt = s_pool[i];
                if (rt != null && rt.m_descriptor.Equals(desc))
                {
                    s_pool.RemoveAt(i);
                    return rt;
                }
            }
            RenderTexture created = new RenderTexture(desc);
            created.Create();
            return created;
        }

        /// <summary>
        /// A returned target stays in the pool for good, whereas the engine frees a pooled
        /// temporary that goes unused for a few frames.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_pool.Contains(temp))
                s_pool.Add(temp);
        }
    }
}
