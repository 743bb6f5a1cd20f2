/*
 * Generic vertical menu whose button strip slides so that the visible window follows the
 * selection. Both Initialize overloads set up the list, update selectable edges and place the
 * strip instantly. Up and down steps then only set a new target y, which Update eases toward each
 * frame. If the button spacing is still unknown, Update keeps retrying an instant placement until
 * at least two display buttons can be measured.
 */
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using System.Collections.Generic;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class BasicScrollingVerticalMenuController<TDataElement, TVisualElement> : MachVerticalMenuController<TDataElement, TVisualElement> where TDataElement : AMachDataElement, IMachMenuButtonDisplayable where TVisualElement : UnityEngine.Component, IMachListable<IMachMenuButtonDisplayable>
    {

        [SerializeField]
        private RectTransform m_rect_transform = null;

        [SerializeField]
        private Transform m_button_attach_point = null;

        /// <summary>
        /// This overload uses caller-supplied display buttons and ignores the attach point's
        /// children when building the list.
        /// </summary>
        public void Initialize(List<TDataElement> data_els, List<TVisualElement> display_btns, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            init_list_controller(data_els, display_btns, starting_id, anim_sys);
            UpdateControllerSelectableEdges();
            scroll_list(true);
        }

        public void Initialize(List<TDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            // The children of the attach point are taken in hierarchy order as the display
            // elements.
            List<TVisualElement> serialized_grid_els = new List<TVisualElement>();
            for (int i = 0; i < m_button_attach_point.childCount; ++i)
            {
                TVisualElement serialized_el = m_button_attach_point.GetChild(i).GetComponent<TVisualElement>();
                serialized_grid_els.Add(serialized_el);
            }
            init_list_controller(data_els, serialized_grid_els, starting_id, anim_sys);
            this.UpdateControllerSelectableEdges();
            scroll_list(true);
        }

        public override bool SelectUp()
        {
            if (this.m_is_enabled)
            {
                bool success = base.SelectUp();
                // Passing false sets only the target, so Update animates the move instead of
                // jumping.
                scroll_list(false);
                return success;
            }
            return false;
        }

        public override bool SelectDown()
        {
            if (this.m_is_enabled)
            {
                bool success = base.SelectDown();
                scroll_list(false);
                return success;

            }
            return false;
        }

        public void ScrollUp()
        {
            if (this.m_is_enabled)
            {
                // The step starts from the top visible entry rather than the current selection, so
                // it goes past the window's edge.
                m_selected_data_idx = m_display_low_idx;
                SelectUp();
            }
        }

        public void ScrollDown()
        {
            if (this.m_is_enabled)
            {
                // This mirrors ScrollUp: the step starts from the bottom visible entry.
                m_selected_data_idx = m_display_high_idx;
                SelectDown();
            }
        }


        /// <summary>
        /// Target y for the strip. It is set by scroll_list and read by Update.
        /// </summary>
        float y_wants_to_be = 0;
        /// <summary>
        /// This stays 0 until a measurement succeeds, and Update treats 0 as "not measured yet".
        /// </summary>
        float space_between_buttons = 0;
        private void scroll_list(bool instant)
        {
            // With no children or fewer than two display buttons, the spacing and target stay
            // unchanged.
            if(m_button_attach_point.childCount > 0 && m_display_btns != null && m_display_btns.Count >= 2)
            {
                space_between_buttons = m_display_btns[1].transform.localPosition.y - m_display_btns[0].transform.localPosition.y;
                // For example, a spacing of -80 and m_display_low_idx 2 give a target of 160.
                y_wants_to_be = space_between_buttons * -m_display_low_idx;

                if (instant)
                {
                    Vector2 anchored_pos = m_rect_transform.anchoredPosition;
                    anchored_pos.y = y_wants_to_be;
                    m_rect_transform.anchoredPosition = anchored_pos;
                }
            }
        }

        public override void Update()
        {
            Vector2 anchored_pos = m_rect_transform.anchoredPosition;

            // This retries placement every frame while the spacing reads as zero, such as when the
            // buttons could not be measured at initialization.
            if(Mathf.Approximately(space_between_buttons, 0))
            {
                scroll_list(true);
            }

            if (!Mathf.Approximately(anchored_pos.y, y_wants_to_be))
            {
                // The 0.1 band snaps the last fraction, because the quarter-step Lerp only
                // approaches the target gradually.
                if (anchored_pos.y > y_wants_to_be - 0.1f && anchored_pos.y < y_wants_to_be + 0.1f)
                {
                    anchored_pos.y = y_wants_to_be;
                }
                else
                {
                    // Each frame closes 25% of the gap. From 0 toward 160 this gives 40, then 70,
                    // then 92.5.
                    anchored_pos.y = Mathf.Lerp(anchored_pos.y, y_wants_to_be, 0.25f);
                }

                m_rect_transform.anchoredPosition = anchored_pos;
            }

            base.Update();
        }
    }
}
