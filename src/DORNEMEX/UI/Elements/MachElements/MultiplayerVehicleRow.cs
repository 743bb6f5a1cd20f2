
/*
 * Shows one vehicle entry (driver name, series name and league logo) and marks selection by
 * recolouring the series name and toggling a highlight object. Update copies the data into the
 * widgets every frame. The row therefore follows changes in the data object without another
 * SetData, and shows "--" with no logo while no data is set. m_is_selected is written by the state
 * methods, and SetData reads it to keep a selected row highlighted after a refresh.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
	public class MultiplayerVehicleRow : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable {

        [SerializeField] private TextMeshProUGUI m_series_name = null;
        [SerializeField] private TextMeshProUGUI m_driver_name = null;
        [SerializeField] private Image m_league_logo = null;
        [SerializeField] private GameObject m_highlight = null;

        IMachMenuButtonDisplayable m_data   = null;
        bool m_is_selected = false;

        #region State Visual Setting
        void set_state_to_regular() {
            // OnDeselected reaches this path for enabled data, so clearing the flag here is what
            // records a deselection.
            m_is_selected = false;
            m_series_name.color = MachStyleSupplier.ingameOverlaysLeaderboardTextDeselected;
            m_highlight.SetActive(false);
        }

        void set_state_to_selected() {
            m_is_selected = true;
            m_series_name.color = MachStyleSupplier.ingameOverlaysLeaderboardTextSelected;
            m_highlight.SetActive(true);
        }

        /// <summary>
        /// Leaves the visuals as they are, so a disabled row keeps its last colours and highlight.
        /// </summary>
        void set_state_to_disabled() {
        }
        #endregion State Visual Setting

        /// <summary>
        /// The false branch writes placeholders instead of reading m_data, which would be null.
        /// </summary>
        void  set_visuals_from_data(bool is_data_valid) {
            if(is_data_valid) {
                m_driver_name.text     = m_data.GetTitle();
                m_league_logo.sprite   = m_data.GetImage( );
                m_series_name.text     = m_data.GetLabel( );
            }
            else {
                m_driver_name.text     = "--";
                m_league_logo.sprite   = null;
                m_series_name.text     = "--";
            }
        }

        void OnAwake() {
            set_state_to_regular();
        }

        /// <summary>
        /// Runs every frame whatever the selection; the texts and sprite are assigned again even
        /// when unchanged.
        /// </summary>
        void Update(){
            set_visuals_from_data(m_data != null);
        }

        void IMachListable<IMachMenuButtonDisplayable>.SetData( IMachMenuButtonDisplayable data ) {
            m_data            = data;

            if( m_data.IsEnabled( ) ) {
                if( m_is_selected ) {
					set_state_to_selected();
				}
				else {
					set_state_to_regular();
				}

            } else {
                set_state_to_disabled();
            }

            // Visibility is applied whether or not the data is enabled.
            this.gameObject.SetActive( m_data.IsVisible() );
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected() {
            set_state_to_selected();
        }

		IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted() {
			yield break;
		}

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected() {

            if ( m_data.IsEnabled( ) ) {
				set_state_to_regular( );
			} else {
				// On this path m_is_selected keeps its value, because set_state_to_disabled does
				// not touch it.
				set_state_to_disabled();
			}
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
