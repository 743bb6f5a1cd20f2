/*
 * Builds and drives a vertical driver-selection menu whose rows each pair a selectable persona
 * with one of its car appearances. The handler sends named messages that mach_init registers.
 * CreateButtons fills the menu and must run before ShowSplitScreen, because the split-screen
 * display reads the player index that create_buttons stores. Each row carries a
 * PersonaAppearanceCombo payload, and the selection requests read it back from the highlighted
 * row. After every move or rebuild, update_buttons matches the accept, store and lock visuals to
 * whether the selected appearance is locked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DORNEMEX.Input;
using DORNEMEX.Types;
using DORNEMEX.GameState;
using DORNEMEX.CharacterManager;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Common_DriverSelection
{
	public class Common_DriverSelection : AMachScreen
	{
		const string PRESENT_DISPLAY = "PresentPlayer";
		const bool IS_NOT_LOOPING = false;

		// Serialize: Set in prefab.
		[SerializeField] GameObject m_button_to_dupe = null;
		[SerializeField] DriverSelectionVerticalMenuController m_driver_menu = null;
        [SerializeField] DORNEMEX.UI.Elements.ButtonPrompt m_store_button = null;
        [SerializeField] DORNEMEX.UI.Elements.ButtonPrompt m_accept_button = null;
		[SerializeField] Animator m_lock_anim = null;

		IPersonaList m_persona_list;
		int m_player_idx;
		/// <summary>
		/// Records whether ShowLock was the last lock animation played, so update_buttons plays an
		/// animation only when the locked state changes.
		/// </summary>
		bool lock_is_visible = false;

		/// <summary>
		/// Payload attached to each menu row; the same persona appears in several rows when it has
		/// several car appearances.
		/// </summary>
		public class PersonaAppearanceCombo{
			public readonly IPersona persona;
			public readonly CarAppearanceId carAppearance;
			public PersonaAppearanceCombo(IPersona p, CarAppearanceId caid){
				this.persona = p;
				this.carAppearance = caid;
			}
		}

		/// <summary>
		/// Both getters read the highlighted row's payload, so they depend on create_buttons having
		/// initialized the menu.
		/// </summary>
		IPersona get_selected_payload()
		{
			return m_driver_menu.GetSelectedPayload<PersonaAppearanceCombo>().persona;
		}
		CarAppearanceId get_selected_car_appearance()
		{
			return m_driver_menu.GetSelectedPayload<PersonaAppearanceCombo>().carAppearance;
		}

		AMachListDataElement make_data_element(PersonaAppearanceCombo pac, string id, string label1, string label2, bool is_locked)
		{
			DriverSelectDataElement element = new DriverSelectDataElement(id, label1, label2, is_locked);
            element.SetPayload(pac);
			return element;
		}

		void update_buttons() {
            // Accept is hidden for a locked appearance, and the store prompt replaces it only on
            // platforms with a marketplace, so elsewhere neither prompt shows.
            var lock_should_be_visible = CarAppearanceManager.IsCarAppearanceLocked(get_selected_car_appearance());
			var store_button_is_visible = lock_should_be_visible && CommonPlatformUtils.PlatformHasMarketplace();

			m_store_button.gameObject.SetActive(store_button_is_visible);
			m_accept_button.gameObject.SetActive(!lock_should_be_visible);

			if (lock_is_visible != lock_should_be_visible) {
				DORNEMEXAnimator anim = new DORNEMEXAnimator(m_lock_anim, lock_should_be_visible ? "ShowLock" : "HideLock", IS_NOT_LOOPING);
				m_anim_system.PlayDecoration(anim);
				lock_is_visible = lock_should_be_visible;
			}
		}

		/// <summary>
		/// The prompts are refreshed only after the menu's move coroutine finishes, so the lock
		/// check sees the new selection.
		/// </summary>
		IEnumerator select_up()
		{
			yield return m_driver_menu.DriverSelectUp();
			update_buttons();
		}

		IEnumerator select_down()
		{
			yield return m_driver_menu.DriverSelectDown();
			update_buttons();
		}

		protected override void mach_init()
		{
			m_msg_handler_registry.RegisterAction("OnInteract", m_driver_menu.Interact);

			m_msg_handler_registry.RegisterAction("SelectDown", select_down);
			m_msg_handler_registry.RegisterAction("SelectUp", select_up);

			m_msg_handler_registry.RegisterAction<int>("CreateButtons", create_buttons);
			m_msg_handler_registry.RegisterImmediateAction<bool>("ShowSplitScreen", show_split_screen_displays);
			m_msg_handler_registry.RegisterRequest<CarAppearanceId>("GetSelectedCarAppearance", get_selected_car_appearance);
			m_msg_handler_registry.RegisterRequest<IPersona>("GetSelectedPayload", get_selected_payload);

			// This initial state assumes an unlocked selection, which matches lock_is_visible
			// starting false; create_buttons corrects it once the real selection is known.
			m_store_button.gameObject.SetActive(false);
            m_accept_button.gameObject.SetActive(true);
		}

        static List<IPersona> get_ordered_persona_list() {
            // build the persona list - filter selectable, sort by last name
            var personaList = PersonaUtil.FilterLockedPersonas(GameDataManager.GetLeagueData().personaList);
            // The custom player persona is added before sorting, so it lands in last-name order
            // with the others rather than at the end.
            personaList.Add(new CustomPlayerPersona());
            personaList.Sort(Persona.SortByLastName);
            return personaList;
        }

		IEnumerator create_buttons(int player_idx)
		{
			m_player_idx = player_idx;
			m_persona_list = new SimplePersonaList(get_ordered_persona_list());
			var selectedCarAppearanceId = GSProxy.gameState.GetSelectedDrivers()[player_idx].appearance_id;

			List<AMachListDataElement> data_elements = new List<AMachListDataElement>();
			List<GameObject> objs_to_turn_on = new List<GameObject>();
			bool appearance_matched = false;

			// One data element and one duplicated button are added per car appearance of each
			// player-selectable persona; a persona with three appearances yields three rows, each
			// id being its appearance id as a string.
			for (var i = 0; i < m_persona_list.Count; i++) {
				var persona = m_persona_list[i];
				if (persona.playerSelectable) {
					var caids = CarAppearanceManager.GetCarAppearancesForPersona(persona.id, true);
					for (var j = 0; j < caids.Count; j++) {
						var car_appearance_id = caids[j];
						var pac = new PersonaAppearanceCombo(persona, car_appearance_id);

						var first_name = persona.firstName.ToUpper();
						var last_name = persona.lastName.ToUpper();

						// Custom personas show only the appearance name; other personas keep their
						// real last name for their default appearance, and any other appearance
						// replaces the last name with the appearance name.
						if (PersonaId.IsCustomPersonaId(persona.id)) {
							first_name = ""; // mimic orig
							last_name = CarAppearanceManager.GetDisplayName(car_appearance_id);
						}
						else if (CarAppearanceManager.GetDefaultCarAppearanceForPersona(persona.id) != car_appearance_id) {
							last_name = CarAppearanceManager.GetDisplayName(car_appearance_id);
						}

						if (selectedCarAppearanceId == car_appearance_id) {
							appearance_matched = true;
						}

						data_elements.Add(make_data_element(pac, car_appearance_id.ToString(), first_name, last_name, CarAppearanceManager.IsCarAppearanceLocked(car_appearance_id)));

						// Buttons are added in the same order as data elements, one for each.
						GameObject button_copy = GameObject.Instantiate(m_button_to_dupe);
						m_driver_menu.AddButton(button_copy);
					}
				}
			}

			// ----- select the currently selected driver -----
			string init_id = selectedCarAppearanceId.ToString();
			// Falls back to the first row when the stored appearance is not among the rows, which
			// requires at least one row to exist.
			if (!appearance_matched) {
				// default to the top one
				init_id = data_elements[0].GetId();
			}

			yield return m_driver_menu.Initialize(data_elements, init_id, m_anim_system);
			// setup the store button
            update_buttons();
		}

		/// <summary>
		/// Relies on the player index stored by create_buttons.
		/// </summary>
		void show_split_screen_displays(bool is_visible)
		{
			m_driver_menu.SetPlayerNum(m_player_idx, is_visible);
		}
    }
}
