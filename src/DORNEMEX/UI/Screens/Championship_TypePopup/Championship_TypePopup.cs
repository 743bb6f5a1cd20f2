/*
 * A vertical season menu for one league, with a track listing for the highlighted season.
 * "SetSeasonCards" delivers a Championship_TypeInit, and init_seasons keeps its season list and
 * builds one button and one data element for each season of the chosen league. Seasons with no
 * unlocked event are marked disabled, the league logo is set, and then the track rows are filled.
 * Each move up or down refreshes the track rows from the stored m_series_season_list. The handler
 * asks "IsSelectedEnabled" before accepting, and it hides and shows the button prompts around its
 * own notices.
 */
using System.Collections;
using DORNEMEX.UI.ElementControllers;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.Utility;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;


namespace DORNEMEX.UI.Screens.Championship_TypePopup
{
	public class Championship_TypePopup : MachUI.AMachScreen
	{
		[SerializeField]
		private PopupVerticalScrollingMenuController m_season_list = null;

		[SerializeField]
		private PopupMenuButton m_button_prefab = null;

		[SerializeField]
		private Transform m_button_attach_point = null;

		[SerializeField]
		private Image m_series_logo = null;

		[SerializeField]
		private Elements.TrackPlaceListItem[] m_track_list_items = null;
		
		[SerializeField]
		private ButtonPromptController m_button_prompt_controller = null;
		
		/// <summary>
		/// Set by init_seasons and read by update_tracks_included. It stays null until
		/// "SetSeasonCards" has run.
		/// </summary>
		private ISeasonList m_series_season_list;

		private void select_up() {
			m_season_list.SelectUp();
			// The refresh runs after the controller moves, so the rows describe the newly
			// highlighted season.
			update_tracks_included();
		}

		private void select_down() {
			m_season_list.SelectDown();
			update_tracks_included();
		}

		private IEnumerator on_interact()
		{
			yield return m_season_list.Interact();
		}

		private PopupMenuButton instantiate_vertical_button()
		{
			var button = Instantiate(m_button_prefab);
			// SetParent keeps the world position by default, so the local position and scale are
			// reset afterwards to put the clone exactly at the attach point at unit scale.
			button.transform.SetParent(m_button_attach_point);
			button.transform.localPosition = Vector3.zero;
			button.transform.localScale = Vector3.one;
			return button;
		}

		/// <summary>
		/// Returns true at the first unlocked event. A season with an empty event list counts as
		/// having none unlocked.
		/// </summary>
		static bool are_any_events_unlocked(ISeasonSchedule s) {
			foreach (var e in s.seasonEventList) {
				if (EventUtil.IsEventUnlocked(e.eventInfo))
					return true;
			}
			return false;
		}

		Elements.MachElements.PopupMenuDataElement_N19 make_data_element(ISeasonInfo si) {
			var d = new Elements.MachElements.PopupMenuDataElement_N19(si.seasonName);
			d.SetPayload(si.id);
			return d;
		}

		private IEnumerator init_seasons(Championship_TypeInit season_series_selected)
		{
			List<PopupMenuDataElement_N19> data_list = new List<PopupMenuDataElement_N19>();
			
			m_series_season_list = season_series_selected.season_list;

			var buttons = new List<PopupMenuButton>();

			bool logo_set = false;

			int starting_index = -1;
			// temp counts only matching seasons, so starting_index indexes data_list and not the
			// full season list. For example, with seasons A (league 1), B (league 2) and C (league
			// 1), selecting C in league 1 gives starting_index 1.
			int temp = 0;	
			// The foreach casts each entry to SeasonInfo, so an entry of another ISeasonInfo type
			// would throw InvalidCastException.
			foreach (SeasonInfo seas in m_series_season_list) {
				if(seas.leagueType == season_series_selected.league_selection) {
					buttons.Add(instantiate_vertical_button());
					var popup_data = make_data_element(seas);
					// A disabled season is still listed and can be highlighted. Only accepting it
					// is blocked, through "IsSelectedEnabled".
					if (!are_any_events_unlocked(seas)) {
						popup_data.SetIsEnabled(false);
					}
					data_list.Add(popup_data);

					if(seas.id == season_series_selected.season_selection) {
						starting_index = temp;
					}

					// The logo comes from the first matching season. Every later match has the
					// same leagueType, so checking once is enough.
					if(logo_set == false) {
						logo_set = true;

						var league_info = LeagueManager.Instance.GetLeagueInfo(seas.leagueType);
						m_series_logo.sprite = league_info.logo;
					}

					++temp;
				}
			}
			
			// Falls back to the first entry when the requested season is not in this league. If no
			// season matches the league, data_list[0] throws.
			var default_selected_id = starting_index == -1 ?  data_list[0].GetId() : data_list[starting_index].GetId();

			m_season_list.Initialize(data_list, buttons, default_selected_id, m_anim_system);
			update_tracks_included() ;
			yield break;
		}

		private SeasonId get_selected_payload()
		{
			return m_season_list.GetSelectedPayload<SeasonId>();
		}
		
		private bool is_selected_enabled()
		{
			var selected_id = m_season_list.GetCurrentSelectedID();

			return m_season_list.GetIsEnabledById(selected_id);
		}
		
		private void hide_button_prompts() {
			if (m_button_prompt_controller != null)
			{
				m_button_prompt_controller.gameObject.SetActive(false);
			}
		}

		private void show_button_prompts() {
			if (m_button_prompt_controller != null)
			{
				m_button_prompt_controller.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Blanks both texts of one row. row must be within the array.
		/// </summary>
		static void set_empty_row(Elements.TrackPlaceListItem[] row_items, int row) {
			var place_text = row_items[row].place_text;
			var track_text = row_items[row].track_text;

			place_text.text = "";
			track_text.text = "";
		}

		private void update_tracks_included() {

			var selected_season = get_selected_payload();

			var schedule_listing = SeasonProgressUtil.GetSeasonScheduleBeforeSeasonProgressCreation(selected_season, m_series_season_list);

			// count is the display row and advances only for purchasable events, so the rows stay
			// packed. For example, if events 1 to 4 exist and event 2 is unavailable, the rows
			// read 1, 2 and 3 for events 1, 3 and 4.
			int count = 0;
			for(int i = 0; i < schedule_listing.Count; ++i) {
				// The row is looked up before the availability check, so the number of rows must
				// stay above the number of purchasable events already shown, or the index throws.
				var place_text = m_track_list_items[count].place_text;
				var track_text = m_track_list_items[count].track_text;

				var track_color = MachStyleSupplier.seasonEventListingUnlocked;
				var track_info = schedule_listing[i].eventInfo;
				bool is_available = EventUtil.IsEventAvailableToPurchase(track_info);
				if(is_available == false) {
					continue;
				}
				if(is_available) {
					place_text.text = (count + 1).ToString();
					track_text.text = track_info.track.trackName;
					// An event that can be bought but is locked still takes a row, with a
					// "(Locked)" suffix and the locked colour.
					if(EventUtil.IsEventUnlocked(track_info) == false) {
						track_text.text = string.Format("{0} (Locked)", track_text.text);
						track_color = MachStyleSupplier.seasonEventListingLocked;
					}
					track_text.color = track_color;
					++count;
				}
				
			}

			// Clears the rows left over from a previously shown season that had more entries.
			for(; count < m_track_list_items.Length; ++count) {
				set_empty_row(m_track_list_items, count);
			}
		}

		protected override void mach_init() {
			m_msg_handler_registry.RegisterAction<Championship_TypeInit>("SetSeasonCards", init_seasons);
			m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
			m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
			m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
			m_msg_handler_registry.RegisterRequest<SeasonId>("GetSelectedPayload", get_selected_payload);
			m_msg_handler_registry.RegisterRequest<bool>("IsSelectedEnabled", is_selected_enabled);
			m_msg_handler_registry.RegisterImmediateAction("HideButtonPrompts", hide_button_prompts);
			m_msg_handler_registry.RegisterImmediateAction("ShowButtonPrompts", show_button_prompts);
		}
	}
}
