/*
 * Drives the multiplayer tournament tab: it lists the active tournaments of the player's unlocked
 * leagues, shows the selected one's standing, and turns button presses into a
 * Multiplayer_TabRootReturn that tells the tab root where to go next. On transition on, it first
 * shows placeholder buttons, then fetches every tournament's event info, then fills the
 * competition panel for the selected button, then refreshes the pro-mode game list. Only after
 * that does it mark itself live so that input is handled. While the screen is live, mach_update
 * repeats those three refreshes every UPDATE_STATS_DELAY seconds until UPDATE_LOCK_COUNTDOWN
 * seconds pass without input. The m_we_doing_network_stuff flag is set around each network
 * coroutine so that screen_is_busy reports the screen as busy.
 */
using System.Collections;
using DORNEMEX.GameState;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Multiplayer_TabRoot;
using DORNEMEX.Utility.Coroutines;
using UnityEngine;
using WebAPI;
using WebAPI.Responses;

namespace DORNEMEX.UI.Screens.Multiplayer_Tournament
{
    /// <summary>
    /// Holds the values for a leaderboard title (category, sub-category, track, physics mode,
    /// league logo, board type and page number); it is a plain value type with no logic.
    /// </summary>
    public struct TitleDisplayInfo
    {
        public string             categoryName;
        public string             subCategoryName;
        public string             trackName;
        public bool               simPhysics;
        public Sprite             leagueLogo;
        public LeaderboardSearchParams.LeaderboardType boardType;
        public int                pageNumber;

        /// <summary>
        /// Assigns every field from the matching parameter, so a value built this way has no field
        /// left at its default.
        /// </summary>
        public TitleDisplayInfo(LeaderboardSearchParams.LeaderboardType board_type, string category_name, string sub_category_name,
            string track_name, bool sim_physics, Sprite league_logo, int page_number)
        {
            trackName       = track_name;
            categoryName    = category_name;
            subCategoryName = sub_category_name;
            simPhysics      = sim_physics;
            leagueLogo      = league_logo;
            boardType       = board_type;
            pageNumber      = page_number;
        }
    }

    /// <summary>
    /// Pairs an array of leaderboard entries with the board type they came from; the array is
    /// stored as given, not copied.
    /// </summary>
    public struct LeaderboardEntryInfo
    {
        public LeaderboardEntry[] entryList;
        public LeaderboardSearchParams.LeaderboardType boardType;

        public LeaderboardEntryInfo(LeaderboardEntry[] _entries, LeaderboardSearchParams.LeaderboardType board_type)
        {
            entryList = _entries;
            boardType = board_type;
        }
    }

    /// <summary>
    /// Screen handler for the tournament tab; its result type is shared with the other multiplayer
    /// tabs, and its selection field tells the caller which screen to open.
    /// </summary>
    public class Multiplayer_TournamentHandler : AMachScreenHandler<Multiplayer_TabRootReturn>
    {
        /// <summary>
        /// NORMAL is the only state, so each switch on m_state runs the NORMAL branch, and the
        /// default branches are never taken.
        /// </summary>
        private enum ScreenState
        {
            NORMAL
        }

        /// <summary>
        /// Starts as HA_ERROR, and an input branch in mach_update replaces it before SetReturnValue
        /// is called.
        /// </summary>
        private Multiplayer_TabRootReturn m_return_value = new Multiplayer_TabRootReturn(HandlerAction.HA_ERROR);
        ScreenState                       m_state        = ScreenState.NORMAL;
        bool                              m_should_exit;
        /// <summary>
        /// Stays false until mach_transition_on has finished; input handling, should_allow_quit and
        /// screen_is_busy all depend on it.
        /// </summary>
        bool                              m_we_are_live;
        /// <summary>
        /// True while a network coroutine of this handler is running; screen_is_busy reads it.
        /// </summary>
        bool                              m_we_doing_network_stuff;
        /// <summary>
        /// Set only by find_all_tournaments once it reaches its end; until then
        /// update_competition_display returns at once, and scrolling is ignored.
        /// </summary>
        bool                              m_have_initialized_the_list;

        /// <summary>
        /// Number of real tournament buttons from the last find_all_tournaments run; the filler
        /// buttons are not counted.
        /// </summary>
        int m_active_tournament_count = 0;
        /// <summary>
        /// League of the selected tournament; when it is valid, Accept asks for a lobby list
        /// filtered to it.
        /// </summary>
        LeagueId m_selected_league = LeagueId.Invalid;

        /// <summary>
        /// Minimum number of buttons the list is given; shorter lists are padded with filler
        /// entries.
        /// </summary>
        int TOTAL_BUTTONS_NEEDED = 3;

        /// <summary>
        /// Both values are seconds, because mach_update adds Time.deltaTime to its counters and
        /// compares them to these values.
        /// </summary>
        const  float UPDATE_STATS_DELAY         = 30f;
        const  float UPDATE_LOCK_COUNTDOWN      = 600f;

        /// <summary>
        /// Always returns false, and its call sites ignore the result, so those calls do not change
        /// control flow.
        /// </summary>
        private bool VERBOSE_LOGGING() { return false; }

        public Multiplayer_TournamentHandler() : base(typeof(Multiplayer_Tournament).ToString(), HandlerAction.HA_PRESENT)
        {
        }

        protected override void mach_init()
        {
            // Resets every flag so that a reused handler starts each activation not live and with
            // no list, before the base initialization runs.
            m_should_exit               = false;
            m_we_are_live               = false;
            m_we_doing_network_stuff    = false;
            m_have_initialized_the_list = false;

            base.mach_init();
        }

        /// <summary>
        /// Gives the count of active tournaments found by the last find_all_tournaments; before the
        /// first run it is 0.
        /// </summary>
        public int TournamentCount()
        {
            return m_active_tournament_count;
        }

        /// <summary>
        /// Sets the back and accept button labels for the current state.
        /// </summary>
        private void adjust_display()
        {
            switch (m_state)
            {
                case ScreenState.NORMAL:
                    m_screen.DoImmediateAction("SetBackButtonText", "Back");
                    m_screen.DoImmediateAction("SetAcceptButtonText", "Join Tournaments");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns null for a null id; otherwise returns the name of the matching entry in the game
        /// data track list.
        /// </summary>
        string convert_track_id_to_string(TrackId  ti)
        {
            if(ti == null)
            {
                return null;
            }

            return GSProxy.gameState.GetGameDataProvider().trackList.GetById(
                ti).trackName;
        }

        /// <summary>
        /// Returns null for a null or INVALID_PERSONA_ID persona, and otherwise asks the persona
        /// asset warehouse for the car number image.
        /// </summary>
        private Sprite get_car_num_image(PersonaId p_id)
        {
            if(p_id == null || p_id == PersonaId.INVALID_PERSONA_ID)
            {
                return null;
            }

            return PersonaAssetWarehouse.GetCarNumberImageByPersonaId(p_id);
        }

        /// <summary>
        /// Sets and clears the busy flag around a single synchronous ViewPlayerInfo call; the
        /// coroutine ends in its first step without yielding a value.
        /// </summary>
        IEnumerator view_user_info(string user)
        {
            m_we_doing_network_stuff = true;

            PlatformProxy.platformUserFeatures.GetPlayerTools().ViewPlayerInfo(user);

            m_we_doing_network_stuff = false;
            yield break;
        }

        /// <summary>
        /// Shows TOTAL_BUTTONS_NEEDED placeholder buttons with ids "0JUNK", "1JUNK", "2JUNK", no
        /// logo and empty texts, so the list has content before any network reply.
        /// </summary>
        void fill_in_blank_tournaments()
        {
            var filler_buttons = new System.Collections.Generic.List<TournamentSelectDataElement>();
            for(int i = 0; i < TOTAL_BUTTONS_NEEDED; ++i)
            {
                filler_buttons.Add(new TournamentSelectDataElement((i + "JUNK"), null, "", ""));
            }

            m_screen.DoImmediateAction("UpdateButtons", filler_buttons);
        }

        /// <summary>
        /// Refreshes the game browser's list, keeping only entries whose isProMode is true;
        /// get_pro_lobby later reads from that browser. A missing model, a model error or a missing
        /// browser ends the coroutine early and clears the busy flag.
        /// </summary>
        IEnumerator update_pro_league()
        {
            m_we_doing_network_stuff = true;

            INetGameModel net_game_model = GSProxy.gameState.GetNetGameModel();

            if(net_game_model == null)
            {
                m_we_doing_network_stuff = false;
                yield break;
            }

            if (net_game_model.HasError())
            {
                m_we_doing_network_stuff = false;
                yield break;
            }

            INetGameBrowser net_game_browser = net_game_model.Browser();

            if(net_game_browser == null)
            {
                m_we_doing_network_stuff = false;
                yield break;
            }

            // The coroutine waits for the refresh to finish before it clears the busy flag.
            yield return net_game_browser.RefreshFilteredList((x) => { return x.isProMode; }, false);

            m_we_doing_network_stuff = false;
        }

        /// <summary>
        /// Follows the net game model to its browser and returns the browser's pro lobby, or null
        /// when the model or the browser is missing.
        /// </summary>
        INetLobby get_pro_lobby()
        {
            INetGameModel net_game_model = GSProxy.gameState.GetNetGameModel();

            if(net_game_model != null)
            {
                INetGameBrowser net_game_browser = net_game_model.Browser();

                if(net_game_browser != null)
                {
                    return net_game_browser.GetProLobby();
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the tournament button list. It collects one tournament id per unlocked league,
        /// then fetches each tournament's event info one at a time. It keeps only tournaments in an
        /// active season state that have remaining time, a league logo and a track name, pads the
        /// list to TOTAL_BUTTONS_NEEDED and sends it to the screen.
        /// </summary>
        private IEnumerator find_all_tournaments()
        {
            m_we_doing_network_stuff = true;

            INetGameModel ngm = GSProxy.gameState.GetNetGameModel();

            if (ngm == null)
            {
                m_we_doing_network_stuff = false;
                yield break;
            }

            if (ngm.HasError())
            {
                m_we_doing_network_stuff = false;
                yield break;
            }

            var get_every_tournament_id = new System.Collections.Generic.List<string>();
            // Ids are added in the order ForAllUnlockedLeagues calls the lambda, and that order
            // sets the button order on screen.
            LeagueManager.ForAllUnlockedLeagues((league) => { get_every_tournament_id.Add(ngm.GetTournamentIdForLeague(league)); } );

            var all_the_tournament_buttons = new System.Collections.Generic.List<TournamentSelectDataElement>();

            for(int i = 0; i < get_every_tournament_id.Count; ++i)
            {
                VERBOSE_LOGGING();

                // Checked again on each pass, because a request earlier in the loop may have put
                // the model into an error state; leaving the loop keeps the buttons built so far.
                if (ngm.HasError())
                {
                    break;
                }

                if (!ngm.IsWebServiceRunning())
                {
                    break;
                }

                // ProductiveCoroutine wraps the request so that, after the yield, HasValue and
                // Value give the response; a missing value or missing EventInfo skips that
                // tournament.
                var get_competition_info = new ProductiveCoroutine<TRNEventInfoResponse>(
                    ngm.GetTournamentEventInfo(get_every_tournament_id[i]));
                yield return get_competition_info;

            	if(get_competition_info.HasValue() && get_competition_info.Value().EventInfo != null)
            	{

                    // Who are these things? Turns out, whatever value comes out of the Coroutine.
                    TRNEventInfoResponse response = get_competition_info.Value();
                    switch (response.EventInfo.State)
                    {
                        // The five season states count as active tournaments; ES_Init, ES_Complete
                        // and ES_Invalid add no button.
                        case TRNEventState.ES_RegularSeason:
                        case TRNEventState.ES_PostRegularSeason:
                        case TRNEventState.ES_WaitingForFinalSeason:
                        case TRNEventState.ES_FinalSeason:
                        case TRNEventState.ES_PostFinalSeason:
                            TRNActiveEventInfo active_info = response.EventInfo;

                            // Maps the "None" text to null; the button condition below then leaves
                            // out tournaments with no time remaining.
                            string minutes_remaining = (active_info.FriendlyMinutesRemaining() != "None") ? active_info.FriendlyMinutesRemaining() : null;

                            LeagueId     trn_league  = active_info.Config.GetLeague();
                            // GetLeagueInfo is only called for a valid league, and an invalid
                            // league leaves the sprite null, which also removes the button.
                            Sprite       trn_sprite  = trn_league != LeagueId.Invalid ? LeagueManager.Instance.GetLeagueInfo(trn_league).logo : null;

                            // The track comes from the league event found by the tournament
                            // config's event id; if no league has that event, no button is added.
                            IEventInfo  event_info = LeagueManager.Instance.GetEventInfoFromAnyLeagueByEventId(active_info.Config.GetEventId());

                            if (event_info != null)
                            {
                                string      trn_track   = event_info.track.trackName;

                                if (minutes_remaining != null && trn_sprite != null && trn_track != null)
                                {
                                    all_the_tournament_buttons.Add(
                                        new TournamentSelectDataElement(get_every_tournament_id[i], trn_sprite,
                                                                        trn_track, minutes_remaining));
                                }
                            }

                            break;
                        case TRNEventState.ES_Init:
                        case TRNEventState.ES_Complete:
                        case TRNEventState.ES_Invalid:
                            VERBOSE_LOGGING();
                            break;
                    }
            	}
            }

            // Counted before padding. For example, 1 active tournament gives a count of 1, and
            // then two fillers, "0JUNK" and "1JUNK", are added to reach 3.
            m_active_tournament_count = all_the_tournament_buttons.Count;

            if (all_the_tournament_buttons.Count < TOTAL_BUTTONS_NEEDED)
            {
                int to_add = TOTAL_BUTTONS_NEEDED - all_the_tournament_buttons.Count;
                VERBOSE_LOGGING();

                for(int i = 0; i < to_add; ++i)
                {
                    all_the_tournament_buttons.Add(new TournamentSelectDataElement((i + "JUNK"), null, "", ""));
                }
            }

            m_screen.DoImmediateAction("UpdateButtons", all_the_tournament_buttons);

            m_we_doing_network_stuff = false;
            // Only set at the end, so a run that returned early for a null or failing model leaves
            // scrolling and competition updates disabled; a run that left the loop early still
            // sets it.
            m_have_initialized_the_list = true;
        }

        /// <summary>
        /// Fills the competition panel for the selected button and records its league in
        /// m_selected_league. Placeholder selections clear both. A real selection triggers a fresh
        /// event info request, and the rank fields are filled from the rank that matches the season
        /// phase.
        /// </summary>
        private IEnumerator update_competition_display()
        {
            if (!m_have_initialized_the_list)
            {
                yield break;
            }

            m_we_doing_network_stuff = true;

            INetGameModel ngm = GSProxy.gameState.GetNetGameModel();

            if (ngm == null)
            {
                m_we_doing_network_stuff = false;
                yield break;
            }

            if (ngm.HasError())
            {
                m_we_doing_network_stuff = false;
                yield break;
            }

            // The selected tournament id comes from the screen, so the result follows the current
            // scroll position.
            string tournament = m_screen.GetValue<string>("GetSelectedTournament");

            bool real_button = true;

            if(tournament == "")
            {
                real_button = false;
            }

            // Filler ids built in this class all contain "JUNK", which is how placeholders are
            // told apart from real tournaments.
            if(tournament.Contains("JUNK"))
            {
                real_button = false;
            }


            if(!real_button) {
                // Clearing the league here makes a later Accept ask for the unfiltered lobby list.
                m_selected_league = LeagueId.Invalid;
                m_screen.DoImmediateAction("UpdateCompetitionDisplay", (CompetitionDisplayInfo)null);
            }
            else
            {
                var get_competition_info = new ProductiveCoroutine<TRNEventInfoResponse>(ngm.GetTournamentEventInfo(tournament));
                yield return get_competition_info;

                if(get_competition_info.HasValue() && get_competition_info.Value().EventInfo != null)
                {
                    TRNEventInfoResponse event_info = get_competition_info.Value();


                    string minutes_remaining = (event_info.EventInfo.FriendlyMinutesRemaining() != "None") ? event_info.EventInfo.FriendlyMinutesRemaining() : null;


                    // Starts with only the state and remaining minutes; the rank fields are set
                    // below only for the season states that have a rank.
                    var competition_info = new CompetitionDisplayInfo(
                          event_info.EventInfo.State
                        , minutes_remaining
                        );

                    // Get League.
                    m_selected_league = event_info.EventInfo.Config.GetLeague();

                    // GET LEAGUE SPRITE
                    m_screen.DoImmediateAction("SetSelectedSeriesLogo",
                        (m_selected_league != LeagueId.Invalid)
                            ? LeagueManager.Instance.GetLeagueInfo(m_selected_league).logo
                            : null
                        );

                    // The regular season and the wait for the final season read RegularSeasonRank;
                    // the final season states read FinalRank. A null rank leaves the rank fields
                    // unset, and eventId is set in both cases.
                    switch (event_info.EventInfo.State)
                    {
                        case TRNEventState.ES_RegularSeason:
                        case TRNEventState.ES_PostRegularSeason:
                        case TRNEventState.ES_WaitingForFinalSeason:
                            competition_info.eventId    = event_info.EventInfo.Config.GetEventId();

                            if (event_info.RegularSeasonRank != null)
                            {
                                competition_info.rsClass    = event_info.RegularSeasonRank.RSClass;
                                competition_info.rank       = event_info.RegularSeasonRank.Rank;
                                // Bracket size is read from the first class bracket only.
                                competition_info.bracketSize= event_info.EventInfo.ClassBrackets[0].PlayerCount;
                                // -1 marks a time that is not to be shown when the rank reports
                                // IsBogus.
                                competition_info.raceTime   = (event_info.RegularSeasonRank.IsBogus() ? -1 : event_info.RegularSeasonRank.RaceTime);
                                // The leader time is the first leaderboard entry's value, or -1
                                // when the leaderboard is null or empty.
                                competition_info.leaderRaceTime = event_info.Leaderboard != null && event_info.Leaderboard.Length > 0 ? event_info.Leaderboard[0].val : -1f;
                                // The worst result on the leaderboard gives the last time, or -1
                                // when there is none.
                                competition_info.lastRaceTime = event_info.WorstResultInLeaderboard != null ? event_info.WorstResultInLeaderboard.val : -1f;
                            }

                            break;
                        case TRNEventState.ES_FinalSeason:
                        case TRNEventState.ES_PostFinalSeason:
                            competition_info.eventId    = event_info.EventInfo.Config.GetEventId();

                            if (event_info.FinalRank != null)
                            {
                                competition_info.rsClass    = event_info.FinalRank.RSClass;
                                competition_info.rank       = event_info.FinalRank.Rank;
                                competition_info.bracketSize= event_info.EventInfo.ClassBrackets[0].PlayerCount;
                                competition_info.raceTime   = (event_info.FinalRank.IsBogus() ? -1 : event_info.FinalRank.RaceTime);
                                competition_info.leaderRaceTime = event_info.Leaderboard != null && event_info.Leaderboard.Length > 0 ? event_info.Leaderboard[0].val : -1f;
                                competition_info.lastRaceTime = event_info.WorstResultInLeaderboard != null ? event_info.WorstResultInLeaderboard.val : -1f;
                            }

                            break;
                        case TRNEventState.ES_Init:
                        case TRNEventState.ES_Complete:
                        case TRNEventState.ES_Invalid:
                            break;
                    }

                    m_screen.DoImmediateAction("UpdateCompetitionDisplay", competition_info);
                }
                else
                {
                    // A failed request clears the panel but leaves m_selected_league as it was.
                    m_screen.DoImmediateAction("UpdateCompetitionDisplay", (CompetitionDisplayInfo)null);
                }

            }

            m_we_doing_network_stuff = false;
        }

        /// <summary>
        /// Does nothing for a null lobby; otherwise it waits for JoinLobby with the lobby's id and
        /// chat setting, keeping the busy flag set while it waits.
        /// </summary>
        private IEnumerator join_lobby(INetLobby lobby)
        {
            if(lobby != null)
            {
                m_we_doing_network_stuff = true;

                INetGameModel net_game_model = GSProxy.gameState.GetNetGameModel();

                if(net_game_model != null)
                {
                    yield return net_game_model.JoinLobby(lobby.id, lobby.enableChat);
                }

                m_we_doing_network_stuff = false;
            }
        }

        /// <summary>
        /// Counts the player as in a lobby when the net game model has a connection; mach_update
        /// checks this after join_lobby to decide whether to leave the screen.
        /// </summary>
        private static bool is_in_lobby()
        {
            INetGameModel net_game_model = GSProxy.gameState.GetNetGameModel();
            return net_game_model != null && net_game_model.Connection() != null;
        }

        /// <summary>
        /// The order matters: placeholders and an empty panel appear first, and
        /// find_all_tournaments must finish before update_competition_display, which returns early
        /// until the list exists. m_we_are_live is set last, so input and quitting are enabled only
        /// after every refresh and the base transition are done.
        /// </summary>
        protected override IEnumerator mach_transition_on()
        {
            adjust_display();

            fill_in_blank_tournaments();

            m_screen.DoImmediateAction("UpdateCompetitionDisplay", (CompetitionDisplayInfo)null);

            yield return find_all_tournaments();

            yield return update_competition_display();

            yield return update_pro_league();

            yield return base.mach_transition_on();

            yield return m_screen.DoAction("ShowPopOutBar", true);

            m_we_are_live = true;
        }

        /// <summary>
        /// Shows the pop-out bar again before the base transition off runs.
        /// </summary>
        protected override IEnumerator mach_transition_off()
        {
            yield return m_screen.DoAction("ShowPopOutBar", true);

            yield return base.mach_transition_off();
        }

        /// <summary>
        /// Main loop. When the screen is live, it handles at most one input per pass, through the
        /// else-if chain in the order shown. Accept, Cancel and Alt1 set a return value and end the
        /// loop. Alt2 ends it only if joining the pro lobby worked. Up and Down scroll the list and
        /// refresh the panel.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            var did_yield = false;
            var stats_update_counter = 0f;
            // Input resets this countdown to 600 seconds. While it is not negative, the stats
            // counter runs, so about 20 refreshes 30 seconds apart happen after the last input,
            // and then they stop until the next input.
            var overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;

            while(!m_should_exit)
            {
                did_yield = false;

                if (m_we_are_live)
                {
                    if (m_input_state.ACCEPT_BTN)
                    {
                        switch (m_state)
                        {
                            case ScreenState.NORMAL:
                                m_return_value = new Multiplayer_TabRootReturn(HandlerAction.HA_ACCEPT);
                                m_return_value.selection = Multiplayer_TabRootReturn.ReturnValue.LOBBY_SELECTION;
                                // With a valid selected league, the plain lobby selection is
                                // replaced by a filtered selection for that league.
                                if (m_selected_league != LeagueId.Invalid)
                                {
                                    m_return_value.selection = Multiplayer_TabRootReturn.ReturnValue.LOBBY_SELECTION_FILTER;
                                    m_return_value.filterLeague   = m_selected_league;
                                }
                                SetReturnValue(m_return_value);
                                // Setting m_should_exit after SetReturnValue ends the while loop,
                                // so the return value is in place when the coroutine finishes.
                                m_should_exit = true;
                                break;
                            default:
                                break;
                        }
                        overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                    }
                    else if (m_input_state.CANCEL_BTN)
                    {
                        switch (m_state)
                        {
                            case ScreenState.NORMAL:
                                m_return_value = new Multiplayer_TabRootReturn(HandlerAction.HA_BACK);
                                SetReturnValue(m_return_value);
                                m_should_exit = true;
                                break;
                            default:
                                break;
                        }
                        overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                    }
                    else if (m_input_state.ALT1_BTN)
                    {
                        m_return_value = new Multiplayer_TabRootReturn(HandlerAction.HA_ACCEPT);
                        m_return_value.selection = Multiplayer_TabRootReturn.ReturnValue.COMPETITON_STATS;
                        SetReturnValue(m_return_value);
                        m_should_exit = true;
                        overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                    }
                    else if (m_input_state.ALT2_BTN)
                    {
                        // Alt2 does not reset the countdown, and if the join fails or there is no
                        // pro lobby, the screen stays open.
                        INetLobby pro_lobby = get_pro_lobby();

                        if(pro_lobby != null)
                        {
                            yield return join_lobby(pro_lobby);

                            if (is_in_lobby())
                            {
                                m_return_value = new Multiplayer_TabRootReturn(HandlerAction.HA_ACCEPT);
                                m_return_value.selection = Multiplayer_TabRootReturn.ReturnValue.LOBBY_VIEWER;
                                SetReturnValue(m_return_value);
                                m_should_exit = true;
                            }
                        }
                    }
                    else if (m_input_state.UP)
                    {
                        if (m_have_initialized_the_list)
                        {
                            // The scroll action finishes before the panel is refreshed for the new
                            // selection, and the panel update finishes before the matching Done
                            // action runs.
                            yield return m_screen.DoAction("ScrollUp");
                            yield return update_competition_display();
                            yield return m_screen.DoAction("ScrollUpDone");
                            overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                        }
                    }
                    else if (m_input_state.DOWN)
                    {
                        if (m_have_initialized_the_list)
                        {
                            yield return m_screen.DoAction("ScrollDown");
                            yield return update_competition_display();
                            yield return m_screen.DoAction("ScrollDownDone");
                            overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                        }
                    }
                    else if (m_input_state.LEFT_BUMPER)
                    {
                        overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                    }
                    else if (m_input_state.RIGHT_BUMPER)
                    {
                        overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                    }
                    else if (m_input_state.START)
                    {
                        overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                    }
                    else if (m_input_state.LEFT)
                    {
                        overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                    }
                    else if (m_input_state.RIGHT)
                    {
                        overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                    }
                    else if (m_input_state.UP || m_input_state.DOWN)
                    {
                        overall_update_lock_countdown_counter = UPDATE_LOCK_COUNTDOWN;
                    }
                    // Once the countdown is below zero, neither counter changes, which freezes the
                    // periodic refresh until an input resets the countdown.
                    if (overall_update_lock_countdown_counter >= 0)
                    {
                        if (stats_update_counter >= UPDATE_STATS_DELAY)
                        {
                            // Runs the same three refreshes as the transition on, in the same
                            // order, because the panel update depends on the list built just
                            // before it; did_yield is passed by reference to each call.
                            yield return update_yield( find_all_tournaments(), ref did_yield);
                            yield return update_yield( update_competition_display(), ref did_yield);
                            yield return update_yield( update_pro_league(), ref did_yield);

                            // Resetting to 0 on the refresh pass starts the next 30-second wait
                            // from that pass.
                            stats_update_counter = 0;
                        }
                        else
                        {
                            stats_update_counter += Time.deltaTime;
                        }
                        overall_update_lock_countdown_counter -= Time.deltaTime;
                    }
                }
                // Yields a frame only when did_yield is still false, so the loop does not run
                // again in the same frame.
                if (!did_yield)
                {
                    yield return null;
                }
            }
        }

        protected override string get_tab_name()
        {
            return "Tournament";
        }

        /// <summary>
        /// Quitting is allowed only once the transition on has finished.
        /// </summary>
        protected override bool should_allow_quit()
        {
            return m_we_are_live;
        }

        /// <summary>
        /// Busy during the transition on, and during any network coroutine run after it.
        /// </summary>
        protected override bool screen_is_busy()
        {
            return (!m_we_are_live || m_we_doing_network_stuff);
        }

        /// <summary>
        /// Always returns a new HA_EXIT value; it does not use m_return_value.
        /// </summary>
        public override Multiplayer_TabRootReturn GetExitValue()
        {
            return new Multiplayer_TabRootReturn(HandlerAction.HA_EXIT);
        }
    }
}
