/*
 * Shows only the data's label. The navigation, arrow, enable and selection members are all empty,
 * so stepping or selecting this row changes nothing on screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachVerticalList_NameEntry : AMachVListSwitchable
    {
        [SerializeField] private TextMeshProUGUI name_display;
        protected bool m_is_selected = false;

        public override IEnumerator Increment(bool is_at_edge)
        {
            yield break;
        }
        public override IEnumerator Decrement(bool is_at_edge)
        {
            yield break;
        }
        public override void InitVisuals(bool is_at_low_edge, bool is_at_high_edge, DORNEMEXAnimationSystem anim_system)
        {
        }

        public override void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge)
        {
        }
        public override void SetEnabled(bool enable)
        {
        }
        /// <summary>
        /// Sets the text right away, so it is correct even before the first Update.
        /// </summary>
        public override void SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;
            gameObject.SetActive(m_data.IsVisible());
            name_display.text = m_data.GetLabel();
        }
        public override void OnSelected()
        {

        }

        public override void OnDeselected()
        {

        }

        /// <summary>
        /// Keeps the name current each frame; with no data the text is empty.
        /// </summary>
        private void Update()
        {
            if (m_data != null)
                name_display.text = m_data.GetLabel();
            else
                name_display.text = "";
        }

    }
}
