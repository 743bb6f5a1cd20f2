// Stand-in for the engine's Texture: the base of the texture stand-ins; it keeps a size and the
// sampling settings the game gives it. Nothing is uploaded to a device.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat
    }

    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        public virtual int width => m_width;

        public virtual int height => m_height;

        public TextureWrapMode wrapMode { get; set; }

        // Nothing is uploaded to a device, so there is no native texture.
        public System.IntPtr GetNativeTexturePtr() => System.IntPtr.Zero;
    }
}
