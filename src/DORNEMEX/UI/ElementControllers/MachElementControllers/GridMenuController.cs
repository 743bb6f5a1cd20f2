/*
 * Grid menu whose buttons are the children of m_button_attach_point. Each button gets the
 * animation system and its own Init before init_grid_controller pairs the buttons with the data.
 */
using System.Collections.Generic;
using DORNEMEX.UI.Elements.MachElements;
using UnityEngine;
using DORNEMEX.UI.Screens.Common_PaintKit;
using DORNEMEX.UI.TextureBuilder;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers {
	public class GridMenuController : MachGridController<BasicTitleSubTitleDataElement, GridMenuButtonVisualElement> {
		[SerializeField] Transform m_button_attach_point;

        public void Initialize(List<BasicTitleSubTitleDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_sys) {
			List<GridMenuButtonVisualElement> our_buttons = new List<GridMenuButtonVisualElement>();
			for (int i = 0; i < m_button_attach_point.childCount; ++i) {
				var new_btn = m_button_attach_point.GetChild(i).GetComponent<GridMenuButtonVisualElement>();
				our_buttons.Add(new_btn);
                ((IMGIAnimatable)new_btn).SetAnimSystem(anim_sys);
                new_btn.Init();

            }

			init_grid_controller(data_els, our_buttons, starting_id, anim_sys);
		}

        /// <summary>
        /// Makes the given id the selected data index, then rewrites that entry's title and
        /// subtitle in place.
        /// </summary>
        public void SetNewLabelSelected(string id, string label, string sublabel) {
            m_selected_data_idx = get_idx_of(id);
            this.m_data_els[m_selected_data_idx].SetTitle(label);
            this.m_data_els[m_selected_data_idx].SetSubtitle(sublabel);
        }
	} 
}
