
/*
 * Fills one row of a multiplayer lobby list from an IMachMenuButtonDisplayable, then puts the row
 * in a selected, regular or disabled look. Tags, badges and lobby-type displays are toggled from
 * its GetBool* values. Texts and the "current / max" player count are written from its other
 * getters. The list drives the row through IMachListable, and SetData must come first because
 * every query and the deselect path read m_data, which is null until then. m_is_selected is kept
 * between calls, so a highlighted row that SetData refreshes is restyled as selected, not regular.
 */
using System.Collections;

using TMPro;

using UnityEngine;
using UnityEngine.UI;


namespace DORNEMEX.UI.Elements.MachElements
{
	public class MultiplayerLobbyListRow : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable {

		[SerializeField] private GameObject m_elements_root      = null;
		[SerializeField] private TextMeshProUGUI m_advanced_tag  = null;
		[SerializeField] private TextMeshProUGUI m_custom_tag    = null;
		[SerializeField] private TextMeshProUGUI m_damage_tag    = null;
		[SerializeField] private CanvasGroup m_locked_canvas_group = null;
		[SerializeField] private Image m_league_logo             = null;
		[SerializeField] private TextMeshProUGUI m_lobby_type    = null;
		[SerializeField] private TextMeshProUGUI m_competition_title = null;
		[SerializeField] private GameObject m_regular_lobby_display = null;
		[SerializeField] private GameObject [] m_competition_lobby_displays = null;
		[SerializeField] private Image m_competition_badge       = null;
		[SerializeField] private GameObject m_competition_locked_badge = null;
		[SerializeField] private Image m_chat_image              = null;
		[SerializeField] private TextMeshProUGUI m_status        = null;
		[SerializeField] private TextMeshProUGUI m_category      = null;
		[SerializeField] private TextMeshProUGUI m_current_track = null;
		[SerializeField] private TextMeshProUGUI m_length_wear   = null;
		[SerializeField] private GameObject m_flag_image         = null;
		[SerializeField] private TextMeshProUGUI m_player_count  = null;
		[SerializeField] private GameObject m_ai_image           = null;
		[SerializeField] private TextMeshProUGUI m_host          = null;
        [SerializeField] private Image m_background = null;
        [SerializeField] private Image m_highlight = null;

        bool m_host_is_verified = false;

        IMachMenuButtonDisplayable m_data   = null;

		/// <summary>
		/// Widgets are rewritten only when the data is enabled. A disabled row keeps its previous
		/// texts and sprites, but its elements root is hidden.
		/// </summary>
		void IMachListable<IMachMenuButtonDisplayable>.SetData( IMachMenuButtonDisplayable data ) {
			m_data = data;

			if( m_data.IsEnabled() ) {
				m_advanced_tag.gameObject.SetActive( m_data.GetBool4() );
				m_custom_tag.gameObject.SetActive( m_data.GetBool5() );
				m_damage_tag.gameObject.SetActive( m_data.GetBool11() );
				// A true GetBool8 dims the contents to half opacity; otherwise they are fully
				// opaque.
				m_locked_canvas_group.alpha = m_data.GetBool8() ? 0.5f : 1.0f;
				m_regular_lobby_display.SetActive( m_data.GetBool9() );
				// Each competition display takes the opposite of the regular display, so only one
				// of the two layouts shows.
				foreach (GameObject competition_lobby_display in m_competition_lobby_displays) {
					competition_lobby_display.SetActive( !m_data.GetBool9() );	
				}
				m_league_logo.sprite = m_data.GetImage();
				// The badge object is shown only when GetImage2 returns a sprite, so a null sprite
				// never shows as an empty image.
				m_competition_badge.gameObject.SetActive(m_data.GetImage2() != null);
				m_competition_badge.sprite = m_data.GetImage2();
				m_competition_locked_badge.SetActive( m_data.GetBool10() );
				m_lobby_type.text    = m_data.GetTitle();
				m_chat_image.gameObject.SetActive( m_data.GetBool2() );
				m_status.text        = m_data.GetSubHeading();
				m_category.text      = m_data.GetLabel();
				m_current_track.text = m_data.GetLabel2();
				m_length_wear.text   = m_data.GetLabel3();
				// For example, GetInt3 returning 3 and GetInt4 returning 8 gives "3 / 8".
				m_player_count.text  = m_data.GetInt3().ToString() + " / " + m_data.GetInt4().ToString();
				m_ai_image.SetActive( m_data.GetBool3() );
				// The flag is kept in a field and also passed as the second SetText argument.
				m_host_is_verified   = m_data.GetBool();
				m_host.SetText( m_data.GetLabel4(), m_host_is_verified );
				m_flag_image.SetActive( m_data.GetBool6() );
                
                // SetData can arrive for a row that is already highlighted, so the current
                // selection is applied again. Without this, a refresh would drop the highlight.
                if (m_is_selected) {
                    set_state_to_selected();
                } else {
                    set_state_to_regular();
                }
            } else {
                set_state_to_disabled();
            }

            // This runs for enabled and disabled data alike, so a disabled row can stay visible
            // with its contents hidden.
            this.gameObject.SetActive(m_data.IsVisible());
        }

        /// <summary>
        /// Set true only by set_state_to_selected and false only by set_state_to_deselected.
        /// SetData reads it but never changes it.
        /// </summary>
        bool m_is_selected = false;
        void IMachListable<IMachMenuButtonDisplayable>.OnSelected() {
            set_state_to_selected();
        }

		/// <summary>
		/// Interaction has no animation here; the coroutine ends at once.
		/// </summary>
		IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted() {
			yield break;
		}

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected() {
            set_state_to_deselected();
        }

		/// <summary>
		/// These three queries pass straight to the data and need SetData to have run.
		/// </summary>
		bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled() {
			return m_data.IsEnabled();
		}

		bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable() {
			return m_data.IsSelectable();
		}

		bool IMachListable<IMachMenuButtonDisplayable>.IsVisible() {
			return m_data.IsVisible();
		}

        /// <summary>
        /// Shows the contents with the normal list text colour on every label, tag and the chat
        /// icon. Shows the background instead of the highlight. Leaves m_is_selected as it is.
        /// </summary>
        void set_state_to_regular() {
            m_elements_root.SetActive(true);
            var regular_font = MachStyleSupplier.primaryRegularFont;
            m_lobby_type.font = regular_font;
            m_status.font = regular_font;
            m_category.font = regular_font;
            m_current_track.font = regular_font;
            m_length_wear.font = regular_font;
            m_player_count.font = regular_font;
            m_host.font = regular_font;
            var lock_badge_font_asset = MachStyleSupplier.primaryRegularFont;
            m_competition_title.font = lock_badge_font_asset;
            var color = MachStyleSupplier.verticalListTextColor;
            m_lobby_type.color = color;
            m_chat_image.color = color;
            m_status.color = color;
            m_category.color = color;
            m_competition_title.color = color;
            m_current_track.color = color;
            m_length_wear.color = color;
            m_player_count.color = color;
            m_host.color = color;
            var light_color = MachStyleSupplier.verticalListTextColor;
            m_advanced_tag.color = light_color;
            m_custom_tag.color = light_color;
            m_damage_tag.color = light_color;
            m_background.gameObject.SetActive(true);
            m_highlight.gameObject.SetActive(false);
        }

        /// <summary>
        /// Changes only the contents root; the background and highlight objects are not touched
        /// here.
        /// </summary>
        void set_state_to_disabled() {
            m_elements_root.SetActive(false);
        }


        /// <summary>
        /// Same fonts as the regular look, but with the selected text colour and the highlight
        /// shown instead of the background. Also records the selection flag that SetData reads
        /// later.
        /// </summary>
        void set_state_to_selected() {
            m_elements_root.SetActive(true);
            var regular_font = MachStyleSupplier.primaryRegularFont;
            m_lobby_type.font = regular_font;
            m_status.font = regular_font;
            m_category.font = regular_font;
            m_current_track.font = regular_font;
            m_length_wear.font = regular_font;
            m_player_count.font = regular_font;
            m_host.font = regular_font;
            var lock_badge_font_asset = MachStyleSupplier.primaryRegularFont;
            m_competition_title.font = lock_badge_font_asset;
            var color = MachStyleSupplier.verticalListSelectedTextColor;
            m_lobby_type.color = color;
            m_chat_image.color = color;
            m_status.color = color;
            m_category.color = color;
            m_competition_title.color = color;
            m_current_track.color = color;
            m_length_wear.color = color;
            m_player_count.color = color;
            m_host.color = color;
            var light_color = MachStyleSupplier.verticalListSelectedTextColor;
            m_advanced_tag.color = light_color;
            m_custom_tag.color = light_color;
            m_damage_tag.color = light_color;

            m_background.gameObject.SetActive(false);
            m_highlight.gameObject.SetActive(true);
            m_is_selected = true;
        }

        /// <summary>
        /// Picks the disabled or regular look from the current data, then clears the flag in either
        /// case.
        /// </summary>
        void set_state_to_deselected() {
            if (!m_data.IsEnabled()) {
                set_state_to_disabled();
            } else {
                set_state_to_regular();
            }
            m_is_selected = false;
        }
    }
}
