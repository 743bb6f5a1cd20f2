/*
 * Runs the multiplayer lobby screen from entry until the player leaves, is dropped, or the race
 * starts. On transition-on it tells the connection the lobby was entered and reads the lobby
 * settings once. mach_update then loops until m_should_exit, handling input according to the
 * current ScreenMode and calling run_update about once per second. run_update compares the live
 * lobby info against the m_last_known_* cache and redraws the event, setup, host, countdown and
 * command displays only when they change. Host changes made on this screen reach the server only
 * through set_event, which consumes m_pending_settings, and exit reverts any settings still
 * pending.
 */
using DORNEMEX.GameState;
using DORNEMEX.NG;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Common_TrackSelection;
using System;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Types;
using UnityEngine;
using static CryptoDLL;
using PhysType;
using WebAPI.Responses;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.UI.Screens.Popups.Multiplayer_AdjustSettings;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Utility;
using DORNEMEX.UI.Screens.Popups;

namespace DORNEMEX.UI.Screens.Multiplayer_LobbyViewer
{
    /// <summary>
    /// Screen handler whose result is the shared retVal. Its go_to_race and drop_out flags are set
    /// on the way out, and SetReturnValue is called again before each exit path.
    /// </summary>
    public class Multiplayer_LobbyViewerHandler : AMachScreenHandler<Multiplayer_LobbyViewerReturn>
    {
        /// <summary>
        /// Starts as HA_ERROR and is registered in mach_init, so that is the result if the screen
        /// ends before another path updates it.
        /// </summary>
        Multiplayer_LobbyViewerReturn retVal = new Multiplayer_LobbyViewerReturn(HandlerAction.HA_ERROR);
        
        /// <summary>
        /// Holds the Adjust Settings choices from the host's accepted popup. It is null otherwise,
        /// and set_event or exit clears it; it never reaches the server until set_event runs.
        /// </summary>
        PendingSettings m_pending_settings;
        /// <summary>
        /// Selects the branch mach_update uses for input and the layout refresh_display re-applies.
        /// It begins as NORMAL.
        /// </summary>
        ScreenMode m_screen_mode = ScreenMode.NORMAL;
        /// <summary>
        /// Mirrors whether the lobby uses stages (stage count above one). Both set_event and
        /// set_lobby_settings_display write it.
        /// </summary>
        bool m_has_stages = false;
        /// <summary>
        /// Ends the mach_update loop. exit and handle_mp_errors set it, but the current loop
        /// iteration still runs to its end.
        /// </summary>
        bool m_should_exit = false;
        /// <summary>
        /// Re-derived in get_lobby_settings and again on each run_update from the host user's
        /// isLocalUser flag. It gates every host-only button and action.
        /// </summary>
        bool m_player_is_host = false;
         
        /// <summary>
        /// Filled only by get_lobby_settings for non-tournament lobbies. In a tournament lobby it
        /// stays empty, so determine_event_display finds no track and sends a blank event display.
        /// </summary>
        List<TrackSelectionInfo> m_track_list = new List<TrackSelectionInfo>();
        /// <summary>
        /// Stays UNKNOWN until get_lobby_settings succeeds. While it is UNKNOWN, run_update fetches
        /// the settings again on every pass.
        /// </summary>
        NetGameSessionType m_lobby_type = NetGameSessionType.UNKNOWN;
        bool m_lobby_is_private = false;
        /// <summary>
        /// Set from the lobby's platformSessionId. While it is empty, invites are neither shown nor
        /// accepted.
        /// </summary>
        string m_lobby_id = string.Empty;
        bool m_is_single_event = false;
        bool m_chat_enabled = false;
        /// <summary>
        /// Invites are offered only while the user count is strictly below this value.
        /// </summary>
        int m_max_users = 0;

        /// <summary>
        /// True only when the garage button is active and the chooser was last activated. The
        /// bumpers in NORMAL mode cycle setups only while it is set.
        /// </summary>
        bool m_setup_chooser_is_active = false;
        private const string SETUP_CHOOSER_PLEASE_WAIT_TEXT = "Please Wait . . .";

        /// <summary>
        /// Cache of the values last drawn on screen. run_update compares the lobby against it to
        /// avoid redrawing. A null event id means no event has been drawn yet, so the next lobby
        /// event counts as a new track.
        /// </summary>
        EventId m_last_known_event_id;
        TrackSettingsConfig.WearFactorType m_last_known_wear;
        TrackSettingsConfig.RaceLengthType m_last_known_length;
        TrackSettingsConfig.FlagSettingsType m_last_known_flag_setting;
        TrackSettingsConfig.DamageSettings m_last_known_damage_mode;
        /// <summary>
        /// Round id this kiosk last affirmed. It starts null, so any non-null lobby round id needs
        /// affirming first.
        /// </summary>
        int m_last_known_stage_count;
        string m_kiosk_affirm_participation_round;

        /// <summary>
        /// Opts this screen out of the base screen-history system.
        /// </summary>
        protected override bool m_uses_screen_history_system
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A lobby is a tournament lobby when its tournamentClass sorts before the _Delimiter enum
        /// member. Tournament lobbies get a competition display and no track buttons.
        /// </summary>
        private static bool is_tournament_lobby( INetLobby lob )
        {
            return lob.tournamentClass < TournamentClass._Delimiter;
        }

        /// <summary>
        /// False when there is no connection. It is true only when the connection reports exactly
        /// CanPause, so at most one of can_pause and can_unpause holds at a time.
        /// </summary>
        private static bool can_pause()
        {
            var conn = get_connection();
            if( conn != null && conn.GetLobbyTimerPermission() == LobbyTimerPermission.CanPause )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same shape as can_pause, checking for CanUnpause.
        /// </summary>
        private static bool can_unpause()
        {
            var conn = get_connection();
            if( conn != null && conn.GetLobbyTimerPermission() == LobbyTimerPermission.CanUnpause )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true unconditionally, so whether spectating is possible rests entirely on the
        /// connection's CanSpectate.
        /// </summary>
        private static bool is_spectating_allowed()
        {
            return true;
        }

        /// <summary>
        /// Kiosk mode comes from the platform command-line parameters. It disables normal user
        /// input and turns on the round-affirmation prompt.
        /// </summary>
        private static bool is_lan_kiosk_client()
        {
            return PlatformProxy.platformFeatures.GetCommandLineParams().IsLANKioskClient();
        }

        /// <summary>
        /// A null lobby counts as not allowing custom setups. This makes increment_setup skip every
        /// adjustable setup when the lobby info is missing.
        /// </summary>
        private static bool are_custom_setups_allowed( INetLobby lob )
        {
            return lob != null && lob.allowCustomSetups;
        }

        private static bool should_enable_setup_chooser()
        {
            return VSChangeSetup.IsGarageButtonActive();
        }

        /// <summary>
        /// Shows one of three setup panels for idx. The last two setup indexes are the custom race
        /// (n-2) and custom qualify (n-1) setups. Any non-adjustable index uses the recommended
        /// panel, with a pip position of idx/8; for example, idx 4 gives 4/8 = 0.5.
        /// </summary>
        private void set_screen_setup( int idx )
        {
            int num_new_names = 9;
            float pip_value = (float)idx / (float)( num_new_names - 1 );
            int num_base_setups = GarageSetupManager.GetNumberOfSetups();
            // All three panel names are written before the visibility changes, so whichever panel
            // appears already has its label. The recommended name is then replaced with idx's own
            // name when idx is not adjustable.
            m_screen.DoImmediateAction<string>( "SetRecommendedSetupsName", GarageSetupManager.GetSetupName( 0 ) );
            m_screen.DoImmediateAction<string>( "SetCustomRaceSetupName", GarageSetupManager.GetSetupName( num_base_setups - 2 ) );
            m_screen.DoImmediateAction<string>( "SetCustomQualifySetupName", GarageSetupManager.GetSetupName( num_base_setups - 1 ) );

            if( !GarageSetupManager.IsSetupAdjustable( idx ) )
            {
                // non adjustable setup is always the recommended setup
                m_screen.DoImmediateAction<bool>( "ShowRecommendedSetups", true );
                m_screen.DoImmediateAction<bool>( "ShowCustomRaceSetup", false );
                m_screen.DoImmediateAction<bool>( "ShowCustomQualifySetup", false );
                m_screen.DoImmediateAction<float>( "SetRecommendedSetup", pip_value );
                m_screen.DoImmediateAction<string>( "SetRecommendedSetupsName", GarageSetupManager.GetSetupName( idx ) );
            }
            else
            {
                // An adjustable index that is neither of the last two leaves the panels as they
                // were.
                if( idx == ( num_base_setups - 2 ) )
                {
                    // custom race setup (allow this regardless; indication with an empty setup)
                    m_screen.DoImmediateAction<bool>( "ShowRecommendedSetups", false );
                    m_screen.DoImmediateAction<bool>( "ShowCustomRaceSetup", true );
                    m_screen.DoImmediateAction<bool>( "ShowCustomQualifySetup", false );
                }
                else if( idx == ( num_base_setups - 1 ) )
                {
                    // custom qualify setup (allow this regardless; indication with an empty setup)
                    m_screen.DoImmediateAction<bool>( "ShowRecommendedSetups", false );
                    m_screen.DoImmediateAction<bool>( "ShowCustomRaceSetup", false );
                    m_screen.DoImmediateAction<bool>( "ShowCustomQualifySetup", true );
                }
                // else it was an invalid setup :/
            }
        } // set_screen_setup

        /// <summary>
        /// The screen receives active as passed, but the local flag that lets the bumpers cycle
        /// setups is set only when the garage button is active.
        /// </summary>
        private void set_setup_chooser_active( bool active, bool custom_enabled )
        {
            if( should_enable_setup_chooser() )
            {
                m_setup_chooser_is_active = active;
            }
            else
            {
                m_setup_chooser_is_active = false;
            }

            m_screen.DoImmediateAction<bool>( "SetSetupActive", active );
            m_screen.DoImmediateAction<bool>( "SetCustomSetupEnabled", custom_enabled );
        } // set_setup_chooser_active

        /// <summary>
        /// Called from mach_init with the garage-button state. It controls whether the screen's
        /// chooser is enabled at all, separately from the active flag.
        /// </summary>
        private void set_setup_chooser_enabled( bool enabled )
        {
            m_screen.DoImmediateAction<bool>( "SetSetupEnabled", enabled );
        } // set_setup_chooser_enabled

        /// <summary>
        /// Used whenever the track may change. It deactivates the chooser and draws setup 0 until
        /// run_update sees the new event's track and forces that track's saved setup.
        /// </summary>
        private void set_setup_chooser_to_please_wait()
        {
            set_setup_chooser_active( false, false );
            set_screen_setup( 0 );
        } // set_setup_chooser_to_please_wait

        /// <summary>
        /// Clears the forced setup before redrawing, then forces idx, so the screen and
        /// GarageSetupForcer agree on the new index.
        /// </summary>
        private void set_setup_idx( int idx )
        {
            GarageSetupForcer.ClearForcedSetup();
            set_screen_setup( idx );
            GarageSetupForcer.SetForcedSetup( idx );
        }

        /// <summary>
        /// Steps from the forced setup in direction dir (+1 or -1) to the next setup allowed in
        /// this lobby, wrapping around. Nothing happens unless a setup is already forced.
        /// </summary>
        private void increment_setup( int dir )
        {
            if( GarageSetupForcer.IsForced() )
            {
                int n_setups = GarageSetupManager.GetNumberOfSetups();
                int forced = GarageSetupForcer.GetForcedSetup();
                // Adding n_setups keeps the modulo non-negative when stepping back. For example,
                // with 5 setups, forced 0 and dir -1, idx goes 5 to 4, so test_idx is 4.
                int idx = forced + n_setups;
                do
                {
                    idx += dir;
                    var test_idx = idx % n_setups;
                    // A non-adjustable setup is always acceptable, and an adjustable one only if
                    // the lobby allows custom setups. The forced index itself is tested last; if
                    // nothing qualifies, the forced setup is left as it was.
                    if( !GarageSetupManager.IsSetupAdjustable( test_idx ) || are_custom_setups_allowed( get_lobbyinfo() ) )
                    {
                        set_setup_idx( test_idx );
                        return;
                    }
                } while( ( idx % n_setups ) != forced );
            }
        }

        private bool are_invites_allowed()
        {
            return PlatformProxy.platformUserFeatures.GetInviteManager().IsEnabled();
        }

        /// <summary>
        /// Shows "please wait" in the setup chooser until a track is known, and registers retVal
        /// early.
        /// </summary>
        protected override void mach_init()
        {
            base.mach_init();
            set_setup_chooser_enabled( should_enable_setup_chooser() );
            set_setup_chooser_to_please_wait();
            SetReturnValue(retVal);
        }

        /// <summary>
        /// Enters the lobby and loads its settings only when a net model exists without errors.
        /// exit only sets a flag here, so the normal layout and the base transition still run
        /// before mach_update sees m_should_exit.
        /// </summary>
        protected override IEnumerator mach_transition_on()
        {
            INetGameModel ngm = GSProxy.gameState.GetNetGameModel();
            if( ngm == null )
            {
                exit();
            }
            else if( !ngm.HasError() )
            {
                yield return enter_lobby();
                INetGameConnection conn = get_connection();
                if( conn != null )
                {
                    yield return get_lobby_settings( conn );
                } else
                {
                    exit();
                }
            }

            // Runs on every path, including exit, so the button layout is always in NORMAL mode
            // before the base transition shows the screen.
            set_to_normal();
            set_setup_chooser_to_please_wait();

            yield return base.mach_transition_on();

            // Errors found on entry are reported only after the base transition has completed.
            if( ngm != null && ngm.HasError() )
            {
                yield return handle_mp_errors( ngm );
            }
        }

        /// <summary>
        /// Used only by kiosk clients, where any of these inputs counts as affirming participation
        /// for the current round.
        /// </summary>
        private bool is_any_button_pressed()
        {
            return   m_input_state.UP
                  || m_input_state.DOWN 
                  || m_input_state.LEFT 
                  || m_input_state.RIGHT
                  || m_input_state.ANIMATION_SKIP_BTN
                  || m_input_state.ACCEPT_BTN
                  || m_input_state.CANCEL_BTN
                  || m_input_state.ALT1_BTN
                  || m_input_state.ALT2_BTN
                  || m_input_state.LEFT_BUMPER
                  || m_input_state.RIGHT_BUMPER
                  || m_input_state.START;
        }

        /// <summary>
        /// Main loop of the screen. Each pass checks kiosk affirmation, handles input for the
        /// current mode, and runs run_update when enough accumulated time has passed and no action
        /// yielded.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            bool disable_user_input = is_lan_kiosk_client();

            // One update runs before the loop so the lobby data and displays are filled in before
            // the first input is handled.
            yield return run_update();

            // The delay is counted by adding Time.fixedDeltaTime once per pass, not real elapsed
            // time. With a fixedDeltaTime of 0.02, that is 50 passes between updates.
            float UPDATE_DELAY = 1.0f; // 1 seconds
            float delay_counter = 0.0f;
            while( !m_should_exit )
            {
                // NOTE: Needed so LAN Kiosk affirmation can get moved above UNDER input checks to determine if the updaste happens before any input processing
                // ClearInput() in run_update() isn't strong enough to prevent evil updates for some reason
                if( is_lan_kiosk_client() )
                {
                    // The round id is stored before the affirm request, so
                    // kiosk_must_affirm_participation reports false for this round from now on.
                    bool non_affirmed_lan_kiosk = kiosk_must_affirm_participation();
                    if( non_affirmed_lan_kiosk && is_any_button_pressed() )
                    {
                        INetGameConnection conn = get_connection();
                        INetLobby lob = get_lobbyinfo();
                        if( conn != null && lob != null )
                        {
                            m_kiosk_affirm_participation_round = lob.roundId;
                            yield return conn.AffirmKioskParticipation( m_kiosk_affirm_participation_round );

                            // Let update happen before accepting user input
                            non_affirmed_lan_kiosk = false;
                        }
                    }

                    // Shows the affirmation prompt while this kiosk still has to affirm the
                    // current round, and hides it once affirmed.
                    m_screen.DoImmediateAction<bool>( "ActivateKioskAffirmationRequest", non_affirmed_lan_kiosk );
                }

                // Input is cleared after the affirmation check, so a kiosk's button press can
                // affirm the round but never reaches the mode handlers below.
                if( disable_user_input )
                {
                    ClearInput();
                }

                // Passed by ref to update_yield for actions that wait on a popup or the network.
                // When it is set, the periodic update below is skipped for this pass.
                bool did_yield = false;

                switch (m_screen_mode)
                {
                    // Player-list mode. The list's selected user drives profile viewing, and for a
                    // host also booting.
                    case ScreenMode.PLAYER:
                        if (m_input_state.ACCEPT_BTN)
                        {
                            play_sound(HandlerAction.HA_ACCEPT);
                            INetUser user = m_screen.GetValue<INetUser>( "GetSelectedUser" );
                            view_user_info( user );
                        }
                        else if (m_input_state.CANCEL_BTN)
                        {
                            play_sound(HandlerAction.HA_BACK);
                            set_to_normal();
                        }
                        else if (m_input_state.ALT2_BTN)
                        {
                            // Booting is offered only to the host of a HOST-type session and never
                            // to the local user, matching the Boot Player label in
                            // determine_boot_player_visibilty.
                            if (m_player_is_host && m_lobby_type == NetGameSessionType.HOST)
                            {
                                INetUser selectedUser = m_screen.GetValue<INetUser>( "GetSelectedUser" );
                                if (selectedUser.isLocalUser == false)
                                {
                                    string message = "Do you want to boot " + selectedUser.name + " from the lobby?";

                                    BasicPopupHandler popupHandler = new BasicPopupHandler(HandlerAction.HA_OPTION, "Boot Confirmation", message, "Accept", "Cancel", true);

                                    yield return update_yield(MachUIWindowManager.DoScreen(popupHandler), ref did_yield);

                                    if (popupHandler.retval.Accepted())
                                    {
                                        // Runs only after the confirmation popup is accepted.
                                        // Cancelling leaves the player in the lobby.
                                        yield return update_yield(boot_player(selectedUser), ref did_yield);
                                    }
                                }
                            }
                        }
                        else if (m_input_state.UP)
                        {
                            m_screen.DoImmediateAction("SelectUp");
                            // The Boot Player label depends on which user is selected, so it is
                            // re-evaluated after every selection move.
                            determine_boot_player_visibilty();
                        }
                        else if (m_input_state.DOWN)
                        {
                            m_screen.DoImmediateAction("SelectDown");
                            determine_boot_player_visibilty();
                        }
                        else if (m_input_state.LEFT_BUMPER)
                        {
                            // Paging is allowed only when the garage button is active, mirroring
                            // the setup chooser condition.
                            if (VSChangeSetup.IsGarageButtonActive())
                            {
                                DORNEMEXAudio.PlayUISound(UISound.Select);
                                m_screen.DoImmediateAction("PageUp");
                                determine_boot_player_visibilty();
                            }
                        }
                        else if (m_input_state.RIGHT_BUMPER)
                        {
                            if (VSChangeSetup.IsGarageButtonActive())
                            {
                                DORNEMEXAudio.PlayUISound(UISound.Select);
                                m_screen.DoImmediateAction("PageDown");
                                determine_boot_player_visibilty();
                            }
                        }
                        break;
                    // Track-selection mode, reachable only by the host through set_to_track.
                    case ScreenMode.TRACK:
                        if (m_input_state.ACCEPT_BTN)
                        {
                            play_sound(HandlerAction.HA_ACCEPT);

                            // The previous track is taken from the cached event before set_event
                            // changes the server's event. It is null when no event has been drawn
                            // yet.
                            TrackId previousTrackId = null;
                            if( m_last_known_event_id != null )
                            {
                                previousTrackId = EventListUtil.GetEventInfo(m_last_known_event_id).track.id;
                            }

                            TrackId selectedTrackId = m_screen.GetValue<TrackId>( "GetSelectedTrack" );
                            // Finds the chosen track in m_track_list and takes its current event,
                            // which may have been cycled with ALT1, then sends it to the server
                            // together with any pending settings.
                            EventId newEventId = m_track_list.Find( x => x.trackInfo.id == selectedTrackId ).GetEvent().id;
                            set_event( newEventId );

                            set_to_normal();
                            // When the host picks the same track again, the current setup is kept.
                            // Otherwise the chooser waits for run_update to pick the new track's
                            // saved setup.
                            if (selectedTrackId != previousTrackId)
                            {
                                set_setup_chooser_to_please_wait();
                            }
                        }
                        else if (m_input_state.CANCEL_BTN)
                        {
                            play_sound(HandlerAction.HA_BACK);
                            // Sends the last drawn event back to the server, dropping any pending
                            // settings. Nulling the cache makes run_update treat the next lobby
                            // event as new, so the display and setup are redrawn.
                            set_event(m_last_known_event_id);
                            m_last_known_event_id = null;
                            set_to_normal();
                            set_setup_chooser_to_please_wait();
                        }
                        else if (m_input_state.ALT1_BTN)
                        {
                            play_sound(HandlerAction.HA_OPTION);
                            // Cycles to the next event of the selected track.
                            determine_event_display(true);
                        }
                        else if (m_input_state.ALT2_BTN)
                        {
                            // Settings can be adjusted only by the host of a private lobby. The
                            // popup opens with the lobby's current length, wear, flag, stage and
                            // damage values.
                            if (m_lobby_is_private && m_player_is_host)
                            {
                                INetLobby lobInfo = get_connection().GetInfo();
                                if (lobInfo != null)
                                {
                                    Multiplayer_AdjustSettingsHandler popup = new Multiplayer_AdjustSettingsHandler(HandlerAction.HA_OPTION, lobInfo.raceLength, lobInfo.wearFactor, lobInfo.flagSetting, (lobInfo.stageCfg.stage_cnt > 1), lobInfo.damageMode);
                                    yield return update_yield(MachUIWindowManager.DoScreen(popup), ref did_yield);
                                    Multiplayer_AdjustSettingsReturn menuReturn = popup.GetReturnValue();

                                    if (menuReturn.accept)
                                    {
                                        // Save what the host changed to Length and Wear, then set the current event to it (makes it so the settings screen updates, but allows us to revert if things go sour).
                                        m_pending_settings = new PendingSettings() { raceLength = menuReturn.lobbyLength, wearFactor = menuReturn.lobbyWear, flagSetting = menuReturn.lobbyFlag, damageMode = menuReturn.lobbyDamage, hasStages = menuReturn.lobbyStage };
                                        // Redraws the event panel from the pending values, so the
                                        // host sees the adjusted settings before they are sent.
                                        determine_event_display(false);
                                        m_screen.DoImmediateAction<bool>( "SetCautionDisplay", m_pending_settings.flagSetting != TrackSettingsConfig.FlagSettingsType.NO_FLAGS);
                                    }
                                }
                            }
                        }
                        else if (m_input_state.LEFT)
                        {
                            m_screen.DoImmediateAction("SelectLeft");
                            determine_event_display(false);
                        }
                        else if (m_input_state.RIGHT)
                        {
                            m_screen.DoImmediateAction("SelectRight");
                            determine_event_display(false);
                        }
                        break;
                    // Overview mode, the default layout.
                    case ScreenMode.NORMAL:
                        if (m_input_state.ACCEPT_BTN)
                        {
                            // Same condition set_to_normal uses to show the Change Track label, so
                            // the button works only when it is shown.
                            if (m_player_is_host && m_last_known_event_id != null && !m_is_single_event)
                            {
                                play_sound(HandlerAction.HA_OPTION);
                                set_to_track();
                            }
                        }
                        else if (m_input_state.CANCEL_BTN)
                        {
                            BasicPopupHandler popupHandler = new BasicPopupHandler(HandlerAction.HA_BACK, "Leave Lobby", "Are you sure you want to leave this lobby?", "Accept", "Cancel", true);

                            yield return update_yield(MachUIWindowManager.DoScreen(popupHandler), ref did_yield);

                            if (popupHandler.retval.Accepted())
                            {
                                // Waits for the graceful disconnect before setting the return
                                // value for the lobby browser.
                                yield return update_yield(leave_lobby(), ref did_yield);
                                return_to_lobby_browser();
                            }
                        }
                        else if (m_input_state.ALT1_BTN)
                        {
                            play_sound(HandlerAction.HA_ACCEPT);
                            set_to_player();
                        }
                        else if (m_input_state.ALT2_BTN)
                        {
                            // Same conditions determine_invite_friend_visibility uses to show the
                            // Invite Friend button.
                            if( are_invites_allowed() && !string.IsNullOrEmpty( m_lobby_id ) && get_connection().GetUsers().Count < m_max_users )
                            {
                                play_sound( HandlerAction.HA_OPTION );
                                yield return update_yield( invite_friend(), ref did_yield );
                            }
                        }
                        else if (m_input_state.LEFT_BUMPER)
                        {
                            // Bumpers cycle garage setups only while the chooser is active. Each
                            // step also changes the forced setup through set_setup_idx.
                            if (m_setup_chooser_is_active)
                            {
                                increment_setup( -1 );
                            }
                        }
                        else if (m_input_state.RIGHT_BUMPER)
                        {
                            if (m_setup_chooser_is_active)
                            {
                                increment_setup( 1 );
                            }
                        }
                        else
                        {
                            // Reached only when none of the buttons above is pressed. START can
                            // therefore both declare intent to spectate and toggle the lobby timer
                            // in the same pass.
                            IPlatformCommandLineParams cmd_params = PlatformProxy.platformFeatures.GetCommandLineParams();
                            var conn = get_connection();
                            if( is_spectating_allowed() && conn != null && conn.CanSpectate() )
                            {
                                // The command-line auto-spectate flag triggers a new intent
                                // notification on every pass where no other button is pressed, for
                                // as long as the connection allows spectating.
                                if( m_input_state.START || cmd_params.ShouldAutomaticallySpectate() )
                                {
                                    // Setting delay_counter to UPDATE_DELAY makes the check below
                                    // pass in this same pass, so run_update refreshes the spectate
                                    // display immediately unless did_yield is set.
                                    conn.NotifyIntentToSpectate();
                                    // Force update on the next update
                                    delay_counter = UPDATE_DELAY;
                                }
                            }
                            if( m_input_state.START )
                            {
                                // Pausing takes priority; unpausing is tried only when pausing is
                                // not permitted.
                                if( can_pause() )
                                {
                                    conn.PauseLobbyTimer();
                                }
                                else if( can_unpause() )
                                {
                                    conn.UnpauseLobbyTimer();
                                }
                            }
                        }
                        break;
                    case ScreenMode.NONE:
                    default:
                        break;
                }

                // Added even when did_yield is set, so time spent on popups and network calls
                // still counts toward the next update.
                delay_counter += Time.fixedDeltaTime;

                // Don't run model update (which sends server message) if we were yielding from some user actions
                if (did_yield == false)
                {
                    if (delay_counter >= UPDATE_DELAY)
                    {
                        yield return run_update();
                        delay_counter = 0.0f;
                    }
                    else
                    {
                        // Yields a single frame between updates, so input is polled once per
                        // frame.
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// Result used when the screen is left through the generic exit path.
        /// </summary>
        public override Multiplayer_LobbyViewerReturn GetExitValue()
        {
	        return new Multiplayer_LobbyViewerReturn(HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// The screen is looked up by the Multiplayer_LobbyViewer type name and presented with
        /// HA_PRESENT.
        /// </summary>
        public Multiplayer_LobbyViewerHandler() : base( typeof( Multiplayer_LobbyViewer ).ToString(), HandlerAction.HA_PRESENT )
        {
        }

        // Polling for updates
        private bool kiosk_must_affirm_participation()
        {
            if( !is_lan_kiosk_client() )
            {
                return false;
            }
            INetLobby lob = get_lobbyinfo();
            if( lob == null )
            {
                return false;
            }
            if( m_kiosk_affirm_participation_round == lob.roundId )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// One polling pass. A missing connection sends the player back to the browser, and an
        /// unaffirmed kiosk skips the whole pass. Otherwise it loads settings if still unknown,
        /// exits to the race when it is time, reports errors, then refreshes commands,
        /// lobby-derived displays and the user list.
        /// </summary>
        private IEnumerator run_update()
        {
            // Some platforms can return null here presumably when in between lobby rooms from the lobby browser and into the match lobby
            // If we don't return early, null pointer exceptions studder the screen
            INetGameConnection nc = get_connection();
            if( nc == null )
            {
                return_to_lobby_browser();
                yield break;
            }

            // Nothing below runs until the round is affirmed, so a kiosk neither goes to the track
            // nor refreshes its display for an unaffirmed round.
            if( kiosk_must_affirm_participation() )
            {
                // AFK kiosk must affirm round and update display before proceeding with update
                yield break;
            }

            if (m_lobby_type == NetGameSessionType.UNKNOWN)
            {
                yield return get_lobby_settings( nc );
            }

            // Going to the track takes priority over the rest of the pass. go_to_race is set
            // before SetReturnValue, and the base flag is cleared before exit.
            if (nc.IsTimeToGoToTrack())
            {
                retVal.go_to_race = true;
                m_trans_off_waits_for_next_screen = false;
                SetReturnValue(retVal);
                exit();
                yield break;
            }

            // Errors found here stop the loop only if catch_bounce_error marked retVal as dropping
            // out. The rest of this pass still runs.
            INetGameModel ngm = GSProxy.gameState.GetNetGameModel();
            if( ngm != null && ngm.HasError() )
            {
                yield return handle_mp_errors( ngm );
            }

            // Update spectate command visibility
            bool command_spectate_visible = is_spectating_allowed() && nc.CanSpectate() && m_screen_mode == ScreenMode.NORMAL;
            bool command_pause_visible = can_pause() && m_screen_mode == ScreenMode.NORMAL;
            bool command_unpause_visible = can_unpause() && m_screen_mode == ScreenMode.NORMAL;
            m_screen.DoImmediateAction<bool>( "ActivateSpectateCommandDisplay", command_spectate_visible );
            m_screen.DoImmediateAction<bool>( "ActivatePauseTimerDisplay", command_pause_visible );
            m_screen.DoImmediateAction<bool>( "ActivateUnpauseTimerDisplay", command_unpause_visible );

            // Show extra command panel with blank text if no other command visible
            bool blank_panel_visible = !command_spectate_visible && !command_pause_visible && !command_unpause_visible;
            m_screen.DoImmediateAction<bool>( "ActivateBlankDisplay", blank_panel_visible );

            INetLobby lob = get_lobbyinfo();
            if (lob != null)
            {
                // The countdown text comes straight from the lobby's timeout string on every pass.
                CountdownDisplayInfo countdowndisplayinfo = new CountdownDisplayInfo( lob.lobbyTimeoutString, MachStyleSupplier.primaryRegularFont );
                m_screen.DoImmediateAction( "SetCountdownDisplay", countdowndisplayinfo );

                // Flag setting and stage count are deliberately left out of this check; the
                // separate check below tracks them.
                if (lob.eventId != null)
                {
                    // Update Settings Display if on a new event
                    if (lob.eventId != m_last_known_event_id ||
                        lob.wearFactor != m_last_known_wear ||
                        lob.raceLength != m_last_known_length ||
                        lob.damageMode != m_last_known_damage_mode)
                    {
                        bool has_damage = MultiplayerUtil.IsDamageEnabled( lob.damageMode );
                        EventSettingsDisplayInfo eventsettingsdisplaydata = new EventSettingsDisplayInfo( lob.eventId, lob.raceLength, lob.wearFactor, has_damage );
                        // The previous track is read from the cache before the cache is
                        // overwritten, so a track change can be detected.
                        TrackId previousTrackId = null;

                        if( m_last_known_event_id != null )
                        {
                            previousTrackId = EventListUtil.GetEventInfo(m_last_known_event_id).track.id;
                        }

                        m_last_known_event_id = lob.eventId;
                        m_last_known_length = lob.raceLength;
                        m_last_known_wear = lob.wearFactor;
                        m_last_known_damage_mode = lob.damageMode;
                        m_screen.DoImmediateAction( "SetEventDisplay", eventsettingsdisplaydata );

                        TrackId selectedTrackId = EventListUtil.GetEventInfo(m_last_known_event_id).track.id;
                        // Tournament lobbies have no track buttons, so no selection is pushed to
                        // the screen.
                        if (!is_tournament_lobby(lob))
                        {
                            m_screen.DoImmediateAction( "SetSelectedTrack", selectedTrackId );
                        }

                        if (selectedTrackId != previousTrackId)
                        {
                            // On a new track, the saved setup for that track and league is forced.
                            // If that setup is adjustable but the lobby forbids custom setups, it
                            // steps forward to the next allowed one.
                            int idx = GarageSetupManager.GetSavedSetupIndex( 0, selectedTrackId, lob.league );
                            set_setup_idx( idx );
                            
                            if (GarageSetupManager.IsSetupAdjustable(idx) && !are_custom_setups_allowed( lob ))
                            {
                                increment_setup(1);
                            }
                            set_setup_chooser_active( VSChangeSetup.IsGarageButtonActive(), lob.allowCustomSetups );
                        }

                        // Re-applies the current mode's buttons, because labels such as Change
                        // Track depend on the event just cached.
                        refresh_display();
                    }
                }

                // set_lobby_settings_display updates the cached flag and stage values and
                // m_lobby_id, so this check fires once per change.
                if( lob.flagSetting != m_last_known_flag_setting || 
                    lob.stageCfg.stage_cnt != m_last_known_stage_count || 
                    !string.Equals( lob.platformSessionId, m_lobby_id ) )
                {
                    set_lobby_settings_display( lob );
                }

                // The host name is refreshed on every pass. A change of host role also re-applies
                // the buttons, because most host-only labels depend on m_player_is_host.
                INetUser host_user = MultiplayerUtil.FindHostUser( get_connection().GetUsers() );
                if (host_user != null)
                {
                    m_screen.DoImmediateAction<VerifiedNameInfo>( "SetHostName", new VerifiedNameInfo( host_user.name, host_user.isVerifiedUser ) );
                    if (host_user.isLocalUser != m_player_is_host)
                    {
                        m_player_is_host = host_user.isLocalUser;

                        // Update host buttons incase we were host, but are no longer host
                        refresh_display();
                    }
                }
                else if (m_player_is_host)
                {
                    // Host logged off maybe?
                    m_player_is_host = false;
                    refresh_display();
                }

                // Tournament lobbies fetch the event info again on every pass just to refresh the
                // remaining time. It is applied only when a value arrived.
                if( is_tournament_lobby( lob ) )
                {
                    ProductiveCoroutine<TRNEventInfoResponse> get_tourney_countdown = new ProductiveCoroutine<TRNEventInfoResponse>( 
                                                                                      ngm.GetTournamentEventInfo( ngm.GetTournamentIdForLeague( lob.league ) ) );
                    yield return get_tourney_countdown;
                    if( get_tourney_countdown.HasValue() )
                    {
                        update_competition_countdown( get_tourney_countdown.Value() );
                    }
                }
            }
            else
            {
                // Fake a standard timer if the lobby data is null
                m_screen.DoImmediateAction<CountdownDisplayInfo>( "SetCountdownDisplay", new CountdownDisplayInfo( "---", MachStyleSupplier.primaryRegularFont ) );
            }

            // A ChatActivity object is passed only when the lobby has chat enabled, and the update
            // waits for the screen action to finish.
            IList<INetUser> user_list = nc.GetUsers();
            if (m_chat_enabled)
            {
                yield return m_screen.DoAction<UserUpdateData>( "UpdateUsers", new UserUpdateData( user_list, new ChatActivity() ) );
            }
            else
            {
                yield return m_screen.DoAction<UserUpdateData>("UpdateUsers", new UserUpdateData(user_list, null ));
            }

            // Only NORMAL mode uses the Y button for invites. The other modes use it for Adjust
            // Settings or Boot Player.
            if (m_screen_mode == ScreenMode.NORMAL)
            {
                // Update invite button visibility if movin back and forth between history
                determine_invite_friend_visibility();
            }
        }

        /// <summary>
        /// Returns null when there is no net game model. Callers treat null as no lobby connection.
        /// </summary>
        private static INetGameConnection get_connection()
        {
            INetGameModel ngm = GSProxy.gameState.GetNetGameModel();
            if( ngm == null )
            {
                return null;
            }
            return ngm.Connection();
        }

        /// <summary>
        /// Returns null when there is no connection or the connection has no lobby info.
        /// </summary>
        private static INetLobby get_lobbyinfo()
        {
            INetGameConnection conn = get_connection();
            if( conn != null )
            {
                return conn.GetInfo();
            }
            return null;
        }

        /// <summary>
        /// Reports the model's errors, passing catch_bounce_error as the callback. If that marked
        /// retVal as dropping out, the stored result is updated and the loop is told to stop.
        /// </summary>
        private IEnumerator handle_mp_errors( INetGameModel ngm )
        {
            yield return MultiplayerErrorHelper.ReportErrors( ngm, catch_bounce_error );
            if( retVal.drop_out )
            {
                SetReturnValue( retVal );
                m_should_exit = true;
            }
        }

        /// <summary>
        /// Only errors that say the user belongs on the main menu set drop_out. Other reported
        /// errors leave the player in the lobby.
        /// </summary>
        private void catch_bounce_error( INetError e )
        {
            if( e.UserShouldGetBouncedToMainMenu() )
            {
                retVal.drop_out = true;
            }
        }

        /// <summary>
        /// Finishes without waiting; the notification is sent only if a connection exists.
        /// </summary>
        private IEnumerator enter_lobby()
        {
            INetGameConnection nc = get_connection();
            if (nc != null)
            {
                nc.NotifyEnteredLobby();
            }
            
            yield break;
        }

        /// <summary>
        /// With no net game model there is nothing to disconnect, and the coroutine ends at once.
        /// </summary>
        private IEnumerator leave_lobby()
        {
            // Leave the lobby
            INetGameModel ngm = GSProxy.gameState.GetNetGameModel();
            if (ngm != null)
            {
                // Disconnect server side
                yield return ngm.GracefullyDisconnect( DisconnectReason.UserRequest ); // No retry message, cause they left voluntarily
            }
        }

        /// <summary>
        /// Marks the result as not going to the race, then ends the loop.
        /// </summary>
        private void return_to_lobby_browser()
        {
            retVal.go_to_race = false;
            SetReturnValue(retVal);
            exit();
        }

        /// <summary>
        /// Sends a complete session configuration for new_event_id to the server and clears
        /// m_pending_settings. The host's pending choices are used if present; otherwise the
        /// lobby's current length, wear, flag, damage and stage settings are kept.
        /// </summary>
        private void set_event( EventId new_event_id )
        {
            var conn = get_connection();
            if( conn == null )
            {
                // This shouldn't happen.
                return;
            }
            NGMSessionConfigureParams newInfo = new NGMSessionConfigureParams();
            INetLobby info = conn.GetInfo();
            newInfo.eventId = new_event_id;
            if( m_pending_settings != null )
            {
                newInfo.raceLength = m_pending_settings.raceLength;
                newInfo.wearFactor = m_pending_settings.wearFactor;
                newInfo.flagSetting = m_pending_settings.flagSetting;
                newInfo.damageMode = m_pending_settings.damageMode;
                m_has_stages = m_pending_settings.hasStages;
            }
            else
            {
                // Uses the lobby's existing settings, so only the event changes. exit relies on
                // this to revert pending changes.
                newInfo.raceLength = info.raceLength;
                newInfo.wearFactor = info.wearFactor;
                newInfo.flagSetting = info.flagSetting;
                newInfo.damageMode = info.damageMode;
                m_has_stages = info.stageCfg.stage_cnt > 1;
            }

            // Staged races get a stage configuration built from the event and its lap count for
            // the chosen race length. Other races get an empty stage configuration.
            if (m_has_stages)
            {
                var einfo = EventListUtil.GetEventInfo(newInfo.eventId);
                int laps = MultiplayerUtil.GetLapCount( einfo, newInfo.raceLength );
                newInfo.stageCfg = StageConfiguration.CreateFromEventInfo( einfo, laps );
            }
            else
            {
                newInfo.stageCfg = StageConfiguration.CreateEmpty();
            }
            conn.ConfigureSession( newInfo );
            m_pending_settings = null; // Don't care anymore.
        }

        /// <summary>
        /// Only sends the kick request. The user disappears from the list when a later update
        /// reflects the server's response.
        /// </summary>
        private IEnumerator boot_player( INetUser user )
        {
            // Get the connection
            INetGameConnection conn = get_connection();
            if (conn == null)
            {
                yield break;
            }

            // Then contact the server and request to kick the player
            conn.KickUser( user );
        }

        /// <summary>
        /// Waits for the platform friend-invite dialog to be dismissed.
        /// </summary>
        private IEnumerator invite_friend()
        {
            INetGameConnection conn = get_connection();
            if( conn != null )
            {
                // Prompt to the user for invites
                yield return conn.ProduceFriendInviteDialog();
            }

            yield break;
        }

        /// <summary>
        /// Opens the platform's profile view for the user's platform id.
        /// </summary>
        private void view_user_info( INetUser user )
        {
            PlatformProxy.platformUserFeatures.GetPlayerTools().ViewPlayerInfo( user.platformUserId );
        }

        /// <summary>
        /// Shows Invite Friend on the Y button only when invites are enabled, the lobby has a
        /// session id and the lobby is not full. For example, with 8 maximum users and 8 present,
        /// the button is hidden. An empty ButtonDisplayInfo hides it.
        /// </summary>
        private void determine_invite_friend_visibility()
        {
            INetGameConnection conn = get_connection();
            if( conn != null )
            {
                if( are_invites_allowed() && !string.IsNullOrEmpty( m_lobby_id ) && conn.GetUsers().Count < m_max_users )
                {
                    m_screen.DoImmediateAction<ButtonDisplayInfo>("SetYButton", new ButtonDisplayInfo("Invite Friend"));
                }
                else
                {
                    m_screen.DoImmediateAction<ButtonDisplayInfo>("SetYButton", new ButtonDisplayInfo());
                }
            }
            else
            {
                m_screen.DoImmediateAction<ButtonDisplayInfo>("SetYButton", new ButtonDisplayInfo());
            }
        }

        /// <summary>
        /// Re-applies the full button layout for the current mode without changing mode. NONE
        /// leaves the screen as it is.
        /// </summary>
        private void refresh_display()
        {
            switch(m_screen_mode)
            {
                case ScreenMode.PLAYER:
                    set_to_player();
                    break;
                case ScreenMode.TRACK:
                    set_to_track();
                    break;
                case ScreenMode.NORMAL:
                    set_to_normal();
                    break;
                case ScreenMode.NONE:
                default:
                    break;
            }
        }

        /// <summary>
        /// Hides the race and entry overlays and both lists, and sets buttons for the overview.
        /// </summary>
        private void set_to_normal()
        {
            // Set up normal mode display
            m_screen_mode = ScreenMode.NORMAL;

            m_screen.DoImmediateAction<bool>("ActivateRaceModeDisplay", false);
            m_screen.DoImmediateAction<bool>("ActivateEntryModeDisplay", false);
            // In kiosk mode the X button is hidden and the Back label is not rewritten.
            if (!is_lan_kiosk_client())
            {
                m_screen.DoImmediateAction<ButtonDisplayInfo>("SetXButton", new ButtonDisplayInfo("Select User"));
                m_screen.DoImmediateAction<ButtonDisplayInfo>("SetBackButton", new ButtonDisplayInfo("Back"));
            }
            else
            {
                // No User selection in kiosks
                m_screen.DoImmediateAction<ButtonDisplayInfo>("SetXButton", new ButtonDisplayInfo());
            }
            // Same condition mach_update checks before entering track mode.
            if (m_player_is_host && !m_is_single_event && m_last_known_event_id != null)
            {
                m_screen.DoImmediateAction<ButtonDisplayInfo>("SetAcceptButton", new ButtonDisplayInfo("Change Track"));
            }
            else
            {
                m_screen.DoImmediateAction<ButtonDisplayInfo>("SetAcceptButton", new ButtonDisplayInfo());
            }
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetUserAcceptButton", new ButtonDisplayInfo());
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetAlternateXButton", new ButtonDisplayInfo());
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetUpDownButton", new ButtonDisplayInfo());
            determine_invite_friend_visibility();

            m_screen.DoImmediateAction<bool>("ActivateUserList", false);
            m_screen.DoImmediateAction<bool>("ActivateTrackList", false);
        }

        /// <summary>
        /// Shows the track list and sets the track-mode buttons. It then redraws the event panel,
        /// which also decides whether Change Event is shown.
        /// </summary>
        private void set_to_track()
        {
            // Set up track mode display
            m_screen_mode = ScreenMode.TRACK;

            m_screen.DoImmediateAction<bool>("ActivateRaceModeDisplay", true);
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetAcceptButton", new ButtonDisplayInfo("Select Track"));
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetBackButton", new ButtonDisplayInfo("Cancel"));
            if (m_player_is_host && m_lobby_is_private)
            {
                m_screen.DoImmediateAction<ButtonDisplayInfo>("SetYButton", new ButtonDisplayInfo("Adjust Settings"));
            }
            else
            {
                m_screen.DoImmediateAction<ButtonDisplayInfo>("SetYButton", new ButtonDisplayInfo());
            }
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetXButton", new ButtonDisplayInfo());
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetUserAcceptButton", new ButtonDisplayInfo());
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetAlternateXButton", new ButtonDisplayInfo());
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetUpDownButton", new ButtonDisplayInfo());

            m_screen.DoImmediateAction<bool>("ActivateUserList", false);
            m_screen.DoImmediateAction<bool>("ActivateTrackList", true);
            determine_event_display(false);
        }

        /// <summary>
        /// Shows the user list with view and scroll labels. The Y button is left to
        /// determine_boot_player_visibilty.
        /// </summary>
        private void set_to_player()
        {
            // Set up player mode display
            m_screen_mode = ScreenMode.PLAYER;

            m_screen.DoImmediateAction<bool>("ActivateEntryModeDisplay", true);
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetAcceptButton", new ButtonDisplayInfo());
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetBackButton", new ButtonDisplayInfo("Cancel"));
            determine_boot_player_visibilty();
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetXButton", new ButtonDisplayInfo());
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetUserAcceptButton", new ButtonDisplayInfo("View User"));
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetAlternateXButton", new ButtonDisplayInfo());
            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetUpDownButton", new ButtonDisplayInfo("Scroll List"));

            m_screen.DoImmediateAction<bool>("ActivateUserList", true);
            m_screen.DoImmediateAction<bool>("ActivateTrackList", false);
        }

        /// <summary>
        /// The Y button reads Boot Player only for the host of a HOST-type lobby with a non-local
        /// user selected. It is hidden in all other cases. The button's current visibility is
        /// checked before setting it.
        /// </summary>
        private void determine_boot_player_visibilty()
        {
            if( m_player_is_host && m_lobby_type == NetGameSessionType.HOST )
            {
                if(m_screen.GetValue<INetUser>( "GetSelectedUser" ).isLocalUser)
                {
                    if (m_screen.GetValue<bool>("IsYButtonVisible"))
                    {
                        m_screen.DoImmediateAction<ButtonDisplayInfo>("SetYButton", new ButtonDisplayInfo());
                    }
                }
                else
                {
                    if( !m_screen.GetValue<bool>("IsYButtonVisible"))
                    {
                        m_screen.DoImmediateAction<ButtonDisplayInfo>("SetYButton", new ButtonDisplayInfo("Boot Player"));
                    }
                }
            }
            else
            {
                if (m_screen.GetValue<bool>("IsYButtonVisible"))
                {
                    m_screen.DoImmediateAction<ButtonDisplayInfo>("SetYButton", new ButtonDisplayInfo());
                }
            }
        }

        /// <summary>
        /// Stops the loop and reverts any pending settings. m_pending_settings is nulled before
        /// set_event, so set_event resends the last drawn event with the lobby's current settings.
        /// </summary>
        private void exit()
        {
            m_should_exit = true;
            if (m_pending_settings != null)
            {
                // Punt back to the server event. Changes won't take effect.
                m_pending_settings = null;
                set_event(m_last_known_event_id);
            }
        }

        private IEnumerator get_lobby_settings( INetGameConnection nc )
        {
            // Player list is now finalized, so update DLCs before setting up events
            yield return DLCManager.UpdateDLC();

            // Host status, session type, privacy, chat and max users are cached here. Later passes
            // only re-check host status.
            m_player_is_host = MultiplayerUtil.IsLocalUserAlsoHost( nc.GetUsers() );
            INetLobby lobbyInfo = nc.GetInfo();
            m_lobby_type = lobbyInfo.sessionType;
            m_lobby_is_private = lobbyInfo.sessionIsPrivate;
            m_chat_enabled = lobbyInfo.enableChat;

            // Check for single event evenstset for special cases
            IMultiplayerEventSet eventSet = MultiplayerUtil.FindEventSetGivenId( lobbyInfo.eventSetResourceId, lobbyInfo.league );
            // A single-event set keeps the host from entering track mode.
            m_is_single_event = eventSet.ShouldLockToSingleEvent();

            // Set max users
            m_max_users = lobbyInfo.maxPlayers;

            // Make sure associated league is current
            var lm = InterfaceSingleton<LeagueManager,ILeagueManager>.Instance;
            // Makes the lobby's league current before any league-based lookups below.
            if( !lm.CurrentLeagueMatches( lobbyInfo.league ) )
            {
                lm.SetCurrentLeague( lobbyInfo.league );
            }

            // The full type path is needed because the local variable being declared has the same
            // name as the static method.
            bool is_tournament_lobby = DORNEMEX.UI.Screens.Multiplayer_LobbyViewer.Multiplayer_LobbyViewerHandler.is_tournament_lobby( lobbyInfo );
            yield return set_lobby_display( lobbyInfo );

            // Tournament lobbies skip the track list entirely, leaving m_track_list empty.
            if( !is_tournament_lobby )
            {
                // Track list
                bool event_changeable = !m_player_is_host;
                IEventList eventList = new SimpleEventList(MultiplayerUtil.GetAllEventsInEventSet( lobbyInfo.league, eventSet ));
                // The lobby's current event is passed in so the track list can be built around it.
                m_track_list = TrackSelectionInfo.ConstructTrackList(eventList, event_changeable, lobbyInfo.eventId);

                // Enable toggle buttons
                List<TrackButtonInfo> track_infos = new List<TrackButtonInfo>();
                for( int i = 0; i < m_track_list.Count; i++ )
                {
                    ITrackInfo trackInfo = m_track_list[i].trackInfo;
                    TrackButtonInfo tbInfo = new TrackButtonInfo( trackInfo.id, trackInfo.logoTexture, false );
                    // The track holding the lobby's current event is marked selected, and its
                    // event index is set to that event.
                    if( m_track_list[i].ContainsEventID( lobbyInfo.eventId ) )
                    {
                        tbInfo.isSelected = true;
                        m_track_list[i].SetEvent( lobbyInfo.eventId );
                    }
                    track_infos.Add( tbInfo );
                }

                m_screen.DoImmediateAction<List<TrackButtonInfo>>( "SetTrackButtons", track_infos );
            }

            // Sends the user list once here. run_update refreshes it later through UpdateUsers.
            m_screen.DoImmediateAction<IList<INetUser>>("SetUsers", nc.GetUsers());
        }

        /// <summary>
        /// Draws lobby information. Non-tournament lobbies get the flag and stage settings;
        /// tournament lobbies get a round title plus the player's rank, personal best and
        /// countdown. League, host, category, player count and option flags are drawn for both.
        /// </summary>
        private IEnumerator set_lobby_display( INetLobby lobby_info )
        {
            // Competition mode display
            bool is_tournament_lobby = DORNEMEX.UI.Screens.Multiplayer_LobbyViewer.Multiplayer_LobbyViewerHandler.is_tournament_lobby( lobby_info );
            if (is_tournament_lobby == false)
            {
                m_screen.DoImmediateAction<bool>("ActivateCompetitionDisplay", false);

                set_lobby_settings_display( lobby_info );
            }
            else
            {
                m_screen.DoImmediateAction<bool>("ActivateCompetitionDisplay", true);

                // Final classes select FinalRank below, and RegularSeason selects
                // RegularSeasonRank. Any other class sets no title and reads RegularSeasonRank.
                bool in_finals = false;
                switch( lobby_info.tournamentClass )
                {
                    case TournamentClass.Final_A:
                        {
                            m_screen.DoImmediateAction<string>( "SetModeTitle", "A Main Round" );
                            in_finals = true;
                        }
                        break;
                    case TournamentClass.Final_B:
                        {
                            m_screen.DoImmediateAction<string>("SetModeTitle", "B Main Round");
                            in_finals = true;
                        }
                        break;
                    case TournamentClass.Final_C:
                        {
                            m_screen.DoImmediateAction<string>("SetModeTitle", "C Main Round");
                            in_finals = true;
                        }
                        break;
                    case TournamentClass.Final_D:
                        {
                            m_screen.DoImmediateAction<string>("SetModeTitle", "D Main Round");
                            in_finals = true;
                        }
                        break;
                    case TournamentClass.RegularSeason:
                        {
                            m_screen.DoImmediateAction<string>("SetModeTitle", "Heats Round");
                            in_finals = false;
                        }
                        break;
                    default:
                        {
                            // What kind of game?
                        }
                        break;
                }

                // Get the model
                INetGameModel ngm = GSProxy.gameState.GetNetGameModel();
                // Without a net game model, the stats are skipped and the common info at the end
                // is not drawn either.
                if (ngm == null)
                {
                    yield break;
                }

                // Fill out stats
                ProductiveCoroutine<TRNEventInfoResponse> get_player_tourney_stats = new ProductiveCoroutine<TRNEventInfoResponse>( ngm.GetTournamentEventInfo( ngm.GetTournamentIdForLeague( lobby_info.league ) ) );
                // Waits for the tournament event info. If no value arrives, no rank or countdown
                // is drawn.
                yield return get_player_tourney_stats;

                if( get_player_tourney_stats.HasValue() )
                {
                    var tei = get_player_tourney_stats.Value();

                    TRNRank stats = in_finals ? tei.FinalRank : tei.RegularSeasonRank;
                    if( stats != null )
                    {
                        m_screen.DoImmediateAction<bool>( "ShowQualifyRank", true );

                        // Personal Best
                        m_screen.DoImmediateAction<double>( "SetPersonalBest", stats.IsBogus() ? -1.0 : stats.RaceTime );

                        m_screen.DoImmediateAction<TournamentClass>( "SetRSClass", stats.RSClass );
                        // The rank is shown as a pair, rank then max_rank. max_rank comes from the
                        // first class bracket's player count.
                        int max_rank = tei.EventInfo.ClassBrackets[0].PlayerCount;
                        m_screen.DoImmediateAction<List<int>>( "SetCompetitionRank", new List<int>( new int[] { stats.Rank, max_rank } ) );

                        // The cut line is the first leaderboard entry's value and the out line is
                        // the worst leaderboard result. Each is -1 when its data is missing.
                        float cut_line = tei.Leaderboard != null && tei.Leaderboard.Length > 0 ? tei.Leaderboard[0].val : -1.0f;
                        float out_line = tei.WorstResultInLeaderboard != null ? tei.WorstResultInLeaderboard.val : -1.0f;
                        m_screen.DoImmediateAction<CompetitionPositionDisplayInfo>( "SetCompetitonPositionDisplay", new CompetitionPositionDisplayInfo( stats.RSClass, stats.Rank, max_rank, cut_line, out_line ) );
                    }
                    else
                    {
                        m_screen.DoImmediateAction<bool>( "ShowQualifyRank", false );

                        // No personal best available
                        m_screen.DoImmediateAction<double>( "SetPersonalBest", -1.0 );

                        // With no stats, a fixed placeholder position is drawn: class Final_D,
                        // rank -1, 500 players and both lines at -1.
                        m_screen.DoImmediateAction<CompetitionPositionDisplayInfo>( "SetCompetitonPositionDisplay", new CompetitionPositionDisplayInfo( TournamentClass.Final_D, -1, 500, -1.0f, -1.0f ) );
                    }
                    
                    // Time remaining
                    update_competition_countdown( tei );
                }
            }

            // League Logo
            m_screen.DoImmediateAction<Sprite>( "SetLeagueLogo", InterfaceSingleton<LeagueManager,ILeagueManager>.Instance.GetLeagueInfo( lobby_info.league ).logo );

            // Host Name
            m_screen.DoImmediateAction<VerifiedNameInfo>("SetHostName", new VerifiedNameInfo( lobby_info.masterName, lobby_info.masterIsVerified ));

            // Category
            m_screen.DoImmediateAction<string>("SetCategoryDisplay", MultiplayerUtil.FindEventSetGivenId( lobby_info.eventSetResourceId, lobby_info.league ).setName );

            // Max Users
            m_screen.DoImmediateAction<int>("SetMaxUsersCount", m_max_users);

            // Advanced Physics Display
            m_screen.DoImmediateAction<bool>( "SetAdvancedDisplay", lobby_info.forceSimPhysics);

            // Roster Mods
            m_screen.DoImmediateAction<bool>( "SetCustomDisplay", lobby_info.allowCustomSetups );

            // AI Useage
            m_screen.DoImmediateAction<bool>( "SetUsesAI", lobby_info.enableAI );
        }

        /// <summary>
        /// Shows the event's friendly remaining-minutes text. It is called from set_lobby_display
        /// and from each run_update pass in tournament lobbies.
        /// </summary>
        private void update_competition_countdown( TRNEventInfoResponse tei )
        {
            // Time remaining
            m_screen.DoImmediateAction<string>( "SetCompetitionCountdown", tei.EventInfo.FriendlyMinutesRemaining() );
        }

        /// <summary>
        /// Updates the session id, stage flag and caution display, and caches the flag and stage
        /// values so run_update's change check matches afterwards.
        /// </summary>
        private void set_lobby_settings_display( INetLobby lobby_info )
        {
            m_lobby_id = lobby_info.platformSessionId;
            m_has_stages = lobby_info.stageCfg.stage_cnt > 1;

            // Track Settings
            m_screen.DoImmediateAction<bool>( "SetCautionDisplay", lobby_info.flagSetting != TrackSettingsConfig.FlagSettingsType.NO_FLAGS);

            m_last_known_flag_setting = lobby_info.flagSetting;
            m_last_known_stage_count = lobby_info.stageCfg.stage_cnt;
        }

        // Sets up the display for events. If event_increment is true, it'll advance to the next event in the list (order is set by server).
        private void determine_event_display( bool event_increment, EventId desired_event = null )
        {
            // The track comes from desired_event when given, otherwise from the screen's current
            // selection.
            TrackId displayed_track_id = desired_event != null ? EventListUtil.GetEventInfo( desired_event ).track.id : m_screen.GetValue<TrackId>( "GetSelectedTrack" );
            // Stays default-filled if no listed track matches, which is the case for tournament
            // lobbies.
            EventSettingsDisplayInfo eventsettingsdisplaydata = new EventSettingsDisplayInfo();
            for (int i = 0; i < m_track_list.Count; i++)
            {
                if (m_track_list[i].trackInfo.id == displayed_track_id)
                {
                    if (event_increment)
                    {
                        m_track_list[i].IncrementIndex();
                    }

                    if( desired_event != null )
                    {
                        m_track_list[i].SetEvent( desired_event );
                    }

                    eventsettingsdisplaydata.eventId = m_track_list[i].GetEvent().id;

                    INetLobby lobby_info = get_lobbyinfo();
                    // Pending host changes take priority over the lobby's settings. The fixed
                    // defaults apply only when both are missing.
                    if (m_pending_settings != null)
                    {
                        eventsettingsdisplaydata.raceLength = m_pending_settings.raceLength;
                        eventsettingsdisplaydata.wearFactor = m_pending_settings.wearFactor;
                        eventsettingsdisplaydata.hasDamage = MultiplayerUtil.IsDamageEnabled( m_pending_settings.damageMode );
                    }
                    else if (lobby_info != null)
                    {
                        eventsettingsdisplaydata.raceLength = lobby_info.raceLength;
                        eventsettingsdisplaydata.wearFactor = lobby_info.wearFactor;
                        eventsettingsdisplaydata.hasDamage = MultiplayerUtil.IsDamageEnabled( lobby_info.damageMode );
                    }
                    else
                    {
                        eventsettingsdisplaydata.raceLength = TrackSettingsConfig.RaceLengthType.LENGTH_1;
                        eventsettingsdisplaydata.wearFactor = TrackSettingsConfig.WearFactorType.WEAR_1X;
                        eventsettingsdisplaydata.hasDamage = false;
                    }

                    // Change Event is shown only in TRACK mode and only for tracks with more than
                    // one accessible event.
                    if (m_screen_mode == ScreenMode.TRACK)
                    {
                        // Activate switch event button if more than one event is accesible, unless we aren't in track mode
                        if( m_track_list[i].GetAccessibleEventCount() > 1 )
                        {
                            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetAlternateXButton", new ButtonDisplayInfo("Change Event"));
                        }
                        else
                        {
                            m_screen.DoImmediateAction<ButtonDisplayInfo>("SetAlternateXButton", new ButtonDisplayInfo());
                        }
                    }
                    break;
                }
            }
            m_screen.DoImmediateAction("SetEventDisplay", eventsettingsdisplaydata);
        }

        #region Helper Structs

        /// <summary>
        /// Snapshot of the Adjust Settings popup's accepted values. hasStages becomes m_has_stages
        /// when set_event builds the stage configuration.
        /// </summary>
        private class PendingSettings
        {
            public TrackSettingsConfig.RaceLengthType raceLength;
            public TrackSettingsConfig.WearFactorType wearFactor;
            public TrackSettingsConfig.FlagSettingsType flagSetting;
            public TrackSettingsConfig.DamageSettings damageMode;
            public bool hasStages;
        }
        #endregion
        
        #region Enums

        /// <summary>
        /// NONE is never assigned in the code shown; both switches treat it as doing nothing.
        /// </summary>
        private enum ScreenMode
        {
            PLAYER,
            TRACK,
            NORMAL,
            NONE
        }
        #endregion
    }
}
