/*
 * Abstract base for a vertical-list row whose subclasses supply the stepping, arrow and selection
 * behaviour. The enabled, selectable and visible queries are answered by the bound data item
 * through explicit interface members, so they are reachable only through an interface reference.
 * The attach point is always null, and interaction finishes at once unless a subclass overrides
 * OnInteracted.
 */
using System.Collections;


namespace DORNEMEX.UI.Elements.MachElements
{
    public abstract class AMachVListSwitchable : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable, IMachVListControlDisplayable
    {
        protected IMachMenuButtonDisplayable m_data;
        public abstract IEnumerator Increment(bool is_at_edge);
        public abstract IEnumerator Decrement(bool is_at_edge);
        public abstract void InitVisuals(bool is_at_low_edge, bool is_at_high_edge, DORNEMEXAnimationSystem anim_system);
        public abstract void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge);
        public abstract void SetEnabled(bool enable);
        public abstract void SetData(IMachMenuButtonDisplayable data);
        public abstract void OnSelected();
        public abstract void OnDeselected();
        bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled() { return m_data.IsEnabled(); }
        bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable() { return m_data.IsSelectable(); }
        bool IMachListable<IMachMenuButtonDisplayable>.IsVisible() { return m_data.IsVisible(); }
        public virtual void SetTitle(string title) { }
        UnityEngine.GameObject IMachVListControlDisplayable.GetAttachPoint() { return null; }

        public virtual IEnumerator OnInteracted()
        {
            yield break;
        }
    }
}
