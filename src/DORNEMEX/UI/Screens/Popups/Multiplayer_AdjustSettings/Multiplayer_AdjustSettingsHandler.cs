/*
 * Runs the lobby settings popup over Multiplayer_AdjustSettings. It fills the screen with the
 * starting settings it was built with and reapplies the rules on which options may change after
 * every edit. On cancel with edits, it asks through a BasicPopup whether to keep them. The update
 * loop polls one input per frame, and after each frame it checks the network connection, leaving
 * if there is none or if it is time to go to the track. Every read and write of settings goes
 * through named screen messages keyed by Multiplayer_AdjustSettingsConstants. The caller gets
 * HA_CONFIRM with the edited settings, or a fallback result carrying the starting settings.
 */
namespace DORNEMEX.UI.Screens.Popups.Multiplayer_AdjustSettings
{
    using DORNEMEX.UI.MachUI;
    using System.Collections;
    using UnityEngine;
    
    public class Multiplayer_AdjustSettingsReturn : HandlerReturn
    {
        /// <summary>
        /// Set to true only with the HA_CONFIRM result.
        /// </summary>
        public bool accept;
        public TrackSettingsConfig.WearFactorType lobbyWear;
        public TrackSettingsConfig.RaceLengthType lobbyLength;
        public TrackSettingsConfig.FlagSettingsType lobbyFlag;
        public TrackSettingsConfig.DamageSettings lobbyDamage;
        public bool lobbyStage;

        public Multiplayer_AdjustSettingsReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    public class Multiplayer_AdjustSettingsHandler : AMachScreenHandler<Multiplayer_AdjustSettingsReturn>
    {
        /// <summary>
        /// The settings the popup opened with. They fill the screen, serve as the reset target for
        /// ALT2, are the baseline for change detection and form the fallback return value.
        /// </summary>
        private PartialTrackSettings m_starting_settings;
        /// <summary>
        /// Set by cancel handling, by confirmation or by run_update; the update loop reads it.
        /// </summary>
        private bool m_should_exit;

        protected override bool m_uses_screen_history_system { get { return false; } }

        public Multiplayer_AdjustSettingsHandler(HandlerAction action_to_enter,
            TrackSettingsConfig.RaceLengthType length,
            TrackSettingsConfig.WearFactorType wear,
            TrackSettingsConfig.FlagSettingsType flags,
            bool stages,
            TrackSettingsConfig.DamageSettings damage)
            : base(typeof(Multiplayer_AdjustSettings).ToString(), action_to_enter)
        {
            // m_starting_settings is a struct field, so its members can be assigned directly on
            // its default value.
            m_starting_settings.length = length;
            m_starting_settings.wear = wear;
            m_starting_settings.flag = flags;
            m_starting_settings.stage = stages;
            this.m_starting_settings.damage = damage;
        }

        protected override IEnumerator mach_transition_on()
        {
            // The screen is filled and the option rules are applied before the base transition
            // shows it, so it appears already adjusted.
            this.m_screen.DoImmediateAction<string>("SetTitle", "ADJUST SETTINGS");
            this.m_screen.DoImmediateAction<PartialTrackSettings>("InitializeButtons", this.m_starting_settings);
            this.run_tests_and_adjustments();
            yield return base.mach_transition_on();
            // This fallback result carries the unchanged starting settings under HA_ERROR. It
            // stays in place on every exit that does not set its own result: cancel with no
            // changes, the popup's third outcome, or the connection checks.
            this.SetReturnValue(new Multiplayer_AdjustSettingsReturn(HandlerAction.HA_ERROR) 
                    { 
                        lobbyLength = this.m_starting_settings.length
                        , lobbyWear = this.m_starting_settings.wear
                        , lobbyFlag = this.m_starting_settings.flag
                        , lobbyStage = this.m_starting_settings.stage
                        , lobbyDamage = this.m_starting_settings.damage
                    });
        }

        protected override IEnumerator mach_update()
        {
            while (!this.m_should_exit)
            {
                if (this.m_input_state.CANCEL_BTN)
                {
                    // With nothing changed, cancel leaves at once and the fallback result stands.
                    if (were_changes_made())
                    {
                        // The menu is hidden before the popup opens; this also clears the screen's
                        // flag, so its own off transition is skipped later.
                        yield return this.m_screen.DoAction("HideMenu");
                        DORNEMEX.UI.Screens.Popups.BasicPopup.BasicPopupHandler popupHandler = new DORNEMEX.UI.Screens.Popups.BasicPopup.BasicPopupHandler(HandlerAction.HA_ACCEPT);
                        yield return MachUIWindowManager.DoScreen(popupHandler, null);
                        // Accepting keeps the edits: the current values are read back from the
                        // screen and returned with HA_CONFIRM.
                        if (popupHandler.GetReturnValue().Accepted())
                        {
                            m_screen.SetSkipTransitionOff(true);
                            PartialTrackSettings settings = new PartialTrackSettings();
                            settings.length = this.m_screen.GetValue<string, TrackSettingsConfig.RaceLengthType>("GetRacePayloadById", Multiplayer_AdjustSettingsConstants.RACE_LENGTH_ID);
                            settings.wear = this.m_screen.GetValue<string, TrackSettingsConfig.WearFactorType>("GetWearPayloadById", Multiplayer_AdjustSettingsConstants.TIRE_WEAR_ID);
                            // The screen stores flags only as a bool, so the result is always
                            // ALL_FLAGS or NO_FLAGS.
                            settings.flag = this.m_screen.GetValue<string, bool>("GetBoolPayloadById", Multiplayer_AdjustSettingsConstants.FLAGS_ID) ? TrackSettingsConfig.FlagSettingsType.ALL_FLAGS : TrackSettingsConfig.FlagSettingsType.NO_FLAGS;
                            settings.stage = this.m_screen.GetValue<string, bool>("GetBoolPayloadById", Multiplayer_AdjustSettingsConstants.STAGES_ID);
                            bool is_damage = this.m_screen.GetValue<string, bool>("GetBoolPayloadById", Multiplayer_AdjustSettingsConstants.DAMAGE_ID);
                            // Enabled damage maps to MultiplayerUtil.MP_DAMAGE_MODE, and disabled
                            // damage to NO_DAMAGE.
                            settings.damage = is_damage ? DORNEMEX.Utility.MultiplayerUtil.MP_DAMAGE_MODE : TrackSettingsConfig.DamageSettings.NO_DAMAGE;
                            this.SetReturnValue(new Multiplayer_AdjustSettingsReturn(HandlerAction.HA_CONFIRM) 
                                { 
                                    accept = true
                                    , lobbyLength = settings.length
                                    , lobbyWear = settings.wear
                                    , lobbyFlag = settings.flag
                                    , lobbyStage = settings.stage
                                    , lobbyDamage = settings.damage
                                });
                            m_should_exit = true;
                        }
                        else if (popupHandler.GetReturnValue().Canceled())
                        {
                            // Canceling the popup shows the menu again and returns to editing.
                            yield return this.m_screen.DoAction("ShowMenu");
                        }
                        else
                        {
                            // Any other popup result closes the settings without setting a new
                            // return value, so the fallback stands.
                            m_screen.SetSkipTransitionOff(true);
                            m_should_exit = true;
                        }
                    }
                    else
                    {
                        m_should_exit = true;
                    }
                }
                else if(this.m_input_state.ALT2_BTN)
                {
                    // ALT2 resets every option to the starting settings, then reapplies the option
                    // rules, because the reset can bring back values that the rules override.
                    set_defaults();
                    this.run_tests_and_adjustments();
                }
                else if (m_input_state.UP)
                {
                    m_screen.DoImmediateAction("SelectUp");
                }
                else if (m_input_state.DOWN)
                {
                    m_screen.DoImmediateAction("SelectDown");
                }
                else if (m_input_state.RIGHT)
                {
                    // A left or right step can change the race length, which decides whether flags
                    // are allowed, so the rules rerun after each step.
                    yield return m_screen.DoAction("SelectRight");
                    this.run_tests_and_adjustments();
                }
                else if (m_input_state.LEFT)
                {
                    yield return m_screen.DoAction("SelectLeft");
                    this.run_tests_and_adjustments();
                }
                yield return null;
                // The connection check runs after every frame, including frames where an exit has
                // already been set.
                this.run_update();
            }
        }

        void run_update()
        {
            DORNEMEX.GameState.INetGameConnection connection = get_connection();
            // With no net game model or no connection, the popup closes.
            if (connection == null)
            {
                m_should_exit = true;
                return;
            }

            if (connection.IsTimeToGoToTrack()) //if this is true, then the user went to the race track and we need to exit
            {
                m_should_exit = true;
            }
        }

        public override Multiplayer_AdjustSettingsReturn GetExitValue()
        {
            return new Multiplayer_AdjustSettingsReturn(HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// Applies the option rules. Each time it runs, tire wear is forced to WEAR_1X and stages
        /// to off, and both are disabled and hidden. Flags stay allowed only when the race length,
        /// compared by RaceLengthType order, is at least GetMinimumRaceLengthThatAllowsFlags; below
        /// that, flags are forced off and disabled. Damage is left untouched.
        /// </summary>
        void run_tests_and_adjustments()
        {
            TrackSettingsConfig.RaceLengthType lengthType = this.m_screen.GetValue<string, TrackSettingsConfig.RaceLengthType>("GetRacePayloadById", Multiplayer_AdjustSettingsConstants.RACE_LENGTH_ID);
            //set enabled/disabled
            m_screen.DoImmediateAction<TrackSettingsConfig.WearFactorType>("SetTireWear", TrackSettingsConfig.WearFactorType.WEAR_1X);
            m_screen.DoImmediateAction<string>("SetOptionAsDisabled", Multiplayer_AdjustSettingsConstants.TIRE_WEAR_ID);
            m_screen.DoImmediateAction<bool>("SetStageOption", false);
            m_screen.DoImmediateAction<string>("SetOptionAsDisabled", Multiplayer_AdjustSettingsConstants.STAGES_ID);
            m_screen.DoImmediateAction<string>("SetOptionAsHidden", Multiplayer_AdjustSettingsConstants.TIRE_WEAR_ID);
            m_screen.DoImmediateAction<string>("SetOptionAsHidden", Multiplayer_AdjustSettingsConstants.STAGES_ID);
            if (lengthType < TrackSettingsConfig.GetMinimumRaceLengthThatAllowsFlags())
            {
                this.m_screen.DoImmediateAction<bool>("SetFlagOption", false);
                this.m_screen.DoImmediateAction<string>("SetOptionAsDisabled", Multiplayer_AdjustSettingsConstants.FLAGS_ID);
            }
            else
            {
                this.m_screen.DoImmediateAction<string>("SetOptionAsEnabled", Multiplayer_AdjustSettingsConstants.FLAGS_ID);
            }
        }

        void set_defaults()
        {
            this.m_screen.DoImmediateAction<TrackSettingsConfig.RaceLengthType>("SetRaceLength", this.m_starting_settings.length);
            this.m_screen.DoImmediateAction<TrackSettingsConfig.WearFactorType>("SetTireWear", this.m_starting_settings.wear);
            this.m_screen.DoImmediateAction<bool>("SetFlagOption", this.m_starting_settings.flag != TrackSettingsConfig.FlagSettingsType.NO_FLAGS);
            this.m_screen.DoImmediateAction<bool>("SetStageOption", this.m_starting_settings.stage);
            this.m_screen.DoImmediateAction<bool>("SetDamageOption", DORNEMEX.Utility.MultiplayerUtil.IsDamageEnabled(this.m_starting_settings.damage));
        }

        /// <summary>
        /// Compares each option on screen with the starting settings; flags and damage are compared
        /// as on or off, because the screen stores only that. The ORs short-circuit, so once one
        /// difference is found the later options are not queried.
        /// </summary>
        bool were_changes_made()
        {
            bool result = false;
            result = (result || this.m_screen.GetValue<string, TrackSettingsConfig.RaceLengthType>("GetRacePayloadById", Multiplayer_AdjustSettingsConstants.RACE_LENGTH_ID) != m_starting_settings.length);
            result = (result || this.m_screen.GetValue<string, TrackSettingsConfig.WearFactorType>("GetWearPayloadById", Multiplayer_AdjustSettingsConstants.TIRE_WEAR_ID) != m_starting_settings.wear);
            result = (result || this.m_screen.GetValue<string, bool>("GetBoolPayloadById", Multiplayer_AdjustSettingsConstants.FLAGS_ID) != (this.m_starting_settings.flag != TrackSettingsConfig.FlagSettingsType.NO_FLAGS));
            result = (result || this.m_screen.GetValue<string, bool>("GetBoolPayloadById", Multiplayer_AdjustSettingsConstants.STAGES_ID) != m_starting_settings.stage);
            result = (result || this.m_screen.GetValue<string, bool>("GetBoolPayloadById", Multiplayer_AdjustSettingsConstants.DAMAGE_ID) != DORNEMEX.Utility.MultiplayerUtil.IsDamageEnabled(this.m_starting_settings.damage));
            return result;
        }

        static DORNEMEX.GameState.INetGameConnection get_connection()
        {
            // Returns null when there is no net game model, which run_update treats the same as a
            // missing connection.
            DORNEMEX.GameState.INetGameModel netGameModel = DORNEMEX.GameState.GSProxy.gameState.GetNetGameModel();
            if (netGameModel == null)
            {
                return null;
            }
            return netGameModel.Connection();
        }
    }
}
