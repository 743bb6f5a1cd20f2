/*
 * Drives the multiplayer tab root. It builds the sub-screen handlers (home, then tournament when
 * policy does not disable tournaments, then leaderboards), hands them to the screen, and then runs
 * a per-frame loop that routes input and watches for results. Input reaches the screen by message
 * name: bumpers switch tabs, cancel may quit, and all other input is forwarded to the active
 * sub-screen. After forwarding, the loop scans every sub-screen for a Multiplayer_TabRootReturn
 * and turns its selection into this handler's own return value and exit action. Network errors are
 * reported each frame and can end the screen with a drop-out return.
 */
using System.Collections.Generic;
using System.Collections;
using DORNEMEX.UI.MachUI;
using DORNEMEX.GameState;
using DORNEMEX;
using DORNEMEX.UI.Screens.Multiplayer_Home;
using DORNEMEX.UI.Screens.Multiplayer_Tournament;
using DORNEMEX.UI.Screens.Multiplayer_Leaderboards;

namespace DORNEMEX.UI.Screens.Multiplayer_TabRoot
{
    public class Multiplayer_TabRootHandler : AMachScreenHandler<Multiplayer_TabRootReturn>
    {
        List<IMachScreenHandler> m_sub_screens = new List<IMachScreenHandler>();
        /// <summary>
        /// Starts as an HA_ERROR result. catch_bounce_error only sets drop_out on it, and
        /// handle_mp_errors publishes this same instance once that flag is set. Nothing here clears
        /// drop_out once it is set.
        /// </summary>
        Multiplayer_TabRootReturn m_return_value = new Multiplayer_TabRootReturn(HandlerAction.HA_ERROR);
        bool m_previous_ignore_screen_history_setting;
        /// <summary>
        /// Set by create_tabs. Until then no input is forwarded to sub-screens, and cancel quits at
        /// once.
        /// </summary>
        bool m_tabs_were_created;
        /// <summary>
        /// Makes the tournament notice on the home tab fire only once, on the first frame a
        /// tournament count above zero is seen.
        /// </summary>
        bool m_has_found_tournaments;

        Multiplayer_HomeHandler m_home_handler;
        Multiplayer_TournamentHandler m_tournament_handler;
        DORNEMEX.GameState.Settings.Experience setting_cur;

        /// <summary>
        /// Re-reads the policy on every call instead of caching it.
        /// </summary>
        private static bool should_show_tournament_tab()
        {
            return Policy.AreTournamentsDisabled() == false;
        }

        public Multiplayer_TabRootHandler() : base(typeof(Multiplayer_TabRoot).ToString(), HandlerAction.HA_PRESENT)
        {}

        public override Multiplayer_TabRootReturn GetExitValue()
        {
            return new Multiplayer_TabRootReturn(HandlerAction.HA_EXIT);
        }

        protected override bool has_child_screens()
        {
            return true;
        }

        /// <summary>
        /// The order of the list sets the tab order. The tournament tab is added only if policy
        /// allows it at load time, and this is the only place m_tournament_handler is assigned.
        /// </summary>
        protected override IEnumerator load_child_screens()
        {
            m_home_handler = new Multiplayer_HomeHandler();
            m_sub_screens.Add(m_home_handler);

            if (should_show_tournament_tab())
            {
                m_tournament_handler = new Multiplayer_TournamentHandler();
                m_sub_screens.Add(m_tournament_handler);
            }

            m_sub_screens.Add(new Multiplayer_LeaderboardsHandler());

            yield return m_screen.DoAction("LoadSubScreens", m_sub_screens);
        }

        protected override void create_tabs()
        {
            // CreateTabs runs before ActivateCurrentSubscreen, and the flag records that
            // sub-screens can now receive input.
            m_screen.DoImmediateAction("CreateTabs");
            m_tabs_were_created = true;
            m_screen.DoImmediateAction("ActivateCurrentSubscreen");
        }

        protected override void mach_init()
        {
            // Starts non-interruptible; mach_update makes it interruptible only after no
            // sub-screen reports network communication.
            m_interruptible = false;
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
        }

        protected override IEnumerator mach_transition_off()
        {
            // The fade is started but not awaited, so it plays while the sub-screens unload; the
            // base transition off runs last.
            m_screen.DoImmediateAction("FadeScreenOut");
            yield return m_screen.DoAction("UnloadScreens");
            yield return base.mach_transition_off();
        }

        bool m_should_exit;

        protected override IEnumerator mach_update()
        {
            // Reset on each entry so that an exit from an earlier run does not end this one at
            // once.
            m_should_exit = false;

            // Waits one frame per check until no sub-screen reports network activity.
            while (m_screen.GetValue<bool>("ScreensDoingNetCommunications"))
            {
                yield return null;
            }

            m_interruptible = true;

            while (!m_should_exit)
            {
                // Polls the tournament count every frame until it first exceeds zero, then tells
                // the home tab that count once.
                if (should_show_tournament_tab() && m_has_found_tournaments == false && m_tournament_handler.TournamentCount() > 0)
                {
                    m_home_handler.ShowTournamentsAvailable(m_tournament_handler.TournamentCount());
                    m_has_found_tournaments = true;
                }

                INetGameModel ngm = GSProxy.gameState.GetNetGameModel();
                if(ngm != null && ngm.HasError())
                {
                    // Runs the error report to completion before input is read this frame. It may
                    // set m_should_exit, but the rest of this iteration still runs.
                    yield return handle_mp_errors(ngm);
                }

                // While a sub-screen popup is open, all input goes to the sub-screen. Cancel and
                // bumpers are not handled here, and sub-screen results are not scanned.
                if (m_screen.GetValue<bool>("SubscreenPopupIsUp"))
                {
                    if (m_tabs_were_created)
                    {
                        m_screen.DoImmediateAction<MachUIInputState>("UpdateSubScreen", m_input_state);
                    }
                }
                else
                {
                    if (m_input_state.CANCEL_BTN)
                    {
                        // Before tabs exist, cancel always quits. With tabs, cancel quits only
                        // when no network work is in flight and the current sub-screen allows
                        // quitting; otherwise the press is passed to the sub-screen instead.
                        bool want_to_quit = false;
                        if (m_tabs_were_created)
                        {
                            if (m_screen.GetValue<bool>("ScreensDoingNetCommunications")==false &&
                                m_screen.GetValue<bool>("CurrentScreenCanQuit"))
                            {
                                want_to_quit = true;
                            }
                        }
                        else
                        {
                            want_to_quit = true;
                        }

                        if (want_to_quit)
                        {
                            // Clears input so this cancel press is not read again.
                            ClearInput();
                            m_should_exit = exit_screen(HandlerAction.HA_BACK, Multiplayer_TabRootReturn.ReturnValue.BACK);
                        }
                        else
                        {
                            m_should_exit |= sub_screen_handle_input();
                        }
                    }
                    else if (m_input_state.RIGHT_BUMPER)
                    {
                        // Tab switching is blocked while any sub-screen is doing network
                        // communication.
                        if( m_screen.GetValue<bool>("ScreensDoingNetCommunications")==false)
                        {
                            m_screen.DoImmediateAction("RightBumper");
                        }
                    }
                    else if (m_input_state.LEFT_BUMPER)
                    {
                        if( m_screen.GetValue<bool>("ScreensDoingNetCommunications")==false)
                        {
                            m_screen.DoImmediateAction("LeftBumper");
                        }
                    }
                    else
                    {
                        m_should_exit |= sub_screen_handle_input();
                    }
                }

                // Refreshed every frame, whichever branch ran.
                m_screen.DoImmediateAction("UpdateButtonBar");
                yield return null;
            }
        }

        /// <summary>
        /// Forwards the current input to the sub-screen, then checks every sub-screen's return
        /// value. Each non-null result with a known selection is mapped to an exit action and
        /// stored, so when several sub-screens have results, the last one in list order wins.
        /// Returns true if any result was taken.
        /// </summary>
        bool sub_screen_handle_input()
        {
            bool screen_complete = false;
            if (m_tabs_were_created)
            {
                m_screen.DoImmediateAction<MachUIInputState>("UpdateSubScreen", m_input_state);

                for (int i = 0;i < m_sub_screens.Count; ++i)
                {
                    // Only handlers typed on Multiplayer_TabRootReturn can report a selection; any
                    // other handler is skipped.
                    if (m_sub_screens[i] is AMachScreenHandler<Multiplayer_TabRootReturn> screen_return &&
                    screen_return.GetReturnValue() != null)
                    {
                        Multiplayer_TabRootReturn sub_return = screen_return.GetReturnValue();

                        switch (sub_return.selection)
                        {
                            case Multiplayer_TabRootReturn.ReturnValue.DRIVER_SELECTION:
                            {
                                // Exits without an animation and carries the sub-screen's league
                                // filter.
                                screen_complete = exit_screen(HandlerAction.HA_ACCEPT_NO_ANIM, sub_return.selection, sub_return.filterLeague);
                            } break;

                            case Multiplayer_TabRootReturn.ReturnValue.COMPETITON_STATS:
                            case Multiplayer_TabRootReturn.ReturnValue.LOBBY_VIEWER:
                            {
                                screen_complete = exit_screen(HandlerAction.HA_OPTION, sub_return.selection);
                            } break;

                            case Multiplayer_TabRootReturn.ReturnValue.LOBBY_SELECTION:
                            {
                                screen_complete = exit_screen(HandlerAction.HA_ACCEPT, sub_return.selection);
                            } break;

                            case Multiplayer_TabRootReturn.ReturnValue.LOBBY_SELECTION_FILTER:
                            {
                                screen_complete = exit_screen(HandlerAction.HA_ACCEPT, sub_return.selection, sub_return.filterLeague);
                            } break;

                            // BACK and any unlisted value reach here; continue moves on to the
                            // next sub-screen without setting a result.
                            default:
                            {
                                continue;
                            }
                        }
                    }
                }
            }

            return screen_complete;
        }

        /// <summary>
        /// Wraps the action and selection in a new return object and stores it. Always returns true
        /// so callers can assign the result straight to their exit flag.
        /// </summary>
        bool exit_screen(HandlerAction action_to_exit, Multiplayer_TabRootReturn.ReturnValue return_value, LeagueId filter_league)
        {
            var value = new Multiplayer_TabRootReturn(action_to_exit);
            value.selection = return_value;
            value.filterLeague = filter_league;
            SetReturnValue(value);
            return true;
        }

        /// <summary>
        /// For selections that carry no league filter; it stores LeagueId.Invalid.
        /// </summary>
        bool exit_screen(HandlerAction action_to_exit, Multiplayer_TabRootReturn.ReturnValue return_value)
        {
            return exit_screen(action_to_exit, return_value, LeagueId.Invalid);
        }

        /// <summary>
        /// Passes the net model to the error reporter with catch_bounce_error as the callback. If
        /// any error asked for a bounce to the main menu, the HA_ERROR return with drop_out set
        /// becomes the result, and the loop stops at the end of this frame.
        /// </summary>
        IEnumerator handle_mp_errors(INetGameModel ngm)
        {
            yield return MultiplayerErrorHelper.ReportErrors(ngm, catch_bounce_error);

            if(m_return_value.drop_out)
            {
                SetReturnValue(m_return_value);
                m_should_exit = true;
            }
        }

        void catch_bounce_error(INetError e)
        {
            if(e.UserShouldGetBouncedToMainMenu())
            {
                m_return_value.drop_out = true;
            }
        }
    }

    /// <summary>
    /// Result of the tab root: the exit action from HandlerReturn, the selection made in a
    /// sub-screen, an optional league filter, and a flag set when an error requires a bounce to the
    /// main menu.
    /// </summary>
    public class Multiplayer_TabRootReturn : HandlerReturn
    {
        public enum ReturnValue
        {
            /// <summary>
            /// BACK is 0, so a return whose selection is never set reads as BACK.
            /// </summary>
            BACK = 0,
            DRIVER_SELECTION,
            LOBBY_SELECTION,
            LOBBY_SELECTION_FILTER,
            COMPETITON_STATS,
            LOBBY_VIEWER
        }

        public ReturnValue selection;
        public LeagueId filterLeague;
        public bool drop_out;

        public Multiplayer_TabRootReturn(HandlerAction action_to_exit) : base(action_to_exit){}
    }
}
