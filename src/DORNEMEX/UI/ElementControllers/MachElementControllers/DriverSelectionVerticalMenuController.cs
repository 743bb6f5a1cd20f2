/*
 * Vertical driver list whose selection shows the driver name and applies the matching car
 * appearance. Initialize resets the player prefix, sets up the base list, and waits for the full
 * appearance change of the starting driver. DriverSelectUp and DriverSelectDown react only when
 * the base move returns true. They then start the quick appearance change without waiting for it.
 * SetPlayerNum adds a coloured player prefix to the name, which stays until the next Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.Screens.Common_DriverSelection;
using DORNEMEX.Utility.Coroutines;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers {
	public class DriverSelectionVerticalMenuController : BasicScrollingVerticalMenuController<AMachListDataElement, DriverSelectionMenuButton> {
        int player_idx = -1;
        string player_name_prefix = "";
        [SerializeField] TextMeshProUGUI m_driver_name_text;

		Common_DriverSelection.PersonaAppearanceCombo get_selected_data() {
			return GetSelectedPayload<Common_DriverSelection.PersonaAppearanceCombo>();
		}

		public System.Collections.IEnumerator Initialize(List<AMachListDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_sys) {
            player_idx = -1;
            player_name_prefix = "";
            base.Initialize(data_els, starting_id, anim_sys);

			var selectedData = get_selected_data();

			yield return select_driver(selectedData, true);
		}

		/// <summary>
		/// wait_for_car_appearance chooses between yielding the full SetCarAppearance and launching
		/// SetCarAppearanceQuick as its own coroutine, which returns at once.
		/// </summary>
		System.Collections.IEnumerator select_driver(Common_DriverSelection.PersonaAppearanceCombo pac, bool wait_for_car_appearance) {
			IPersona persona = pac.persona;

			m_driver_name_text.text = player_name_prefix + persona.driverName;

			if (wait_for_car_appearance) {
				yield return set_car_appearance(pac, wait_for_car_appearance);
			} else {
				DORNEMEXCoroutine.StartCoroutine(set_car_appearance(pac, wait_for_car_appearance));
			}
		}

		System.Collections.IEnumerator set_car_appearance(Common_DriverSelection.PersonaAppearanceCombo pac, bool must_wait) {
			CarAppearanceId appearanceId = pac.carAppearance;

			if (must_wait) {
				yield return UICar.SetCarAppearance(appearanceId, null);
			} else {
				yield return UICar.SetCarAppearanceQuick(appearanceId, null);
			}
		}

		System.Collections.IEnumerator select_current_driver() {
			var selectedData = get_selected_data();

			yield return select_driver(selectedData, false);
		}

		public System.Collections.IEnumerator DriverSelectDown() {

			if(SelectDown()) {
				yield return select_current_driver();
			}

			yield break;
		}

		public System.Collections.IEnumerator DriverSelectUp() {
			if (SelectUp()) {
				yield return select_current_driver();
			}

			yield break;
		}

        /// <summary>
        /// Does nothing unless split-screen options are shown. A negative player_num is stored but
        /// leaves the prefix as it was. player_num 0 reads as Player 1, wrapped in the style
        /// supplier's colour strings.
        /// </summary>
        public void SetPlayerNum(int player_num, bool show_splitscreen_options) {
            if (show_splitscreen_options) {
                player_idx = player_num;
                if (player_idx >= 0) {
                    player_name_prefix = MachStyleSupplier.titlebarAltTextColor + "Player " + (player_idx + 1) + " - " + MachStyleSupplier.titlebarTextColor;
                    var persona = get_selected_data();

                    m_driver_name_text.text = player_name_prefix + persona.persona.driverName;
                }
            }
        }
    } 
}
