/*
 * Drives the season home tab. It shows the current season's standings and schedule, cycles the
 * player's car paint, and returns a Championship_TabRootReturn saying whether to race, race in
 * competition mode, open options or leave. mach_init fixes the car appearance list and index and
 * sends the season display; mach_transition_on applies the car appearance, then sends the
 * selected-season parameters and the finished flag. mach_update polls input each frame and
 * compares the screen's GetSelectedId against CSH_Constants to decide what accept does. Up, down
 * and accept all check IsSeasonFinished, so a finished season allows only backing out.
 */
using DORNEMEX.Utility;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.UI.Screens.Championship_SeriesSelectionPopup;
using DORNEMEX.UI.Screens.Championship_TabRoot;
using DORNEMEX.UI.Screens.Championship_TypePopup;

namespace DORNEMEX.UI.Screens.Championship_SeasonHome
{
    public class Championship_SeasonHomeHandler : AMachScreenHandler<Championship_TabRootReturn>
    {
        /// <summary>
        /// The schedule and the current race index are filled only by set_selected_season's
        /// null-season path, and are read by was_event_already_raced and find_event_index.
        /// </summary>
        private List<SeasonEvent> m_event_list;
        private int m_current_race_index;
        private SeasonId m_selected_season_id;
        private bool m_should_exit;
        /// <summary>
        /// Appearances available to the championship's base persona. m_car_appearance_idx points
        /// into this list and wraps during the paint-job cycle.
        /// </summary>
        private List<CarAppearanceId> m_car_appearances;
        private int m_car_appearance_idx;
        protected override bool m_uses_screen_history_system
        {
            get { return false; }
        }

        private void set_selected_season()
        {
            ISeasonInfo season_info = null;
            ISeasonProgress season_progress = null;
            ISeasonProgressPlayerViewModel season_progress_player_view = null;
            // With no selected season id, everything comes from the live season progress.
            // Otherwise only the season info is read, and the progress and player view stay null.
            if (m_selected_season_id == null)
            {
                season_progress = GSProxy.gameState.GetSeasonProgress();
                season_progress_player_view = GSProxy.gameState.GetSeasonProgressPlayerViewModel();
                season_info = season_progress.GetSeasonInfo();
                m_event_list = season_progress.GetSeasonSchedule();
                m_current_race_index = SeasonProgressUtil.GetValidCurrentEventIndex();
                // A finished season moves the index one past the valid current event, so with the
                // strict > in was_event_already_raced the last event also counts as raced. For
                // example, with 10 events the valid index 9 becomes 10, and 10 > 9.
                if (GSProxy.gameState.GetSeasonProgress().IsSeasonFinished())
                    m_current_race_index++;
            }
            else
            {
                season_info = m_selected_season_id.GetSeasonInfoBeforeSeasonProgressCreation();
            }
            bool is_not_series_finished = !GSProxy.gameState.GetSeasonProgress().IsSeasonFinished();
            // The first bool is true when there is more than one appearance to cycle through. The
            // competition flag needs both an unfinished season and CompetitionMode allowing the
            // button.
            m_screen.DoImmediateAction("SetSelectedSeason",
                new SeasonScheduleParams(season_info, season_progress, season_progress_player_view,
                m_car_appearances.Count > 1, is_not_series_finished && CompetitionMode.IsCompetitionButtonAllowed()));
        }
        protected override void mach_init()
        {
            var cs = GSProxy.gameState.GetChampionship().GetCurrentChampionshipState();
            m_car_appearances = CarAppearanceManager.GetCarAppearancesForPersona(cs.GetBasePersonaId(), false);
            // FindIndex gives -1 when the saved appearance is not in the persona's list. The index
            // then falls back to 0 and that appearance is written back, which needs the list to
            // hold at least one entry.
            m_car_appearance_idx = m_car_appearances.FindIndex(x => x == cs.GetCarAppearanceId());
            if (m_car_appearance_idx < 0)
            {
                m_car_appearance_idx = 0;
                cs.SetCarAppearanceId(m_car_appearances[m_car_appearance_idx]);
            }
            var sdp = new SeasonDisplayParams(
                get_season_progress()
                , get_season_progress_view_model()
                , get_season_progress_player_view_model()
                , LeagueManager.Instance.GetPersonaFromAnyLeagueByPersonaId(cs.GetBasePersonaId())
                );

            m_screen.DoImmediateAction("SetSeasonDisplay", sdp);
        }
        protected override IEnumerator mach_transition_on()
        {
            // The car appearance is applied before the season parameters are sent to the screen.
            yield return UICar.SetCarAppearance(m_car_appearances[m_car_appearance_idx]);
            set_selected_season();
            m_screen.DoImmediateAction("SetSeasonFinished", GSProxy.gameState.GetSeasonProgress().IsSeasonFinished());
            yield return base.mach_transition_on();
        }
        protected override IEnumerator mach_update()
        {
            while (!m_should_exit)
            {
                // UP and DOWN are checked independently of the accept/cancel chain below, so in
                // one pass a move can be handled along with an accept or cancel.
                if (m_input_state.UP && !GSProxy.gameState.GetSeasonProgress().IsSeasonFinished())
                {
                    ClearInput();
                    m_screen.DoImmediateAction("SelectUp");
                }
                if (m_input_state.DOWN && !GSProxy.gameState.GetSeasonProgress().IsSeasonFinished())
                {
                    ClearInput();
                    m_screen.DoImmediateAction("SelectDown");
                }
                if (m_input_state.ACCEPT_BTN)
                {
                    if (!GSProxy.gameState.GetSeasonProgress().IsSeasonFinished())
                    {
                        bool start_event = m_screen.GetValue<string>("GetSelectedId") == CSH_Constants.START_NEXT_EVENT;
                        bool start_competition_mode = m_screen.GetValue<string>("GetSelectedId") == CSH_Constants.RACE_IN_COMPETITION_MODE;
                        // Both race options exit only once confirmed: a plain race is confirmed
                        // directly, and competition mode only if its popup is accepted.
                        if (start_event || start_competition_mode)
                        {
                            if (!GSProxy.gameState.GetSeasonProgress().IsSeasonFinished())
                            {
                                var confirm = start_event;
                                if (start_competition_mode)
                                {
                                    BasicPopupHandler popup = new BasicPopupHandler(HandlerAction.HA_ACCEPT, "Race in Competition Mode?",
                                        "Competition Mode is designed to create a specific experience for the most skilled players. Many of your settings will be overridden to present you with the ultimate challenge.\n\nAre you sure you want to race in Competition Mode?",
                                        "Race", "Cancel", true);
                                    yield return MachUIWindowManager.DoScreen(popup);
                                    confirm = popup.retval.Accepted();
                                }
                                if (confirm)
                                {
                                    var trr = new Championship_TabRootReturn(HandlerAction.HA_ACCEPT);
                                    if (start_competition_mode)
                                    {
                                        trr.selection = Championship_TabRootReturn.ReturnValue.COMPETITION;
                                    }
                                    else
                                    {
                                        trr.selection = Championship_TabRootReturn.ReturnValue.RACE;
                                    }
                                    SetReturnValue(trr);
                                    m_should_exit = true;
                                    // Only the race paths clear m_trans_off_waits_for_next_screen;
                                    // the options path leaves it as it was.
                                    m_trans_off_waits_for_next_screen = false;

                                }
                            }
                        }
                        else if (m_screen.GetValue<string>("GetSelectedId") == CSH_Constants.CHAMPIONSHIP_SETTINGS)
                        {
                            var trr = new Championship_TabRootReturn(HandlerAction.HA_ACCEPT);
                            trr.selection = Championship_TabRootReturn.ReturnValue.OPTIONS;
                            SetReturnValue(trr);
                            m_should_exit = true;
                        }
                        else if (m_screen.GetValue<string>("GetSelectedId") == CSH_Constants.CHANGE_PAINT_JOB)
                        {
                            var cs = GSProxy.gameState.GetChampionship().GetCurrentChampionshipState();
                            // Cycling wraps with modulo: with 3 appearances, index 2 becomes 3 and
                            // then 0. The choice is saved to the championship state before the car
                            // is re-rendered.
                            ++m_car_appearance_idx;
                            m_car_appearance_idx %= m_car_appearances.Count;
                            cs.SetCarAppearanceId(m_car_appearances[m_car_appearance_idx]);
                            play_sound(HandlerAction.HA_OPTION);
                            yield return UICar.SetCarAppearance(m_car_appearances[m_car_appearance_idx]);
                        }
                    }

                }
                else if (m_input_state.CANCEL_BTN)
                {
                    ClearInput();
                    var trr = new Championship_TabRootReturn(HandlerAction.HA_BACK);
                    var season_progress = get_season_progress();
                    // Backing out of a finished season reports END_SEASON instead of NONE.
                    trr.selection = season_progress.IsSeasonFinished()
                        ? Championship_TabRootReturn.ReturnValue.END_SEASON
                        : Championship_TabRootReturn.ReturnValue.NONE;
                    SetReturnValue(trr);
                    m_should_exit = true;
                }
                // Yields once per pass, so input is polled once per frame.
                yield return null;
            }
        }
        protected override string get_tab_name()
        {
            // The tab label follows the season state: 'Next Race' while the season runs, 'Season
            // Results' once it is finished.
            if (!GSProxy.gameState.GetSeasonProgress().IsSeasonFinished())
            {
                return "Next Race";

            }
            return "Season Results";
        }
        public override Championship_TabRootReturn GetExitValue()
        {
            return new Championship_TabRootReturn(HandlerAction.HA_EXIT);
        }
        public Championship_SeasonHomeHandler() : base(typeof(Championship_SeasonHome).ToString()
            , HandlerAction.HA_PRESENT) { }

        private ISeasonProgress get_season_progress()
        {
            return GSProxy.gameState.GetSeasonProgress();
        }

        private ISeasonProgressViewModel get_season_progress_view_model()
        {
            return GSProxy.gameState.GetSeasonProgressViewModel();
        }

        private ISeasonProgressPlayerViewModel get_season_progress_player_view_model()
        {
            return GSProxy.gameState.GetSeasonProgressPlayerViewModel();
        }

        private bool was_event_already_raced(EventId event_id)
        {
            if (m_selected_season_id != null) {
                return false;
            }
            // An event counts as raced when its index is below the current race index. An unknown
            // event gives -1, which counts as raced whenever the current index is 0 or more. A
            // selected season id short-circuits to false, since that path loads no schedule.
            return m_current_race_index > find_event_index(event_id);
        }

        /// <summary>
        /// Linear search by event id; returns -1 when no event matches.
        /// </summary>
        private int find_event_index(EventId event_id)
        {
            for (int i = 0; i < m_event_list.Count; ++i)
            {
                if (event_id == m_event_list[i].eventInfo.id)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
