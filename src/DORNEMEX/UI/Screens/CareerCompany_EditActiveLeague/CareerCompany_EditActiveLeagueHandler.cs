/*
 * Drives the series participation screen. On init it reads the career company's league team
 * summaries, keeps only the unlocked leagues and sends them to the screen together with the
 * wallet, title and back-button state. It then loops once per frame on input. Left and right move
 * the selection and refresh the prompts. Cancel leaves with BACK, but only outside the intro path.
 * Accept leaves with SEASON_SELECTED, but only for a league the player is not yet in and can
 * afford. Costs come from get_state_appropriate_cost, which is free for started teams and at
 * career start.
 */
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.UI.Screens.CareerCompany_EditActiveLeague
{

    /// <summary>
    /// An immutable snapshot of one league's state for the screen. The handler builds it and the
    /// screen turns it into a card.
    /// </summary>
    public class EditLeagueSummary
    {
        public readonly LeagueId leagueId;
        public readonly int starCount;
        public readonly int teamCost;
        public readonly bool hasTeam;
        public readonly bool isActive;
        public readonly bool isAbandoned;

        public EditLeagueSummary(LeagueId _league, int star_count, int team_cost, bool has_team, bool is_active, bool is_abandoned)
        {
            leagueId = _league;
            starCount = star_count;
            teamCost = team_cost;
            hasTeam = has_team;
            isActive = is_active;
            isAbandoned = is_abandoned;
        }
    }
    /// <summary>
    /// Reuses the league career selection's return type, so the caller receives the same BACK /
    /// SEASON_SELECTED shape from both screens.
    /// </summary>
    public class CareerCompany_EditActiveLeagueHandler : AMachScreenHandler<Screens.CareerCompany_LeagueCareerSelection.CareerCompany_LeagueCareerSelectionReturn>
    {
        protected override bool m_uses_screen_history_system 
        { 
            get 
            {
                return false;
            } 
        }

        public CareerCompany_EditActiveLeagueHandler()
            : base(typeof(CareerCompany_EditActiveLeague).ToString(), HandlerAction.HA_PRESENT)
        {
        }

        /// <summary>
        /// Sends "SetSeasonDisplay" first, because update_button_prompts below asks the screen for
        /// the selected payload, and there is no selection until the list has been initialized.
        /// </summary>
        protected override void mach_init()
        {
            ICareerCompany cc = get_career_company();
            List<LeagueTeamSummaryData> teams = cc.GetLeagueTeamSummaries();
            List<EditLeagueSummary> league_summaries = new List<EditLeagueSummary>();
            // A career counts as starting only while the intro path is active and no career is in
            // progress yet. This same test makes every team free in get_state_appropriate_cost.
            bool is_starting_career = cc.ShouldTakeIntroPath() && !cc.IsCareerInProgress();
            for (int i = 0; i < teams.Count; i++)
            {
                // Locked leagues are left out entirely, so the card list holds only unlocked
                // leagues, in summary order.
                if(teams[i].IsLeagueUnlocked())
                {
                    LeagueId series = teams[i].GetLeagueId();
                    bool has_team = teams[i].IsLeagueTeamStarted();

                    int team_cost = get_state_appropriate_cost(series);

                    bool is_abandoned = false;
                    league_summaries.Add(new EditLeagueSummary(teams[i].GetLeagueId(), teams[i].GetStarCount(),
                        team_cost, has_team, teams[i].IsPlayerCurrentlyInLeague(), is_abandoned));
                }
            }

            m_screen.DoImmediateAction("SetSeasonDisplay", league_summaries);
            m_screen.DoImmediateAction("SetWallet", cc.GetMoney());
            m_screen.DoImmediateAction("SetTitle", is_starting_career );
            // The back prompt is hidden during the intro path, which matches the cancel check in
            // mach_update.
            m_screen.DoImmediateAction("ShowBackButton", !cc.ShouldTakeIntroPath());
            base.mach_init();
            // Sets the add and abandon prompts for the initially selected card, after
            // base.mach_init.
            update_button_prompts();
        }

        /// <summary>
        /// Reads one input per frame, and the branches are mutually exclusive in the order left,
        /// right, cancel, accept. The loop exits only after a return value has been set.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            ICareerCompany cc = get_career_company();
            bool m_should_exit = false;
            while (!m_should_exit)
            {
                if (m_input_state.LEFT)
                {
                    m_screen.DoImmediateAction("SelectLeft");
                    update_button_prompts();
                }
                else if (m_input_state.RIGHT)
                {
                    m_screen.DoImmediateAction("SelectRight");
                    update_button_prompts();
                }
                else if (m_input_state.CANCEL_BTN && !cc.ShouldTakeIntroPath())
                {
                    Screens.CareerCompany_LeagueCareerSelection.CareerCompany_LeagueCareerSelectionReturn m_return = new Screens.CareerCompany_LeagueCareerSelection.CareerCompany_LeagueCareerSelectionReturn(HandlerAction.HA_BACK);
                    m_return.selection = Screens.CareerCompany_LeagueCareerSelection.CareerCompany_LeagueCareerSelectionReturn.ReturnValue.BACK;
                    SetReturnValue(m_return);
                    m_should_exit = true;
                }
                else if (m_input_state.ACCEPT_BTN)
                {
                    LeagueId lid = m_screen.GetValue<LeagueId>("GetSelectedPayload");
                    // Accept does nothing for a league the player is already in, or when money is
                    // below the cost. For example, with 500 money and a 1000 cost the press is
                    // ignored and the loop carries on.
                    if(cc.GetLeagueTeamSummaryByLeague(lid).IsPlayerCurrentlyInLeague() == false &&
                        cc.GetMoney() >= get_state_appropriate_cost( lid ))
                    {
                        Screens.CareerCompany_LeagueCareerSelection.CareerCompany_LeagueCareerSelectionReturn m_return = new Screens
                            .CareerCompany_LeagueCareerSelection.CareerCompany_LeagueCareerSelectionReturn(HandlerAction.HA_ACCEPT);
                        m_return.selection = Screens.CareerCompany_LeagueCareerSelection.CareerCompany_LeagueCareerSelectionReturn.ReturnValue.SEASON_SELECTED;
                        m_return.league_selection = m_screen.GetValue<LeagueId>("GetSelectedPayload");
                        SetReturnValue(m_return);
                        m_should_exit = true;
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// The value used when the handler is exited from outside rather than through cancel or
        /// accept.
        /// </summary>
        public override CareerCompany_LeagueCareerSelection.CareerCompany_LeagueCareerSelectionReturn GetExitValue()
        {
            return new CareerCompany_LeagueCareerSelection.CareerCompany_LeagueCareerSelectionReturn(HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// Cost is 0 if the league's team has already started or the career is just starting, and
        /// GetNewTeamCostByLeague otherwise. For example, an unstarted team mid-career with a
        /// new-team cost of 2000 returns 2000, while the same league at career start returns 0.
        /// </summary>
        private int get_state_appropriate_cost(LeagueId series)
        {
            ICareerCompany cc = get_career_company();
            bool is_starting_career = cc.ShouldTakeIntroPath() && !cc.IsCareerInProgress();
            LeagueTeamSummaryData ltsd = cc.GetLeagueTeamSummaryByLeague(series);
            // ltsd is checked for null, so a league with no summary falls through to the
            // career-start test and then to the new-team cost.
            int cost_to_return = (ltsd != null && ltsd.IsLeagueTeamStarted()) || is_starting_career ? 0 : cc.GetNewTeamCostByLeague(series);
            return cost_to_return;
        }

        /// <summary>
        /// Refreshes the prompts for the current selection. Add is shown only for an unstarted team
        /// and greyed out when the player can't afford it. Abandon follows whether the player is
        /// currently in the league.
        /// </summary>
        private void update_button_prompts()
        {
            ICareerCompany cc = get_career_company();
            LeagueId id = m_screen.GetValue<LeagueId>("GetSelectedPayload");
            LeagueTeamSummaryData ltsd = cc.GetLeagueTeamSummaryByLeague(id);
            // If the selected league has no summary, the prompts keep their previous state.
            if (ltsd != null)
            {
                m_screen.DoImmediateAction("ShowAddButton", (ltsd.IsLeagueTeamStarted() == false));
                m_screen.DoImmediateAction("DisableAddButton", (cc.GetMoney() < get_state_appropriate_cost(ltsd.GetLeagueId())));
                m_screen.DoImmediateAction("ShowAbandonButton", ltsd.IsPlayerCurrentlyInLeague() );
            }
        }

        private ICareerCompany get_career_company()
        {
            return GSProxy.gameState.GetCareerCompany();
        }
    }
}
