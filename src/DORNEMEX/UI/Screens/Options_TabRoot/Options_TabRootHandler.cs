/*
 * Runs the tabbed options root: it picks which settings sub-screens to load based on where the
 * options were opened from, the platform and whether this is a demo build, then hands them to the
 * screen as tabs. A per-frame loop sends input either to the active sub-screen or to tab switching
 * and exit handling. Leaving with unsaved changes asks through a popup whether to save, discard or
 * stay. An experience change reported by the first tab is passed to every sub-screen that listens
 * for it. A corners overlay is shown only while one recorded tab is selected.
 */
using System.Collections.Generic;



using DORNEMEX.GameState;

using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Options_AdjustSettings;
using DORNEMEX.UI.Screens.Options_ControllerMapping;
using DORNEMEX.UI.Screens.Options_ControllerSettings;
using DORNEMEX.UI.Screens.Options_DrivingSettings;
using DORNEMEX.UI.Screens.Options_HeatFormatRules;
using DORNEMEX.UI.Screens.Options_Legal;
using DORNEMEX.UI.Screens.Options_SoundSettings;
using DORNEMEX.UI.Screens.Options_VisualSettings;
using DORNEMEX.UI.Screens.Options_VisualSettingsPC;
using DORNEMEX.UI.Screens.Popups.BasicPopup;


namespace DORNEMEX.UI.Screens.Options_TabRoot
{
    public class Options_TabRootHandler : AMachScreenHandler<Options_TabRootReturn>
    {
        /// <summary>
        /// The order of this list is the tab order. Index 0 is the adjust settings screen, which
        /// the code treats as the experience reporter.
        /// </summary>
        private List<IMachScreenHandler> m_sub_screens = new List<IMachScreenHandler>();
        private bool m_previous_ignore_screen_history_setting;
        private bool m_tabs_were_created;
        private bool m_showing_corners;
        /// <summary>
        /// Stays at -100, a value no list index can take, unless a console visual settings tab that
        /// needs corners is added.
        /// </summary>
        private int m_tab_idx_needs_corners = -100; // set in load_child_screens()

        private Options_AdjustSettings.ScreenSource m_screen_source;
        /// <summary>
        /// Accept quits the root only when it is opened from NONE or CAREER_INTRO.
        /// </summary>
        private bool m_allow_accept_button_to_quit;

        //Consolidated interface for settings experience
        private List<IDifficultyListener> m_diff_listeners = new List<IDifficultyListener>(); 
        private IDifficultyReporter m_diff_reporter;
        private GameState.Settings.Experience setting_cur;

        public Options_TabRootHandler(Options_AdjustSettings.ScreenSource screenSource) :
            base(typeof(Options_TabRoot).ToString(), HandlerAction.HA_PRESENT)
        {
            m_screen_source = screenSource;
            m_allow_accept_button_to_quit = m_screen_source == Options_AdjustSettings.ScreenSource.NONE
                || m_screen_source == Options_AdjustSettings.ScreenSource.CAREER_INTRO;
        }

        public override Options_TabRootReturn GetExitValue()
        {
            return new Options_TabRootReturn(HandlerAction.HA_EXIT);
        }

        private bool should_show_input_selection_screen()
        {
            return PlatformProxy.platformFeatures.GetPlatformType().isPC;
        }

        /// <summary>
        /// Headless always disables visual options. Platforms with the optimise graphics option
        /// always enable them. Otherwise PS4 disables them and all other platforms enable them.
        /// </summary>
        private bool should_enable_visual_options()
        {
            if (Policy.IsHeadless())
                return false;

            if (DORNEMEX.UI.Screens.Options_VisualSettings.Options_VisualSettings.platform_has_optimize_gfx_option(PlatformProxy.platformFeatures.GetPlatformType()))
                return true;

            if (PlatformProxy.platformFeatures.GetPlatformType().platform == PlatformType.Platform.PS4)
                return false;
            
            return true;
        }

        private bool current_platform_needs_corners()
        {
            return PlatformProxy.platformFeatures.GetPlatformType().platform != PlatformType.Platform.PS4;
        }

        protected override bool has_child_screens()
        {
            return true;
        }

        /// <summary>
        /// With source NONE or CAREER_INTRO, player 1 controller, visual and sound tabs are hidden.
        /// Player 2 controls appear from OPTIONS, or from RACE with more than one quick race
        /// player. For example, RACE with one player gives adjust, driving, player 1 controller,
        /// visual (if enabled) and sound.
        /// </summary>
        protected override System.Collections.IEnumerator load_child_screens()
        {
            bool is_demo_build = Policy.IsDemoBuild(); // demo build has very limited options
            bool is_options = m_screen_source == Options_AdjustSettings.ScreenSource.OPTIONS;
            bool hide_harsh_words_of_warning = m_screen_source == Options_AdjustSettings.ScreenSource.NONE
                || m_screen_source == Options_AdjustSettings.ScreenSource.CAREER_INTRO;

            m_sub_screens.Add(new Options_AdjustSettingsHandler(m_screen_source,false/*make_default*/, SettingsScreenContext.TABBED_INTERFACE, HandlerAction.HA_PRESENT));
            
            m_sub_screens.Add(new Options_DrivingSettingsHandler());
            if (!hide_harsh_words_of_warning)
            {
                m_sub_screens.Add(new Options_ControllerSettingsHandler(0));
            }
            if (m_screen_source == Options_AdjustSettings.ScreenSource.OPTIONS)
            {
                m_sub_screens.Add(new Options_ControllerSettingsHandler(1));
            }
            else if (m_screen_source == Options_AdjustSettings.ScreenSource.RACE &&
                GSProxy.gameState.GetQuickRace().GetPlayerCount() > 1) // In Quick Race/Local Multiplayer, don't show P2 Controls unless there is a very good reason
            {
                m_sub_screens.Add(new Options_ControllerSettingsHandler(1));
            }
            
            if (is_options)
            {
                if(should_show_input_selection_screen())
                    m_sub_screens.Add(new Options_ControllerMappingHandler());
            }

            if (!hide_harsh_words_of_warning)
            {
                if (should_enable_visual_options())
                {
                    if (PlatformProxy.platformFeatures.GetPlatformType().isPC)
                        m_sub_screens.Add(new Options_VisualSettingsPCHandler());
                    else
                    {
                        if (current_platform_needs_corners())
                        {
                            // Recorded before the Add, so it equals the index the visual tab is
                            // about to take.
                            m_tab_idx_needs_corners = m_sub_screens.Count;
                        }
                        m_sub_screens.Add(new Options_VisualSettingsHandler());
                    }
                }
            }
            
            if (!hide_harsh_words_of_warning)
            {
                m_sub_screens.Add(new Options_SoundSettingsHandler());
            }
            
            if (is_options)
            {
                m_sub_screens.Add(new Options_HeatFormatRulesHandler());
                if (!is_demo_build)
                {
                    // demo build has no legal info at all.
                    m_sub_screens.Add(new Options_LegalHandler());
                }
            }

            yield return m_screen.DoAction("LoadSubScreens", m_sub_screens);

            // The first sub-screen must implement IDifficultyReporter, or m_diff_reporter is null
            // and GetExperience below fails.
            int diff_reporter_index = 0; //Options_TabRoot puts settings screen in index 0 currently

            m_diff_reporter = m_sub_screens[diff_reporter_index] as IDifficultyReporter;
            m_diff_listeners.Clear();
            for(int i=0; i < m_sub_screens.Count; i ++)
            {
                IDifficultyListener listener = m_sub_screens[i] as IDifficultyListener;
                if (listener != null)
                {
                    m_diff_listeners.Add(listener);
                }
            }

            // This baseline lets mach_update detect later experience changes.
            setting_cur = m_diff_reporter.GetExperience();


        }

        protected override void create_tabs()
        {
            m_screen.DoImmediateAction("CreateTabs");
            // mach_update forwards input to sub-screens only after this flag is set.
            m_tabs_were_created = true;
            m_screen.DoImmediateAction("ActivateCurrentSubscreen");
        }

        protected override void mach_init() { }

        protected override System.Collections.IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
        }

        protected override System.Collections.IEnumerator mach_transition_off()
        {
            // The screen fades out before its sub-screens are unloaded.
            m_screen.DoImmediateAction("FadeScreenOut");

            yield return m_screen.DoAction("UnloadScreens");

            yield return base.mach_transition_off();
        }

        protected override System.Collections.IEnumerator mach_update()
        {
            bool should_exit = false;
            m_interruptible = false;
            // m_interruptible becomes true only when the application asks to return and no
            // sub-screen popup is up. While a popup is up, all input goes to the sub-screen.
            while (!should_exit)
            {
                if (ApplicationState.ShouldReturnToScreen() && 
                    !m_screen.GetValue<bool>("SubscreenPopupIsUp"))
                    m_interruptible = true;

                if (m_screen.GetValue<bool>("SubscreenPopupIsUp"))
                {
                    if (m_tabs_were_created)
                    {
                        // The subscreen gets the input.
                        m_screen.DoImmediateAction("UpdateSubScreen", m_input_state);
                    }
                }
                else if (m_input_state.CANCEL_BTN || m_allow_accept_button_to_quit && m_input_state.ACCEPT_BTN)
                {
                    // Because && binds tighter than ||, this branch is entered on CANCEL_BTN, or
                    // on ACCEPT_BTN when accept is allowed. The flag is read before ClearInput
                    // runs and decides between HA_EXIT and HA_BACK_OUT.
                    bool was_accept_button_input = m_allow_accept_button_to_quit && m_input_state.ACCEPT_BTN;
                    ClearInput();
                    if (m_screen.GetValue<bool>("ChangesWereMade"))
                    {
                        // Show "Ignore Changes?" popup.
                        Popups.BasicPopup.BasicPopupHandler popupHandler = new Popups.BasicPopup.BasicPopupHandler(HandlerAction.HA_ACCEPT);
                        yield return MachUIWindowManager.DoScreen(popupHandler);
                        // Accepted saves and exits, Canceled stays on the options screen, and any
                        // other result discards the changes and exits.
                        if (popupHandler.GetReturnValue().Accepted())
                        {
                            // Save changes and exit
                            yield return m_screen.DoAction("SaveChanges", true);
                            should_exit = exit_screen(HandlerAction.HA_CONFIRM, Options_TabRootReturn.ReturnValue.EXIT);
                        }
                        else if (popupHandler.GetReturnValue().Canceled())
                        {
                            // Return to options screen
                            should_exit = false;
                        }
                        else
                        {
                            yield return m_screen.DoAction("CancelChanges", true);
                            should_exit = exit_screen(HandlerAction.HA_CONFIRM, Options_TabRootReturn.ReturnValue.EXIT);
                        }
                    }
                    else
                    {
                        // Back out
                        should_exit = exit_screen(
                            was_accept_button_input ? 
                                HandlerAction.HA_EXIT
                                : HandlerAction.HA_BACK_OUT, 
                            Options_TabRootReturn.ReturnValue.EXIT
                        );
                    }
                }
                else if (m_input_state.RIGHT_BUMPER)
                {
                    m_screen.DoImmediateAction("RightBumper");
                }
                else if (m_input_state.LEFT_BUMPER)
                {
                    m_screen.DoImmediateAction("LeftBumper");
                }
                else if (m_tabs_were_created)
                {
                    m_screen.DoImmediateAction("UpdateSubScreen", m_input_state);

                    // Experience is compared only while the first tab is selected. On a change,
                    // every listener gets the new value, including the reporter itself if it also
                    // listens.
                    int diff_reporter_index = 0; //Options_TabRoot puts settings screen in index 0 currently
                    if (m_screen.GetValue<int>("GetSelectedTab") == diff_reporter_index)
                    {
                        if (setting_cur != m_diff_reporter.GetExperience())
                        {
                            setting_cur = m_diff_reporter.GetExperience();
                            for (int i = 0; i < m_diff_listeners.Count; i ++)
                            {
                                m_diff_listeners[i].UpdateExperience(setting_cur);
                            }
                        }
                    }
                }

                m_screen.DoImmediateAction("UpdateButtonBar");

                // The TurnOnCorners action is sent only when the wanted state differs from the
                // current one, not every frame.
                bool wants_corners = m_screen.GetValue<int>("GetSelectedTab") == m_tab_idx_needs_corners;
                if (wants_corners != m_showing_corners)
                {
                    m_showing_corners = wants_corners;
                    m_screen.DoImmediateAction("TurnOnCorners", m_showing_corners);
                }

                // Waits one frame before handling input again.
                yield return null;
            }
        }

        /// <summary>
        /// Always returns true, so callers can assign the result straight to should_exit.
        /// </summary>
        private bool exit_screen(HandlerAction action_to_exit, Options_TabRootReturn.ReturnValue return_value)
        {
            Options_TabRootReturn ret = new Options_TabRootReturn(action_to_exit);
            ret.selection = return_value;
            SetReturnValue(ret);
            return true;
        }
    }
}
