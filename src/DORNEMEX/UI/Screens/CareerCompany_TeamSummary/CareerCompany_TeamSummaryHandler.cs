/*
 * Runs the career team summary tab: it builds the action menu from the career company's season
 * state, fills the company display, and turns menu selections into a CareerCompany_TabRootReturn
 * for the tab root. Season choices either take the single active league directly or open a league
 * selection screen as a popup and copy its choice. Menu ids are fixed strings compared in the
 * update loop, while the labels carry the season number. The popup flag is what
 * subscreen_popup_is_up reports while a child screen runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.UI.Screens.CareerCompany_LeagueCareerSelection;
using DORNEMEX.UI.Screens.CareerCompany_EditActiveLeague;
using UnityEngine.Video;
using DORNEMEX.Types;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.CareerCompany_TeamSummary
{
	public class CareerCompany_TeamSummaryHandler : AMachScreenHandler<CareerCompany_TabRootReturn>
	{
		/// <summary>
		/// True only while a league selection or edit screen launched from this tab is being
		/// awaited.
		/// </summary>
		private bool m_popup_is_up = false;

		protected override void mach_init()
		{
			ICareerCompany cc = get_career_company();
			List<TeamSummaryButtonPacket> button_packets = new List<TeamSummaryButtonPacket>();

			int season_count = cc.GetSeasonCount();

			// With no seasons yet, the menu has only the intro start and career options buttons.
			if(season_count == 0)
			{
				button_packets.Add(new TeamSummaryButtonPacket("START INTRO SEASON", "START INTRO SEASON"));

				button_packets.Add(new TeamSummaryButtonPacket("CAREER OPTIONS", "CAREER OPTIONS"));
			}
			else
			{
				bool is_complete = cc.AreAllActiveSeriesComplete();

				// Ids keep a trailing space and no number, so one id matches every season, while
				// the labels add the number; with three seasons played and all series complete,
				// the menu reads REVIEW SEASON 3 and START SEASON 4.
				int next_season = season_count + 1;

				if(is_complete)
				{
					button_packets.Add(new TeamSummaryButtonPacket("REVIEW SEASON ", "REVIEW SEASON " + season_count));

					button_packets.Add(new TeamSummaryButtonPacket("START SEASON ", "START SEASON " + next_season));
				}
				else
				{
					button_packets.Add(new TeamSummaryButtonPacket("CONTINUE SEASON ", season_count > 0 ? "CONTINUE SEASON " + season_count : "CONTINUE INTRO SEASON"));
				}

				button_packets.Add(new TeamSummaryButtonPacket("CAREER OPTIONS", "CAREER OPTIONS"));
			}

			m_screen.DoImmediateAction("InitializeSelectionMenu", button_packets);

			// The change-name prompt here and the alt1 input below are both gated on the career
			// not taking the intro path.
			m_screen.DoImmediateAction("ShowChangeNameButton", !cc.ShouldTakeIntroPath());

			refresh_display();

			base.mach_init();
		}

		protected override IEnumerator mach_update()
		{
			// Any pending DLC notification is shown before menu input is handled.
			yield return DLCNotificationUI.MaybeDoNewDLCNotification();

			bool should_exit = false;

			while(!should_exit)
			{
				if(m_input_state.CANCEL_BTN)
				{
					ClearInput();
					SetReturnValue(new CareerCompany_TabRootReturn(HandlerAction.HA_BACK));
				}
				else if(m_input_state.ACCEPT_BTN)
				{
					string selected_id = m_screen.GetValue<string>("GetSelectedId");

					CareerCompany_TabRootReturn ret_val = new CareerCompany_TabRootReturn(HandlerAction.HA_ACCEPT);

					if(selected_id == "START INTRO SEASON" ||
					   selected_id == "CONTINUE SEASON " ||
					   selected_id == "REVIEW SEASON " )
					{
						List<CareerProgressSummary> summaries = get_career_company().GetActiveCareerProgressSummaries();

						// With several active leagues, the player picks one in a popup. Only a
						// SEASON_SELECTED result sets a return value, so backing out of the popup
						// leaves this tab running with nothing chosen.
						if(summaries.Count > 1)
						{
							DORNEMEXAudio.PlayUISound(UISound.Action);

							yield return m_screen.DoAction("OnInteract");

							m_popup_is_up = true;

							CareerCompany_LeagueCareerSelectionHandler league_selection =
								new CareerCompany_LeagueCareerSelectionHandler();

							yield return MachUIWindowManager.DoScreen(league_selection);

							CareerCompany_LeagueCareerSelectionReturn league_ret_val =
								league_selection.GetReturnValue();

							if(league_ret_val.selection ==
							   CareerCompany_LeagueCareerSelectionReturn.ReturnValue.SEASON_SELECTED)
							{
								ret_val.selection = CareerCompany_TabRootReturn.ReturnValue.LEAGUE_CAREER;

								ret_val.selected_league = league_ret_val.league_selection;

								SetReturnValue(ret_val);
							}

							m_popup_is_up = false;
						}
						else
						{
							ret_val.selection = CareerCompany_TabRootReturn.ReturnValue.LEAGUE_CAREER;

							// With a single active league, that league is used directly; this path
							// expects at least one active summary.
							ret_val.selected_league = summaries[0].leagueId;

							SetReturnValue(ret_val);
						}
					}
					else if(selected_id == "EDIT SERIES PARTICIPATION")
					{
						m_popup_is_up = true;

						CareerCompany_EditActiveLeagueHandler edit_league_handler =
							new CareerCompany_EditActiveLeagueHandler();

						yield return MachUIWindowManager.DoScreen(edit_league_handler);

						CareerCompany_LeagueCareerSelectionReturn league_ret_val =
							edit_league_handler.GetReturnValue();

						if(league_ret_val.selection ==
						   CareerCompany_LeagueCareerSelectionReturn.ReturnValue.SEASON_SELECTED)
						{
							ret_val.selection = CareerCompany_TabRootReturn.ReturnValue.LEAGUE_CAREER;

							ret_val.selected_league = league_ret_val.league_selection;

							SetReturnValue(ret_val);
						}

						m_popup_is_up = false;
					}
					else if(selected_id == "CAREER OPTIONS")
					{
						ret_val.selection = CareerCompany_TabRootReturn.ReturnValue.OPTIONS;

						SetReturnValue(ret_val);
					}
					else if(selected_id == "START SEASON ")
					{
						// START SEASON maps to START_POST_SEASON and attaches no league.
						ret_val.selection = CareerCompany_TabRootReturn.ReturnValue.START_POST_SEASON;

						SetReturnValue(ret_val);
					}
				}
				else if(m_input_state.UP)
				{
					m_screen.DoImmediateAction("SelectUp");
				}
				else if(m_input_state.DOWN)
				{
					m_screen.DoImmediateAction("SelectDown");
				}
				else if(m_input_state.ALT1_BTN && !get_career_company().ShouldTakeIntroPath())
				{
					CareerCompany_TabRootReturn ret_val = new CareerCompany_TabRootReturn(HandlerAction.HA_OPTION);

					ret_val.selection = CareerCompany_TabRootReturn.ReturnValue.CHANGE_TEAM_NAME;

					SetReturnValue(ret_val);
				}

				yield return null;
			}
		}

		public override CareerCompany_TabRootReturn GetExitValue()
		{
			return new CareerCompany_TabRootReturn(HandlerAction.HA_EXIT);
		}

		protected override bool subscreen_popup_is_up()
		{
			return m_popup_is_up;
		}

		protected override string get_tab_name()
		{
			return "Team Summary";
		}

		protected override void child_screen_activated()
		{
			base.child_screen_activated();
		}

		protected override void child_screen_deactivated()
		{
			// Drops any return value set earlier, before the base deactivation handling runs.
			SetReturnValue(null);

			base.child_screen_deactivated();
		}

		public CareerCompany_TeamSummaryHandler() : base(typeof(CareerCompany_TeamSummary).ToString(), HandlerAction.HA_PRESENT)
		{

		}

		private void refresh_display()
		{
			ICareerCompany cc = get_career_company();

			// The logo sprite is looked up in the custom team logo list by the company's stored
			// logo id.
			Sprite logo = cc.GetCustomTeamLogoList().GetById(cc.GetCompanyLogo()).sprite;

			List<LeagueTeamSummaryData> data =  cc.GetLeagueTeamSummaries();

			// Team summaries are ordered with CareerProgressUtil.SortBySeriesRelevancy before
			// going into the display data, together with the company logo, name, trophy count and
			// star count.
			data.Sort((a, b) => CareerProgressUtil.SortBySeriesRelevancy(a, b));

			CompanyDisplayData cdd = new CompanyDisplayData(logo, cc.GetCompanyName(), cc.GetTotalTrophyCount(), cc.GetTotalStarCount(), data);

			m_screen.DoImmediateAction("InitializeCompanyDisplay", cdd);
		}

		private ICareerCompany get_career_company()
		{
			return GSProxy.gameState.GetCareerCompany();
		}
	}
}
