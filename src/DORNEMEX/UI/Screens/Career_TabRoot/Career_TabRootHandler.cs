/*
 * Runs the tabbed career hub. It builds the sub-screen handlers in tab order, hands them to the
 * screen for loading, and then checks input and each sub-screen's return value once per frame
 * until one of them asks to leave. The first tab is either the event screen or, at the end of the
 * season, the season summary; the garage, standings, sponsor interest and about-me tabs follow. A
 * status bar showing fans, money and stars is filled at init and filled again whenever the screen
 * reports changes. Sub-screen updates are held back until create_tabs has run, which a flag
 * records; leaving means storing a Career_TabRootReturn and ending the update loop.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DORNEMEX.Utility;
using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Attach;
using DORNEMEX.Globals;
using DORNEMEX.UI.Screens.Common_SeasonStandings;
using DORNEMEX.UI.Screens.Career_SponsorInterest;
using DORNEMEX.UI.Screens.Career_Event;
using DORNEMEX.GameState;
using DORNEMEX.UI.Screens.Career_Garage;
using DORNEMEX.UI.Screens.Career_AboutMe;
using DORNEMEX.UI.Screens.Career_SeasonSummary;

namespace DORNEMEX.UI.Screens.Career_TabRoot
{
    public class Career_TabRootHandler : AMachScreenHandler<Career_TabRootReturn>
    {
        /// <summary>
        /// Sub-screen handlers in tab order; LoadSubScreens receives the whole list, and
        /// mach_update scans it every frame for return values.
        /// </summary>
        List<IMachScreenHandler> m_sub_screens = new List<IMachScreenHandler>();

        bool m_previous_ignore_screen_history_setting;

        /// <summary>
        /// Tab to open first; once the about screen has been selected it is reset to DEFAULT, so
        /// later calls to adjust_subscreens_displayed do not jump back to that tab.
        /// </summary>
        CareerTabStartScreen m_start_screen;
        /// <summary>
        /// Only forwarded to the event handler's constructor.
        /// </summary>
        bool m_new_hireable_available;
        /// <summary>
        /// Set by create_tabs; until then input is not forwarded to sub-screens, and cancel exits
        /// directly instead of returning to the first tab.
        /// </summary>
        bool m_tabs_were_created;

        /// <summary>
        /// Id of the event or season-summary tab; cancel on any other tab returns here.
        /// </summary>
        string m_first_screen_id;
        string m_event_screen_id;
        string m_garage_screen_id;
        string m_about_screen_id;

        /// <summary>
        /// Ends at 2 after load_child_screens, being incremented once after the garage is added and
        /// once after the standings.
        /// </summary>
        int m_schedule_screen_idx;
        
        protected override bool has_child_screens()
        {
            return true;
        }

        /// <summary>
        /// Builds the handlers in tab order, waits for the screen to load them, and then clears all
        /// loading indicators.
        /// </summary>
        protected override IEnumerator load_child_screens()
        {
            LeagueId id = LeagueManager.Instance.GetCurrentLeagueInfo().id;

            ICareerProgress progress = get_career_progress();
            // Outside the end of the season the event screen leads; at END_OF_SEASON the summary
            // takes its place, and m_event_screen_id is left unassigned.
            if(progress.GetCurrentState() != CareerProgressState.END_OF_SEASON)
            {
                Career_EventHandler event_screen = new Career_EventHandler(HandlerAction.HA_PRESENT, m_new_hireable_available);
                m_event_screen_id = event_screen.GetScreenId();
                m_first_screen_id = m_event_screen_id;
                m_sub_screens.Add(event_screen);
            }
            else
            {
                var sum_screen = new Career_SeasonSummaryHandler(false);
                m_first_screen_id = sum_screen.GetScreenId();
                m_sub_screens.Add(sum_screen);
            }

            m_schedule_screen_idx = 0;

            Career_GarageHandler garage_screen = new Career_GarageHandler(HandlerAction.HA_PRESENT);
            m_garage_screen_id = garage_screen.GetScreenId();
            m_sub_screens.Add(garage_screen);
            m_schedule_screen_idx++;

            // The standings open on the current event index as validated by SeasonProgressUtil
            // from the season progress.
            int this_event_index = SeasonProgressUtil.GetValidCurrentEventIndex(progress.GetCurrentSeasonProgress());
            m_sub_screens.Add(new Common_SeasonStandingsHandler(id, true, this_event_index));
            m_schedule_screen_idx++;

            Career_SponsorInterestHandler sponsor_screen = new Career_SponsorInterestHandler();
            m_sub_screens.Add(sponsor_screen);

            Career_AboutMeHandler about_screen = new Career_AboutMeHandler();
            m_about_screen_id = about_screen.GetScreenId();
            m_sub_screens.Add(about_screen);

            // Waits until the screen has processed LoadSubScreens before the loading indicators
            // are popped.
            yield return m_screen.DoAction("LoadSubScreens", m_sub_screens);

            LoadingIndicator.PopAllLoad();
        }

        /// <summary>
        /// The flag set here unlocks sub-screen updates in mach_update.
        /// </summary>
        protected override void create_tabs()
        {
            m_screen.DoImmediateAction("CreateTabs");
            m_tabs_were_created = true;

            // Runs before ActivateCurrentSubscreen, so activation acts on the about tab when that
            // was the requested start screen, and the garage tab is already enabled or disabled.
            adjust_subscreens_displayed();
            m_screen.DoImmediateAction("ActivateCurrentSubscreen");
        }

        /// <summary>
        /// Fills the status bar once at init; mach_update refreshes it after changes.
        /// </summary>
        protected override void mach_init()
        {
            update_career_status();
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
        }
        
        /// <summary>
        /// For a RACE return, pushes the pre-race fade before unloading, then after the base
        /// transition waits frame by frame until the fader reports it has faded in.
        /// </summary>
        protected override IEnumerator mach_transition_off()
        {
            ScreenFader m_fader = UI_Attach.Instance.GetScreenFaderAttachPoint().GetComponent<ScreenFader>();

            // This is the value stored by exit_screen when the update loop ended.
            Career_TabRootReturn retValue = (Career_TabRootReturn)GetReturnValue();
            bool should_fade = retValue.selection == Career_TabRootReturn.ReturnValue.RACE;
            if (should_fade)
            {
                m_fader.PushFader("PreRace_Fade");
            }

            m_screen.DoImmediateAction("FadeScreenOut");
            yield return m_screen.DoAction("UnloadScreens");

            yield return base.mach_transition_off();

            if (should_fade)
            {
                while (!m_fader.IsFadedIn())
                {
                    yield return null;
                }
            }
        }
        
        /// <summary>
        /// Waits for the screen's animations to end, then loops once per frame until should_exit is
        /// set. Each pass handles at most one of these, in priority order: an open popup, cancel,
        /// right bumper, left bumper, sub-screen update.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            // Kept so that a league change made inside a sub-screen can be detected and the garage
            // tab re-evaluated.
            LeagueId last_series = LeagueManager.Instance.GetCurrentLeagueInfo().id;

            bool should_exit = false;
            while(m_screen.GetValue<bool>("ScreensDoingAnimations"))
            {
                yield return null;
            }

            while (!should_exit)
            {
                // While a sub-screen popup is open, input goes only to the sub-screen, so cancel
                // and the bumpers cannot switch tabs underneath it.
                if (m_screen.GetValue<bool>("SubscreenPopupIsUp"))
                {
                    if(m_tabs_were_created)
                    {
                        m_screen.DoImmediateAction("UpdateSubScreen", m_input_state);
                    }
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    // Input is cleared before the animation check, so a cancel pressed during an
                    // animation is dropped rather than kept for later.
                    ClearInput();
                    if(!m_screen.GetValue<bool>("ScreensDoingAnimations"))
                    {
                        if (m_tabs_were_created)
                        {
                            // Cancel on any later tab goes back to the first tab, and only on tab
                            // 0 does it leave. For example, with tab 3 selected it selects
                            // m_first_screen_id; with tab 0 it stores EXIT with HA_BACK.
                            if (m_screen.GetValue<int>("GetSelectedTab") > 0)
                            {
                                m_screen.DoImmediateAction("SelectSubScreen", m_first_screen_id);
                            }
                            else
                            {
                                should_exit = exit_screen(HandlerAction.HA_BACK, Career_TabRootReturn.ReturnValue.EXIT);
                            }
                        }
                        else
                        {
                            should_exit = exit_screen(HandlerAction.HA_BACK, Career_TabRootReturn.ReturnValue.EXIT);
                        }
                    }
                }
                else if (m_input_state.RIGHT_BUMPER)
                {
                    // Bumper presses are ignored while tabs are animating.
                    if(!m_screen.GetValue<bool>("ScreensDoingAnimations"))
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
                    m_screen.DoImmediateAction("UpdateSubScreen", m_input_state);

                    // After a reported change, the status bar is refreshed; if the current league
                    // no longer matches last_series, last_series is updated and the garage tab is
                    // re-evaluated. CancelChanges is then awaited with false.
                    if(m_screen.GetValue<bool>("ChangesWereMade"))
                    {
                        update_career_status();
                        if(!LeagueManager.Instance.CurrentLeagueMatches(last_series))
                        {
                            last_series = LeagueManager.Instance.GetCurrentLeagueInfo().id;
                            adjust_subscreens_displayed();
                        }

                        yield return m_screen.DoAction("CancelChanges", false);
                    }

                    // Only sub-screens sharing this return type are checked. exit_screen always
                    // returns true, so if several sub-screens report in the same pass, the last
                    // one in list order decides the stored return value.
                    for(int i=0; i < m_sub_screens.Count; ++i)
                    {
                        IMachScreenHandler scrn_hndlr = m_sub_screens[i];
                        AMachScreenHandler<Career_TabRootReturn> castedVer = scrn_hndlr as AMachScreenHandler<Career_TabRootReturn>;
                        if(castedVer != null)
                        {
                            Career_TabRootReturn retVal = castedVer.GetReturnValue();
                            if(retVal != null)
                            {
                                switch(retVal.selection)
                                {
                                    case Career_TabRootReturn.ReturnValue.NONE:
                                        continue;
                                    case Career_TabRootReturn.ReturnValue.EXIT:
                                        should_exit = exit_screen(HandlerAction.HA_BACK, Career_TabRootReturn.ReturnValue.EXIT);
                                        continue;
                                    case Career_TabRootReturn.ReturnValue.RACE:
                                        should_exit = exit_screen(HandlerAction.HA_ACCEPT, Career_TabRootReturn.ReturnValue.RACE);
                                        // Leaving for a race does not make the transition off wait
                                        // for the next screen.
                                        m_trans_off_waits_for_next_screen = false;
                                        continue;
                                    case Career_TabRootReturn.ReturnValue.SIM_RACE:
                                        should_exit = exit_screen(HandlerAction.HA_CONFIRM, Career_TabRootReturn.ReturnValue.SIM_RACE);
                                        continue;
                                    case Career_TabRootReturn.ReturnValue.GARAGE:
                                        // GARAGE only switches tabs and keeps the loop running.
                                        m_screen.DoImmediateAction("SelectSubScreen", m_garage_screen_id);
                                        continue;
                                    case Career_TabRootReturn.ReturnValue.POST_SEASON:
                                        should_exit = exit_screen(HandlerAction.HA_ACCEPT, Career_TabRootReturn.ReturnValue.POST_SEASON);
                                        continue;
                                    case Career_TabRootReturn.ReturnValue.CHARACTER_CREATOR:
                                        LoadingIndicator.PushLoad("CareerPaintkitOrCCLoad");
                                        should_exit = exit_screen(HandlerAction.HA_OPTION, Career_TabRootReturn.ReturnValue.CHARACTER_CREATOR);
                                        continue;
                                    case Career_TabRootReturn.ReturnValue.PAINTKIT:
                                        LoadingIndicator.PushLoad("CareerPaintkitOrCCLoad");
                                        should_exit = exit_screen(HandlerAction.HA_OPTION, Career_TabRootReturn.ReturnValue.PAINTKIT);
                                        continue;
                                    case Career_TabRootReturn.ReturnValue.OPTIONS:
                                        should_exit = exit_screen(HandlerAction.HA_ACCEPT, Career_TabRootReturn.ReturnValue.OPTIONS);
                                        continue;
                                }
                            }
                        }
                    }
                }

                // Refreshed every frame, including the final pass in which the exit was chosen.
                m_screen.DoImmediateAction("UpdateButtonBar");

                yield return null;
            }

            // Clears every loading indicator once the loop ends, including any pushed in the
            // return-value switch just before exiting.
            LoadingIndicator.PopAllLoad();
        }

        /// <summary>
        /// The screen id comes from the Career_TabRoot type name; the two arguments are only
        /// stored, for later use when the tabs and the event handler are built.
        /// </summary>
        public Career_TabRootHandler(CareerTabStartScreen startScreen, bool newHireableAvailable) 
            : base(typeof(Career_TabRoot).ToString(), HandlerAction.HA_PRESENT) 
        {
            m_start_screen = startScreen;
            m_new_hireable_available = newHireableAvailable;
        }

        /// <summary>
        /// Default result carrying HA_EXIT; this method sets no selection.
        /// </summary>
        public override Career_TabRootReturn GetExitValue()
        {
            return new Career_TabRootReturn(HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// Stores the return value read by mach_transition_off and always returns true, so callers
        /// can assign the result to should_exit; value defaults to -1, and no call here passes
        /// another.
        /// </summary>
        bool exit_screen(HandlerAction action_to_exit, Career_TabRootReturn.ReturnValue return_value, int value = -1)
        {
            var retVal = new Career_TabRootReturn(action_to_exit);
            retVal.selection = return_value;
            retVal.selection_value = value;

            SetReturnValue(retVal);
            return true;
        }

        ICareerCompany get_career_company()
        {
            return GSProxy.gameState.GetCareerCompany();
        }

        ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }

        /// <summary>
        /// True only if the player is in the current league and the team found for that league is
        /// player owned; the league check short-circuits the team lookup.
        /// </summary>
        bool is_owner()
        {
            ICareerPlayerState state = get_career_progress().GetCareerPlayerState();
            LeagueId id = LeagueManager.Instance.GetCurrentLeagueInfo().id;

            return state.PlayerIsInLeague(id) && state.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague(id).isPlayerOwned;
        }

        /// <summary>
        /// True only when the player is in a hot-seat league and that league is the current one.
        /// </summary>
        bool is_hot_seat()
        {
            ICareerPlayerState state = get_career_progress().GetCareerPlayerState();
            LeagueId id = LeagueManager.Instance.GetCurrentLeagueInfo().id;

            return state.PlayerIsInHotSeatLeague() && state.GetHotSeatLeague() == id;
        }

        /// <summary>
        /// When a race result display exists, fans and money come from its start values rather than
        /// the player's current totals; stars always come from the company total.
        /// </summary>
        void update_career_status()
        {
            ICareerProgress progress = get_career_progress();
            ICareerCompany company = get_career_company();
            ICareerPlayerState playerState = progress.GetCareerPlayerState();

            RaceResultDisplay display_info = progress.GetRaceResultDisplay();

            Mach_CareerStatusDisplay.StatusBarDisplayInfo status_info = new Mach_CareerStatusDisplay.StatusBarDisplayInfo();

            status_info.fanCount = display_info != null ? display_info.fanStart : playerState.GetFans();
            status_info.moneyCount = display_info != null ? display_info.moneyStart : playerState.GetMoney();
            status_info.starCount = company.GetTotalStarCount();

            m_screen.DoImmediateAction("InitializeCareerStatusBar", status_info);
        }
        
        /// <summary>
        /// The garage tab is enabled only for an owner outside hot seat: an owner not in hot seat
        /// gets it enabled, while an owner in hot seat or a non-owner gets it disabled. An ABOUT
        /// start selects the about tab once and then resets to DEFAULT.
        /// </summary>
        void adjust_subscreens_displayed()
        {
            bool is_own = is_owner();

            m_screen.DoImmediateAction("EnableSubScreen", new SubscreenBasicInfo(m_garage_screen_id, !is_hot_seat() && is_own));

            if(m_start_screen == CareerTabStartScreen.ABOUT)
            {
                m_screen.DoImmediateAction("SelectSubScreen", m_about_screen_id);
                m_start_screen = CareerTabStartScreen.DEFAULT;
            }
        }
    }
}
