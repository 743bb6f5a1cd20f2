/*
 * Vertical decal picker built on MachVerticalMenuController. Initialize takes the children of the
 * button attach point as display buttons and shows the set selector only when there is more than
 * one decal set. It then hides entries beyond the real decals. After each move it repositions its
 * rect transform by one button gap per step, which keeps the selected row in place.
 */
using System.Collections.Generic;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.TextureBuilder;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers {
	public class DecalPickerVerticalMenuController : MachVerticalMenuController<MachDecalListDataElement, Mach_DecalPicker> {
		[SerializeField] TextMeshProUGUI m_decal_picker_text;
		[SerializeField] GameObject m_decal_picker_set_selector;
		[SerializeField] Transform m_button_attach_point;
		[SerializeField] RectTransform m_rect_transform;
		[SerializeField] float extra_offset_slide_y;
		void decal_set_as_hidden(string id) {
			SetIsEnabledById(id, false);
			SetIsSelectableById(id, false);
			SetIsVisibleById(id, false);
		}

		public void Initialize(List<MachDecalListDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_system) {
			List<Mach_DecalPicker> our_buttons = new List<Mach_DecalPicker>();
			for(int i=0; i<m_button_attach_point.childCount; ++i) {
				var new_btn = m_button_attach_point.GetChild(i).GetComponent<Mach_DecalPicker>();
				our_buttons.Add(new_btn);
			}

			init_list_controller(data_els, our_buttons, starting_id, anim_system);

			if(TextureBuilder.TextureBuilder.Instance.GetTotalDecalSets() <= 1) {
				m_decal_picker_set_selector.SetActive(false);
			} else {

				m_decal_picker_set_selector.SetActive(true);

				m_decal_picker_text.text = TextureBuilder.TextureBuilder.Instance.GetDecalSetString();
			}
			{
				//doing this hide stuff cause we have say like 12 decals, but 20 slots to fill
				int leading = TextureBuilder.TextureBuilder.Instance.HasMaskInPlace() ? 0 : 1;//without a mask we account for a dummy element at top

				// Hides ids from the decal count up to the entry count minus leading. With 21
				// entries and 12 decals: with a mask, ids 12 to 20 are hidden, including the
				// trailing empty one; without a mask, ids 12 to 19 are hidden, keeping the leading
				// -1 entry.
				for(int i = TextureBuilder.TextureBuilder.Instance.GetTotalDecalsInSet(); i < data_els.Count-leading; ++i) {
					decal_set_as_hidden(i.ToString());
				}
			}

			// Runs after hiding, so the selectable edges are worked out with the hidden entries
			// excluded.
			UpdateControllerSelectableEdges();

            scroll_list();
        }

        /// <summary>
        /// Moves only while enabled and returns the base result; it re-scrolls even when the
        /// selection did not change.
        /// </summary>
        public override bool SelectUp() {
			if(m_is_enabled) {
				bool return_val = base.SelectUp();

				scroll_list();

				return return_val;
			}
			return false;
		}

		public override bool SelectDown() {
			if(m_is_enabled) {
				bool return_val = base.SelectDown();

				scroll_list();

				return return_val;
			}
			return false;
		}

        /// <summary>
        /// mult is the local y gap between the first two display buttons, so at least two are
        /// needed. The offset is half the real decal count (one less with a mask) minus the
        /// selected display index. With 12 decals and no mask, index 6 gives 0, leaving just
        /// extra_offset_slide_y; each step changes it by one gap.
        /// </summary>
        void scroll_list() {
			float mult = m_display_btns[1].transform.localPosition.y - m_display_btns[0].transform.localPosition.y;

            int starting_id = TextureBuilder.TextureBuilder.Instance.GetTotalDecalsInSet() ;

            if (TextureBuilder.TextureBuilder.Instance.HasMaskInPlace()) {
                starting_id--;
            }

            float pos_y = ((float)starting_id * 0.5f) - m_selected_display_idx;

			Vector2 new_pos = m_rect_transform.anchoredPosition;

            new_pos.y = (mult * pos_y) + extra_offset_slide_y;

            m_rect_transform.anchoredPosition = new_pos;
        }

    } 
}
