/*
 * Turns a list of racing-team records into league cards for a horizontally scrolling list, and
 * routes named screen messages to that list. When InitializeRacingTeams arrives, the screen builds
 * one data element per team, clones the template button once per element, and hands both to the
 * controller. Later messages scroll the list left or right, pause or resume its animations, or
 * show the alt1 prompt. RacingTeamInfo is the read-only bundle each record arrives in: a career
 * progress summary, a team summary, and season, cost, DLC and championship values.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;

namespace DORNEMEX.UI.Screens.CareerCompany_RacingTeams
{
	public class CareerCompany_RacingTeams : AMachScreen
	{
		/// <summary>
		/// Scrolling list that receives the cloned buttons and the card data; the scroll messages
		/// are bound directly to its methods during mach_init.
		/// </summary>
		[SerializeField] private RacingTeamsHorizontalListController m_controller;

		/// <summary>
		/// Template for the team buttons; only clones of it are added to the list.
		/// </summary>
		[SerializeField] private GameObject m_button_to_dupe;

		[SerializeField] private ButtonPrompt m_alt1_button;

		protected override void mach_init()
		{
			m_msg_handler_registry.RegisterImmediateAction<List<RacingTeamInfo>>("InitializeRacingTeams", init_controller);

			m_msg_handler_registry.RegisterImmediateAction<bool>("ShowAlt1Button", show_alt1_button);

			m_msg_handler_registry.RegisterImmediateAction("SelectLeft", m_controller.ScrollLeft);
			m_msg_handler_registry.RegisterImmediateAction("SelectRight", m_controller.ScrollRight);

			m_msg_handler_registry.RegisterImmediateAction("StopAnimations", stop_animations);
			m_msg_handler_registry.RegisterImmediateAction("StartAnimations", start_animations);
		}

		private void stop_animations()
		{
			if(m_controller != null)
			{
				m_controller.StopAnimations();
			}
		}

		private void start_animations()
		{
			if(m_controller != null)
			{
				m_controller.StartAnimations();
			}
		}

		/// <summary>
		/// Expects at least one team, because the first element's id is read after the loops and
		/// passed to Initialize with the data; for three teams, three elements and three cloned
		/// buttons reach the controller before Initialize runs.
		/// </summary>
		private void init_controller(List<RacingTeamInfo> summary_list)
		{
			List<SeriesInfoCardDataElement> datas = new List<SeriesInfoCardDataElement>();

			for(int i = 0; i < summary_list.Count; ++i)
			{
				datas.Add(make_data_element(summary_list[i]));
			}

			for(int i = 0; i < datas.Count; ++i)
			{
				GameObject go = Instantiate(m_button_to_dupe);

				m_controller.AddButton(go);
			}

			string id = datas[0].GetId();

			m_controller.Initialize(datas, id, m_anim_system);
		}

		private SeriesInfoCardDataElement make_data_element(RacingTeamInfo rti)
		{
			// Display name and logo come from the league registry, keyed by the team's league id;
			// every count and flag comes from the record itself.
			ILeagueInfo info = InterfaceSingleton<LeagueManager, ILeagueManager>
				.Instance.GetLeagueInfo(rti.progressSummary.leagueId);

			SeriesInfoCardDataElement dataElement = new SeriesInfoCardDataElement(info.shortName, info.logo,
				rti.teamSummary.IsLeagueTeamStarted(), rti.teamSummary.IsPlayerCurrentlyInLeague(), rti.teamSummary.IsLeagueUnlocked(),
				rti.seriesIsDLC, rti.seriesDLCUnlocked, rti.seriesContainsDLC,
				rti.DLCUnlocked, rti.DLCMoreAvailable,
				rti.hasChampionshipWin,
				rti.seasonCount, rti.progressSummary.raceCount, rti.progressSummary.totalRaceCount, rti.progressSummary.currentStandings, rti.teamSummary.GetStarCount(), rti.teamSummary.GetStarCountMax(), rti.seriesDLCStars, rti.seriesDLCStarCountMax, rti.teamCost, rti.seasonRecords);

			// The card carries its league id as its payload.
			dataElement.SetPayload<LeagueId>(rti.progressSummary.leagueId);

			return dataElement;
		}

		private void show_alt1_button(bool show)
		{
			m_alt1_button.ShowImageAndText(show);
		}
	}

	/// <summary>
	/// Read-only value bundle; seasonRecords is a List, so the reference is fixed but the list's
	/// contents can still change through any holder of it.
	/// </summary>
	public struct RacingTeamInfo
	{
		public readonly CareerProgressSummary progressSummary;
		public readonly LeagueTeamSummaryData teamSummary;
		public readonly int seasonCount;
		public readonly int teamCost;
		public readonly List<RecordData> seasonRecords;

		public readonly bool seriesIsDLC;
		public readonly bool seriesDLCUnlocked;
		public readonly bool seriesContainsDLC;
		public readonly bool DLCUnlocked;
		public readonly bool DLCMoreAvailable;
		public readonly bool hasChampionshipWin;

		public readonly int seriesDLCStars;
		public readonly int seriesDLCStarCountMax;

		/// <summary>
		/// Some parameter names differ from the fields: contains_dlc fills seriesContainsDLC,
		/// has_championship fills hasChampionshipWin and dlc_stars fills seriesDLCStars.
		/// </summary>
		public RacingTeamInfo(CareerProgressSummary progress_summary, LeagueTeamSummaryData team_summary, int season_count, int team_cost, List<RecordData> season_records, bool series_is_dlc, bool series_dlc_unlocked, bool contains_dlc, bool dlc_unlocked, bool dlc_more_available, bool has_championship, int dlc_stars, int dlc_star_count_max)
		{
			progressSummary = progress_summary;
			teamSummary = team_summary;
			seasonCount = season_count;
			teamCost = team_cost;
			seasonRecords = season_records;
			seriesIsDLC = series_is_dlc;
			seriesDLCUnlocked = series_dlc_unlocked;
			seriesContainsDLC = contains_dlc;
			DLCUnlocked = dlc_unlocked;
			DLCMoreAvailable = dlc_more_available;
			hasChampionshipWin = has_championship;
			seriesDLCStars = dlc_stars;
			seriesDLCStarCountMax = dlc_star_count_max;
		}
	}
}
