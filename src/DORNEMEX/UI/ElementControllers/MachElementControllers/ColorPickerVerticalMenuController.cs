/*
 * Adapts the generic vertical menu to a swatch column. It binds the attach point's existing swatch
 * children to a data list, hides children past the list limit, and recentres the column on the
 * selection after every move. Initialize must run before SelectUp or SelectDown, because
 * scroll_list reads the first two display buttons.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    using DORNEMEX;
    using Elements.MachElements;

    /// <summary>
    /// Vertical Menu Controller class
    /// </summary>
    public class ColorPickerVerticalMenuController : MachVerticalMenuController<MachColorSwatchListDataElement, Mach_ColorPickerSwatch>
    {
        [SerializeField]
        Transform m_button_attach_point;
        [SerializeField]
        RectTransform m_rect_transform;
        [SerializeField]
        float extra_offset_slide_y;

        /// <summary>
        /// Uses every child of the attach point as a display button, in sibling order. Children
        /// from list_max onward are hidden by id, which relies on ids matching indices as
        /// ColorPicker assigns them. Layout is forced before scroll_list so it reads updated local
        /// positions.
        /// </summary>
        public void Initialize(
            List<MachColorSwatchListDataElement> data_els,
            string starting_id,
            int list_max,
            DORNEMEXAnimationSystem anim_sys
        )
        {
            List<Mach_ColorPickerSwatch> display_buttons = new List<Mach_ColorPickerSwatch>();
            for (int i = 0; i < m_button_attach_point.childCount; ++i)
            {
                Mach_ColorPickerSwatch new_button = m_button_attach_point.GetChild(i).GetComponent<Mach_ColorPickerSwatch>();
                display_buttons.Add(new_button);
            }
            init_list_controller(data_els, display_buttons, starting_id, anim_sys);
            for (int i = list_max; i < display_buttons.Count; ++i)
            {
                decal_set_as_hidden(i + "");
            }
            UpdateControllerSelectableEdges();
            Canvas.ForceUpdateCanvases();
            scroll_list();
        }

        /// <summary>
        /// A disabled controller neither moves nor scrolls, and returns false.
        /// </summary>
        public override bool SelectUp()
        {
            if (m_is_enabled)
            {
                bool select_up_val = base.SelectUp();
                scroll_list();
                return select_up_val;
            }
            return false;
        }

        public override bool SelectDown()
        {
            if (m_is_enabled)
            {
                bool select_down_val = base.SelectDown();
                scroll_list();
                return select_down_val;
            }
            return false;
        }

        void scroll_list()
        {
            // - select from the bottom decal to the top decal to get the change in position to slide up/down!
            float change_in_position = m_display_btns[1].transform.localPosition.y - m_display_btns[0].transform.localPosition.y;
            // Example: 21 selectable entries with display index 3 gives 10.5 - 3 - 0.5 = 7 item
            // steps, multiplied by the spacing between the first two buttons, plus
            // extra_offset_slide_y.
            float centered_slide_amount = (GetSelectableElementCount() / 2.0f) - (float)m_selected_display_idx;
            centered_slide_amount -= 0.5f; // we slide first so the arrows can be centered!

            Vector2 decal_pos = m_rect_transform.anchoredPosition;
            decal_pos.y = change_in_position * centered_slide_amount + extra_offset_slide_y;
            m_rect_transform.anchoredPosition = decal_pos;
        }

        /// <summary>
        /// Disables, deselects and hides the element so navigation skips it and it is not drawn.
        /// </summary>
        void decal_set_as_hidden(string id)
        {
            SetIsEnabledById(id, false);
            SetIsSelectableById(id, false);
            SetIsVisibleById(id, false);
        }
    }
}
