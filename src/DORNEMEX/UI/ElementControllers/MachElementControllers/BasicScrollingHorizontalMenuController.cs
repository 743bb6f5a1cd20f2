/*
 * Extends the horizontal list controller so that the row of buttons slides to follow the visible
 * window of entries. Initialization and each left or right step call scroll_list, which sets a
 * target x offset from the first two buttons' spacing and the lowest displayed index. Update then
 * eases the RectTransform's anchored x toward that target each frame and snaps once it is within
 * 0.1. ScrollLeft and ScrollRight move the selection to the window's edge before stepping.
 */
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using System.Collections.Generic;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class BasicScrollingHorizontalMenuController<TDataElement, TVisualElement> : MachHorizontalListController<TDataElement, TVisualElement> where TDataElement : AMachDataElement, IMachMenuButtonDisplayable where TVisualElement : UnityEngine.Component, IMachListable<IMachMenuButtonDisplayable>
    {
        /// <summary>
        /// Panel whose anchoredPosition.x is driven toward x_wants_to_be in Update.
        /// </summary>
        [SerializeField]
        private RectTransform m_rect_transform = null;

        public override void Initialize(List<TDataElement> data_els, GameObject[] visual_els, string starting_id, DORNEMEXAnimationSystem anim_system)
        {
            // scroll_list must run after base initialization, because it reads m_display_btns and
            // m_display_low_idx, which that setup fills.
            base.Initialize(data_els, visual_els, starting_id, anim_system);
            UpdateControllerSelectableEdges();
            scroll_list();
        }


        public override void Initialize(List<TDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_system)
        {
            base.Initialize(data_els, starting_id, anim_system);
            UpdateControllerSelectableEdges();
            scroll_list();
        }

        public override void SelectLeft()
        {
            if (m_is_enabled)
            {
                // The target is recomputed after the base step so that it uses the window index as
                // updated by that step.
                base.SelectLeft();
                scroll_list();
            }
        }

        public override void SelectRight()
        {
            if (m_is_enabled)
            {
                base.SelectRight();
                scroll_list();
            }
        }

        public void ScrollLeft()
        {
            if (m_is_enabled)
            {
                // Starting the step from the leftmost visible entry, not from the current
                // selection, makes the step leave the visible window on that side.
                this.m_selected_data_idx = this.m_display_low_idx;
                SelectLeft();
            }

        }

        public void ScrollRight()
        {
            if (m_is_enabled)
            {
                // This mirrors ScrollLeft: the step starts from the rightmost visible entry.
                this.m_selected_data_idx = this.m_display_high_idx;
                SelectRight();
            }
        }

        /// <summary>
        /// Target x offset shared by scroll_list, which sets it, and Update, which eases toward it.
        /// It is 0 until the first scroll_list call.
        /// </summary>
        float x_wants_to_be = 0;
        private void scroll_list()
        {
            // The child count of the attach point decides which buttons are read. With exactly one
            // child both positions match, the spacing is 0, and the target stays at 0.
            int child_count = this.m_button_attach_point.childCount;
            float b1_pos = 0;
            float b2_pos = 0;

            if (child_count > 0)
            {
                b1_pos = m_display_btns[0].transform.localPosition.x;
                b2_pos = b1_pos;
            }

            if (child_count > 1)
            {
                b2_pos = m_display_btns[1].transform.localPosition.x;
            }

            float between_buttons_dist = b2_pos - b1_pos;

            // The strip shifts left by one spacing for each hidden entry before the window. For
            // example, spacing 120 and m_display_low_idx 3 give a target of -360.
            x_wants_to_be = between_buttons_dist * -m_display_low_idx;
           
        }

        public override void Update()
        {
            Vector2 anchored_pos = m_rect_transform.anchoredPosition;

            if (!Mathf.Approximately(anchored_pos.x, x_wants_to_be))
            {
                // The 0.1 band ends the easing. Lerp alone only closes a fraction of the gap each
                // frame and would take many frames to satisfy Mathf.Approximately.
                if (anchored_pos.x > x_wants_to_be - 0.1f && anchored_pos.x < x_wants_to_be + 0.1f)
                {
                    anchored_pos.x = x_wants_to_be;
                }
                else
                {
                    // Each frame covers a quarter of the remaining gap. From 0 toward -360 this
                    // gives -90, then -157.5, then about -208.
                    anchored_pos.x = Mathf.Lerp(anchored_pos.x, x_wants_to_be, 0.25f);
                }

                m_rect_transform.anchoredPosition = anchored_pos;
            }

            base.Update();
        }
    }
}
