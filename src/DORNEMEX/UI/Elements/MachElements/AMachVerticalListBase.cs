/*
 * Abstract base for vertical-list rows that, unlike the switchable variant, makes subclasses
 * supply the attach point and the interaction coroutine. The enabled, selectable and visible
 * queries are public virtual members that forward to the bound data, so m_data must be set before
 * they are asked.
 */
using UnityEngine;

using System.Collections;

namespace DORNEMEX.UI.Elements.MachElements
{
    public abstract class AMachVerticalListBase : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable, IMachVListControlDisplayable
    {
        protected IMachMenuButtonDisplayable m_data;

        public abstract void SetData(IMachMenuButtonDisplayable data);

        public abstract void OnSelected();
        public abstract void OnDeselected();
        public abstract IEnumerator OnInteracted();

        public abstract IEnumerator Increment(bool is_at_edge);
        public abstract IEnumerator Decrement(bool is_at_edge);

        public abstract void InitVisuals(bool is_at_low_edge, bool is_at_high_edge, DORNEMEXAnimationSystem anim_system);
        public abstract void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge);

        public abstract void SetEnabled(bool enable);

        public abstract GameObject GetAttachPoint();

        public virtual bool IsEnabled() { return m_data.IsEnabled(); }
        public virtual bool IsSelectable() { return m_data.IsSelectable(); }
        public virtual bool IsVisible() { return m_data.IsVisible(); }
        /// <summary>
        /// Rows are not blank lines unless a subclass overrides this.
        /// </summary>
        public virtual bool IsBlankLine() { return false; }
        public virtual void SetTitle(string title ) { }
    }
}
