/*
 * Fills a new-season series card from its data object: a series name, series, team and sponsor
 * logos, and a star display. It then applies a selection state. Selection here only records a
 * flag. The regular and disabled state methods leave the visuals unchanged, and
 * set_state_to_selected just sets m_is_selected, which SetData checks on later refreshes. SetData
 * must run before OnDeselected or the IMachListable queries, because they read m_data.
 */
using System.Collections;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
	public class NewSeasonSeriesCard : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable {

        [SerializeField] private Image m_series_logo      = null;
        [SerializeField] private Image m_team_logo        = null;
        [SerializeField] private Image m_sponsor_logo     = null;
        [SerializeField] private OrderedImageDisplay m_stars = null;

        [SerializeField] private TextMeshProUGUI m_series_name   = null;

        bool m_is_selected = false;
        IMachMenuButtonDisplayable m_data   = null;

        void set_state_to_regular( ) {

        }

        void set_state_to_disabled( ) {

        }

        void set_state_to_selected( ) {
            m_is_selected = true;
        }

        /// <summary>
        /// For enabled data this only clears the flag. For disabled data it runs the empty disabled
        /// state first, then clears the flag.
        /// </summary>
        void set_state_to_deselected() {
            if ( !m_data.IsEnabled()) {
                set_state_to_disabled( );
            }

            m_is_selected = false;
        }

        void IMachListable<IMachMenuButtonDisplayable>.SetData( IMachMenuButtonDisplayable data ) {
            m_data           = data;
            
            if( m_data.IsEnabled( ) ) {
                m_series_name.text     = m_data.GetLabel();
                m_series_logo.sprite   = m_data.GetImage( );
                m_team_logo.sprite     = m_data.GetImage2( );
                m_sponsor_logo.sprite  = m_data.GetImage3( );
                // The star display receives the integer from GetInt as it is.
                m_stars.SetData( m_data.GetInt() );

                if (m_is_selected) {
                    set_state_to_selected();
                } else {
                    // An enabled card that is not selected goes through the deselect path, which
                    // here just keeps the flag false.
                    set_state_to_deselected();
                }
                
            } else {
                set_state_to_disabled();
            }
            // Applied for enabled and disabled data alike.
            this.gameObject.SetActive(m_data.IsVisible());
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected() {
            set_state_to_selected();
        }

		IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted() {
			yield break;
		}

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected() {
            set_state_to_deselected();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled() {
			return m_data.IsEnabled( );
		}

		bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable() {
			return m_data.IsSelectable( );
		}

		bool IMachListable<IMachMenuButtonDisplayable>.IsVisible() {
			return m_data.IsVisible( );
		}
	}
}
