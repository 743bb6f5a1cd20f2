/*
 * An overlay whose behaviour is a delegate. It holds a name and a visual list, given directly or
 * taken from a package. Each Update calls the delegate and switches to whatever overlay it
 * returns; a null delegate or a null result keeps this overlay current.
 */
namespace Overlay
{
    using System.Collections.Generic;

    public class GenericOverlay : IOverlay
    {
        private string m_name;

        private IEnumerable<IVisual> m_vis;

        private UpdateFunc m_update;

        string IOverlay.GetName()
        {
            return m_name;
        }

        IEnumerator<IVisual> IOverlay.GetVisuals()
        {
            // Each call starts a new enumeration of the stored list.
            return m_vis.GetEnumerator();
        }

        public GenericOverlay(string name, IEnumerable<IVisual> vis_list, UpdateFunc f)
        {
            m_name = name;
            m_vis = vis_list;
            m_update = f;
        }

        public GenericOverlay(IVisualPackage package, UpdateFunc f)
            : this(package.GetName(), package.GetVisuals(), f)
        {
        }
        IOverlay IOverlay.Update(OverlayMessage k)
        {
            if (m_update != null)
            {
                IOverlay overlay = m_update(k);
                if (overlay != null)
                {
                    return overlay;
                }
            }
            return this;
        }

        bool IOverlay.ShouldReactivate()
        {
            return false;
        }
    }
}
