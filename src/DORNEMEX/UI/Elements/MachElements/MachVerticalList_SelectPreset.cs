/*
 * Shows a preset name that is restyled for the selected, regular and disabled states. An optional
 * prompt object is active only while the row is selected. The row has no arrows and does not react
 * to stepping. Update copies the label into the text every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachVerticalList_SelectPreset : AMachVListSwitchable
    {
        [SerializeField] private TextMeshProUGUI preset_display;
        [SerializeField] private GameObject A_ButtonPrompt;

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
            preset_display.font = MachStyleSupplier.primaryRegularFont;
        }

        public override void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge)
        {
        }
        /// <summary>
        /// enable=true gives the selected style and sets m_is_selected; false gives the regular
        /// style and clears it.
        /// </summary>
        public override void SetEnabled(bool enable)
        {
            if (enable)
            {
                set_state_to_selected();
            }
            else
            {
                set_state_to_regular();
            }
        }

        private void set_state_to_selected()
        {
            preset_display.fontSize = MachStyleSupplier.verticalListSwitchSelectedTextSize;
            preset_display.color = MachStyleSupplier.verticalListSelectedTextColor;
            preset_display.alignment = TextAlignmentOptions.Center;

            m_is_selected = true;
        }
        /// <summary>
        /// Leaves m_is_selected unchanged, so a later SetData on enabled data brings back the
        /// selected style if the row was selected.
        /// </summary>
        private void set_state_to_disabled()
        {
            preset_display.fontSize = MachStyleSupplier.verticalListSwitchUnselectedTextSize;
            preset_display.color = MachStyleSupplier.verticalListDisabledTextColor;
            preset_display.alignment = TextAlignmentOptions.Center;
        }
        private void set_state_to_regular()
        {
            preset_display.fontSize = MachStyleSupplier.verticalListSwitchUnselectedTextSize;
            preset_display.color = MachStyleSupplier.verticalListTextColor;
            preset_display.alignment = TextAlignmentOptions.Center;
            m_is_selected = false;
        }
        /// <summary>
        /// The disabled style takes precedence here: disabled data always looks disabled, whatever
        /// the selected flag says. The text is set at the end so it is right before the first
        /// Update.
        /// </summary>
        public override void SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;
            gameObject.SetActive(m_data.IsVisible());
            // update visualization depending on state
            if (m_data.IsEnabled())
            {
                if (m_is_selected)
                {
                    set_state_to_selected();
                }
                else
                {
                    set_state_to_regular();
                }
            }
            else
            {
                set_state_to_disabled();
            }

            preset_display.text = m_data.GetLabel();
        }
        /// <summary>
        /// The prompt is optional; when it is unassigned only the text style changes.
        /// </summary>
        public override void OnSelected()
        {
            set_state_to_selected();

            if (A_ButtonPrompt != null)
                A_ButtonPrompt.SetActive(true);
        }

        /// <summary>
        /// Needs m_data from SetData. It always hides the prompt, whether the data is enabled or
        /// not.
        /// </summary>
        public override void OnDeselected()
        {
            if (m_data.IsEnabled())
            {
                set_state_to_regular();
            }
            else
            {
                set_state_to_disabled();
            }
            if (A_ButtonPrompt != null)
                A_ButtonPrompt.SetActive(false);
        }

        /// <summary>
        /// Refreshes the name every frame; with no data the text is empty.
        /// </summary>
        private void Update()
        {
            if (m_data != null)
                preset_display.text = m_data.GetLabel();
            else
                preset_display.text = "";
        }

    }
}
