/*
 * Drives the company career tab screen. load_child_screens builds six sub-screen handlers (home
 * first), records each one's screen id and has the screen load them, and create_tabs then builds
 * the tabs and hides or shows them from career progress. Both the tab setup and the cancel path
 * use the ids recorded during loading, so loading has to come first. mach_update runs once per
 * frame until an exit is chosen. It routes cancel, the bumpers and other input to the tab menu,
 * and it polls each sub-screen's return value to decide how this screen exits. Every screen
 * operation is a string-named message that Career_TabRoot registers in its own mach_init.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.GameState;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Career_TabRoot
{
    /// <summary>
    /// The base is named by Career_TabRoot's type name, so the messages sent through m_screen reach
    /// the handlers that Career_TabRoot registers.
    /// </summary>
    public class CareerCompany_TabRootHandler : AMachScreenHandler<CareerCompany_TabRootReturn>
    {
        //--------------------
        public CareerCompany_TabRootHandler(CareerTabStartScreen startScreen, IEnumerator postTransitionOnCb, bool newHireableAvailable)
            : base(typeof(Career_TabRoot).ToString(), HandlerAction.HA_PRESENT)
        {
            // The start screen is only stored; the other two values steer the first frames of
            // mach_update and mach_transition_on.
            m_start_screen = startScreen;
            m_post_transition_on_cb = postTransitionOnCb;
            m_new_hireable_is_available = newHireableAvailable;
        }

        //--------------------
        // Data members
        
        private List<IMachScreenHandler> m_sub_screens = new List<IMachScreenHandler>();
        /// <summary>
        /// If set, this is yielded once in mach_update, after the animations have settled and
        /// before the input loop begins.
        /// </summary>
        private IEnumerator m_post_transition_on_cb = null;
        bool m_previous_ignore_screen_history_setting = false;
        /// <summary>
        /// When true, mach_transition_on shows the new-manager popup, and may then show the manager
        /// tab tutorial.
        /// </summary>
        bool m_new_hireable_is_available=false;
        private CareerTabStartScreen m_start_screen;
        /// <summary>
        /// It is only set in create_tabs, so until then cancel always exits and no input is passed
        /// on to sub-screens.
        /// </summary>
        private bool m_tabs_were_created = false; // used to gate on displaying the tab menu vs just car collection.
        /// <summary>
        /// These ids are filled in load_child_screens and are later used to address tabs through
        /// SelectSubScreen and EnableSubScreen.
        /// </summary>
        private string m_home_screen_id;
        private string m_racing_teams_screen_id;
        private string m_my_cars_screen_id;
        private string m_managers_screen_id;
        private string m_accounting_screen_id;
        private string m_history_screen_id;

        //--------------------
        protected override bool has_child_screens() { return true; }

        protected override IEnumerator load_child_screens()
        {
            // Home is added first; cancel returns to it by id rather than by position.
            CareerCompany_TeamSummary.CareerCompany_TeamSummaryHandler home_screen = new CareerCompany_TeamSummary.CareerCompany_TeamSummaryHandler();
            m_home_screen_id = home_screen.GetScreenId();
            m_sub_screens.Add(home_screen);

            CareerCompany_RacingTeams.CareerCompany_RacingTeamsHandler racing_teams_screen = new CareerCompany_RacingTeams.CareerCompany_RacingTeamsHandler();
            m_racing_teams_screen_id = racing_teams_screen.GetScreenId();
            m_sub_screens.Add(racing_teams_screen);

            CareerCompany_MyCars.CareerCompany_MyCarsHandler my_cars_screen = new CareerCompany_MyCars.CareerCompany_MyCarsHandler();
            m_my_cars_screen_id = my_cars_screen.GetScreenId();
            m_sub_screens.Add(my_cars_screen);

            CareerCompany_Managers.CareerCompany_ManagersHandler managers_screen = new CareerCompany_Managers.CareerCompany_ManagersHandler();
            m_managers_screen_id = managers_screen.GetScreenId();
            m_sub_screens.Add(managers_screen);

            CareerCompany_Accounting.CareerCompany_AccountingHandler accounting_screen = new CareerCompany_Accounting.CareerCompany_AccountingHandler();
            m_accounting_screen_id = accounting_screen.GetScreenId();
            m_sub_screens.Add(accounting_screen);

            CareerCompany_History.CareerCompany_HistoryHandler history_screen = new CareerCompany_History.CareerCompany_HistoryHandler();
            m_history_screen_id = history_screen.GetScreenId();
            m_sub_screens.Add(history_screen);

            // start up each sub screen so they're ready when we get there
            yield return m_screen.DoAction("LoadSubScreens", m_sub_screens);
        }

        protected override void create_tabs()
        {
            // The flag is set just after the tabs exist, so mach_update only forwards input once a
            // tab menu is there.
            m_screen.DoImmediateAction("CreateTabs");
            m_tabs_were_created = true;

            // set up sub screens
            adjust_subscreens_displayed();

            m_screen.DoImmediateAction("ActivateCurrentSubscreen");
        }

        //--------------------
        protected override void mach_init()
        {
            // Fills the status bar with fans, money and star count before the screen appears.
            update_career_status();
            m_trans_off_waits_for_next_screen = false;
        }

        //--------------------
        protected override IEnumerator mach_transition_on()
        {
            // note: adjust_subscreens_displayed needs to be called before this executes,
            // since it affects the tab display status.

            yield return base.mach_transition_on();

            // The tutorial is checked only after the new-manager popup closes, and it is marked
            // seen only after its own popup finishes.
            if (m_new_hireable_is_available)
            {
                var popup = new Popups.CareerCompany_NewManager.CareerCompany_NewManagerHandler();
                yield return MachUIWindowManager.DoScreen(popup);
                if (get_career_company().ShouldShowTutorial(TutorialType.MANAGER_TAB))
                {
                    var managerTabPopup = new Popups.Career_Tutorial_Manager_Tab.Career_Tutorial_Manager_TabHandler(HandlerAction.HA_PRESENT);
                    yield return MachUIWindowManager.DoScreen(managerTabPopup);
                    get_career_company().NotifyTutorialSeen(TutorialType.MANAGER_TAB);
                }
            }
        }

        //--------------------
        protected override IEnumerator mach_transition_off()
        {
            // The fade-out is only started, not awaited, so it plays while the sub-screens unload.
            m_screen.DoImmediateAction("FadeScreenOut");
            yield return m_screen.DoAction("UnloadScreens");
            yield return base.mach_transition_off();
        }

        //--------------------
        protected override IEnumerator mach_update()
        {
            LeagueId current_league_id = LeagueManager.Instance.GetCurrentLeagueInfo().id;

            bool should_exit = false;

            // don't listen to input while transitioning on/off
            while (m_screen.GetValue<bool>("ScreensDoingAnimations"))
                yield return null;

            // delay initial setting of menu to allow proper initialization
            // This allows for initial animation of page
            if (m_post_transition_on_cb != null)
                yield return m_post_transition_on_cb;

            // Input is checked in priority order: an open sub-screen popup takes all input, then
            // cancel, then the right bumper, then the left bumper, and otherwise input goes to the
            // active sub-screen.
            while (!should_exit)
            {
                if (m_screen.GetValue<bool>("SubscreenPopupIsUp"))
                {
                    // update selected tab
                    if (m_tabs_were_created)
                    {
                        // While a popup is up, cancel and the bumpers also go to the sub-screen
                        // instead of being handled here.
                        m_screen.DoImmediateAction<MachUIInputState>("UpdateSubScreen", m_input_state);
                    }
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    // The input is cleared before the animation check, so a cancel pressed during
                    // animations is consumed and does nothing.
                    ClearInput();
                    if (!m_screen.GetValue<bool>("ScreensDoingAnimations"))
                    {
                        // For example, with tab 2 selected, cancel jumps back to home; from tab 0,
                        // or when no tabs exist, it exits with HA_BACK and EXIT.
                        if (m_tabs_were_created && (m_screen.GetValue<int>("GetSelectedTab") > 0))
                        {
                            m_screen.DoImmediateAction("SelectSubScreen", m_home_screen_id);
                        }
                        else
                        {
                            should_exit = exit_screen(HandlerAction.HA_BACK, CareerCompany_TabRootReturn.ReturnValue.EXIT, LeagueId.Invalid);
                        }
                    }
                }
                else if (m_input_state.RIGHT_BUMPER)
                {
                    if (!m_screen.GetValue<bool>("ScreensDoingAnimations"))
                    {
                        m_screen.DoImmediateAction("RightBumper");
                    }
                }
                else if (m_input_state.LEFT_BUMPER)
                {
                    if (!m_screen.GetValue<bool>("ScreensDoingAnimations"))
                    {
                        m_screen.DoImmediateAction("LeftBumper");
                    }
                }
                else if (m_tabs_were_created)
                {
                    // pass on to active sub-screen
                    m_screen.DoImmediateAction<MachUIInputState>("UpdateSubScreen", m_input_state);

                    // When a sub-screen reports changes, the status bar is refreshed and then
                    // CancelChanges(false) is awaited before the frame ends.
                    if (m_screen.GetValue<bool>("ChangesWereMade"))
                    {
                        update_career_status();

                        yield return m_screen.DoAction("CancelChanges", false);
                    }

                    // Every sub-screen is polled each frame. Handlers of another type are skipped,
                    // and EXIT and NONE cause no exit.
                    for (int i = 0; i < m_sub_screens.Count; ++i)
                    {
                        AMachScreenHandler<CareerCompany_TabRootReturn> screen = m_sub_screens[i] as AMachScreenHandler<CareerCompany_TabRootReturn>;
                        // The loop does not break. If two sub-screens both ask to leave, each call
                        // to exit_screen overwrites the return value, so the later one in list
                        // order wins.
                        if (screen != null && screen.GetReturnValue() != null)
                        {
                            // Check for state change
                            switch (screen.GetReturnValue().selection)
                            {
                                case CareerCompany_TabRootReturn.ReturnValue.EXIT:
                                    break;
                                case CareerCompany_TabRootReturn.ReturnValue.NONE:
                                    break;
                                case CareerCompany_TabRootReturn.ReturnValue.LEAGUE_CAREER:
                                    should_exit = exit_screen(HandlerAction.HA_ACCEPT, CareerCompany_TabRootReturn.ReturnValue.LEAGUE_CAREER, screen.GetReturnValue().selected_league);
                                    break;
                                case CareerCompany_TabRootReturn.ReturnValue.OPTIONS:
                                    should_exit = exit_screen(HandlerAction.HA_ACCEPT, CareerCompany_TabRootReturn.ReturnValue.OPTIONS, LeagueId.Invalid);
                                    break;
                                case CareerCompany_TabRootReturn.ReturnValue.START_POST_SEASON:
                                    should_exit = exit_screen(HandlerAction.HA_ACCEPT, CareerCompany_TabRootReturn.ReturnValue.START_POST_SEASON, LeagueId.Invalid);
                                    break;
                                case CareerCompany_TabRootReturn.ReturnValue.CHANGE_TEAM_NAME:
                                    // Changing the team name is the only choice that leaves with
                                    // HA_OPTION instead of HA_ACCEPT.
                                    should_exit = exit_screen(HandlerAction.HA_OPTION, CareerCompany_TabRootReturn.ReturnValue.CHANGE_TEAM_NAME, LeagueId.Invalid);
                                    break;
                            }
                        }
                    }
                }

                // The button bar is refreshed on every pass, including the pass that sets
                // should_exit.
                m_screen.DoImmediateAction("UpdateButtonBar");

                // Yielding null gives one loop pass per frame.
                yield return null;
            }
        }

        //------------------------
        public override CareerCompany_TabRootReturn GetExitValue()
        {
            return new CareerCompany_TabRootReturn(HandlerAction.HA_EXIT);
        }

        //------------------------
        private bool exit_screen( HandlerAction action_to_exit, CareerCompany_TabRootReturn.ReturnValue return_value, LeagueId selected_league )
        {
            // Always returns true, so callers can assign the result straight to should_exit.
            CareerCompany_TabRootReturn return_data = new CareerCompany_TabRootReturn(action_to_exit);
            return_data.selection = return_value;
            return_data.selected_league = selected_league;
            SetReturnValue(return_data);
            return true;
        }

        //------------------------
        private void update_career_status()
        {
            ICareerCompany c = get_career_company();

            Mach_CareerStatusDisplay.StatusBarDisplayInfo career_status = new Mach_CareerStatusDisplay.StatusBarDisplayInfo();
            career_status.fanCount = c.GetFans();
            career_status.moneyCount = c.GetMoney();
            career_status.starCount = c.GetTotalStarCount();
            m_screen.DoImmediateAction("InitializeCareerStatusBar", career_status);
        }

        //------------------------
        private void adjust_subscreens_displayed()
        {
            // if they are in a fresh career, they don't have team picks, cars or managers yet
            var seasonCount = get_career_company().GetSeasonCount();
            // A season count of 0 hides and locks the racing teams, my cars, accounting and
            // history tabs. For example, with 3 seasons and no manager lead, those four tabs show
            // but managers stays hidden. Home is never touched here.
            bool should_display_screens = (seasonCount != 0);
            // The non-short-circuit & means have_managers_started runs even when the season count
            // is 0.
            bool should_display_managers_screen = should_display_screens & have_managers_started();

            m_screen.DoImmediateAction("EnableSubScreen", new SubscreenBasicInfo(m_racing_teams_screen_id, should_display_screens));
            m_screen.DoImmediateAction("EnableSubScreen", new SubscreenBasicInfo(m_my_cars_screen_id, should_display_screens));
            m_screen.DoImmediateAction("EnableSubScreen", new SubscreenBasicInfo(m_accounting_screen_id, should_display_screens));
            m_screen.DoImmediateAction("EnableSubScreen", new SubscreenBasicInfo(m_history_screen_id, should_display_screens));
            m_screen.DoImmediateAction("EnableSubScreen", new SubscreenBasicInfo(m_managers_screen_id, should_display_managers_screen));
        }

        //------------------------
        private bool have_managers_started()
        {
            // we want to display the manager screen if either the player is hauling somebody, 
            // OR they've hired someone to the manager roster in order to recover their 
            // commission costs.
            ICareerCompany cc = get_career_company();
            // With no lead the result is false. A hireable manager makes it true at once.
            // Otherwise every unlocked league is scanned.
            ICompanyManagerLead lead = cc.GetCompanyManagerLead();
            if (lead == null)
                return false;

            ICompanyManager hireable = lead.GetHireableCompanyManager();
            if (hireable != null)
                return true;

            bool test_leagues = false;
            LeagueManager.ForAllUnlockedLeagues(league =>
            {
                // do a new ICareerProgress query here to not not be sensitive about the ordering of things
                ICareerProgress cp = cc.GetCareerProgressByLeague(league);
                if (cp != null)
                {
                    ICompanyManagerTeam mgrTeam = cp.GetCompanyManagerTeam();
                    if (mgrTeam != null)
                    {
                        // This covers every enum value from BUSINESS to SPONSORSHIP inclusive. The
                        // break only leaves this inner loop, and the remaining leagues are still
                        // visited, but the flag never goes back to false.
                        for (CompanyManagerType t = CompanyManagerType.BUSINESS; t <= CompanyManagerType.SPONSORSHIP; t++)
                        {
                            if (mgrTeam.GetManager(t) != null)
                            {
                                test_leagues = true;
                                break;
                            }
                        }
                    }
                }
            });

            return test_leagues;
        }

        //------------------------
        private ICareerCompany get_career_company()
        {
            // The company is fetched again from the game state on each call rather than cached.
            IGameState gs = GSProxy.gameState;
            return gs.GetCareerCompany();
        }
    }
}
