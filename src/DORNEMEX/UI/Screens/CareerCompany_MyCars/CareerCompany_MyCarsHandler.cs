/*
 * Drives the My Vehicles tab. In mach_init it makes a CarInfo for each league whose team has
 * started and whose car has a maxPossible above zero, collecting one SnapshotLoader per car, and
 * sends the cars to the screen. In mach_transition_on it runs every loader in turn while reporting
 * busy, then restores the garage camera mode, current league and paint job it recorded first.
 * mach_update forwards left and right input only when cars exist, and CANCEL sets an HA_BACK
 * return value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;
using DORNEMEX.GameState;
using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.Utility.Coroutines;

namespace DORNEMEX.UI.Screens.CareerCompany_MyCars
{
    public class CareerCompany_MyCarsHandler : AMachScreenHandler<CareerCompany_TabRootReturn>
	{
		List<SnapshotLoader> m_snapshot_loaders;

		public CareerCompany_MyCarsHandler() : base(typeof(CareerCompany_MyCars).ToString(), HandlerAction.HA_PRESENT)
		{ }

		protected override void mach_init()
		{		
			ICareerCompany htmyc_ss = get_career_company();
			List<CareerProgressSummary> htmyc_cpsums = htmyc_ss.GetCareerProgressSummaries();
			List<CarInfo> htmyc_carinfolist = new List<CarInfo>(htmyc_cpsums.Count);

			// Filled indirectly: each CarInfo constructor appends its own loader here.
			m_snapshot_loaders = new List<SnapshotLoader>(htmyc_cpsums.Count);

			for (int i = 0; i < htmyc_cpsums.Count; i++)
			{
				LeagueId htmyc_league = htmyc_cpsums[i].leagueId;
				ILeagueInfo htmyc_league_info = LeagueManager.Instance.GetLeagueInfo(htmyc_league);
				LeagueTeamSummaryData htmyc_lgsum = htmyc_ss.GetLeagueTeamSummaryByLeague(htmyc_league);
				// Every card starts with the same MachStyleSupplier.agentPic sprite.
				UnityEngine.Sprite htmyc_car_pic = MachStyleSupplier.agentPic;
				float htmyc_car_upgrade = htmyc_ss.GetUpgradePercentBySeries(htmyc_league);
				float htmyc_car_win_rate = htmyc_ss.CalcTotalWinRateInLeague(htmyc_league);
				
				// League info, upgrade percent and win rate are fetched for every summary, but
				// only started teams with maxPossible above 0 get a CarInfo and therefore a
				// loader; for example, a started team with maxPossible 0 is left out entirely.
				if (htmyc_lgsum.IsLeagueTeamStarted() &&
					htmyc_cpsums[i].carPerformancePacket.maxPossible > 0)
				{
					htmyc_carinfolist.Add(new CarInfo(htmyc_league_info,
													  htmyc_car_pic,
													  htmyc_cpsums[i].carPerformancePacket,
													  htmyc_car_upgrade,
													  htmyc_car_win_rate,
													  m_snapshot_loaders));
				}
			}

			// The car count guards both InitializeCarCards and the left/right selection messages.
			m_cars = htmyc_carinfolist.Count;
			if (m_cars > 0)
			{
				m_screen.DoImmediateAction("InitializeCarCards", htmyc_carinfolist);
			}

			base.mach_init();
		}

		protected override bool screen_is_busy() { return m_is_loading_snapshots; }

		protected override IEnumerator mach_transition_on()
		{
			// The current league and car visibility are captured before the loads so that both can
			// be put back afterwards.
			LeagueId htmyc_initial_league = LeagueManager.GetCurrentLeagueId();
			bool htmyc_car_initially_displayed = UICar.IsCarAboveGround();

			UICar_UIGarageCoordinator htmyc_ui_garage_sc = UICar.GetGarageScriptCoordinator();
			UIGarageScene htmyc_garage_scene = UIGarage.GetGarageUIScript();

			// The camera animator stays off and paint-kit lighting is used for the whole load
			// loop; the animator is re-enabled once the loads end.
			htmyc_garage_scene.EnableGarageCameraAnimator(false);
			htmyc_garage_scene.SwitchToPaintKitLightingAndEffects();

			UICarCameraMode htmyc_initial_ui_garage_mode = htmyc_ui_garage_sc.GetMode();

			m_is_loading_snapshots = true;
			// Loads run one after another, and each loader finishes before the next one starts.
			for (int i = 0; i < m_snapshot_loaders.Count; i++)
			{
				yield return m_snapshot_loaders[i].DoLoad();
			}
			htmyc_garage_scene.EnableGarageCameraAnimator(true);
			yield return htmyc_ui_garage_sc.SetMode(htmyc_initial_ui_garage_mode);

			LeagueManager.Instance.SetCurrentLeague(htmyc_initial_league);
			yield return CareerProgressUtil.UpdatePaintJob(htmyc_initial_league, htmyc_car_initially_displayed);

			htmyc_garage_scene.SwitchToChampionshipAnim();
			// Cleared only after the mode, league and paint job are restored, so screen_is_busy
			// covers the restore as well.
			m_is_loading_snapshots = false;
		}

		protected override IEnumerator mach_update()
		{
			bool should_exit = false;

			while (!should_exit)
			{
				if (m_input_state.LEFT)
				{
					if (m_cars > 0)
					{
						m_screen.DoImmediateAction("SelectLeft");
					}
				}
				else if (m_input_state.RIGHT)
				{
					if (m_cars > 0)
					{
						m_screen.DoImmediateAction("SelectRight");
					}
				}
				else if (m_input_state.CANCEL_BTN)
				{
					ClearInput();
					SetReturnValue(new CareerCompany_TabRootReturn(HandlerAction.HA_BACK));
				}
				
				yield return null;
			}
		}

		public override CareerCompany_TabRootReturn GetExitValue()
		{
			return new CareerCompany_TabRootReturn(HandlerAction.HA_EXIT);
		}

		protected override bool subscreen_popup_is_up() { return m_popup_is_up; }

		protected override string get_tab_name() { return "My Vehicles"; }

		protected override void child_screen_activated()
		{
			base.child_screen_activated();
		}

		protected override void child_screen_deactivated()
		{
			// Deactivation clears any pending return value before the base class handles it.
			SetReturnValue(null);
			base.child_screen_deactivated();
		}

		private ICareerCompany get_career_company()
		{
			return GSProxy.gameState.GetCareerCompany();
		}

		/// <summary>
		/// Never set in the code here, so subscreen_popup_is_up reports whatever value it holds.
		/// </summary>
		bool m_popup_is_up;
		bool m_is_loading_snapshots;
		int m_cars;
	}
}
