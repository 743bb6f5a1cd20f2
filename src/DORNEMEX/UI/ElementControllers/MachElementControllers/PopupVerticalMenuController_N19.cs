/*
 * Popup vertical menu that can be initialised in two ways: with rows the caller supplies, or with
 * rows gathered from the children of its own attach point. Both paths end in the same
 * init_list_controller call.
 */
using System.Collections.Generic;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements.MachElements;
using UnityEngine;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class PopupVerticalMenuController_N19 : MachVerticalMenuController<PopupMenuDataElement_N19, PopupMenuButton>
    {
        [SerializeField] private Transform m_button_attach_point;

        public void Initialize(List<PopupMenuDataElement_N19> data_els, List<PopupMenuButton> display_btns, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            this.init_list_controller(data_els, display_btns, starting_id, anim_sys);
        }

        /// <summary>
        /// Collects a PopupMenuButton from each child in order. A child without one contributes
        /// null, so the row count always equals childCount.
        /// </summary>
        public void Initialize(List<PopupMenuDataElement_N19> data_els, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            List<PopupMenuButton> display_btns = new List<PopupMenuButton>();
            for (int i = 0; i < m_button_attach_point.childCount; i++)
            {
                PopupMenuButton button = m_button_attach_point.GetChild(i).GetComponent<PopupMenuButton>();
                display_btns.Add(button);
            }

            this.init_list_controller(data_els, display_btns, starting_id, anim_sys);
        }
    }
}
