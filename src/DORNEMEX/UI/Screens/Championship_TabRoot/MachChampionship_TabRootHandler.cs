/*
 * Handler for the championship tab root. It loads a season-home sub-screen and a standings
 * sub-screen as tabs, sends input to them each frame, and exits in one of two ways. Cancel exits
 * with NONE, or with END_SEASON once the season is finished. A sub-screen can also report RACE,
 * OPTIONS or COMPETITION. On transition off, race selections push a pre-race fader and wait until
 * it has faded in before finishing.
 */
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Championship_SeasonHome;
using DORNEMEX.UI.Screens.Common_SeasonStandings;
using DORNEMEX.Utility;
using System.Collections;
using System.Collections.Generic;

namespace DORNEMEX.UI.Screens.Championship_TabRoot
{
    public class Championship_TabRootReturn : HandlerReturn
    {
        public enum ReturnValue
        {
            NONE,
            RACE,
            END_SEASON,
            SETTINGS,
            OPTIONS,
            COMPETITION
        }

        public ReturnValue selection;

        /// <summary>
        /// RACE and COMPETITION count as race values. They decide whether the pre-race fade runs
        /// and whether m_trans_off_waits_for_next_screen is cleared.
        /// </summary>
        public static bool IsRaceValue(ReturnValue r)
        {
            if (r == ReturnValue.RACE || r == ReturnValue.COMPETITION) return true;
            return false;
        }

        public Championship_TabRootReturn(HandlerAction action_to_exit) : base(action_to_exit)
        {
        }
    }

    public class Championship_TabRootHandler : AMachScreenHandler<Championship_TabRootReturn>
    {
        /// <summary>
        /// Filled in load_child_screens. mach_update scans it each frame for a return value.
        /// </summary>
        private List<IMachScreenHandler> m_sub_screens = new List<IMachScreenHandler>();
        /// <summary>
        /// UpdateSubScreen is not sent until create_tabs has set this flag.
        /// </summary>
        private bool m_tabs_were_created = false;
        private SeasonId m_selected_season_id;

        public Championship_TabRootHandler(SeasonId season_id) : base(typeof(Championship_TabRoot).ToString(), HandlerAction.HA_PRESENT)
        {
            m_selected_season_id = season_id;
        }

        override public Championship_TabRootReturn GetExitValue()
        {
            return new Championship_TabRootReturn(HandlerAction.HA_EXIT);
        }
        override protected IEnumerator load_child_screens()
        {
            // Season info is looked up by id, which works before the season progress exists.
            ISeasonInfo seasonInfo = SeasonProgressUtil.GetSeasonInfoBeforeSeasonProgressCreation(m_selected_season_id);
            m_sub_screens.Add(new Championship_SeasonHomeHandler());

            // The standings sub-screen is given the next race index from the current season
            // progress.
            int nextRaceIdx = SeasonProgressUtil.GetValidCurrentEventIndex(GSProxy.gameState.GetSeasonProgress());
            m_sub_screens.Add(new Common_SeasonStandingsHandler(seasonInfo.leagueType, false, nextRaceIdx));

            yield return m_screen.DoAction("LoadSubScreens", m_sub_screens);
        }

        override protected void create_tabs()
        {
            // Tabs are created before the current sub-screen is activated.
            m_screen.DoImmediateAction("CreateTabs");
            m_tabs_were_created = true;
            m_screen.DoImmediateAction("ActivateCurrentSubscreen");
        }

        override protected void mach_init()
        {
        }

        override protected IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
        }

        override protected IEnumerator mach_transition_off()
        {
            ScreenFader m_fader = BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenFaderAttachPoint().GetComponent<ScreenFader>();
            Championship_TabRootReturn retval = GetReturnValue();

            // Depends on mach_update having set a return value before the screen leaves.
            // END_SEASON, NONE and OPTIONS do not fade.
            bool should_fade = Championship_TabRootReturn.IsRaceValue(retval.selection);

            if (should_fade)
            {
                // The fader is pushed before the screen fades out and unloads, so it covers the
                // change to the race.
                m_fader.PushFader("PreRace_Fade");
            }
            m_screen.DoImmediateAction("FadeScreenOut");
            yield return m_screen.DoAction("UnloadScreens");
            yield return base.mach_transition_off();

            if (should_fade)
            {
                // Waits frame by frame after the base transition until the fader reports faded in.
                while (!m_fader.IsFadedIn())
                {
                    yield return null;
                }
            }
        }

        override protected IEnumerator mach_update()
        {
            bool should_exit = false;
            while (!should_exit)
            {
                // While a sub-screen popup is open, input goes only to the sub-screen, and cancel
                // and the bumpers are ignored.
                if (m_screen.GetValue<bool>("SubscreenPopupIsUp"))
                {
                    if (m_tabs_were_created)
                    {
                        m_screen.DoImmediateAction("UpdateSubScreen", m_input_state);
                    }
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    ClearInput();
                    ISeasonProgress seasonProgress = get_season_progress();
                    // Cancel always exits with HA_CONFIRM. The selection depends on whether the
                    // season is finished.
                    should_exit = exit_screen(HandlerAction.HA_CONFIRM, seasonProgress.IsSeasonFinished() ? Championship_TabRootReturn.ReturnValue.END_SEASON : Championship_TabRootReturn.ReturnValue.NONE);
                }
                else if (m_input_state.RIGHT_BUMPER)
                {
                    m_screen.DoImmediateAction("RightBumper");
                }
                else if (m_input_state.LEFT_BUMPER)
                {
                    m_screen.DoImmediateAction("LeftBumper");
                }
                else
                {
                    if (m_tabs_were_created)
                    {
                        m_screen.DoImmediateAction("UpdateSubScreen", m_input_state);
                    }
                    for (int i = 0; i < m_sub_screens.Count; i++)
                    {
                        // Only sub-screens of this return type are checked, and the rest are
                        // skipped.
                        AMachScreenHandler<Championship_TabRootReturn> subscreen = m_sub_screens[i] as AMachScreenHandler<Championship_TabRootReturn>;
                        if (subscreen != null && subscreen.GetReturnValue() != null)
                        {
                            Championship_TabRootReturn.ReturnValue value = subscreen.GetReturnValue().selection;
                            // NONE, END_SEASON and SETTINGS move on to the next sub-screen, while
                            // RACE, OPTIONS and COMPETITION are accepted. The loop does not stop
                            // after a match, so if two sub-screens qualify, the later one wins.
                            switch (value)
                            {
                                case Championship_TabRootReturn.ReturnValue.NONE:
                                {
                                    continue;
                                }
                                case Championship_TabRootReturn.ReturnValue.RACE:
                                case Championship_TabRootReturn.ReturnValue.OPTIONS:
                                case Championship_TabRootReturn.ReturnValue.COMPETITION:
                                {
                                    break;
                                }
                                default:
                                {
                                    continue;
                                }
                            }
                            SetReturnValue(subscreen.GetReturnValue());

                            if (Championship_TabRootReturn.IsRaceValue(value))
                            {
                                // Cleared only for race selections. For OPTIONS the flag keeps its
                                // value.
                                m_trans_off_waits_for_next_screen = false;
                            }
                            should_exit = true;
                        }
                    }
                }
                // Runs every frame, including the frame on which the screen decides to exit.
                m_screen.DoImmediateAction("UpdateButtonBar");
                yield return null;
            }
        }

        /// <summary>
        /// Always returns true, so callers can assign the result straight to should_exit.
        /// </summary>
        bool exit_screen(HandlerAction action_to_exit, Championship_TabRootReturn.ReturnValue return_value)
        {
            Championship_TabRootReturn retval = new Championship_TabRootReturn(action_to_exit);
            retval.selection = return_value;
            SetReturnValue(retval);
            return true;
        }

        private ISeasonProgress get_season_progress()
        {
            return GSProxy.gameState.GetSeasonProgress();
        }
    }
}
