/*
 * Drives the multiplayer home tab. Transition-on shows a waiting display, fetches server stats and
 * then a leaderboard, and only then runs the base transition, reveals the pop-out bar and marks
 * the screen live. mach_update polls input once per frame through three states (normal, user
 * selection, series selection). It leaves with a return value for the tab root on accept in
 * normal, accept in series selection, or back in normal. Stats refresh every 30 seconds, but only
 * until a 600-second idle countdown runs out; handled input resets that countdown. The network
 * coroutines raise a shared flag that should_allow_quit and screen_is_busy read together with the
 * live flag.
 */
#region Using Statements
using System.Collections;
using UnityEngine;

using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Multiplayer_TabRoot;

using DORNEMEX.GameState;
using DORNEMEX.Utility.Coroutines;
using EventId = global::EventId;
#endregion // Using Statements


//=========================================================================================
/*! \class Multiplayer_HomeHandler
 *
 * \brief MachUI handler for multiplayer home tab
 *
 */
//-----------------------------------------------------------------------------------------
namespace DORNEMEX.UI.Screens.Multiplayer_Home
{
    public class Multiplayer_HomeHandler
        : AMachScreenHandler<Multiplayer_TabRootReturn>
    {
        /// <summary>
        /// Starts as HA_ERROR and is replaced only by the accept and back branches of mach_update
        /// before they call SetReturnValue.
        /// </summary>
        Multiplayer_TabRootReturn m_return_value = new Multiplayer_TabRootReturn(HandlerAction.HA_ERROR);
        ScreenState m_state;
        bool m_should_exit;
        /// <summary>
        /// Set by activate_waiting_display: false while the waiting display is up, true once it is
        /// hidden. update_leaderboard reads it so it hides the waiting display only on the first
        /// search.
        /// </summary>
        bool m_searched_leaderboard_entries_at_least_once;
        /// <summary>
        /// True when the last leaderboard query returned at least one entry. It gates entering user
        /// selection with Alt1 and the visibility of the Alt1 and user buttons.
        /// </summary>
        bool m_users_found;

        LeaderboardSearchParams m_leaderboard_search;

        /// <summary>
        /// Becomes true only at the end of mach_transition_on, so until then screen_is_busy reports
        /// busy and should_allow_quit refuses.
        /// </summary>
        bool m_we_are_live = false;
        /// <summary>
        /// Raised at the start of each network coroutine and cleared on each of its return paths.
        /// </summary>
        bool m_we_doing_network_stuff = false;
        private enum ScreenState
        {
            NORMAL,
            USER_SELECTION,
            SERIES_SELECTION
        }

        /// <summary>
        /// Start offset of the leaderboard query, so results begin at the top of the board.
        /// </summary>
        private const int START_SEARCH = 0;
        private const float UPDATE_STATS_DELAY = 30.0f; //seconds
        /// <summary>
        /// Idle time after which the periodic stats refresh stops; handled input sets the countdown
        /// back to this value.
        /// </summary>
        private const float UPDATE_LOCK_COUNTDOWN = 600.0f; //seconds

        public Multiplayer_HomeHandler()
            : base(typeof(Multiplayer_Home).ToString(), HandlerAction.HA_PRESENT)
        {
        }

        /// <summary>
        /// Positive totals update the banner count and show it; zero or a negative total only hides
        /// it. Example: 3 sets the count to 3 and shows the banner.
        /// </summary>
        public void ShowTournamentsAvailable(int total_tournaments)
        {
            if (total_tournaments > 0)
            {
                m_screen.DoImmediateAction("UpdateESportsBannerCount", total_tournaments);
                m_screen.DoImmediateAction("ShowESportsBanner", true);
            }
            else
            {
                m_screen.DoImmediateAction("ShowESportsBanner", false);
            }
        }

        /// <summary>
        /// Flags are reset before base init so a re-initialised screen starts not live and not
        /// busy. The default search is the RACES board over the daily time frame for the default
        /// league, which update_leaderboard reads later.
        /// </summary>
        protected override void mach_init()
        {
            m_we_are_live = false;
            m_we_doing_network_stuff = false;

            base.mach_init();
            
            m_leaderboard_search = new LeaderboardSearchParams();
            m_leaderboard_search.SetSearch(
                LeaderboardSearchParams.LeaderboardType.RACES, 
                LeaderboardHelper.Kind.Daily,
                LeagueManager.Instance.GetDefaultLeagueId(), 
                null);
        }

        /// <summary>
        /// Order matters. The waiting display first clears m_users_found and the personal best.
        /// Counts and leaderboard are awaited before the base transition, so the tab appears
        /// populated. m_we_are_live is set last, so quitting stays blocked while the transition
        /// runs.
        /// </summary>
        protected override IEnumerator mach_transition_on()
        {
            activate_waiting_display(true);

            adjust_display();
            yield return update_counts();
            yield return update_leaderboard();

            yield return base.mach_transition_on();

            yield return m_screen.DoAction("ShowPopOutBar", true);
            m_we_are_live = true;
        }

        /// <summary>
        /// The pop-out bar is hidden before the base transition off runs.
        /// </summary>
        protected override IEnumerator mach_transition_off()
        {
            yield return m_screen.DoAction("ShowPopOutBar", false);

            yield return base.mach_transition_off();
        }

        /// <summary>
        /// The counters are locals, so each run of this coroutine starts a fresh 30-second stats
        /// wait and a full 600-second idle countdown.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            bool did_yield = false;
            float stats_update_counter = 0.0f;
            float overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;

            // The else-if chain handles at most one input per frame, in the priority accept,
            // cancel, Alt2, Alt1, up, down, then the rest.
            while( !m_should_exit )
            {
                // did_yield is passed by reference to update_yield; the closing yield null of the
                // frame runs only while it is still false.
                did_yield = false;   

                if( m_input_state.ACCEPT_BTN )
                {
                    switch( m_state )
                    {
                        // Accept in the normal state leaves the tab asking for lobby selection.
                        case ScreenState.NORMAL:
                            m_return_value = new Multiplayer_TabRootReturn(HandlerAction.HA_ACCEPT);
                            m_return_value.selection = Multiplayer_TabRootReturn.ReturnValue.LOBBY_SELECTION;
                            SetReturnValue(m_return_value);
                            m_should_exit = true; break;
                        case ScreenState.USER_SELECTION:
                            play_sound(HandlerAction.HA_ACCEPT);
                            // A null or empty selection drops back to the normal state instead of
                            // opening player info.
                            string selected_user = m_screen.GetValue<string>( "GetSelectedUser" );
                            if( !string.IsNullOrEmpty( selected_user ) )
                                yield return update_yield(view_user_info( selected_user ), ref did_yield);
                            else
                            {
                                m_state = ScreenState.NORMAL;
                                adjust_display();
                            }
                            break;
                        // Accept in series selection leaves the tab with driver selection,
                        // carrying the highlighted series as filterLeague.
                        case ScreenState.SERIES_SELECTION:
                            play_sound(HandlerAction.HA_ACCEPT);
                            m_return_value = new Multiplayer_TabRootReturn(HandlerAction.HA_ACCEPT);
                            m_return_value.selection = Multiplayer_TabRootReturn.ReturnValue.DRIVER_SELECTION;
                            m_return_value.filterLeague = m_screen.GetValue<LeagueId>("GetSelectedSeries");
                            SetReturnValue(m_return_value);
                            m_should_exit = true;
                            break;
                            
                    }

                    // Any accept press restarts the idle countdown, even when the state does
                    // nothing with it.
                    overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                }
                else if( m_input_state.CANCEL_BTN )
                {
                    switch( m_state )
                    {
                        // Back in the normal state leaves the tab with HA_BACK.
                        case ScreenState.NORMAL:
                            m_return_value = new Multiplayer_TabRootReturn(HandlerAction.HA_BACK);
                            SetReturnValue(m_return_value);
                            m_should_exit = true;                            
                            break;
                        case ScreenState.USER_SELECTION:
                        case ScreenState.SERIES_SELECTION:
                            // Both selection states return to normal and re-show the pop-out bar
                            // that was hidden when they were entered.
                            play_sound(HandlerAction.HA_BACK);
                            m_state = ScreenState.NORMAL;
                            adjust_display();
                            yield return m_screen.DoAction("ShowPopOutBar", true);
                            break;
                            
                    }

                    overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                }
                else if( m_input_state.ALT2_BTN )
                {
                    // Alt2 acts only in the normal state: it opens series selection and hides the
                    // pop-out bar.
                    if( m_state == ScreenState.NORMAL )
                    {
                        play_sound(HandlerAction.HA_OPTION);
                        m_state = ScreenState.SERIES_SELECTION;
                        adjust_display();
                        yield return m_screen.DoAction("ShowPopOutBar", false);
                    }

                    overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                }
                else if( m_input_state.ALT1_BTN )
                {
                    // Alt1 opens user selection only from the normal state and only when the last
                    // query found entries.
                    if( m_state == ScreenState.NORMAL &&
                        m_users_found )
                    {
                        play_sound(HandlerAction.HA_OPTION);
                        m_state = ScreenState.USER_SELECTION;
                        adjust_display();
                        yield return m_screen.DoAction("ShowPopOutBar", false);
                    }

                    overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                }
                else if( m_input_state.UP )
                {
                    // Up and down scroll whichever list the current selection state uses; in the
                    // normal state they only count as activity.
                    if( m_state == ScreenState.SERIES_SELECTION )
                        m_screen.DoImmediateAction( "LeagueListScrollUp" );
                    else if ( m_state == ScreenState.USER_SELECTION )
                        m_screen.DoImmediateAction( "SelectUserScrollUp" );

                    overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                }
                else if( m_input_state.DOWN )
                {
                    if( m_state == ScreenState.SERIES_SELECTION )
                        m_screen.DoImmediateAction( "LeagueListScrollDown" );
                    else if ( m_state == ScreenState.USER_SELECTION )
                        m_screen.DoImmediateAction( "SelectUserScrollDown" );

                    overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                }
                else if (m_input_state.LEFT_BUMPER)
                {
                    // Bumpers, Start, Left and Right trigger no action here; they only restart the
                    // idle countdown.
                    overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                }
                else if (m_input_state.RIGHT_BUMPER)
                {
                    overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                }
                else if( m_input_state.START )
                {
                    overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                }
                else if (m_input_state.LEFT)
                {
                    overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                }
                else if( m_input_state.RIGHT )
                {
                    overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                }
                else if( m_input_state.UP || m_input_state.DOWN )
                {
                    overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                }

                // Once the countdown falls below zero, stats stop refreshing until some handled
                // input restores it to 600. Example: 600 seconds of frame time with no input
                // pushes it negative, and refreshes stop.
                if(overall_update_lock_countdown_counter >= 0.0f)
                {
                    // Frame time accumulates until it reaches 30, then counts are fetched and the
                    // counter restarts at 0. The refreshing frame adds no time, so each interval
                    // is 30 seconds plus about a frame.
                    if( stats_update_counter >= UPDATE_STATS_DELAY )
                    {
                        yield return update_yield(update_counts(), ref did_yield);
                        stats_update_counter = 0.0f;
                    }
                    else
                    {
                        stats_update_counter += Time.deltaTime;
                    }
                    overall_update_lock_countdown_counter -= Time.deltaTime;
                }

                // Ensures each loop pass waits a frame, so the while loop cannot run twice within
                // one frame without yielding.
                if ( !did_yield )
                    yield return null;
            }
        }

        protected override string get_tab_name()
        {
            return "HOME";
        }

        /// <summary>
        /// Quitting is allowed only once live, with no fetch running, and with no selection state
        /// open.
        /// </summary>
        protected override bool should_allow_quit()
        {
            return (m_we_are_live && (!m_we_doing_network_stuff) 
                && m_state == ScreenState.NORMAL);
        }

        /// <summary>
        /// Busy before transition-on completes or while a network coroutine has its flag raised.
        /// </summary>
        protected override bool screen_is_busy()
        {
            return (!m_we_are_live || m_we_doing_network_stuff);
        }

        /// <summary>
        /// Builds a fresh HA_EXIT value on each call, independent of m_return_value.
        /// </summary>
        public override Multiplayer_TabRootReturn GetExitValue()
        {
            return new Multiplayer_TabRootReturn(HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// The three labels are set the same for every state. Each case then sets the same nine
        /// display actions, so nothing left over from the previous state survives a switch.
        /// </summary>
        void adjust_display()
        {
            m_screen.DoImmediateAction("SetPopoutText", "Join Races");
            m_screen.DoImmediateAction("SetAcceptButtonText", "View User");
            m_screen.DoImmediateAction("SetAlt1ButtonText", "Select User");

            switch( m_state )
            {
                case ScreenState.NORMAL:
                    m_screen.DoImmediateAction( "SetBackButtonText", "Back" );
                    m_screen.DoImmediateAction( "DisplayAlt1Button", m_users_found );
                    m_screen.DoImmediateAction( "DisplayAlt2Button", true );
                    m_screen.DoImmediateAction( "DisplayDriverAcceptButton", false );
                    m_screen.DoImmediateAction( "DisplaySeriesAcceptButton", false );
                    m_screen.DoImmediateAction( "ActivateLeaderboardDisplay", false );
                    m_screen.DoImmediateAction( "ActivateSeriesDisplay", false );
                    m_screen.DoImmediateAction( "EnableLeaderboardUserSelection", false );
                    m_screen.DoImmediateAction( "EnableLeaderboardSeriesSelection", false );
                    break;
                case ScreenState.USER_SELECTION:
                    m_screen.DoImmediateAction( "SetBackButtonText", "Cancel" );
                    m_screen.DoImmediateAction( "DisplayAlt1Button", false );
                    m_screen.DoImmediateAction( "DisplayAlt2Button", false );
                    m_screen.DoImmediateAction( "DisplayDriverAcceptButton", true );
                    m_screen.DoImmediateAction( "DisplaySeriesAcceptButton", false );
                    m_screen.DoImmediateAction( "ActivateSeriesDisplay", false );
                    m_screen.DoImmediateAction( "ActivateLeaderboardDisplay", true );
                    m_screen.DoImmediateAction( "EnableLeaderboardUserSelection", true );
                    m_screen.DoImmediateAction( "EnableLeaderboardSeriesSelection", false );
                    break;
                case ScreenState.SERIES_SELECTION:
                    m_screen.DoImmediateAction( "SetBackButtonText", "Cancel" );
                    m_screen.DoImmediateAction( "DisplayAlt1Button", false );
                    m_screen.DoImmediateAction( "DisplayAlt2Button", false );
                    m_screen.DoImmediateAction( "DisplayDriverAcceptButton", false );
                    m_screen.DoImmediateAction( "DisplaySeriesAcceptButton", true );
                    m_screen.DoImmediateAction( "ActivateLeaderboardDisplay", false );
                    m_screen.DoImmediateAction( "ActivateSeriesDisplay", true );
                    m_screen.DoImmediateAction( "EnableLeaderboardUserSelection", false );
                    m_screen.DoImmediateAction( "EnableLeaderboardSeriesSelection", true );
                    break;
            }
        }

        /// <summary>
        /// If the net model is null or reports an error, the method returns without touching the
        /// display. If the request yields no value, the on-screen counts keep their previous
        /// numbers.
        /// </summary>
        IEnumerator update_counts()
        {
            m_we_doing_network_stuff = true;

            INetGameModel netModel = GSProxy.gameState.GetNetGameModel();

            if(netModel == null)
            {
                m_we_doing_network_stuff = false;
                yield break;
            }

            if (netModel.HasError())
            {
                m_we_doing_network_stuff = false;
                yield break;
            }

            // The wrapper around the stats request is yielded until it finishes; its result is
            // read only when HasValue reports one.
            ProductiveCoroutine<WebAPI.Responses.StatsResponse> get_stats = new ProductiveCoroutine<WebAPI.Responses.StatsResponse>(netModel.GetStats());
            yield return get_stats;

            if( get_stats.HasValue() )
            {
                WebAPI.Responses.StatsResponse res = get_stats.Value();
                m_screen.DoImmediateAction("UpdateRacers", res.active_players);
                m_screen.DoImmediateAction( "UpdateTotalLobbies", res.active_lobbies);
                m_screen.DoImmediateAction( "UpdateDailyRaces", res.races_in_last_24hours);
                m_screen.DoImmediateAction( "UpdateTotalRaces", res.total_races);
            }

            m_we_doing_network_stuff = false;
        }

        IEnumerator update_leaderboard()
        {
            m_we_doing_network_stuff = true;

            INetGameModel netModel = GSProxy.gameState.GetNetGameModel();

            if (netModel == null)
            {
                m_we_doing_network_stuff = false;
                yield break;
            }

            if (netModel.HasError())
            {
                m_we_doing_network_stuff = false;
                yield break;
            }

            // Only the first search hides the waiting display, and it does so before the query
            // completes. Later refreshes find the flag true and leave the display alone.
            if(m_searched_leaderboard_entries_at_least_once == false)
                activate_waiting_display(false);

            TrackId track_id = m_leaderboard_search.GetTrackId();
            // Expert or Basic is decided from the player settings and matters only for the
            // fastest-lap board name.
            LeaderboardHelper.DrivingAidsMode drivingAidsMode = (DrivingAidHelper.AreDrivingAidsExpert(GSProxy.playerState.GetSettingsData()) ? LeaderboardHelper.DrivingAidsMode.Expert : LeaderboardHelper.DrivingAidsMode.Basic);

            string leaderboard_name;
            switch(m_leaderboard_search.GetLeaderBoardType())
            {
                // The fastest-lap board name depends on track, series and aids mode. The personal
                // best shown is the fastest_lap of the track record at index 0 for that series and
                // track.
                case LeaderboardSearchParams.LeaderboardType.FASTESTLAP:
                    leaderboard_name = LeaderboardHelper.GetBestLapTimeName(track_id, m_leaderboard_search.GetSeries(), drivingAidsMode);
                    int trackRecordIdx = 0;
                    float personalBest = GSProxy.playerState.GetTrackRecord(m_leaderboard_search.GetSeries(), track_id, trackRecordIdx).fastest_lap;
                    m_screen.DoImmediateAction("SetPersonalBest", personalBest);
                    break;
                // RACES and WINS boards have no personal best, so -1 is sent, the same value
                // activate_waiting_display uses to clear it.
                case LeaderboardSearchParams.LeaderboardType.RACES:
                    leaderboard_name = LeaderboardHelper.GetRacesCompletedName();
                    m_screen.DoImmediateAction("SetPersonalBest", -1f);
                    break;
                case LeaderboardSearchParams.LeaderboardType.WINS:
                    leaderboard_name = LeaderboardHelper.GetWinsName();
                    m_screen.DoImmediateAction("SetPersonalBest", -1f);
                    break;
                default:
                    // Any other board type leaves the name null, and it is passed to the query
                    // unchanged.
                    leaderboard_name = null; 
                    break;
            }

            // Requests at most MAX_USERS (7) entries from offset 0 for the time frame of the
            // search.
            ProductiveCoroutine<WebAPI.Responses.LeaderboardQueryResponse> get_leaderboards = new ProductiveCoroutine<WebAPI.Responses.LeaderboardQueryResponse>(
                netModel.LeaderboardQuery(leaderboard_name, m_leaderboard_search.GetTimeFrame(), 
                    START_SEARCH, MPHomeConstants.MAX_USERS));
            yield return get_leaderboards;

            if( get_leaderboards.HasValue() )
            {
                WebAPI.Responses.LeaderboardQueryResponse res = get_leaderboards.Value();

                m_screen.DoImmediateAction( "SetLeaderboards",
                                            new LeaderboardEntryInfo(res.entries, 
                                                m_leaderboard_search.GetLeaderBoardType()) );
                // Example: a response with 3 entries sets m_users_found true; an empty array sets
                // it false.
                m_users_found = (res.entries.Length > 0);
            }
            else
            {
                // When the query yields no value, the screen receives a null entry list and user
                // selection is disabled.
                m_screen.DoImmediateAction("SetLeaderboards", 
                                            new LeaderboardEntryInfo(null, 
                                                m_leaderboard_search.GetLeaderBoardType()) );
                m_users_found = false;
            }
            m_screen.DoImmediateAction( "DisplayUserButton", m_users_found );

            // If a refresh leaves the board empty while user selection is open, the state drops
            // back to normal, since that state needs entries to pick from.
            if( !m_users_found && m_state == ScreenState.USER_SELECTION )
            {
                m_state = ScreenState.NORMAL;
                adjust_display();
            }

            m_we_doing_network_stuff = false;
        }

        /// <summary>
        /// true shows the waiting display, marks the board as not yet searched, hides the user
        /// button and clears the personal best with -1. false only hides the waiting display and
        /// marks it as searched.
        /// </summary>
        void activate_waiting_display( bool activate )
        {
            m_screen.DoImmediateAction( "DisplayWaiting", activate );
            m_searched_leaderboard_entries_at_least_once = !activate;
            if ( activate )
            {
                m_users_found = false;
                m_screen.DoImmediateAction( "DisplayUserButton", false );
                m_screen.DoImmediateAction("SetPersonalBest", -1f);
            }
        }

        /// <summary>
        /// A null id gives null; otherwise the name comes from the matching entry of the game data
        /// track list.
        /// </summary>
        string convert_track_id_to_string(TrackId ti)
        {
            if(ti == null)
            {
                return null;
            }

            return GSProxy.gameState.GetGameDataProvider().trackList.GetById(ti).trackName;
        }

        /// <summary>
        /// A null or INVALID_PERSONA_ID persona gives a null sprite instead of a warehouse lookup.
        /// </summary>
        Sprite get_car_num_image(PersonaId p_id)
        {
            if(p_id == null 
                || p_id == PersonaId.INVALID_PERSONA_ID)
            {
                return null;
            }
            
            return PersonaAssetWarehouse.GetCarNumberImageByPersonaId(p_id);
        }

        /// <summary>
        /// ViewPlayerInfo is called directly, so the busy flag is raised and cleared within the
        /// same step. yield break ends the coroutine without waiting a frame.
        /// </summary>
        private IEnumerator view_user_info(string user)
        {
            m_we_doing_network_stuff = true;
			
            PlatformProxy.platformUserFeatures.GetPlayerTools().ViewPlayerInfo(user);

            m_we_doing_network_stuff = false;
            yield break;
        }
    }

    /// <summary>
    /// MAX_USERS sets the entry count requested by the home leaderboard query.
    /// </summary>
    public class MPHomeConstants
    {
        public const int MAX_USERS = 7;
    }
}
