/*
 * Drives the Racing Teams tab. mach_init builds one RacingTeamInfo for every career progress
 * summary, with no filtering, from records, DLC flags, star counts and new-team cost, reverses the
 * list and sends it to the screen. The Alt1 button is shown, and its input accepted, only when the
 * company has star summaries; pressing it opens the team rating summary popup while m_popup_is_up
 * is reported as true. Screen animations start when the tab is activated and stop when it is
 * deactivated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.GameState;

using DORNEMEX.UI.Screens.CareerCompany_TeamRatingSummary;

namespace DORNEMEX.UI.Screens.CareerCompany_RacingTeams
{
	public class CareerCompany_RacingTeamsHandler : AMachScreenHandler<CareerCompany_TabRootReturn>
	{
		public CareerCompany_RacingTeamsHandler() : base(typeof(CareerCompany_RacingTeams).ToString(), HandlerAction.HA_PRESENT)
		{ }

		protected override void mach_init()
		{
			ICareerCompany htdrt_ss = get_career_company();
			List<RacingTeamInfo> htdrt_cti = new List<RacingTeamInfo>();
			List<CareerProgressSummary> htdrt_cpsums = htdrt_ss.GetCareerProgressSummaries();
			int htdrt_season_count = htdrt_ss.GetSeasonCount();
			for (int i = 0; i < htdrt_cpsums.Count; i++)
			{
				LeagueId htdrt_league = htdrt_cpsums[i].leagueId;
				LeagueTeamSummaryData htdrt_lgsum = htdrt_ss.GetLeagueTeamSummaryByLeague(htdrt_league);
				List<RecordData> htdrt_records = htdrt_ss.CalcRecordsInLeague(htdrt_league);
				ICareerProgress htdrt_cp = htdrt_ss.GetCareerProgressByLeague(htdrt_league);
				ILeagueInfo htdrt_lg_info = LeagueManager.Instance.GetLeagueInfo(htdrt_league);
				// A league counts as DLC when it is not unlocked by default.
				bool htdrt_is_dlc = !DLCUnlockHelper.IsUnlockedByDefault(htdrt_lg_info);
				bool htdrt_is_dlc_locked = htdrt_is_dlc && LeagueManager.Instance.LeagueIsUnlocked(htdrt_lg_info);
				bool htdrt_has_dlc_avail = htdrt_cp.HasAvailableDLC();
				bool htdrt_has_dlc_unlocked = htdrt_cp.HasUnlockedDLC();
				bool htdrt_has_more_dlc_avail = htdrt_cp.HasMoreDLCAvailable();
				// Championship wins are counted only for started teams; a team that has not
				// started gets false without the call being made.
				bool htdrt_has_earned_any_rwr_stars = htdrt_lgsum.IsLeagueTeamStarted() ? htdrt_ss.CalcTotalChampionshipWinsInLeague(htdrt_league, false) > 0 : false;
				int htdrt_current_stars = htdrt_lgsum.GetDLCStarCount();
				int htdrt_star_cap = htdrt_lgsum.GetDLCStarCountMax();
				htdrt_cti.Add(new RacingTeamInfo(htdrt_cpsums[i],
												htdrt_lgsum,
												htdrt_season_count,
												htdrt_ss.GetNewTeamCostByLeague(htdrt_league),
												htdrt_records,
												htdrt_is_dlc,
												htdrt_is_dlc_locked,
												htdrt_has_dlc_avail,
												htdrt_has_dlc_unlocked,
												htdrt_has_more_dlc_avail,
												htdrt_has_earned_any_rwr_stars,
												htdrt_current_stars,
												htdrt_star_cap));
			}
			// Reversed, so the screen receives the summaries in the opposite of the order
			// GetCareerProgressSummaries returned.
			htdrt_cti.Reverse();
			m_screen.DoImmediateAction("InitializeRacingTeams", htdrt_cti);
			// Stored because the same flag controls the Alt1 button's visibility and, in
			// mach_update, whether Alt1 input is acted on.
			has_star_summaries = htdrt_ss.GetAllStarSummaries().Count > 0;
			m_screen.DoImmediateAction("ShowAlt1Button", has_star_summaries);

			base.mach_init();
		}

		protected override IEnumerator mach_update()
		{
			bool should_exit = false;	
			while (!should_exit)
			{
				if (m_input_state.LEFT)
				{
					m_screen.DoImmediateAction("SelectLeft");
				}
				else if (m_input_state.RIGHT)
				{
					m_screen.DoImmediateAction("SelectRight");
				}
				else if (m_input_state.CANCEL_BTN)
				{
					ClearInput();
					SetReturnValue(new CareerCompany_TabRootReturn(HandlerAction.HA_BACK));
				}
				else if (m_input_state.ALT1_BTN && has_star_summaries)
				{
					CareerCompany_TeamRatingSummaryHandler htdrt_summaryHandler = new CareerCompany_TeamRatingSummaryHandler();
					// Set true for exactly as long as the popup coroutine runs, so
					// subscreen_popup_is_up reports the popup during that time.
					m_popup_is_up = true;
					yield return MachUIWindowManager.DoScreen(htdrt_summaryHandler);
					m_popup_is_up = false;
				}

				yield return null;
			}
			m_screen.DoImmediateAction("StopAnimations");
		}

		public override CareerCompany_TabRootReturn GetExitValue()
		{
			return new CareerCompany_TabRootReturn(HandlerAction.HA_EXIT);
		}

		protected override bool subscreen_popup_is_up() { return m_popup_is_up; }

		protected override string get_tab_name() { return "Racing Teams"; }

		protected override void child_screen_activated()
		{
			// Animations run only while this tab is the active child screen.
			m_screen.DoImmediateAction("StartAnimations");
			base.child_screen_activated();
		}

		protected override void child_screen_deactivated()
		{
			m_screen.DoImmediateAction("StopAnimations");
			// Deactivation stops the animations and clears any pending return value.
			SetReturnValue(null);
			base.child_screen_deactivated();
		}

		private ICareerCompany get_career_company()
		{
			return GSProxy.gameState.GetCareerCompany();
		}

		bool m_popup_is_up;
		bool has_star_summaries;
	}
}
