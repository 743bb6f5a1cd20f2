/*
 * Draws a horizontal slider whose handle position and front-bar width follow the normalized value
 * from the data's GetFloat. Update moves them toward the target every frame, so the slider glides
 * there instead of jumping. Handle, front bar and back bar are colored for the selected, regular
 * or disabled state from MachStyleSupplier. When m_override_colors is false, the colors set in the
 * editor stay, and only the selected flag is tracked. The slider has no arrows and ignores
 * stepping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachVerticalList_Slider : AMachVListSwitchable
    {
        /// <summary>
        /// Its width is the full travel distance; a value of 1 places the handle at that width.
        /// </summary>
        [SerializeField] private RectTransform travelPath;
        [SerializeField] private Image m_handle;
        [SerializeField] private Image m_front_bar;
        [SerializeField] private Image m_back_bar;
        /// <summary>
        /// When false, the state methods leave all three colors alone.
        /// </summary>
        [SerializeField] private bool m_override_colors = true;

        private bool m_is_selected = false;
        protected DORNEMEXAnimationSystem m_anim_sys;

        /// <summary>
        /// Handle and front bar get the same front color; the back bar gets its own.
        /// </summary>
        private void set_state_to_selected()
        {
            if (m_override_colors)
            {
                Color selected_handle_color = MachStyleSupplier.controlFrontSelectedColor;
                m_handle.color = selected_handle_color;
                m_front_bar.color = selected_handle_color;

                Color selected_back_bar_color = MachStyleSupplier.controlBackSelectedColor;
                m_back_bar.color = selected_back_bar_color;
            }
            m_is_selected = true;
        }
        /// <summary>
        /// Leaves m_is_selected unchanged.
        /// </summary>
        private void set_state_to_disabled()
        {
            if (m_override_colors)
            {
                Color disabled_handle_color = MachStyleSupplier.controlFrontDisabledColor;
                m_handle.color = disabled_handle_color;
                m_front_bar.color = disabled_handle_color;

                Color disabled_back_bar_color = MachStyleSupplier.controlBackDisabledColor;
                m_back_bar.color = disabled_back_bar_color;
            }
        }
        private void set_state_to_regular()
        {
            if (m_override_colors)
            {
                Color regular_handle_color = MachStyleSupplier.controlFrontColor;
                m_handle.color = regular_handle_color;
                m_front_bar.color = regular_handle_color;

                Color regular_back_bar_color = MachStyleSupplier.controlBackColor;
                m_back_bar.color = regular_back_bar_color;
            }
            m_is_selected = false;
        }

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
            m_anim_sys = anim_system;
        }

        public override void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge)
        {
        }
        public override void SetEnabled(bool enable)
        {
        }

        /// <summary>
        /// Unlike the other rows, this one is styled before its visibility is applied, so hidden
        /// data still updates the colors.
        /// </summary>
        public override void SetData(IMachMenuButtonDisplayable data)
        {

            m_data = data;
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
            gameObject.SetActive(m_data.IsVisible());
        }

        /// <summary>
        /// Target x = path width × value. Each frame the handle moves halfway to the target until
        /// it is within 0.5 units, then it snaps there. For example, with width 200 and value 0.75
        /// the target is 150; a handle at 50 goes to 100, then 125, then 137.5, and so on. The
        /// front bar's width is set to the handle's x each time, so it always ends at the handle.
        /// The value is not clamped, so anything outside 0–1 puts the handle past an end of the
        /// path. The step is per frame, so the glide speed depends on the frame rate.
        /// </summary>
        private void set_slider_pos()
        {
            var path_x = travelPath.sizeDelta.x;
            var norm_val = m_data.GetFloat();
            float new_x = path_x * norm_val;
            if (new_x != m_handle.rectTransform.anchoredPosition.x)
            {
                var original_x = m_handle.rectTransform.anchoredPosition.x;
                var lerped_x = Mathf.Abs(original_x - new_x) > 0.5f ? Mathf.Lerp(original_x, new_x, 0.5f) : new_x;
                m_handle.rectTransform.anchoredPosition = new Vector2(lerped_x, m_handle.rectTransform.anchoredPosition.y);
                m_front_bar.rectTransform.sizeDelta = new Vector2(lerped_x, m_front_bar.rectTransform.sizeDelta.y);
            }
        }
        public override void OnSelected()
        {
            set_state_to_selected();
        }

        /// <summary>
        /// Needs m_data from SetData.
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
        }

        /// <summary>
        /// Without data the handle stays where it was.
        /// </summary>
        private void Update()
        {
            if (m_data != null)
            {
                set_slider_pos();
            }
        }

    }
}
