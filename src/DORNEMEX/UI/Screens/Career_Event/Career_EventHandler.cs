/*
 * Runs the career overview tab's event flow as a coroutine state machine. mach_init seeds the
 * status bar with the starting money and fans of any pending result, so the finish values can be
 * shown once its popup closes. mach_update maps the career progress state to a local EventState
 * with calc_event_state. It then loops: each case does its UI work (popups, main display, button
 * prompts) and picks the next state, either directly or through
 * calc_next_state_from_transition_state. Waiting states poll m_input_state once per frame and
 * report the player's choice through SetReturnValue with a Career_TabRootReturn.
 */
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Career_SeasonSummary;
using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.UI.Screens.Championship_SeasonScheduleUpdate;
using DORNEMEX.UI.Screens.Popups.CareerCompany_NewManager;
using DORNEMEX.UI.Screens.Popups.Career_IncentiveComplete_Popup;
using DORNEMEX.UI.Screens.Popups.Career_IncentiveSelection_Popup;
using DORNEMEX.UI.Screens.Popups.Career_RaceSummary_Popup;
using DORNEMEX.UI.Screens.Popups.Career_SimDriverSelection;
using DORNEMEX.UI.Screens.Popups.Career_SponsorImpressed;
using DORNEMEX.UI.Screens.Popups.Career_Tutorial_Manager_Tab;
using DORNEMEX.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DayOfWeek = DORNEMEX.GameState.DayOfWeek;

namespace DORNEMEX.UI.Screens.Career_Event {

    public class Career_EventHandler: AMachScreenHandler<Career_TabRootReturn>
    {
        /// <summary>
        /// Week number, day and next week's schedule, refreshed together by update_calendar_info
        /// and handed to the season schedule update screen.
        /// </summary>
        private int m_current_week_count = 0;
        private DayOfWeek m_current_day;
        private List<CalendarDay> m_current_week; 
        /// <summary>
        /// Set only by the constructor; while true, maybe_show_new_manager_display shows the new
        /// manager popup each time it is called.
        /// </summary>
        private bool m_new_hireable_is_available = false;
        /// <summary>
        /// Becomes true at the end of mach_init; until then child_screen_activated skips its car
        /// part and performance refresh.
        /// </summary>
        private bool m_has_been_initialized = false;
        /// <summary>
        /// Reported through subscreen_popup_is_up; raised while the season summary, the hot seat
        /// driver selection or the darkener sequence is up.
        /// </summary>
        private bool m_subscreen_popup_up = false;
        /// <summary>
        /// Set by change_series and cleared by cancel_changes; changes_were_made reports it.
        /// </summary>
        private bool m_series_changed = false;
        /// <summary>
        /// Reported by screen_is_busy; true from hide_player_controls until show_player_controls
        /// has finished showing the prompts.
        /// </summary>
        private bool m_screen_is_busy = false;

        /// <summary>
        /// Accept button labels for each waiting state; set_up_main_display writes
        /// WAITING_TO_RACE_TEXT itself, so any other label must be set after it runs.
        /// </summary>
        private const string WAITING_TO_SIM_TEXT = "VIEW RESULTS >";
        private const string WAITING_TO_CHECK_FOR_OFFER_TEXT = "CALL TEAM FOR OFFER >";
        private const string WAITING_TO_RACE_TEXT = "GO TO EVENT >";
        private const string WAITING_FOR_WORK = "ASSIGN WORK >";
        private const string WAITING_FOR_RESULT_ACCEPTANCE = "NEXT EVENT >";
        private const string WAITING_FOR_CHASSIS_SELECTION = "SELECT CAR FOR RACE >";

        private const float CLEAR_DISPLAY_DELAY = 1.0f;

        /// <summary>
        /// Key used to push and pop the screen darkener, so start_darkener_sequence and
        /// stop_darkener_sequence act on the same entry.
        /// </summary>
        private const string EVENT_POPUP_SEQUENCE = "Event Popup Sequence";

        /// <summary>
        /// Local flow states; only PRE_SEASON, POST_EVENT, PRE_EVENT, READY_TO_RACE and
        /// END_OF_SEASON are entered straight from the career progress state, and the rest are
        /// reached from inside mach_update.
        /// </summary>
        private enum EventState 
        { 
            PRE_SEASON, POST_EVENT, PRE_EVENT, READY_TO_DO_WORK, WAITING_TO_DO_WORK, READY_TO_CHOOSE_CAR, WAITING_TO_CHOOSE_CAR, 
            READY_TO_RACE, WAITING_TO_RACE, SIM_RACE, WAITING_TO_SIM_PREP, WAITING_TO_SIM, SIM_RESULT, SIM_RESULT_ACCEPTANCE, HOT_SEAT_OFFER, 
            HOT_SEAT_RESULT, INCENTIVE_COMPLETE, INCENTIVE_SELECTION, TWEET_CHECK, SPONSOR_CHECK, UPDATE_CALENDAR, END_OF_SEASON, WAITING_TO_CHECK_FOR_OFFER, OFFER_CHECKING, TUTORIAL, RACE, EXIT, INVALID
        }

        protected override void mach_init()
        {
            // The status bar starts from the first result display found, in order: race,
            // incentive, hot seat, otherwise the player's current totals. For example, a race
            // display with moneyStart 1000 and moneyFinish 1500 shows 1000 here, and POST_EVENT
            // shows 1500 after the race summary popup closes.
            ICareerProgress career_progress = get_career_progress();
            ICareerPlayerState career_player = career_progress.GetCareerPlayerState();
            RaceResultDisplay race_result = career_progress.GetRaceResultDisplay();
            long fans = career_player.GetFans();
            long money = career_player.GetMoney();
            if(race_result != null) 
            {
                fans = race_result.fanStart;
                money = race_result.moneyStart;
            }
            else
            {
                IncentiveResultDisplay incentive_result = career_progress.GetIncentiveResult();
                if(incentive_result != null)
                {
                    fans = incentive_result.fanStart;
                    money = incentive_result.moneyStart;
                }
                else
                {
                    HotSeatOfferDisplay hot_seat_display = career_progress.GetHotSeatResult();
                    if(hot_seat_display != null)
                    {
                        fans = hot_seat_display.fanStart;
                        money = hot_seat_display.moneyStart;
                    }
                }
            }

            ICareerCompany career_company = get_career_company();
            update_career_status(money, fans, career_company.GetTotalStarCount());
            // Hides all button prompts before the base setup; show_player_controls turns them back
            // on once a state is ready for input.
            m_screen.DoImmediateAction("ShowButtonPrompts", new ShowButtonPromptsParams(false, false, false));
            base.mach_init();
            // From here on child_screen_activated also refreshes the car part and performance
            // displays.
            m_has_been_initialized = true;

            // Reads the screen's current selection, so it runs after the base setup.
            check_for_company_explanation();
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
        }

        protected override IEnumerator mach_update()
        {
            // Any DLC notification finishes before the event flow starts.
            yield return DLCNotificationUI.MaybeDoNewDLCNotification();

            ICareerProgress career_progress = get_career_progress();
            ICareerCompany career_company = get_career_company();
            // If the league of the next event differs from the current one, it is switched first,
            // so every later lookup that uses the current league info reads the right series.
            LeagueId next_event_league = career_progress.GetLeagueTypeForNextEvent();
            if (!LeagueManager.Instance.CurrentLeagueMatches(next_event_league))
            {
                change_series(next_event_league);
            }

            // Fills the calendar fields before any state reads them.
            update_calendar_info();

            // Marks the screen busy and hides the controls until a state that needs input shows
            // them.
            yield return hide_player_controls();

            EventState state = EventState.EXIT;
            EventState last_state = EventState.INVALID;

            // calc_event_state returns EXIT for any career state it doesn't map, in which case the
            // loop below doesn't run.
            state = calc_event_state();

            IUIAttachPoint attach = UI_Attach.Instance;
            ScreenDarkener screen_darkener = attach.GetScreenDarkenerAttachPoint().GetComponent<ScreenDarkener>();

            // Each pass runs one state's case; states that wait for input yield null, so the loop
            // checks input once per frame.
            while (state != EventState.EXIT)
            {
                if(last_state != state)
                {
                    last_state = state;
                }

                switch(state)
                {
                    case EventState.PRE_SEASON:
                    {
                        // After the pre-season notification, calc_next_state_from_transition_state
                        // always moves on to PRE_EVENT.
                        career_progress.NotifyPreSeasonComplete();
                        state = calc_next_state_from_transition_state(state);
                        break;
                    }

                    case EventState.POST_EVENT:
                    {
                        // The darkener and the race summary appear only when a race result is
                        // pending; either way the next state comes from the POST_EVENT rule.
                        if(career_progress.GetRaceResultDisplay() != null)
                        {
                            // Pushes the darkener only if it isn't already in the list, so
                            // entering this case again doesn't stack a second entry.
                            start_darkener_sequence(screen_darkener);

                            RaceResultDisplay rrd = career_progress.GetRaceResultDisplay();
                            
                            Career_RaceSummary_PopupHandler handler = new Career_RaceSummary_PopupHandler(rrd, is_player_owner(LeagueManager.Instance.GetCurrentLeagueInfo().id), HandlerAction.HA_PRESENT);
                            yield return MachUIWindowManager.DoScreen(handler);

                            // After the popup the status bar moves from the start values set in
                            // mach_init to the finish values.
                            update_career_status(rrd.moneyFinish, rrd.fanFinish, career_company.GetTotalStarCount());
                            yield return CareerProgressUtil.CheckForStarAwarding();
                        }
                        state = calc_next_state_from_transition_state(state);
                        break;
                    }

                    case EventState.PRE_EVENT:
                    {
                        yield return hide_player_controls();
                        CalendarDay current_day = get_current_calendar_day();
                        // A new day can belong to another series, so the current league is
                        // switched to match the day's event before the next state is chosen.
                        if(current_day.eventsLeague != LeagueManager.Instance.GetCurrentLeagueInfo().id)
                        {
                            change_series(current_day.eventsLeague);
                        }

                        state = calc_next_state_from_transition_state(state);

                        // When an offer is pending, the car is hidden, the display is built
                        // without the incentive and the accept button is relabelled. The label is
                        // set after set_up_main_display, which writes its own text.
                        if(state == EventState.WAITING_TO_CHECK_FOR_OFFER)
                        {
                            yield return update_background_car(current_day.eventsLeague, false);
                            yield return set_up_main_display(should_show_main_display(state), false);
                            m_screen.DoImmediateAction("SetAcceptButtonText", WAITING_TO_CHECK_FOR_OFFER_TEXT);
                            yield return show_player_controls(false);
                        }
                        else
                        {
                            yield return update_background_car(current_day.eventsLeague, true);
                            // HOT_SEAT_OFFER and INCENTIVE_SELECTION don't pass this check; they
                            // do their own display work in their own cases.
                            if(state == EventState.READY_TO_RACE 
                            || state == EventState.READY_TO_DO_WORK 
                            || state == EventState.READY_TO_CHOOSE_CAR
                            || state == EventState.TUTORIAL)
                            {
                                yield return set_up_main_display(should_show_main_display(state), true);
                            }
                        }

                        break;
                    }

                    case EventState.READY_TO_DO_WORK:
                    {
                        // Each READY_ state refreshes the calendar, shows the car and display,
                        // sets its label after set_up_main_display has written the default,
                        // enables input and then moves to its WAITING_ state.
                        update_calendar_info();
                        yield return update_background_car(LeagueManager.Instance.GetCurrentLeagueInfo().id, true);
                        yield return set_up_main_display(should_show_main_display(state), true);
                        m_screen.DoImmediateAction("SetAcceptButtonText", WAITING_FOR_WORK);
                        yield return show_player_controls(false);
                        state = EventState.WAITING_TO_DO_WORK;
                        break;
                    }

                    case EventState.READY_TO_CHOOSE_CAR:
                    {
                        update_calendar_info();
                        yield return update_background_car(LeagueManager.Instance.GetCurrentLeagueInfo().id, true);
                        yield return set_up_main_display(should_show_main_display(state), true);
                        m_screen.DoImmediateAction("SetAcceptButtonText", WAITING_FOR_CHASSIS_SELECTION);
                        yield return show_player_controls(false);
                        state = EventState.WAITING_TO_CHOOSE_CAR;
                        break;
                    }

                    case EventState.READY_TO_RACE:
                    {
                        // The darkener pushed in POST_EVENT is popped here, before the race menu
                        // appears.
                        stop_darkener_sequence(screen_darkener);
                        career_progress.NotifyReadyToRace();

                        // The main display and the controls (with the third prompt shown) are set
                        // up at the same time, and only when the player drives in this race.
                        // Otherwise the next state is WAITING_TO_SIM_PREP.
                        if(career_progress.IsPlayerInRace())
                        {
                            update_calendar_info();

                            List<IEnumerator> process_queue = new List<IEnumerator>();
                            process_queue.Add(set_up_main_display(should_show_main_display(state), true));
                            process_queue.Add(show_player_controls(true));
                            yield return ParallelCoroutine.StartCoroutine(process_queue);
                        }

                        state = calc_next_state_from_transition_state(state);
                        break;
                    }

                    case EventState.TUTORIAL:
                    {
                        Screens.Popups.TutorialScreens.BaseTutorialScreenHandler handler = new Screens.Popups.TutorialScreens.BaseTutorialScreenHandler("Event", HandlerAction.HA_PRESENT);
                        yield return MachUIWindowManager.DoScreen(handler);
                        // calc_next_state_from_transition_state treats TUTORIAL like PRE_EVENT, so
                        // the offer checks run after the tutorial closes.
                        career_progress.NotifyTutorialShown(TutorialType.EVENT);

                        state = calc_next_state_from_transition_state(state);
                        break;
                    }

                    case EventState.WAITING_TO_CHECK_FOR_OFFER:
                    {
                        // Accept hides the controls and goes to OFFER_CHECKING; the second button
                        // only sets the options return value and leaves the state as it is.
                        if (m_input_state.ACCEPT_BTN)
                        {
                            state = EventState.OFFER_CHECKING;
                            yield return hide_player_controls();
                        }
                        else if (m_input_state.ALT1_BTN)
                        {
                            run_settings();
                        }
                        yield return null;
                        break;
                    }

                    case EventState.OFFER_CHECKING:
                    {
                        // OFFER_CHECKING is not in should_show_main_display's list, so an empty
                        // BigDisplayParams is passed to ShowMainDisplay before the race menu.
                        yield return set_up_main_display(should_show_main_display(state), true);
                        state = EventState.READY_TO_RACE;
                        break;
                    }

                    case EventState.SIM_RESULT:
                    {
                        yield return set_up_main_display(should_show_main_display(state), true);
                        career_progress.GetSimResult();
                        // Overrides the race label that set_up_main_display just wrote.
                        m_screen.DoImmediateAction("SetAcceptButtonText", WAITING_FOR_RESULT_ACCEPTANCE);
                        yield return show_player_controls(false);
                        state = EventState.SIM_RESULT_ACCEPTANCE;
                        break;
                    }

                    case EventState.SIM_RESULT_ACCEPTANCE:
                    {
                        if (m_input_state.ACCEPT_BTN)
                        {
                            // Accepting a sim result skips the hot seat, sponsor, incentive and
                            // tweet checks and goes straight to the calendar update.
                            state = EventState.UPDATE_CALENDAR;
                        }
                        else if (m_input_state.ALT1_BTN)
                        {
                            run_settings();
                        }
                        yield return null;
                        break;
                    }

                    case EventState.HOT_SEAT_OFFER:
                    {
                        stop_darkener_sequence(screen_darkener);
                        update_calendar_info();
                        yield return update_background_car(LeagueManager.Instance.GetCurrentLeagueInfo().id, true);
                        // The hot seat display leaves the incentive out and keeps the controls
                        // hidden; the next state is READY_TO_RACE or INCENTIVE_SELECTION.
                        yield return set_up_main_display(should_show_main_display(state), false);
                        yield return hide_player_controls();
                        state = calc_next_state_from_transition_state(state);
                        break;
                    }

                    case EventState.HOT_SEAT_RESULT:
                    {

                        // Outside the intro path, the hot seat complete tutorial is marked as
                        // shown when it is due.
                        if (!get_career_company().ShouldTakeIntroPath())
                        {
                            if(career_progress.ShouldShowTutorial(TutorialType.HOT_SEAT_COMPLETE))
                            {
                                career_progress.NotifyTutorialShown(TutorialType.HOT_SEAT_COMPLETE);
                            }
                        }

                        HotSeatOfferDisplay hot_seat_result = career_progress.GetHotSeatResult();
                        update_career_status(hot_seat_result.moneyFinish, hot_seat_result.fanFinish, career_company.GetTotalStarCount());

                        // Goes straight to headlines and tweets, so the sponsor and incentive
                        // checks of the POST_EVENT rule don't run after a hot seat result.
                        state = EventState.TWEET_CHECK;
                        break;
                    }

                    case EventState.SPONSOR_CHECK:
                    {
                        // The sponsors earned since the last event are shown before any completed
                        // incentive; the SPONSOR_CHECK rule then picks INCENTIVE_COMPLETE or
                        // TWEET_CHECK.
                        Career_SponsorImpressedHandler handler = new Career_SponsorImpressedHandler(career_progress.GetRecentlyEarnedSponsors(), true, HandlerAction.HA_PRESENT);
                        yield return MachUIWindowManager.DoScreen(handler);
                        state = calc_next_state_from_transition_state(state);
                        break;
                    }

                    case EventState.INCENTIVE_COMPLETE:
                    {
                        // The result is read before the popup, and its finish values update the
                        // status bar once the popup closes.
                        IncentiveResultDisplay incentive_result = career_progress.GetIncentiveResult();

                        Career_IncentiveComplete_PopupHandler incentive_handler = new Career_IncentiveComplete_PopupHandler(HandlerAction.HA_PRESENT);
                        yield return MachUIWindowManager.DoScreen(incentive_handler);

                        update_career_status(incentive_result.moneyFinish, incentive_result.fanFinish, career_company.GetTotalStarCount());

                        state = EventState.TWEET_CHECK;
                        break;
                    }

                    case EventState.INCENTIVE_SELECTION:
                    {
                        Career_IncentiveSelection_PopupHandler incentiveSelectionPopup = new Career_IncentiveSelection_PopupHandler(HandlerAction.HA_PRESENT, true);
                        yield return MachUIWindowManager.DoScreen(incentiveSelectionPopup);
                        ICareerPlayerState career_player = get_career_player_progress();
                        // The incentive picked in the popup becomes the contract for the current
                        // league.
                        career_player.AcceptIncentiveContract(incentiveSelectionPopup.GetReturnValue().selectedIncentive, LeagueManager.Instance.GetCurrentLeagueInfo().id);
                        state = calc_next_state_from_transition_state(state);
                        break;
                    }

                    case EventState.TWEET_CHECK:
                    {
                        // Headlines are shown before tweets; both run to completion before the
                        // calendar update.
                        yield return check_and_show_headlines();
                        yield return check_and_show_tweets();

                        state = EventState.UPDATE_CALENDAR;
                        break;
                    }

                    case EventState.UPDATE_CALENDAR:
                    {
                        // Read before NotifyEventComplete, so the schedule update screen below
                        // gets the display as it was before the event was marked complete.
                        RaceResultDisplay _race_result_display = career_progress.GetRaceResultDisplay();
                        career_progress.NotifyEventComplete();

                        // A season completion display ends the season; otherwise the flow returns
                        // to PRE_EVENT for the next calendar day.
                        if(career_progress.GetSeasonCompletionDisplay() != null)
                        {
                            state = EventState.END_OF_SEASON;
                            yield return maybe_show_new_manager_display();
                        }
                        else
                        {
                            // A showcase movie for the current series plays, and can be skipped,
                            // before the schedule screen when the next race is a showcase.
                            if(career_progress.IsNextRaceShowcase())
                            {
                                yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie(MovieLibrary.GetCareerSeriesPresentShowcaseName(LeagueManager.Instance.GetCurrentLeagueInfo().id), MoviePlayer.PlaybackFlags.ALLOW_SKIP);
                            }

                            // Uses the calendar fields from the last refresh, which still describe
                            // the week before the event was completed.
                            Career_SeasonScheduleUpdateHandler season_update_handler = new Career_SeasonScheduleUpdateHandler(m_current_day, m_current_week_count, m_current_week, _race_result_display);

                            yield return MachUIWindowManager.DoScreen(season_update_handler);

                            // Update the current day of the week and schedule after we've left the season schedule update screen
                            update_calendar_info();

                            yield return maybe_show_new_manager_display();
                            state = EventState.PRE_EVENT;
                        }
                        break;
                    }

                    case EventState.END_OF_SEASON:
                    {
                        // The popup flag is raised only while the season summary is up.
                        m_subscreen_popup_up = true;
                        Career_SeasonSummaryHandler handler = new Career_SeasonSummaryHandler(true);
                        yield return MachUIWindowManager.DoScreen(handler);
                        m_subscreen_popup_up = false;
                        
                        // Reports EXIT with a back action and pops any darkener still pushed
                        // before the loop ends.
                        Career_TabRootReturn return_value = new Career_TabRootReturn(HandlerAction.HA_BACK);
                        return_value.selection = Career_TabRootReturn.ReturnValue.EXIT;
                        SetReturnValue(return_value);
                        stop_darkener_sequence(screen_darkener);
                        state = EventState.EXIT;
                        break;
                    }

                    case EventState.SIM_RACE:
                    {
                        career_progress.SimRace();
                        // A sim with no result to show skips the result screen and goes to the
                        // calendar update.
                        state = career_progress.GetSimResult() != null ? EventState.SIM_RESULT : EventState.UPDATE_CALENDAR;
                        break;
                    }

                    case EventState.WAITING_TO_SIM_PREP:
                    {
                        ISeasonProgress progress = career_progress.GetSeasonProgressByLeague(LeagueManager.GetCurrentLeagueId());
                        int event_index = SeasonProgressUtil.GetValidCurrentEventIndex(progress);
                        IEventInfo event_info = progress.GetSeasonSchedule()[event_index].eventInfo;

                        m_screen.DoImmediateAction("SetAcceptButtonText", WAITING_TO_SIM_TEXT);
                        yield return set_up_main_display(should_show_main_display(state), false);
                        yield return show_player_controls(false);
                        // From here the loop waits for input in WAITING_TO_SIM.
                        state = EventState.WAITING_TO_SIM;
                        break;
                    }

                    case EventState.WAITING_TO_SIM:
                    {
                        // Accept starts the sim, the second button sets the options return value,
                        // and cancel reports a back action and leaves the loop.
                        if (m_input_state.ACCEPT_BTN)
                        {
                            state = EventState.SIM_RACE;
                            yield return hide_player_controls();
                        }
                        else if (m_input_state.ALT1_BTN)
                        {
                            run_settings();
                        }
                        else if (m_input_state.CANCEL_BTN)
                        {
                            SetReturnValue(new Career_TabRootReturn(HandlerAction.HA_BACK));
                            state = EventState.EXIT;
                        }
                        yield return null;
                        break;
                    }

                    // These are on a separate path to the usual transitions because most other flow-throughs
                    // assume there's no need to wait. E.g. PRE_EVENT could mean we're at the start of a day, or it
                    // could mean we're waiting to see whether a Team made us an offer.
                    case EventState.WAITING_TO_DO_WORK:
                    {
                        // These states pause for one frame and then move on: work returns to
                        // PRE_EVENT, and car choice goes on to READY_TO_RACE.
                        state = EventState.PRE_EVENT;
                        yield return null;
                        break;
                    }

                    case EventState.WAITING_TO_CHOOSE_CAR:
                    {
                        state = EventState.READY_TO_RACE;
                        yield return null;
                        break;
                    }

                    case EventState.WAITING_TO_RACE:
                    {
                        if(m_input_state.ACCEPT_BTN)
                        {
                            // Menu entries are matched by the id string the screen returns; an id
                            // not listed here does nothing.
                            string selected_item = m_screen.GetValue<string>("GetSelectedId");
                            switch(selected_item)
                            {
                                case "Start Next Event":
                                {
                                    // Sets the RACE return value and yields a frame; this loop's
                                    // state stays WAITING_TO_RACE.
                                    Career_TabRootReturn return_value = new Career_TabRootReturn(HandlerAction.HA_ACCEPT);
                                    return_value.selection = Career_TabRootReturn.ReturnValue.RACE;
                                    SetReturnValue(return_value);
                                    yield return null;
                                    break;
                                }
                                case "Career Options":
                                {
                                    run_settings();
                                    break;
                                }
                                case "Hire Hot Seat Driver":
                                {
                                    DORNEMEXAudio.PlayUISound(UISound.Action);
                                    // The screen's interact animation finishes before the driver
                                    // selection popup opens, and the popup flag is raised for as
                                    // long as it is up.
                                    yield return m_screen.DoAction("OnInteract");
                                    m_subscreen_popup_up = true;
                                    Career_SimDriverSelectionHandler sim_driver_handler = new Career_SimDriverSelectionHandler(HandlerAction.HA_PRESENT);
                                    yield return MachUIWindowManager.DoScreen(sim_driver_handler);
                                    m_subscreen_popup_up = false;
                                    // Only an accepted selection sets the SIM_RACE return value;
                                    // on a decline the menu stays as it was.
                                    if(sim_driver_handler.GetReturnValue().Accepted())
                                    {
                                        Career_TabRootReturn return_value = new Career_TabRootReturn(HandlerAction.HA_CONFIRM);
                                        return_value.selection = Career_TabRootReturn.ReturnValue.SIM_RACE;
                                        SetReturnValue(return_value);   
                                    }

                                    break;
                                }
                                case "Manage Company":
                                {
                                    SetReturnValue(new Career_TabRootReturn(HandlerAction.HA_BACK));
                                    state = EventState.EXIT;
                                    break;
                                }
                            }
                        }
                        else if(m_input_state.CANCEL_BTN)
                        {
                            SetReturnValue(new Career_TabRootReturn(HandlerAction.HA_BACK));
                            state = EventState.EXIT;
                        }
                        else if (m_input_state.UP)
                        {
                            // Input is cleared before the selection moves, so the same press isn't
                            // read again; the company explanation is then updated to match the new
                            // entry.
                            ClearInput();
                            m_screen.DoImmediateAction("SelectUp");
                            check_for_company_explanation();
                        }
                        else if (m_input_state.DOWN)
                        {
                            ClearInput();
                            m_screen.DoImmediateAction("SelectDown");
                            check_for_company_explanation();
                        }

                        yield return null;
                        break;
                    }

                    case EventState.RACE:
                    {
                        // Reports a RACE selection with an accept action, as "Start Next Event"
                        // does.
                        Career_TabRootReturn return_value = new Career_TabRootReturn(HandlerAction.HA_ACCEPT);
                        return_value.selection = Career_TabRootReturn.ReturnValue.RACE;
                        SetReturnValue(return_value);
                        yield return null;
                        break;
                    }
                }
            }
        }

        public override Career_TabRootReturn GetExitValue()
        {
            // The exit value always carries HA_EXIT with no selection.
            return new Career_TabRootReturn(HandlerAction.HA_EXIT);
        }

        protected override void child_screen_activated()
        {
            // When the tab becomes active again, the current league is matched to today's event
            // before anything reads it.
            CalendarDay current_day = get_current_calendar_day();
            if(current_day.eventsLeague != LeagueManager.Instance.GetCurrentLeagueInfo().id)
            {
                change_series(current_day.eventsLeague);
            }

            // Before mach_init has run, only the league sync above happens. After it, the car part
            // list and the performance packet are rebuilt for the player's bay in that league.
            if(m_has_been_initialized)
            {
                ICareerProgress career_progress = get_career_progress();
                LeagueId league = current_day.eventsLeague;
                int bay_index = career_progress.GetPlayerBayIndex(league);
                m_screen.DoImmediateAction("SetCarPartDisplay", create_car_part_screen_display_list(new List<CarPartDisplay>(career_progress.GetInstalledCarParts(league, bay_index)), league, bay_index)); 
                CarPerformanceDisplayPacket packet = new CarPerformanceDisplayPacket(
                    career_progress.GetTotalInstalledPerformance(league, bay_index), 
                    career_progress.GetMaxInstalledPerformance(league, bay_index), 
                    career_progress.GetMaxPossiblePerformance(league, bay_index), 
                    career_progress.GetMaxInstalledPerformance(league, bay_index)
                );
                m_screen.DoImmediateAction("SetTotalPerformance", packet);
            }

            base.child_screen_activated();
        }

        protected override void child_screen_deactivated()
        {
            // Clears any return value set earlier, so an old selection isn't reported after the
            // tab is left.
            SetReturnValue(null);
            base.child_screen_deactivated();
        }

        protected override string get_tab_name()
        {
            return "Overview";
        }

        protected override bool subscreen_popup_is_up()
        {
            return m_subscreen_popup_up;
        }

        protected override bool changes_were_made()
        {
            return m_series_changed;
        }

        protected override IEnumerator cancel_changes(bool save)
        {
            // The series change flag is reset before the base class runs its cancel steps.
            m_series_changed = false;
            yield return base.cancel_changes(save);
        }

        protected override bool screen_is_busy()
        {
            return m_screen_is_busy;
        }

        /// <summary>
        /// The screen is identified by the Career_Event type's name; the flag decides whether the
        /// new manager popup can appear.
        /// </summary>
        public Career_EventHandler(HandlerAction action_to_enter, bool newHireableAvailable) : base(typeof(Career_Event).ToString(), action_to_enter)
        {
            m_new_hireable_is_available = newHireableAvailable;
        }
        
        private void check_for_company_explanation()
        {
            // The company explanation is shown only while "Manage Company" is selected and is
            // hidden for any other id.
            string selected_item = m_screen.GetValue<string>("GetSelectedId");
            switch (selected_item)
            {
                case "Manage Company":
                {
                    m_screen.DoImmediateAction("ShowCompanyExplanation", true);
                    break;
                }
                default:
                {
                    m_screen.DoImmediateAction("ShowCompanyExplanation", false);
                    break;
                }
            }
        }

        private void run_settings()
        {
            // Asks for the options screen with an accept action; the loop state is not changed
            // here, only the return value is set.
            Career_TabRootReturn return_value = new Career_TabRootReturn(HandlerAction.HA_ACCEPT);
            return_value.selection = Career_TabRootReturn.ReturnValue.OPTIONS;
            SetReturnValue(return_value);
        }
        
        private IEnumerator maybe_show_new_manager_display()
        {
            // When the flag is set, the new manager popup is shown, followed once by the manager
            // tab tutorial, which is marked as seen after it closes.
            if (m_new_hireable_is_available)
            {
                CareerCompany_NewManagerHandler popupHandler = new CareerCompany_NewManagerHandler();
                yield return MachUIWindowManager.DoScreen(popupHandler);

                // Tutorial stuff
                if (get_career_company().ShouldShowTutorial(TutorialType.MANAGER_TAB))
                {
                    Career_Tutorial_Manager_TabHandler tutorialHandler = new Career_Tutorial_Manager_TabHandler(HandlerAction.HA_PRESENT);
                    yield return MachUIWindowManager.DoScreen(tutorialHandler);
                    get_career_company().NotifyTutorialSeen(TutorialType.MANAGER_TAB);
                }
            }
        }

        private ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }
        
        private ICareerCompany get_career_company()
        {
            return GSProxy.gameState.GetCareerCompany();
        }
        
        private ICareerPlayerState get_career_player_progress()
        {
            return get_career_progress().GetCareerPlayerState();
        }

        private void change_series(LeagueId id)
        {
            // Switching the league also marks the tab as changed, which changes_were_made reports
            // until cancel_changes clears it.
            LeagueManager.Instance.SetCurrentLeague(id);
            m_series_changed = true;
        }

        private CalendarDay get_current_calendar_day()
        {
            ICareerProgress career = get_career_progress();
            List<CalendarDay> schedule = career.GetNextWeeksSchedule();
            DayOfWeek day_of_week = career.GetCurrentDay();
            // The schedule is indexed by the day enum's integer value; for example, a day with
            // value 3 returns schedule[3]. The list must therefore hold an entry for every value
            // the current day can take.
            return schedule[(int)day_of_week];
        }    

        private void update_career_status(long money, long fans, int stars)
        {
            // Money, fans and stars are sent to the status display together in one packet.
            m_screen.DoImmediateAction("SetCareerStatusDisplay", new CareerStatusDisplay(money, fans, stars));
        }

        private IEnumerator check_and_show_tweets()
        {
            yield return TweetUIScreenRunner.DisplayMessages_CRT();
        }

        private IEnumerator check_and_show_headlines()
        {
            yield return TweetUIScreenRunner.DisplayCareerNewsMessages_CRT();
        }

        private IEnumerator update_fans_and_money(long fan_count, long money_count)
        {
            // Starts the fan and money animations together and waits for both to finish.
            List<IEnumerator> process_queue = new List<IEnumerator>();

            process_queue.Add(m_screen.DoAction("UpdateFans", fan_count));
            process_queue.Add(m_screen.DoAction("UpdateMoney", money_count));

            yield return ParallelCoroutine.StartCoroutine(process_queue);
        }

        private IEnumerator hide_player_controls()
        {
            // The busy flag is set before anything is hidden, so screen_is_busy is already true
            // while the pop-out bar animates away.
            m_screen_is_busy = true;
            m_screen.DoImmediateAction("ShowButtonPrompts", new ShowButtonPromptsParams(false, false, false));
            yield return m_screen.DoAction("ShowPopOutBar", false);
        }

        private IEnumerator show_player_controls(bool show_alt2)
        {
            // The bar finishes showing before the prompts appear; the first two prompt flags are
            // true and the third comes from show_alt2. The busy flag clears only at the end.
            yield return m_screen.DoAction("ShowPopOutBar", true);
            m_screen.DoImmediateAction("ShowButtonPrompts", new ShowButtonPromptsParams(true, true, show_alt2));
            m_screen_is_busy = false;
        }

        private EventState calc_event_state()
        {
            ICareerProgress progress = get_career_progress();
            // Maps five career progress states one to one; any other value gives EXIT.
            switch(progress.GetCurrentState())
            {
                case CareerProgressState.READY_TO_RACE:
                {
                    return EventState.READY_TO_RACE;
                }

                case CareerProgressState.POST_EVENT:
                {
                    return EventState.POST_EVENT;
                }

                case CareerProgressState.PRE_EVENT:
                {
                    return EventState.PRE_EVENT;
                }

                case CareerProgressState.PRE_SEASON:
                {
                    return EventState.PRE_SEASON;
                }

                case CareerProgressState.END_OF_SEASON:
                {
                    return EventState.END_OF_SEASON;
                }

                default:
                {
                    return EventState.EXIT;
                }
            }
        }

        /// <summary>
        /// Picks the state that follows a state whose work is done. Waiting states map to
        /// themselves, except WAITING_TO_SIM, which maps to WAITING_TO_SIM_PREP. Any state without
        /// a rule here gives INVALID.
        /// </summary>
        private EventState calc_next_state_from_transition_state(EventState current_state)
        {
            ICareerProgress progress = get_career_progress();

            switch(current_state)
            {
                case EventState.WAITING_TO_DO_WORK:
                {
                    return EventState.WAITING_TO_DO_WORK;
                }

                case EventState.WAITING_TO_CHOOSE_CAR:
                {
                    return EventState.WAITING_TO_CHOOSE_CAR;
                }

                case EventState.WAITING_TO_RACE:
                {
                    return EventState.WAITING_TO_RACE;
                }

                case EventState.WAITING_TO_SIM_PREP:
                {
                    return EventState.WAITING_TO_SIM_PREP;
                }

                case EventState.WAITING_TO_SIM:
                {
                    return EventState.WAITING_TO_SIM_PREP;
                }

                case EventState.READY_TO_DO_WORK:
                {
                    return EventState.WAITING_TO_DO_WORK;
                }

                case EventState.READY_TO_CHOOSE_CAR:
                {
                    return EventState.WAITING_TO_CHOOSE_CAR;
                }

                case EventState.READY_TO_RACE:
                {
                    // A player driving in this event gets the race menu; otherwise the event is
                    // simmed through WAITING_TO_SIM_PREP.
                    if(progress.IsPlayerInRace())
                    {
                        return EventState.WAITING_TO_RACE;
                    }
                    else
                    {
                        return EventState.WAITING_TO_SIM_PREP;
                    }
                }

                case EventState.POST_EVENT:
                {
                    // Post-event checks in priority order: sim result, hot seat result, new
                    // sponsors, completed incentive, then tweets. For example, with no sim or hot
                    // seat result, two new sponsors and a completed incentive, the path is
                    // SPONSOR_CHECK, then INCENTIVE_COMPLETE, then TWEET_CHECK.
                    if(progress.GetSimResult() != null)
                    {
                        return EventState.SIM_RESULT;
                    }
                    else if(progress.GetHotSeatResult() != null)
                    {
                        return EventState.HOT_SEAT_RESULT;
                    }
                    else if(progress.GetRecentlyEarnedSponsors().Count > 0) // Needs to go before incentive complete so they're shown first
                    {
                        return EventState.SPONSOR_CHECK;
                    }
                    else if(progress.GetIncentiveResult() != null && progress.GetIncentiveResult().complete)
                    {
                        return EventState.INCENTIVE_COMPLETE;
                    }

                    return EventState.TWEET_CHECK;
                }

                case EventState.PRE_EVENT:
                case EventState.TUTORIAL:
                {
                    // A due event tutorial comes first; after it, the first pending offer wins in
                    // this order: team offer, hot seat offer, incentive offer, otherwise the race.
                    if(progress.ShouldShowTutorial(TutorialType.EVENT))
                    {
                        return EventState.TUTORIAL;
                    }

                    if(progress.GetOffer() != null)
                    {
                        return EventState.WAITING_TO_CHECK_FOR_OFFER;
                    }
                    else if (progress.GetHotSeatOffer() != null)
                    {
                        return EventState.HOT_SEAT_OFFER;
                    }
                    else if (progress.GetIncentiveOffer() != null)
                    {
                        return EventState.INCENTIVE_SELECTION;
                    }
                    else
                    {
                        return EventState.READY_TO_RACE;
                    }
                }

                case EventState.PRE_SEASON:
                {
                    return EventState.PRE_EVENT;
                }

                case EventState.HOT_SEAT_OFFER:
                {
                    ICareerPlayerState career_player = get_career_player_progress();

                    // With an active hot seat the race follows at once and any incentive offer
                    // waits; otherwise a pending incentive offer comes next.
                    if(career_player.GetActiveHotSeat() != null)
                    {
                        return EventState.READY_TO_RACE;
                    }
                    else if(progress.GetIncentiveOffer() != null)
                    {
                        return EventState.INCENTIVE_SELECTION;
                    }
                    else
                    {
                        return EventState.READY_TO_RACE;
                    }
                }

                case EventState.INCENTIVE_SELECTION:
                {
                    return EventState.READY_TO_RACE;
                }

                case EventState.SPONSOR_CHECK:
                {
                    // Runs the rest of the post-event chain after sponsors: the completed
                    // incentive, then tweets.
                    if(progress.GetIncentiveResult() != null && progress.GetIncentiveResult().complete)
                    {
                        return EventState.INCENTIVE_COMPLETE;
                    }
                    else
                    {
                        return EventState.TWEET_CHECK;
                    }
                }

                default:
                {
                    return EventState.INVALID;
                }
            }
        }

        private bool should_show_main_display(EventState current_state)
        {
            // Lists the fourteen states that show the full event display; any other state gets an
            // empty BigDisplayParams from set_up_main_display.
            switch(current_state)
            {
                case EventState.READY_TO_DO_WORK:
                case EventState.WAITING_TO_DO_WORK:
                case EventState.READY_TO_CHOOSE_CAR:
                case EventState.WAITING_TO_CHOOSE_CAR:
                case EventState.READY_TO_RACE:
                case EventState.WAITING_TO_RACE:
                case EventState.SIM_RACE:
                case EventState.WAITING_TO_SIM_PREP:
                case EventState.WAITING_TO_SIM:
                case EventState.SIM_RESULT:
                case EventState.SIM_RESULT_ACCEPTANCE:
                case EventState.HOT_SEAT_OFFER:
                case EventState.WAITING_TO_CHECK_FOR_OFFER:
                case EventState.TUTORIAL:
                {
                    return true;
                }
            }

            return false;
        }

        private IEnumerator set_up_main_display(bool show_main_display, bool show_incentive = true)
        {
            // Stays default-constructed when show_main_display is false, so ShowMainDisplay gets
            // an empty packet.
            BigDisplayParams display = new BigDisplayParams();

            if(show_main_display)
            {
                ICareerProgress career_progress = get_career_progress();
                ICareerCompany career_company = get_career_company();
                ICareerPlayerState career_player = get_career_player_progress();
                LeagueId series_league = LeagueManager.Instance.GetCurrentLeagueInfo().id;
                int bay_index = career_progress.GetPlayerBayIndex(series_league);
                CalendarDay current_day = get_current_calendar_day();
                List<SeasonEvent> event_list = career_progress.GetSeasonProgressByLeague(series_league).GetSeasonSchedule();
                // Today's event is found in the season schedule by id, and the index is used both
                // to pick the event and to report progress through the season.
                int current_event_index = event_list.FindIndex(se => se.eventInfo.id == current_day.todaysEvent.id);

                List<ITeamDisplay> teamsWePlayFor = career_player.GetJoinedTeams();
                ITeamDisplay teamToDisplay = null;
                // The first joined team in the current series is shown, or none if no team was
                // joined in this series.
                foreach(ITeamDisplay team in teamsWePlayFor)
                {
                    // If we joined a team and are not going to race for them this weekend, this will still only
                    // assign the team for the curent league if we've joined a team in this series
                    if(team.league == series_league)
                    {
                        teamToDisplay = team;
                        break;
                    }
                }

                IncentiveDisplay incentives = career_player.GetCurrentIncentive(series_league);
                IncentiveResultDisplay incentiveResultDisplay = career_progress.GetIncentiveResult();
                // When an incentive result is pending, the races completed and each goal's
                // successes are taken from it. Goal i is copied from result goal i, so both lists
                // must match in length and order.
                if (incentiveResultDisplay != null)
                {
                    incentives.numberOfRacesCompleted = incentiveResultDisplay.currentNumberOfRacesCompleted;
                    for (int i = 0; i < incentives.goals.Length; ++i)
                    {
                        incentives.goals[i].successes = incentiveResultDisplay.goals[i].currentGoal.successes;
                    }
                }

                ICompanyManagerLead companyManagerLead = career_company.GetCompanyManagerLead();
                ICompanyManagerTeam companyManagerTeam = career_progress.GetCompanyManagerTeam();
                // Each manager is null when its team or lead object is missing.
                ICompanyManager business_manager = companyManagerTeam == null ? null : companyManagerTeam.GetManager(CompanyManagerType.BUSINESS);
                ICompanyManager facility_manager = companyManagerTeam == null ? null : companyManagerTeam.GetManager(CompanyManagerType.FACILITY);
                ICompanyManager hireable_manager = companyManagerLead == null ? null : companyManagerLead.GetHireableCompanyManager();

                m_screen.DoImmediateAction("UpdateMenuPrimaryButton", current_day.isShowcase);
                m_screen.DoImmediateAction("SetShowcaseDisplays", current_day.isShowcase);

                Sprite sponsor_logo = null;
                // A showcase day shows the logo of its first current series sponsor; otherwise, or
                // when there are no sponsors, null is passed.
                if (current_day.isShowcase)
                {
                    List<SponsorDisplay> sponsors = career_progress.GetShowcaseByEventId(series_league, current_day.todaysEvent.id).currentSeriesSponsors;

                    if (sponsors.Count > 0)
                    {
                        sponsor_logo = sponsors[0].logo;
                    }
                }
                m_screen.DoImmediateAction("SetShowcaseSponsor", sponsor_logo);

                List<CarPartScreenDisplay> car_part_displays = create_car_part_screen_display_list(new List<CarPartDisplay>(career_progress.GetInstalledCarParts(series_league, bay_index)), series_league, bay_index);

                display = new BigDisplayParams(
                    teamToDisplay,
                    incentives,
                    event_list[current_event_index],
                    car_part_displays,
                    career_progress.GetTotalInstalledPerformance(series_league, bay_index), 
                    career_progress.GetMaxInstalledPerformance(series_league, bay_index), 
                    career_progress.GetMaxPossiblePerformance(series_league, bay_index), 
                    career_progress.GetMaxInstalledPerformance(series_league, bay_index),
                    current_event_index,
                    event_list.Count,
                    (int)career_company.GetSeasonCount(),
                    m_current_week_count, show_incentive,
                    business_manager, facility_manager, hireable_manager
                );
                // Every call with a full display resets the accept label to the race text, which
                // callers then override.
                m_screen.DoImmediateAction("SetAcceptButtonText", WAITING_TO_RACE_TEXT);
            }

            yield return m_screen.DoAction("ShowMainDisplay", display);
        }

        private List<CarPartScreenDisplay> create_car_part_screen_display_list(List<CarPartDisplay> car_part_list, LeagueId desired_series, int desired_bay_index)
        {
            ICareerProgress career_progress = get_career_progress();
            List<CarPartScreenDisplay> screen_version = new List<CarPartScreenDisplay>();
            // Builds one screen entry per part, paired with the name of the department for that
            // part's type. A null part entry uses the engine department's name.
            for(int index = 0; index < car_part_list.Count; index++)
            {
                CarPartDisplay part = car_part_list[index];
                string manufacturer_name = career_progress.GetDepartment(desired_series, desired_bay_index, part != null ? part.partType : TeamDepartmentType.TDT_ENGINE).name;
                screen_version.Add(new CarPartScreenDisplay(part, manufacturer_name));
            }
            return screen_version;
        }

        private bool is_player_owner(LeagueId current_league)
        {
            ICareerPlayerState player_state = get_career_player_progress();
            // The team lookup runs only when the player is in the league, and the result is true
            // only if that team is player owned.
            return player_state.PlayerIsInLeague(current_league) && player_state.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague(current_league).isPlayerOwned;
        }

        private bool can_move_past_workplan_stage()
        {
            ICareerProgress career_progress = get_career_progress();
            LeagueId localLeague = LeagueManager.Instance.GetCurrentLeagueInfo().id;
            int bay_index = career_progress.GetPlayerBayIndex(localLeague);
            // True for a player who doesn't own the team, or for an owner who has already done
            // some work for that bay in the current league.
            return !is_player_owner(localLeague) || career_progress.HasDoneSomeWork(localLeague, bay_index);
        }

        private bool current_race_is_hot_seat()
        {
            ICareerPlayerState player_state = get_career_player_progress();
            // True only when the player is in a hot seat league and that league is the current
            // one.
            return player_state.PlayerIsInHotSeatLeague() && player_state.GetHotSeatLeague() == LeagueManager.Instance.GetCurrentLeagueInfo().id;
        }

        private void start_darkener_sequence(ScreenDarkener darkener)
        {
            // Raises the popup flag and pushes the darkener under EVENT_POPUP_SEQUENCE only when
            // it isn't already pushed.
            m_subscreen_popup_up = true;
            if (!darkener.HasCallInList(EVENT_POPUP_SEQUENCE))
            {
                darkener.PushDarkener(EVENT_POPUP_SEQUENCE);
            }        
        }

        private void stop_darkener_sequence(ScreenDarkener darkener)
        {
            // Pops only an entry that is present, so calling this without a matching push is
            // harmless; the popup flag is lowered either way.
            if (darkener.HasCallInList(EVENT_POPUP_SEQUENCE))
            {
                darkener.PopDarkener(EVENT_POPUP_SEQUENCE);
            }        
            m_subscreen_popup_up = false;
        }

        private IEnumerator update_background_car(LeagueId league, bool show_car)
        {
            // The paint job for the given league is updated and the car shown or hidden as
            // show_car asks.
            yield return CareerProgressUtil.UpdatePaintJob(league, show_car);
        }

        private void update_calendar_info()
        {
            ICareerProgress career_progress = get_career_progress();
            // All three calendar fields are read together from the career progress, so they
            // describe the same moment.
            m_current_day = career_progress.GetCurrentDay();
            m_current_week_count = career_progress.GetCurrentWeek();
            m_current_week = career_progress.GetNextWeeksSchedule();
        }

        private bool sim_races_enabled()
        {
            return true;
        }

        private void log_event_list(List<SeasonEvent> eventList)
        {
            for(int i = 0; i < eventList.Count; i++)
            {
            }
        }
    }
}
