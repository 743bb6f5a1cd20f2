using System.Collections;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// The visual side of a row whose value is stepped left and right.
    /// </summary>
    public interface IMachVListControlDisplayable
    {
        IEnumerator Increment(bool is_at_edge);
        IEnumerator Decrement(bool is_at_edge);
        void InitVisuals(bool is_at_low_edge, bool is_at_high_edge, DORNEMEXAnimationSystem anim_system);
        void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge);
        void SetEnabled(bool enable);
        void SetTitle(string title);
        GameObject GetAttachPoint();
    }
}
