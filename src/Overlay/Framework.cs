/*
 * Holds the overlay library and the visual manager for the overlay system. Global exposes the most
 * recently constructed instance, and overlays use it to reach the visual manager. Global is null
 * before the first construction and after Destroy, which clears it whichever instance calls it.
 */
namespace Overlay
{
    public class Framework
    {
        private static Framework g_global;
        private IOverlayLibrary m_overlay_lib;
        private IVisualManager m_visual_mgr;

        public IOverlayLibrary GetOverlayLibrary()
        {
            return m_overlay_lib;
        }

        public IVisualManager GetVisualManager()
        {
            return m_visual_mgr;
        }

        public Framework(IOverlayLibrary ol, IVisualManager vm)
        {
            m_overlay_lib = ol;
            m_visual_mgr = vm;
            g_global = this;
        }

        public void Destroy()
        {
            g_global = null;
        }

        public static Framework Global()
        {
            return g_global;
        }
    }
}
