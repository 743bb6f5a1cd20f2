/*
 * Displays one row of a vertical results list, with a main label, a position label, a points
 * label, an optional wins display and an optional logo, all filled from an
 * IMachMenuButtonDisplayable. SetData stores the data, and the focus calls only restyle the
 * labels. Update rewrites the text and images every frame from whatever data is held. Styling
 * follows the data's GetBool flag rather than focus, so a flagged row keeps the highlighted
 * colours, sizes and background whether or not it is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using System.Collections;

namespace DORNEMEX.UI.Elements.MachElements {
	public class MachVerticalResultsVisualElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable, IMachVListControlDisplayable {
		[SerializeField] private TextMeshProUGUI m_label_main;
		[SerializeField] private TextMeshProUGUI m_label_pos;
		[SerializeField] private TextMeshProUGUI m_label_championship_pts;
		[SerializeField] private TextMeshProUGUI m_label_wins;
		[SerializeField] private Image m_logo_image;
		[SerializeField] private Image m_bg;
		[SerializeField] private GameObject m_wins_display;

		/// <summary>
		/// Replaced by each SetData call and read by Update every frame, so the labels always
		/// follow the most recent data.
		/// </summary>
		private IMachMenuButtonDisplayable m_data;
		/// <summary>
		/// Kept across SetData calls so that a focused row goes through set_state_to_selected when
		/// new data arrives.
		/// </summary>
		private bool m_is_selected;


		/// <summary>
		/// GetBool false gives the normal list colour and results size, and true gives the selected
		/// colour and size. Both branches use the primary regular font. m_data must already be set.
		/// </summary>
		private void set_state_to_regular() {
			bool is_major = m_data.GetBool();
			if (is_major == false)
			{
				m_label_main.font = MachStyleSupplier.primaryRegularFont;
				m_label_main.color = MachStyleSupplier.verticalListTextColor;
				m_label_main.fontSize = MachStyleSupplier.verticalListResultsTextSize;

				m_label_pos.font = MachStyleSupplier.primaryRegularFont;
				m_label_pos.color = MachStyleSupplier.verticalListTextColor;
				m_label_pos.fontSize = MachStyleSupplier.verticalListResultsTextSize;

				m_label_wins.font = MachStyleSupplier.primaryRegularFont;
				m_label_wins.color = MachStyleSupplier.verticalListTextColor;
				m_label_wins.fontSize = MachStyleSupplier.verticalListResultsTextSize;

				m_label_championship_pts.font = MachStyleSupplier.primaryRegularFont;
				m_label_championship_pts.color = MachStyleSupplier.verticalListTextColor;
				m_label_championship_pts.fontSize = MachStyleSupplier.verticalListResultsTextSize;
			}
			else
            {
				
				m_label_main.font = MachStyleSupplier.primaryRegularFont;
				m_label_main.color = MachStyleSupplier.verticalListSelectedTextColor;
				m_label_main.fontSize = MachStyleSupplier.verticalListResultsSelectedTextSize;

				m_label_pos.font = MachStyleSupplier.primaryRegularFont;
				m_label_pos.color = MachStyleSupplier.verticalListSelectedTextColor;
				m_label_pos.fontSize = MachStyleSupplier.verticalListResultsSelectedTextSize;

				m_label_wins.font = MachStyleSupplier.primaryRegularFont;
				m_label_wins.color = MachStyleSupplier.verticalListSelectedTextColor;
				m_label_wins.fontSize = MachStyleSupplier.verticalListResultsSelectedTextSize;

				m_label_championship_pts.font = MachStyleSupplier.primaryRegularFont;
				m_label_championship_pts.color = MachStyleSupplier.verticalListSelectedTextColor;
				m_label_championship_pts.fontSize = MachStyleSupplier.verticalListResultsSelectedTextSize;
			}



			// The background is shown only for flagged rows, whatever the focus.
			m_bg.gameObject.SetActive(is_major);
			m_is_selected = false;
		}

		/// <summary>
		/// The visible result is the same as the regular state, because only the flag differs. It
		/// is set after set_state_to_regular has cleared it.
		/// </summary>
		private void set_state_to_selected() {
			set_state_to_regular();
			m_is_selected = true;
		}

		private void set_state_to_disabled() {
			set_state_to_regular();
		}

		/// <summary>
		/// A null image hides the logo. A null GetLabel2 hides the wins display and leaves its old
		/// text in place. Without data, the labels are emptied and the sprite is cleared, but the
		/// logo and wins objects keep their active state.
		/// </summary>
		private void set_visuals_from_data(bool is_data_valid) {
			if(is_data_valid == true) {
				m_label_main.text = m_data.GetTitle();
				m_label_pos.text = m_data.GetSubHeading();
				m_label_championship_pts.text = m_data.GetLabel();
				if (m_data.GetImage() != null)
				{
					m_logo_image.gameObject.SetActive(true);
					m_logo_image.sprite = m_data.GetImage();
				}
				else
                {
					m_logo_image.gameObject.SetActive(false);
                }

				if(m_data.GetLabel2() == null)
                {
					m_wins_display.SetActive(false);
                }
				else
                {
					m_wins_display.SetActive(true);
					m_label_wins.text = m_data.GetLabel2();
				}






			} else {
				m_label_main.text = "";
				m_label_pos.text = "";
				m_label_championship_pts.text = "";
				m_label_wins.text = "";
				m_logo_image.sprite = null;
			}
		}

		private void OnAwake() {
			set_state_to_regular();
		}

		/// <summary>
		/// Any text written to these labels elsewhere is overwritten here each frame. While m_data
		/// is null, the labels stay blank.
		/// </summary>
		private void Update() {
			set_visuals_from_data(m_data != null);
		}

		/// <summary>
		/// A disabled item is styled the same as an enabled one. Visibility of the whole object is
		/// applied last.
		/// </summary>
		void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data) {
			m_data = data;

			if(m_data.IsEnabled()) {
				if(m_is_selected) {
					set_state_to_selected();
				} else {
					set_state_to_regular();
				}
			} else {
				set_state_to_disabled();
			}

			gameObject.SetActive(m_data.IsVisible());
		}

		void IMachListable<IMachMenuButtonDisplayable>.OnSelected() {
			set_state_to_selected();
		}

		IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted() {
			yield break;
		}

		void IMachListable<IMachMenuButtonDisplayable>.OnDeselected() {
			if(m_data.IsEnabled()) {
				set_state_to_regular();
			} else {
				set_state_to_disabled();
			}
		}

		bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled() {
			return m_data.IsEnabled();
		}

		bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable() {
			return m_data.IsSelectable();
		}

		bool IMachListable<IMachMenuButtonDisplayable>.IsVisible() {
			return m_data.IsVisible();
		}

		IEnumerator IMachVListControlDisplayable.Increment(bool value) {
			yield break;
		}

		IEnumerator IMachVListControlDisplayable.Decrement(bool value) {
			yield break;
		}

		void IMachVListControlDisplayable.InitVisuals(bool value1, bool value2, global::DORNEMEXAnimationSystem anim_system) {
			
		}

		void IMachVListControlDisplayable.SetArrowStatus(bool value1, bool value2) {
			
		}

		/// <summary>
		/// Both branches restyle from the data's GetBool, so the argument does not change the
		/// outcome.
		/// </summary>
		void IMachVListControlDisplayable.SetEnabled(bool enable) {
			if(enable) {
				set_state_to_regular();
			} else {
				set_state_to_disabled();
			}
		}

		void IMachVListControlDisplayable.SetTitle(string title) {
			
		}

		GameObject IMachVListControlDisplayable.GetAttachPoint() {
			
			return null;
		}
	}

}
