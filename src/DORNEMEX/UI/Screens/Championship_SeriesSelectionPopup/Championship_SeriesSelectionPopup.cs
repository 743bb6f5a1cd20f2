/*
 * A horizontal league picker driven by named messages that mach_init registers. The caller must
 * send "SetSeasonCards" before navigation, "OnInteract" or "GetSelectedPayload", because
 * init_seasons is what fills the list controller. Each unlocked league becomes a data element with
 * its LeagueId as payload, and each element gets its own cloned button.
 */
using System.Collections;
using DORNEMEX.GameState;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

namespace DORNEMEX.UI.Screens.Championship_SeriesSelectionPopup
{
	public class Championship_SeriesSelectionPopup : MachUI.AMachScreen
	{
		[SerializeField]
		private ChampionshipSeriesSelectHorizontalListController m_season_list = null;

		private void select_left()
		{
			m_season_list.SelectLeft();
		}

		private void select_right()
		{
			m_season_list.SelectRight();
		}

		private IEnumerator on_interact() {
			yield return m_season_list.Interact();
		}

		[SerializeField]
		private GameObject m_button_to_dupe = null;

		private ChampionshipSeriesDataElement make_data_element(string title, Sprite logo, LeagueId payload) {
			// The element id is the enum name, so init_seasons can match a preselected LeagueId by
			// comparing ToString() results.
			var d = new ChampionshipSeriesDataElement(title, logo, payload.ToString());
			d.SetPayload(payload);
			return d;
		}

		private ChampionshipSeriesDataElement make_season_data_element(LeagueId league)
		{
			var league_info = LeagueManager.Instance.GetLeagueInfo(league);
			return make_data_element(league_info.shortName, league_info.logo, league);
		}
		
		private IEnumerator init_seasons(LeagueId selected_league)
		{
			List<ChampionshipSeriesDataElement> data_list = new List<ChampionshipSeriesDataElement>();

			_ = GSProxy.gameState.GetGameDataProvider().championshipSeasonList;
			LeagueManager.ForAllUnlockedLeagues(league => {
				data_list.Add(make_season_data_element(league));
				});
			
			// One clone of m_button_to_dupe is made for each data element, so the button count
			// matches the element count.
			for (int i = 0; i < data_list.Count; i++)
			{
				var new_button = Instantiate(m_button_to_dupe);
				m_season_list.AddButton(new_button);
			}
			
			// LeagueId.Invalid means no preselection, and the first unlocked league is used
			// instead. If no league is unlocked, data_list[0] throws ArgumentOutOfRangeException.
			string default_selected_id = selected_league != LeagueId.Invalid ? selected_league.ToString() : data_list[0].GetId() ;

			m_season_list.Initialize(data_list, default_selected_id, m_anim_system);
			yield break;
		}
		
		private LeagueId get_selected_payload()
		{
			return m_season_list.GetSelectedPayload<LeagueId>();
		}
		

		protected override void mach_init() {
			// "SetSeasonCards" takes the LeagueId to preselect. Pass LeagueId.Invalid to start on
			// the first unlocked league.
			m_msg_handler_registry.RegisterAction<LeagueId>("SetSeasonCards", init_seasons);
			m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
			m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
			m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
			m_msg_handler_registry.RegisterRequest<LeagueId>("GetSelectedPayload", get_selected_payload);
		}
	}
}
