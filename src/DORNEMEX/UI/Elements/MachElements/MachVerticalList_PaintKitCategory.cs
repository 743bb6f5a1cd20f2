/*
 * Works as a header row: it shows the data's title (GetTitle, not GetLabel) and has an unselected
 * background. Selection, interaction, stepping and enable calls do nothing, and it offers no
 * attach point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachVerticalList_PaintKitCategory : AMachVerticalListBase
    {
        [SerializeField] private TextMeshProUGUI label_text = null;
        [SerializeField] private Image label_bg = null;

        /// <summary>
        /// The title is written only when a label exists, but the row's visibility is always
        /// applied.
        /// </summary>
        public override void SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;
            gameObject.SetActive(m_data.IsVisible());
            if (label_text != null)
            {
                label_text.text = m_data.GetTitle();
            }
        }

        public override void OnSelected()
        {

        }

        public override void OnDeselected()
        {
        }

        public override IEnumerator OnInteracted()
        {
            yield break;
        }

        public override IEnumerator Increment(bool is_at_edge)
        {
            yield break;
        }

        public override IEnumerator Decrement(bool is_at_edge)
        {
            yield break;
        }

        /// <summary>
        /// label_text is optional, but label_bg has to be assigned because it is used without a
        /// check.
        /// </summary>
        public override void InitVisuals(bool is_at_low_edge, bool is_at_high_edge, DORNEMEXAnimationSystem anim_system)
        {
            if (label_text != null)
            {
                label_text.color = MachStyleSupplier.verticalListTextColor;
            }
            label_bg.color = MachStyleSupplier.verticalListWrapperUnselected;
        }

        public override void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge)
        {

        }

        public override void SetEnabled(bool enable)
        {

        }

        public override GameObject GetAttachPoint()
        {
            return null;
        }
    }
}
