/*
 * Vertical list button for choosing a tournament series. An entry with an image shows the series
 * logo, title and remaining time, and an entry without one shows an inactive panel instead. Every
 * selection helper ends in set_logo_style, which colours the text and logo from m_is_selected and
 * is_active, so the flag must be set before that call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements {
	public class TournamentSelectVerticalButton : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable 
	{
		[SerializeField]
		private TextMeshProUGUI m_series_title = null;

		[SerializeField]
		private TextMeshProUGUI m_minutes_left = null; 

		[SerializeField]
		private Image m_series_logo = null;

		[SerializeField]
		private GameObject m_active_display = null;

		[SerializeField]
		private GameObject m_inactive_display = null;

        private bool m_is_selected = false;
        /// <summary>
        /// True when the last enabled binding carried an image; only then can a selected logo drop
        /// the grayscale material.
        /// </summary>
        private bool is_active = false;
        private IMachMenuButtonDisplayable m_data = null;

        private void set_state_to_regular() {
			set_logo_style();
        }
        private void set_state_to_disabled() {
			set_logo_style();
        }
        private void set_state_to_selected() {
            m_is_selected = true;
			set_logo_style();
        }
        private void set_state_to_deselected() {
            if (!m_data.IsEnabled())
                set_state_to_disabled();
            else
                set_state_to_regular();

            // The regular or disabled helper above styles the logo while the flag is still set, so
            // this second set_logo_style call is what leaves the deselected look.
            m_is_selected = false;
			set_logo_style();
        }
		private void set_logo_style() {
			// A null material gives the image its default material, so the logo is in colour only
			// when selected and active, and grayscale in every other case.
			m_series_logo.material = (m_is_selected && is_active) ? null : MachStyleSupplier.grayscaleUIMaterial;

			var alpha = m_series_logo.color;
			// A selected logo is fully opaque; an unselected one is drawn at 0.4 alpha.
			alpha.a = m_is_selected ? 1f : 0.4f;
			m_series_logo.color = alpha;

			var color = m_is_selected ? MachStyleSupplier.verticalListSelectedTextColor : MachStyleSupplier.verticalListTextColor;
			m_series_title.color = color;
			m_minutes_left.color = color;
		}

        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data) {        
            m_data = data;
            if (m_data.IsEnabled()) {
                if (m_data.GetImage() != null) {
                    m_series_logo.gameObject.SetActive(true);
                    m_active_display.SetActive(true);
                    m_inactive_display.SetActive(false);
                    m_series_logo.sprite = m_data.GetImage();
                    m_series_title.text = m_data.GetLabel();
                    m_minutes_left.text = m_data.GetLabel2() + " remaining";
                    is_active = true;
                }
                else {
                    m_series_logo.gameObject.SetActive(false);
                    m_active_display.SetActive(false);
                    m_inactive_display.SetActive(true);
                    m_series_title.text = "";
                    m_minutes_left.text = "";
                    is_active = false;
                }
                // Disabled data skips the content branch and keeps the previous texts and
                // is_active, but a style helper still runs on every path.
                if (m_is_selected)
                    set_state_to_selected();
                else
                    set_state_to_regular();
            }
            else
                set_state_to_disabled();
            gameObject.SetActive(m_data.IsVisible());
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected() {
            set_state_to_selected();
        }
        System.Collections.IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted() {
            yield break;
        }
        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected() {
            set_state_to_deselected();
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
	}
}
