/*
 * Drives the series involvement screen. At init it builds a summary for each unlocked series from
 * the career data, highest league first, sends them to the screen, and then marks each card as
 * joined, skipped, disabled or confirmed from the saved post-season plan. While the screen is
 * open, accept toggles the selected card and recomputes cost, left and right move the selection,
 * and the alt button saves the plan once it is affordable and holds at least one series. The
 * per-card payloads on the screen are the only record of the player's choices, and grab_selection
 * reads them back each time it is needed.
 */
using System;
using System.Collections.Generic;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.GameState;

namespace DORNEMEX.UI.Screens.Career_SeriesInvolvementSelection
{
	public class Career_SeriesInvolvementSelectionHandler : AMachScreenHandler<Career_SeriesInvolvementSelectionReturn>
	{
		/// <summary>
		/// Cached by adjust_cost and read by the alt-button check; it only changes when adjust_cost
		/// runs, at init and after each toggle.
		/// </summary>
		private bool m_can_afford;

		protected override void mach_init()
		{
            var career_company = get_career_company();
            var full_plan = career_company.GetAllPostSeasonStatus();

			var careerProgressItems = career_company.GetCareerProgressSummaries();
			var series_involvement_summaries = new List<SeriesInvolvementSummary>();

			careerProgressItems.Reverse(); //to order with highest league first

			for (int i = 0; i < careerProgressItems.Count; i++)
			{
				var leagueId = careerProgressItems[i].leagueId;
				// Locked leagues get no card; initialize_options and grab_selection check the same
				// condition, so no message targets a card that doesn't exist.
				if (LeagueManager.Instance.LeagueIsUnlocked(leagueId))
				{
					var leagueTeamSummary = career_company.GetLeagueTeamSummaryByLeague(leagueId);
					bool involved = leagueTeamSummary.IsPlayerCurrentlyInLeague();
					bool teamStarted = leagueTeamSummary.IsLeagueTeamStarted();
					int stars = leagueTeamSummary.GetStarCount();
					int cost = career_company.GetNewTeamCostByLeague(leagueId);
					// Arguments are given in the constructor's order: teamStarted fills hasTeam
					// and involved fills isActive.
					series_involvement_summaries.Add(new SeriesInvolvementSummary(leagueId, stars, cost, teamStarted, involved));
				}
			}
			// Must come before the per-league option messages below, because those look up the
			// cards created here.
			m_screen.DoImmediateAction("InitController", series_involvement_summaries);

			var series_availability = new LeagueBundle<bool>();
			LeagueManager.ForAllValidLeagues((series) =>
			{
				// A series counts as having teams available while its post-season state is not
				// complete; initialize_options uses this to decide whether an unplanned series is
				// forced to skip.
				var active = full_plan.GetByLeague(series).state != PostSeasonState.PSS_COMPLETE;
				var status = full_plan.GetByLeague(series);
				series_availability.SetByLeague(series, active && !status.isPlanned);
				initialize_options(series, status, active);
            });

			// Runs after every option is set, so the first cost display reflects the planned
			// payloads.
			adjust_display();

			m_screen.DoImmediateAction("SetWallet", career_company.GetMoney());

			base.mach_init();
		}

		protected override System.Collections.IEnumerator mach_update()
		{
			bool should_exit = false;
			// One input is handled per frame, in priority order: accept, alt, right, left.
			while (!should_exit)
			{
				if (m_input_state.ACCEPT_BTN)
				{
					// Toggle first, so the accept prompt and cost refresh read the new payload;
					// input isn't polled while the interact animation is yielded on.
					m_screen.DoImmediateAction("ToggleSelectedOption");
					update_accept_button();
					adjust_display();
					play_sound(HandlerAction.HA_ACCEPT);


					yield return m_screen.DoAction("OnInteractToggleSeries");
				}
				else if (m_input_state.ALT1_BTN)
				{
					// Presses are ignored unless the last cost update found the total affordable
					// and at least one series is joined.
					if (m_can_afford && get_series_involved_count() > 0)
					{
						var selection = grab_selection();

						// The plan is written to the career before the exit value is set.
						get_career_company().SetPostSeasonStatusPlan(selection);
						should_exit = exit_screen(HandlerAction.HA_ACCEPT);
						m_trans_off_waits_for_next_screen = false;
					}
				}
				else if (m_input_state.RIGHT)
				{
					m_screen.DoImmediateAction("SelectRight");
					update_accept_button();
				}
				else if (m_input_state.LEFT)
				{
					m_screen.DoImmediateAction("SelectLeft");
					update_accept_button();
				}
				yield return null;
			}
		}


		public Career_SeriesInvolvementSelectionHandler() : base(typeof(Career_SeriesInvolvementSelection).ToString(), HandlerAction.HA_PRESENT)
		{

		}

		public override Career_SeriesInvolvementSelectionReturn GetExitValue()
		{
			return new Career_SeriesInvolvementSelectionReturn(HandlerAction.HA_EXIT);
		}

		private bool exit_screen(HandlerAction action_to_exit)
		{
			Career_SeriesInvolvementSelectionReturn return_value = new Career_SeriesInvolvementSelectionReturn(action_to_exit);
			// accept is true only for an HA_ACCEPT exit; GetExitValue's HA_EXIT result leaves it
			// false.
			return_value.accept = action_to_exit == HandlerAction.HA_ACCEPT;
			SetReturnValue(return_value);
            return true;
		}
        /// <summary>
        /// Example outcomes for an unlocked league: planned → joined, and if also complete →
        /// disabled and shown confirmed; unplanned and complete → skipped and disabled; unplanned
        /// and still active → left as created, payload false and enabled.
        /// </summary>
        void initialize_options(LeagueId league, PostSeasonStatus status, bool available_teams_exist)
		{
			if (LeagueManager.Instance.LeagueIsUnlocked(league))
			{
				if (status.isPlanned)
				{
					m_screen.DoImmediateAction("SetOptionToJoin", league);
                    if (status.state == PostSeasonState.PSS_COMPLETE)
                    {
                        m_screen.DoImmediateAction("DisableOption", league);
						m_screen.DoImmediateAction("SetOptionToAlreadyConfirmed", league);
					}
                }
				else if(!available_teams_exist)
				{
					m_screen.DoImmediateAction("SetOptionToSkip", league);
					m_screen.DoImmediateAction("DisableOption", league);
				}
			}
		}

		private ICareerCompany get_career_company()
        {
			return GSProxy.gameState.GetCareerCompany();
        }
        LeagueBundle<bool> grab_selection()
		{
			var selection = new LeagueBundle<bool>();
			// Locked leagues are always false; unlocked ones take their card's payload.
			selection.SetForEachLeague((league) => (LeagueManager.Instance.LeagueIsUnlocked(league) && m_screen.GetValue<LeagueId, bool>("GetLeagueInvolvement", league)));
			return selection;
		}
		private void adjust_display()
		{
			adjust_cost();
		}

		private void adjust_cost()
		{
			// Sums the new-team cost of each selected series that has no started team. For
			// example, two joined series, one already started and one costing 3000, give a total
			// of 3000.
			var current_plan = grab_selection();
			int total_cost = 0;
			var cc = get_career_company();
			var summaries = cc.GetLeagueTeamSummaries();
			LeagueManager.ForAllValidLeagues((series) =>
			{
				if (!current_plan.GetByLeague(series))
				{
					return;
				}
				if (cc.GetLeagueTeamSummaryByLeague(series).IsLeagueTeamStarted())
				{
					return;
				}
				total_cost += get_career_company().GetNewTeamCostByLeague(series);
				
			});

			// A total equal to the money on hand still counts as affordable.
			m_can_afford = total_cost <= cc.GetMoney();

			m_screen.DoImmediateAction("SetCost", new CostDisplay(total_cost, m_can_afford, get_series_involved_count()));
		}

		private void update_accept_button()
		{
			m_screen.DoImmediateAction("UpdateAcceptButton");
		}

		int get_series_involved_count()
		{
			// Counts the true entries of a freshly read selection, so it always matches the
			// current payloads.
			var selection = grab_selection();

			int involved_count = 0;
			selection.DoForAllLeagues((v) => { involved_count += v ? 1 : 0; });
	
			return involved_count;
		}

		void log_selections()
		{
			var selection = grab_selection();
			string temp = "";
			LeagueManager.ForAllValidLeagues((lt) =>
			{
				temp += string.Format("{0} is marked {1}", lt, selection.GetByLeague(lt));
				temp += "\n";
			});
		}
	}
}
