/*
 * Runs the multiplayer mode as a coroutine-driven state machine. Run connects, restores any
 * pending platform invitation or party, and then loops over one screen per STATE until EXIT; each
 * screen's return value picks the next state. The top bar's heading stack is pushed and popped
 * along the way so the headings track the screens. Helper coroutines record race results, update
 * the rolling season totals and move a hosted lobby to its next event. The invite and party flags
 * captured at entry decide what Run's exit cleanup still has to consume or clear.
 */
using System.Collections;
using System.Collections.Generic;

using DORNEMEX.Game;
using DORNEMEX.GameState;
using DORNEMEX.NG;
using DORNEMEX.Utility;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.Types;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Common_BasicScreen;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.UI.Screens.Common_DriverSelection;
using DORNEMEX.UI.Screens.Multiplayer_TabRoot;
using DORNEMEX.UI.Screens.Multiplayer_CreateLobby;
using DORNEMEX.UI.Screens.Multiplayer_LobbySelect;
using DORNEMEX.UI.Screens.Multiplayer_LobbyViewer;
using DORNEMEX.UI.Screens.Multiplayer_RollingSeasonUpdate;
using DORNEMEX.UI.Screens.Multiplayer_CompetitionStats;

namespace DORNEMEX.UI {
    public class MultiplayerRunner : AModeRunner {
        /// <summary>
        /// Screen states for Run's loop. The two LOBBY_SELECT entries open the same screen and
        /// differ only in the handler action passed to it (HA_BACK versus HA_FORWARD). EXIT stops
        /// the loop and starts cleanup.
        /// </summary>
        private enum STATE {
            MULTIPLAYER_TAB_ROOT,
            CONNECTION_POPUP,
            LOBBY_CREATE,
            LOBBY_SELECT_FROM_BEGINNING,
            LOBBY_SELECT_FROM_END,
            LOBBY_VIEWER,
            ROLLING_SEASON_UPDATE,
            RACE,
            DRIVER_SELECTION,
            COMPETITION_STATS,
            EXIT
        }

        /// <summary>
        /// Set by do_create_lobby from the create screen's result and read right afterwards by the
        /// LOBBY_CREATE state to decide whether to leave the mode.
        /// </summary>
        bool m_needs_to_drop_out;
        /// <summary>
        /// Snapshots of the invite manager taken once at the start of Run. The exit cleanup and
        /// maybe_clear_party use them so that only an invitation or party present on entry gets
        /// consumed or cleared.
        /// </summary>
        bool m_had_invite_on_enter;
        bool m_had_party_on_enter;
        /// <summary>
        /// Returns false only when the command line asks to jump directly to multiplayer. In that
        /// case backing out of lobby select leaves the mode instead of returning to the tab root.
        /// </summary>
        static bool is_home_enabled() {
            bool return_false = (PlatformProxy.platformFeatures.GetCommandLineParams().ShouldJumpDirectlyToMultiplayer() == true);
            return !return_false;
        }

        /// <summary>
        /// Must run before the state loop, because states such as LOBBY_VIEWER later clear these
        /// flags once the party has been handled.
        /// </summary>
        private void backup_invite_and_party_state() {
            IPlatformInviteManager inv_man = PlatformProxy.platformUserFeatures.GetInviteManager();
            m_had_invite_on_enter = inv_man.HasInvitation();
            m_had_party_on_enter = inv_man.HasParty();
        }

        private void fill_in_lobby_select_on_top_bar() {
            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.AddNewSubHeading( "LOBBY SELECT");
        }

        private void fill_in_online_stats_on_top_bar() {
            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.AddNewSubHeading( "MY TOURNAMENT STATS");
        }

        /// <summary>
        /// Replaces the newest subheading instead of pushing a new one. This is used after lobby
        /// creation, where the latest subheading is the one added when the create screen was
        /// chosen.
        /// </summary>
        private void change_lobby_name_on_top_bar(bool is_competition) {
            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.ChangeLatestSubHeading( is_competition ? "WORLD CHALLENGE LOBBY" : "NORMAL LOBBY" );
        }

        /// <summary>
        /// Pushes a lobby-type subheading. It is paired with remove_lobby_name_on_top_bar when the
        /// user leaves the lobby and goes back to lobby select.
        /// </summary>
        private void fill_in_lobby_name_on_top_bar(bool is_competition) {
            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.AddNewSubHeading( is_competition ? "WORLD CHALLENGE LOBBY" : "NORMAL LOBBY" );
        }

        private void remove_lobby_name_on_top_bar() {
            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.RemoveLatestSubHeading();
        }

        /// <summary>
        /// Shows the create-lobby screen and reports through m_needs_to_drop_out. The flag is reset
        /// first, so a missing net game model ends the coroutine with the flag false and the caller
        /// continues normally.
        /// </summary>
        private IEnumerator do_create_lobby() {
            yield return DLCManager.UpdateDLC();

            m_needs_to_drop_out = false;
            if (GSProxy.gameState.GetNetGameModel() == null)
                yield break;
            // When a league filter came from the tab root, the create screen is told to lock the
            // league. With LeagueId.Invalid the user can pick any league.
            bool lock_league = (m_league_filter != LeagueId.Invalid );

            // The scrim mode applies only while the create screen is open; the bar goes back to
            // plain ON once the screen returns.
            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.SetMode( ModeTopBar.BarMode.ON_WITH_SCRIM);
            Multiplayer_CreateLobbyHandler create_handler = new Multiplayer_CreateLobbyHandler(lock_league, HandlerAction.HA_OPTION);
            yield return MachUIWindowManager.DoScreen( create_handler, null );
            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.SetMode( ModeTopBar.BarMode.ON );

            if (create_handler.GetReturnValue().needs_to_drop_out)
                m_needs_to_drop_out = true;
        }
        /// <summary>
        /// League chosen on the tab root for lobby browsing, or Invalid for no filter. Passed to
        /// the lobby select screen and used by do_create_lobby to lock the league.
        /// </summary>
        LeagueId m_league_filter = LeagueId.Invalid;
        private void clear_lobby_filter() {
            m_league_filter = LeagueId.Invalid;
        }

        /// <summary>
        /// Resets the filter first, so any selection other than the two lobby-selection values
        /// leaves it Invalid. Both of those values copy filterLeague, which may itself be Invalid.
        /// </summary>
        private void set_lobby_filter( Multiplayer_TabRootReturn retval) {
            m_league_filter = LeagueId.Invalid;
            if (retval.selection == Multiplayer_TabRootReturn.ReturnValue.LOBBY_SELECTION)
                m_league_filter = retval.filterLeague;
            if (retval.selection == Multiplayer_TabRootReturn.ReturnValue.LOBBY_SELECTION_FILTER)
                m_league_filter = retval.filterLeague;
        }



        /// <summary>
        /// Main loop of the mode. Initialises the net game model, snapshots invite and party state,
        /// then runs one screen per iteration until the state is EXIT. After the loop it clears
        /// headings, pending invitations, parties and the rolling season, then disposes the model.
        /// Every path, including a failed connection, passes through this cleanup.
        /// </summary>
        public override IEnumerator Run() {
            GSProxy.SetCurrentGameMode(GSProxy.GameMode.MULTIPLAYER);
            bool did_connect = false;

            // The loop always starts with the connection popup; a failed connection goes straight
            // to EXIT without showing any other screen.
            STATE state = STATE.CONNECTION_POPUP;
            INetGameModel nlm = GSProxy.gameState.GetNetGameModel();
            yield return nlm.Init();

            IPlatformInviteManager inv_man = PlatformProxy.platformUserFeatures.GetInviteManager();
            // Taken before any invitation is handled, so the flags describe the platform state at
            // the moment the mode was entered.
            backup_invite_and_party_state();

            while (state != STATE.EXIT) {
                switch (state) {
                    case STATE.CONNECTION_POPUP: {
                            Multiplayer_ConnectionHandler handler = new Multiplayer_ConnectionHandler();
                            yield return MachUIWindowManager.DoScreen( handler, null );
                            // Invitations take priority over parties. A pending invitation is
                            // processed and leads to the lobby viewer if a lobby was joined, or to
                            // lobby select otherwise. A party with no invitation goes to lobby
                            // creation so the party can be invited into the new lobby.
                            bool is_connected = handler.GetReturnValue().connected;
                            if (is_connected == false) {
                                state = STATE.EXIT;
                            }
                            else {
                                did_connect = true;
                                if (inv_man.HasInvitation()) {
                                    // When ShouldReturnToScreen is true the invitation is not
                                    // processed here, but the connection check below still chooses
                                    // between viewer and select.
                                    if( ApplicationState.ShouldReturnToScreen() == false ) {
                                        yield return handle_invitation( inv_man, nlm );
                                    }

                                    if (nlm.Connection() != null) {
                                        clear_lobby_filter();
                                        state = STATE.LOBBY_VIEWER;
                                    } else {
                                        clear_lobby_filter();
                                        state = STATE.LOBBY_SELECT_FROM_BEGINNING;
                                    }
                                } else if (inv_man.HasParty()) {
                                    state = STATE.LOBBY_CREATE;
                                } else {
                                    // Only this branch starts the MULTIPLAYER heading, because it
                                    // is the normal entry path into the tab root or lobby select.
                                    state = is_home_enabled() ? STATE.MULTIPLAYER_TAB_ROOT : STATE.LOBBY_SELECT_FROM_BEGINNING;
                                    DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.SetMode( ModeTopBar.BarMode.ON );
                                    DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.StartHeading("MULTIPLAYER");
                                }
                            }
                            break;
                        }
                    case STATE.MULTIPLAYER_TAB_ROOT: {
                            Multiplayer_TabRootHandler handler = new Multiplayer_TabRootHandler();
                            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.SetMode( ModeTopBar.BarMode.ON);
                            yield return MachUIWindowManager.DoScreen( handler, null );
                            Multiplayer_TabRootReturn retVal = handler.GetReturnValue();
                            switch (retVal.selection) {
                                case Multiplayer_TabRootReturn.ReturnValue.BACK:
                                    state = STATE.EXIT;
                                    break;
                                case Multiplayer_TabRootReturn.ReturnValue.DRIVER_SELECTION:
                                    yield return DLCManager.UpdateDLC();
                                    // An Invalid league means no league was picked, so the tab
                                    // root is shown again instead of driver selection.
                                    if (retVal.filterLeague == LeagueId.Invalid)
                                        state = STATE.MULTIPLAYER_TAB_ROOT;
                                    else {
                                        UIUtility.UI_SetCurrentLeague( handler.GetReturnValue().filterLeague );
                                        state = STATE.DRIVER_SELECTION;
                                    }
                                    break;
                                    // Both lobby-selection choices share this path;
                                    // set_lobby_filter copies the chosen league for either one.
                                    case Multiplayer_TabRootReturn.ReturnValue.LOBBY_SELECTION:
                                case Multiplayer_TabRootReturn.ReturnValue.LOBBY_SELECTION_FILTER:
                                    set_lobby_filter(retVal);
                                    fill_in_lobby_select_on_top_bar();
                                    state = STATE.LOBBY_SELECT_FROM_BEGINNING;
                                    break;
                                case Multiplayer_TabRootReturn.ReturnValue.COMPETITON_STATS:
                                    fill_in_online_stats_on_top_bar();
                                    state = STATE.COMPETITION_STATS;
                                    break;
                                    case Multiplayer_TabRootReturn.ReturnValue.LOBBY_VIEWER:
                                    state = STATE.LOBBY_VIEWER;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        }
                    // Shows the online car selection for the current league inside a temporary
                    // subheading that is removed when the screen returns. STORE leaves the state
                    // unchanged, so after the store the driver selection screen opens again.
                    // FORWARD saves before returning to the tab root, and any other result returns
                    // without saving.
                    case STATE.DRIVER_SELECTION: {
                            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.SetMode( ModeTopBar.BarMode.ON );
                            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.AddNewSubHeading(string.Format( "My Online Car - {0}", InterfaceSingleton< LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().shortName ));
                            // Always the first player slot.
                            int player_idx = 0;
                            // The garage camera enters driver-select mode before the screen and
                            // leaves it right after, so the camera is restored before the store or
                            // the tab root runs.
                            yield return UICar.GetGarageScriptCoordinator().SetMode( UICarCameraMode.DRIVERSELECT);
                            Common_DriverSelectionReturn.ReturnValue returnValue;
                            {
                                Common_DriverSelectionHandler handler = new Common_DriverSelectionHandler( player_idx, HandlerAction.HA_PRESENT );
                                yield return MachUIWindowManager.DoScreen( handler, null );
                                yield return UICar.GetGarageScriptCoordinator().LeaveMode();
                                DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.RemoveLatestSubHeading();
                                returnValue = handler.GetReturnValue().selection;
                            }
                            if (returnValue == Common_DriverSelectionReturn.ReturnValue.STORE) {
                                yield return StoreRunner.RunStore();
                            }
                            else if (returnValue == Common_DriverSelectionReturn.ReturnValue.FORWARD) {
                                yield return MemCardSystem.Save();
                                state = STATE.MULTIPLAYER_TAB_ROOT;
                            }
                            else {
                                state = STATE.MULTIPLAYER_TAB_ROOT;
                            }
                        }
                        break;




                    // The subheading pushed by fill_in_online_stats_on_top_bar when this state was
                    // chosen is removed here, and the flow always returns to the tab root.
                    case STATE.COMPETITION_STATS: {
                            Multiplayer_CompetitionStatsHandler handler = new Multiplayer_CompetitionStatsHandler();
                            yield return MachUIWindowManager.DoScreen( handler, null );
                            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.RemoveLatestSubHeading();
                            state = STATE.MULTIPLAYER_TAB_ROOT;
                        }
                        break;
                    case STATE.LOBBY_CREATE: {
                            // After creation, an open connection means a lobby now exists and the
                            // viewer is shown. Otherwise creation was backed out of, and lobby
                            // select opens in its forward variant after any party captured at
                            // entry has been cleared.
                            yield return do_create_lobby();
                            if (m_needs_to_drop_out) {
                                state = STATE.EXIT;
                            }
                            else {
                                if (GSProxy.gameState.GetNetGameModel().Connection() != null) {
                                    // Classes whose integer value is below _LicenseEventBoundary
                                    // count as competition lobbies. That choice picks between the
                                    // WORLD CHALLENGE and NORMAL lobby headings.
                                    bool is_competition = (int)nlm.Connection().GetInfo().tournamentClass < (int)TournamentClass._LicenseEventBoundary;
                                    change_lobby_name_on_top_bar(is_competition);
                                    state = STATE.LOBBY_VIEWER;
                                } else {
                                    remove_lobby_name_on_top_bar();
                                    state = STATE.LOBBY_SELECT_FROM_END;
                                    maybe_clear_party();
                                }
                            }
                            break;
                        }
                    case STATE.LOBBY_SELECT_FROM_BEGINNING:
                    case STATE.LOBBY_SELECT_FROM_END: {
                            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.SetMode( ModeTopBar.BarMode.ON );
                            // The rolling season totals are cleared each time lobby select is
                            // shown, so totals from a previous lobby never carry into the next
                            // one.
                            clear_rolling_season();
                            Multiplayer_LobbySelectReturn return_val;
                            {
                                var handler = new Multiplayer_LobbySelectHandler( state == STATE.LOBBY_SELECT_FROM_BEGINNING ? HandlerAction.HA_BACK : HandlerAction.HA_FORWARD, m_league_filter  );
                                yield return MachUIWindowManager.DoScreen( handler, null );
                                return_val = handler.GetReturnValue();
                            }
                            // The result flags are checked in order: create_lobby wins over
                            // joined_lobby, which wins over drop_out. Anything else counts as
                            // backing out, which returns to the tab root when it is enabled or
                            // leaves the mode otherwise.
                            if (return_val.create_lobby) {
                                DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.AddNewSubHeading( "CREATE NEW LOBBY" );
                                state = STATE.LOBBY_CREATE;
                            }
                            else if (return_val.joined_lobby) {
                                fill_in_lobby_name_on_top_bar( return_val.is_competition );
                                state = STATE.LOBBY_VIEWER;
                            }
                            else if (return_val.drop_out) {
                                DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.RemoveAllHeadings();
                                state = STATE.EXIT;
                            }
                            else {
                                if (is_home_enabled()) {
                                    DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.RemoveLatestSubHeading();
                                    state = STATE.MULTIPLAYER_TAB_ROOT;
                                } else { 
                                    DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.RemoveAllHeadings();
                                    state = STATE.EXIT;
                                }
                            }
                        }
                        break;
                    // Before the viewer opens, this prepares the car for the lobby's league. It
                    // sets the current league, refreshes the cached paint-kit texture for the
                    // league's chassis and applies the local custom appearance. A missing
                    // connection or lobby info skips that preparation but still shows the viewer.
                    case STATE.LOBBY_VIEWER: {
                            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.SetMode( ModeTopBar.BarMode.ON );
                            yield return DLCManager.UpdateDLC();

                            INetGameConnection ngc = nlm.Connection();
                            if (ngc != null) {
                                INetLobby lobby_info = ngc.GetInfo();
                                if (lobby_info != null) {
                                    InterfaceSingleton< LeagueManager, ILeagueManager>.Instance.SetCurrentLeague( lobby_info.league );
                                    IChassisInfo chassis_info = LeagueManager.GetCurrentLeagueChassisInfo();
                                    ChassisId chassisId = chassis_info.id ;
                                    yield return TextureBuilder.TextureBuilder.Instance.UpdateCachedPaintKitTexture( chassisId );
                                    CarAppearanceId local_car_app = CarAppearanceId.GetLocalCustomAppearanceId( chassis_info );
                                    yield return UICar.SetCarAppearance( local_car_app, null );
                                }
                            }

                            // Cleared on every entry to the viewer as well as at mode exit.
                            GarageSetupForcer.ClearForcedSetup();

                            // A party is turned into lobby invitations once. handle_party clears
                            // the platform party, and the entry flag is dropped so the exit
                            // cleanup does not try to clear it again.
                            if (inv_man.HasParty()) {
                                yield return handle_party( inv_man, nlm.Connection() );
                                m_had_party_on_enter = false;
                            }

                            Multiplayer_LobbyViewerReturn return_val;
                            {
                                Multiplayer_LobbyViewerHandler handler = new Multiplayer_LobbyViewerHandler();
                                yield return MachUIWindowManager.DoScreen( handler, null );
                                return_val = handler.GetReturnValue();
                            }
                            // go_to_race wins over drop_out. Leaving the viewer any other way
                            // clears the league filter and pops the lobby subheading before lobby
                            // select is shown again from the beginning.
                            if (return_val.go_to_race) {
                                state = STATE.RACE;
                            } else if (return_val.drop_out == true) {
                                DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.RemoveAllHeadings();
                                state = STATE.EXIT;
                            }
                            else {
                                clear_lobby_filter();
                                remove_lobby_name_on_top_bar();
                                state = STATE.LOBBY_SELECT_FROM_BEGINNING;    
                            }
                        }
                        break;
                    // Shows the running totals under a temporary subheading. A disconnect returns
                    // to lobby select with the lobby heading removed, drop_out ends the mode, and
                    // otherwise the flow goes back to the same lobby's viewer.
                    case STATE.ROLLING_SEASON_UPDATE: {
                            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.AddNewSubHeading( "RUNNING TOTAL" );

                            Multiplayer_RollingSeasonUpdateReturn return_val;
                            {
                                Multiplayer_RollingSeasonUpdateHandler handler = new Multiplayer_RollingSeasonUpdateHandler();
                                yield return MachUIWindowManager.DoScreen( handler, null );
                                DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.RemoveLatestSubHeading();
                                return_val = handler.GetReturnValue();
                            }
                            if (return_val.disconnected) {
                                clear_lobby_filter();
                                remove_lobby_name_on_top_bar();
                                state = STATE.LOBBY_SELECT_FROM_BEGINNING;
                            }
                            else if (return_val.drop_out) {
                                state = STATE.EXIT;
                            }
                            else {
                                state = STATE.LOBBY_VIEWER;
                            }
                        }
                        break;




                    // Runs a race only when the model can cache the race info. The cache is
                    // cleared afterwards either way, so a failed cache simply skips the race and
                    // moves on by connection state.
                    case STATE.RACE: {
                            var race_handler = new SimpleUIRaceEntryHandler();
                            if (nlm.CacheRaceInfo()) {
                                IEventInfo event_info = EventListUtil.GetEventInfo(nlm.GetCachedGameInfo().eventId);
                                yield return UIRaceEntryPoint.DoRace( race_handler, event_info );
                                // Results are recorded in a separately started coroutine, which
                                // this state waits on before deciding what comes next.
                                yield return DORNEMEXCoroutine<DORNEMEXCoroutineNoReturnVal>.Start( "MP:record_race_results", record_race_results( race_handler.results ) );
                            }
                            nlm.ClearRaceInfoCache();

                            if (nlm.Connection() != null) {
                                INetLobby lobbyInfo = nlm.Connection().GetInfo();
                                // Only the host advances the lobby to its next event, only when
                                // there are results, and only when the lobby's event set is not
                                // locked to a single event; advance_event checks the lock again
                                // itself.
                                bool locked_to_event = MultiplayerUtil.FindEventSetGivenId(lobbyInfo.eventSetResourceId, lobbyInfo.league).ShouldLockToSingleEvent();
                                if (race_handler.results != null && locked_to_event == false && MultiplayerUtil.IsLocalUserAlsoHost(nlm.Connection().GetUsers()) == true)
                                    yield return advance_event(race_handler.results);
                                bool noResults = race_handler.results == null || race_handler.results.GetResultCount() <= 0;
                                // The rolling season screen appears only for lobbies whose
                                // tournament class is Invalid or _Delimiter, and only when the
                                // race produced at least one result. Otherwise the flow returns
                                // directly to the viewer.
                                bool isLicensedEvent = lobbyInfo.tournamentClass != TournamentClass.Invalid && lobbyInfo.tournamentClass != TournamentClass._Delimiter;
                                if (!noResults && !isLicensedEvent)
                                {
                                    yield return update_rolling_season( nlm, race_handler.results );
                                    state = STATE.ROLLING_SEASON_UPDATE;
                                }
                                else
                                    state = STATE.LOBBY_VIEWER;
                            }
                            else {
                                clear_lobby_filter();
                                remove_lobby_name_on_top_bar();
                                state = STATE.LOBBY_SELECT_FROM_BEGINNING;
                            }
                            // Refreshed after every race, because the race screens run between
                            // heading updates.
                            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.RefreshAllHeadings();
                            break;
                        }
                    }
                }

            DORNEMEX.Types.BaseMonoSingleton< ModeTopBar, ModeTopBar>.Instance.RemoveAllHeadings();

            // An invitation that was pending on entry is consumed and cleared here only if the
            // connection never succeeded. On a successful connection it was already handled in the
            // connection state.
            if (m_had_invite_on_enter && !did_connect && inv_man.HasInvitation()) {
                nlm.ConsumeInvitation( inv_man.GetInvitationId() );
                inv_man.ClearInvitation();
                m_had_invite_on_enter = false;
            }

            maybe_clear_party();

            // The tracker may be null, unlike in update_rolling_season, so it is checked before
            // clearing.
            IRollingSeasonTracker rst = GSProxy.gameState.GetRollingSeasonTracker();
            if (rst != null) {
                rst.Clear();
            }

            // Disposed after the invitation is consumed, because ConsumeInvitation above still
            // goes through this model.
            nlm.Dispose();

            GarageSetupForcer.ClearForcedSetup();
        }

        /// <summary>
        /// Clears the platform party only if one existed when the mode was entered. The flag is
        /// reset so a later call, such as the one at exit, does nothing.
        /// </summary>
        private void maybe_clear_party() {
            var inv_man = PlatformProxy.platformUserFeatures.GetInviteManager();
            if (m_had_party_on_enter && inv_man.HasParty()) {
                inv_man.ClearParty();
                m_had_party_on_enter = false;
            }
        }

        /// <summary>
        /// Updates race completion data before the award checks, which read the player's
        /// multiplayer race and win totals. The save comes last so it includes every update made
        /// here.
        /// </summary>
        private IEnumerator record_race_results( RaceResultsHandler raceReturn ) {
            GSProxy.UpdateRaceCompleteData( raceReturn );
            GSProxy.ClearCacheWinsAtCurrentTrack();
            AwardManager.CheckForGenericAwards( raceReturn.GetPlayerResult() );
            check_for_multiplayer_awards( raceReturn.GetPlayerResult() );
            yield return MemCardSystem.Save();
        }

        /// <summary>
        /// Returns the first user flagged as local, or null when the connection is null or has no
        /// local user.
        /// </summary>
        static INetUser get_local_user( INetGameConnection c ) {
            if (c == null)
                return null;
            IList<INetUser> mp_players = c.GetUsers();
            for (int jj = 0; jj < mp_players.Count; ++jj)
                if (mp_players[jj].isLocalUser)
                    return mp_players[jj];
            return null;
        }

        /// <summary>
        /// Feeds every finishing entry with a valid participant id into the tracker between
        /// StartAddingResults and FinishAddingResults, then sends the local user's new total to the
        /// lobby. The loop index j is passed as the finishing position, so a skipped entry still
        /// uses up a position. For example, with three results where the second has INVALID_ID,
        /// positions 0 and 2 are added.
        /// </summary>
        private IEnumerator update_rolling_season( INetGameModel nlm, RaceResultsHandler raceReturn ) {
            IRollingSeasonTracker rst = GSProxy.gameState.GetRollingSeasonTracker();
            rst.StartAddingResults();
            for (int j = 0; j < raceReturn.GetResultCount(); ++j) {
                RaceResultsHandler.RaceFinishResult r = raceReturn.GetResult( j );
                if (r.passport.participant_id != ParticipantId.INVALID_ID) {
                    rst.AddResult( r.passport.participant_id, raceReturn.TrackId, j, GSProxy.gameState.GetStageResultHandler() );
                }
            }
            rst.FinishAddingResults();

            // The points are pushed only when a connection and a local user both exist. The
            // tracker has already been updated even if they do not.
            if (nlm != null) {
                INetGameConnection conn = nlm.Connection();
                if (conn != null) {
                    INetUser local_user = get_local_user( conn );
                    if (local_user != null) {
                        int total_points = rst.GetTotalPoints( local_user.participantId );
                        yield return conn.SetRollingPoints( total_points );
                    }
                }
            }
        }

        private void clear_rolling_season() {
            var rst = GSProxy.gameState.GetRollingSeasonTracker();
            if (rst == null)
                return;
            rst.Clear();
        }

        /// <summary>
        /// Always reads the totals for user id 0. The TEN_ awards are notified on every race or win
        /// that increases a count once the total is at least 10, not only on the race that reaches
        /// 10.
        /// </summary>
        private void check_for_multiplayer_awards( PlayerRaceResult raceReturn ) {
            int active_user_id = 0;
            if (raceReturn.GetRacesIncrease() > 0) {
                AwardManager.NotifyAwardCompleted( AwardType.RACE_MULTIPLAYER );
                if (GSProxy.playerState.GetPlayerTotalMultiplayerRaces( active_user_id ) >= 10) {
                    AwardManager.NotifyAwardCompleted( AwardType.TEN_MULTIPLAYER_RACES );
                }
            }
            if (raceReturn.GetWinsIncrease() > 0) {
                AwardManager.NotifyAwardCompleted( AwardType.WIN_MULTIPLAYER_RACE );
                if (GSProxy.playerState.GetPlayerTotalMultiplayerWins( active_user_id ) >= 10) {
                    AwardManager.NotifyAwardCompleted( AwardType.TEN_MULTIPLAYER_WINS );
                }
            }
        }

        /// <summary>
        /// Picks the next event for a hosted lobby. It sorts the unlocked events by track name and
        /// then sort value, finds the first event on the track just raced, and walks forward with
        /// wrap-around to the first event on a different track. For example, with the sorted list
        /// [A1, A2, B1, C1] and a race on A, it passes A2 and selects B1; a race on C wraps to A1.
        /// </summary>
        private IEnumerator advance_event( RaceResultsHandler raceReturn ) {
            INetLobby lobby = GSProxy.gameState.GetNetGameModel().Connection().GetInfo();
            IMultiplayerEventSet eventSet = MultiplayerUtil.FindEventSetGivenId(lobby.eventSetResourceId, lobby.league);
            if (eventSet.ShouldLockToSingleEvent() == true)
                yield break;

            List<IEventInfo> event_list = MultiplayerUtil.GetUnlockedEventsInEventSet( lobby.league, eventSet );
            if (event_list.Count == 0)
                yield break;
            event_list.Sort( CompareEventInfos );
            // Stays 0 if the raced track is not in the list, so the first sorted event is chosen.
            int next_event_index = 0;
            for (int event_idx = 0; event_idx < event_list.Count; ++event_idx) {
                if (event_list[event_idx].track.id == raceReturn.TrackId) {
                    int steps = 0;
                    // The steps limit stops the walk when every event is on the same track. For
                    // three such events the index goes 1, 2 and then 0, so the first event is
                    // chosen again.
                    while (event_list[event_idx].track.id == raceReturn.TrackId && steps++ < event_list.Count) {
                        event_idx = (event_idx + 1 < event_list.Count) ? event_idx + 1 : 0;
                        next_event_index = event_idx;
                    }
                    break;
                }
            }

            yield return set_event( event_list[next_event_index].id );
        }

        /// <summary>
        /// Reconfigures the session with the new event while keeping the lobby's race length, wear,
        /// flag and damage settings. A missing model or connection ends the coroutine without
        /// changes.
        /// </summary>
        private IEnumerator set_event( EventId new_event_id ) {
            INetGameModel gm = GSProxy.gameState.GetNetGameModel();
            if (gm == null)
                yield break;
            INetGameConnection c = gm.Connection();
            if (c == null)
                yield break;

            NGMSessionConfigureParams cp = default(NGMSessionConfigureParams);
            INetLobby lobby = c.GetInfo();
            cp.eventId = new_event_id;
            cp.raceLength = lobby.raceLength;
            cp.wearFactor = lobby.wearFactor;
            cp.flagSetting = lobby.flagSetting;
            cp.damageMode = lobby.damageMode;
            // Only multi-stage lobbies get a stage configuration built from the new event. Its lap
            // count is derived from that event and the kept race length; single-stage lobbies get
            // an empty configuration.
            if (lobby.stageCfg.stage_cnt > 1) {
                IEventInfo event_info = EventListUtil.GetEventInfo( cp.eventId );
                int lap_count = MultiplayerUtil.GetLapCount( event_info, cp.raceLength );
                cp.stageCfg = PhysType.StageConfiguration.CreateFromEventInfo( event_info, lap_count );
            }
            else {
                cp.stageCfg = PhysType.StageConfiguration.CreateEmpty();
            }
            c.ConfigureSession( cp );
            yield break;
        }

        /// <summary>
        /// Looks up the invited lobby and joins it only if every check passes: the league is
        /// unlocked, the driving aids are compatible and the game year matches. Each check runs
        /// only while should_join is still true, so at most one rejection is shown. The invitation
        /// is consumed afterwards, even when the lobby lookup yields no value.
        /// </summary>
        private static IEnumerator handle_invitation( IPlatformInviteManager inv_man, INetGameModel ngm ) {
            string platform_invite_id = inv_man.GetInvitedSessionId();

            NetGameId game_id = new NetGameId( platform_invite_id );
            ProductiveCoroutine<INetLobby> pc = new ProductiveCoroutine<INetLobby>( ngm.GetAnyLobbyInfo( game_id ) );
            yield return pc;
            bool should_clear_invitation = true;
            if (pc.HasValue()) {
                INetLobby lobby_to_join = pc.Value();

                bool should_join = true;

                // Reject the join if the user does not have the correct league unlocked.
                if (should_join && 
                    !InterfaceSingleton< LeagueManager, ILeagueManager>.Instance.LeagueIsUnlocked( lobby_to_join.league )) {
                    should_join = false;
                    yield return Multiplayer_LobbySelectHandler.RunLockedLeagueRejectionPopup( lobby_to_join );
                }

                // Reject the join if the user's driving aids don't match what's required by the game session.
                if (should_join && !Multiplayer_LobbySelectHandler.UserHasCompatibleDrivingAidsSettings( lobby_to_join ))
                {
                    should_join = false;
                    yield return Multiplayer_LobbySelectHandler.RunIncompatibleDrivingAidsRejectionPopup();
                }

                // A year mismatch always blocks the join here. If the lobby needs the future year
                // and it is not available, an error popup is shown and the invitation is consumed.
                // Otherwise the invitation is kept and the game switches year and returns to the
                // main menu.
                if (should_join && lobby_to_join.gameYear != LazySingleton<GameYearManager>.Instance.GetCurrentYear())
                {
                    should_join = false;
                    if (lobby_to_join.gameYear == GameYearManager.GameYear.FUTURE && !GameYearManager.FutureYearIsAvailable())
                    {
                        string invitee_year_display = GameYearManager.GetYearDisplayString(GameYearManager.GameYear.FUTURE);
                        string popup_text = string.Format("This lobby requires the {0} Season Content Update.", invitee_year_display);
                        BasicPopupHandler popup = new BasicPopupHandler(HandlerAction.HA_ERROR, "Entry Denied", popup_text, true);
                        yield return MachUIWindowManager.DoScreen(popup, null);
                    }
                    else
                    {
                        should_clear_invitation = false;
                        ApplicationState.SwitchGameYearAndReturnToMainMenu(lobby_to_join.gameYear);
                    }
                }

                if (should_join)
                {
                    // The disclaimer runs before the league is set and the lobby is joined. Run
                    // checks the resulting connection to choose between the viewer and lobby
                    // select.
                    yield return MultiplayerUtil.MaybeShowTournamentDisclaimer( lobby_to_join );

                    InterfaceSingleton< LeagueManager, ILeagueManager>.Instance.SetCurrentLeague( lobby_to_join.league );
                    yield return ngm.JoinLobby( game_id, lobby_to_join.enableChat );
                }
            }
            if (should_clear_invitation) {
                yield return ngm.ConsumeInvitation( inv_man.GetInvitationId() );
                inv_man.ClearInvitation();
            }
        }

        /// <summary>
        /// Invites the party members into the current lobby, then clears the party so later viewer
        /// entries do not invite them again.
        /// </summary>
        private static IEnumerator handle_party( IPlatformInviteManager inv_man, INetGameConnection ngc ) {
            yield return ngc.InviteABunchOfPeople( inv_man.GetPartyInviteeIds() );
            inv_man.ClearParty();
        }

        /// <summary>
        /// Sort order for advance_event. Events on different tracks are ordered by the tracks' full
        /// names; events on the same track are ordered by ascending sortValue.
        /// </summary>
        public static int CompareEventInfos( IEventInfo a, IEventInfo b ) {
            if (a.track.id != b.track.id)
                return string.Compare( a.track.fullName, b.track.fullName );

            return a.sortValue - b.sortValue;
        }

    }
}
