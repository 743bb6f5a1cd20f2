/*
 * Drives a vertical picker whose Mach_BasicImagePicker elements are the children already placed
 * under m_button_attach_point. Initialization collects those children in order, hands them with
 * the data to the list setup, and positions the strip. Each up or down step repositions the strip
 * at once so the selected button sits near the middle, with no easing.
 */
using UnityEngine;
using System.Collections.Generic;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class BasicScrollingPickerVerticalMenuController : MachVerticalMenuController<MachBasicMenuDataElement, Mach_BasicImagePicker>
    {

        [SerializeField]
        private Transform m_button_attach_point = null;

        [SerializeField]
        private RectTransform m_rect_transform = null;
        /// <summary>
        /// A constant added to every y that scroll_list computes.
        /// </summary>
        [SerializeField]
        private float extra_offset_slide_y = 0.0f;

        /// <summary>
        /// Disables the entry with the given id, makes it unselectable and hides it, using three
        /// separate per-id calls.
        /// </summary>
        private void decal_set_as_hidden(string id)
        {
            this.SetIsEnabledById(id, false);
            this.SetIsSelectableById(id, false);
            this.SetIsVisibleById(id, false);
        }

        public void Initialize(System.Collections.Generic.List<MachBasicMenuDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_system)
        {
            // This is kind of hacky, but we HAVE to serialize these ones because otherwise there is no automatic 
            // method to get down to the presenter.
            List<Mach_BasicImagePicker> serialized_grid_els = new List<Mach_BasicImagePicker>();
            // Children are taken in hierarchy order, so their order under the attach point sets
            // the display order.
            for(int i = 0; i < m_button_attach_point.childCount; ++i)
            {
                Mach_BasicImagePicker serialized_el = m_button_attach_point.GetChild(i).GetComponent<Mach_BasicImagePicker>();
                serialized_grid_els.Add(serialized_el);
            }

            init_list_controller(data_els, serialized_grid_els, starting_id, anim_system);
            UpdateControllerSelectableEdges();

            // The strip is positioned immediately so the starting selection is centred before any
            // input.
            this.scroll_list();
        }

        public override bool SelectUp()
        {
            if (this.m_is_enabled)
            {
                bool success = base.SelectUp();
                // The position is recomputed even when the base step returns false.
                scroll_list();
                return success;
            }

            return false;
        }


        public override bool SelectDown()
        {
            if (this.m_is_enabled)
            {
                bool success = base.SelectDown();
                scroll_list();
                return success;
            }

            return false;
        }



        private void scroll_list()
        {
            int child_count = this.m_button_attach_point.childCount;

            // This needs at least two display buttons. The sign follows the layout, so buttons
            // placed downward give a negative spacing.
            float between_buttons_dist = m_display_btns[1].transform.localPosition.y - m_display_btns[0].transform.localPosition.y;

            float temp_idx = child_count * 0.5f;
            temp_idx -= this.m_selected_display_idx;
            temp_idx -= 0.5f;
            Vector2 anchored_pos = this.m_rect_transform.anchoredPosition;
            // The offset is child_count / 2 - selected index - 0.5. With 5 children and spacing
            // -100, index 0 gives 2 × -100 = -200, and index 2, the middle one, gives 0, each plus
            // extra_offset_slide_y.
            anchored_pos.y = (between_buttons_dist * temp_idx) + extra_offset_slide_y;
            this.m_rect_transform.anchoredPosition = anchored_pos;
        }


    }
}
