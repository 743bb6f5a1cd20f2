// auto-generated boilerplate code by the Mach UI state editor

using System;
using UnityEngine;
using System.Collections.Generic;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.GameState;

namespace DORNEMEX.UI.Screens.Options_AdjustSettings
{
    /// <summary>
    /// the return class defines the data returned from running the state machine.
    /// By default, there is just a HandlerAction element, but you can edit the
    /// boilerplate to add more outputs
    /// </summary>
    public class Options_AdjustSettingsReturn : HandlerReturn
    {
        /// <summary>
        /// constructor for the Options_AdjustSettings mach compound return type
        /// </summary>
        /// <param name="action_to_exit">The UI action that tells why the mach ended</param>
        public Options_AdjustSettingsReturn(
            HandlerAction action_to_exit
            ) : base(action_to_exit)
        {
            ;
        }

        public bool proceed = true;
        public LeagueId careerStartLeague = LeagueId.Invalid;
    }

    internal class GameSettings
    {
        public DORNEMEX.GameState.Settings.Experience experience;
        public DORNEMEX.GameState.Settings.PQRSetting racePQR;
        public DORNEMEX.GameState.Settings.PQRSetting championshipPQR;
        public DORNEMEX.GameState.Settings.PQRSetting careerPQR;
        public DORNEMEX.GameState.Settings.CarHatSetting carHats;
        public bool automaticTransmission;
        public PhysType.ABSBraking absBraking;
        public int customAI;
        public TrackSettingsConfig.DamageSettings damage;
        public TrackSettingsConfig.RaceLengthType raceLength;
        public TrackSettingsConfig.WearFactorType wearFactor;
        public PhysType.PlayerTireWear playerTireWear;
        public PhysType.PlayerTireWearGripFalloff playerGrip;
        public TrackSettingsConfig.FlagSettingsType flagSettings;
        public TrackSettingsConfig.EnableStagesType stages;
        public TrackSettingsConfig.AIFactorType aiFactor;
        public float shakeAmt;

        public static bool Equals(GameSettings a, GameSettings b)
        {
            return a.experience == b.experience &&
            a.automaticTransmission == b.automaticTransmission &&
            a.absBraking == b.absBraking &&
            a.racePQR == b.racePQR &&
            a.championshipPQR == b.championshipPQR &&
            a.careerPQR == b.careerPQR &&
            a.carHats == b.carHats &&
            a.customAI == b.customAI &&
            a.damage == b.damage &&
            a.raceLength == b.raceLength &&
            a.wearFactor == b.wearFactor &&
            a.playerTireWear == b.playerTireWear &&
            a.playerGrip == b.playerGrip &&
            a.flagSettings == b.flagSettings &&
            a.stages == b.stages &&
            a.aiFactor == b.aiFactor &&
            a.shakeAmt == b.shakeAmt;
        }

        public static string DetermineAppropriateSession(
        DORNEMEX.GameState.Settings.PQRSetting setting)
        {
            switch (setting)
            {
                case 
                DORNEMEX.GameState.Settings.PQRSetting.PRACTICE_QUICK_QUALIFY:
                case 
                DORNEMEX.GameState.Settings.PQRSetting.QUICK_QUALIFY:
                case 
                DORNEMEX.GameState.Settings.PQRSetting.RACE_ONLY:
                    return setting.ToString();

                case
                DORNEMEX.GameState.Settings.PQRSetting.PRACTICE_QUALIFY:
                    return setting.ToString();

                case 
                DORNEMEX.GameState.Settings.PQRSetting.QUALIFY:
                    return setting.ToString();
            }

            return null;
        }
    }

    public class Options_AdjustSettingsHandler : AMachScreenHandler<Options_AdjustSettingsReturn>,
    IDifficultyReporter, IDifficultyListener
    {
        private readonly ScreenSource m_source;
        private readonly bool m_is_popup;
        private readonly SettingsScreenContext m_screen_context;


        private static GameSettings get_gamesettings_from_settings(
            GameState.Settings.Data sd,
            GameState.Settings.PerPlayerSettings ppsd,
            GameState.TrackSettings.Data tsd)
        {
            return new GameSettings
            {
                experience = sd.experience,
                racePQR = sd.racePracticeQualify,
                championshipPQR = sd.championshipPracticeQualify,
                careerPQR = sd.careerPracticeQualify,
                carHats = sd.carHats,
                automaticTransmission = ppsd.automaticTransmission,
                absBraking = ppsd.absBraking,
                damage = tsd.damage,
                customAI = tsd.custom_ai,
                raceLength = tsd.raceLength,
                wearFactor = tsd.wearFactor,
                playerTireWear = tsd.playerTireWear,
                playerGrip = tsd.playerTireWearGripFalloff,
                flagSettings = tsd.flag,
                stages = tsd.enableStages,
                aiFactor = tsd.aiFactor,
                shakeAmt = sd.shakeAmt
            };
        }

        private static GameSettings get_gamesettings_from_saved_settings()
        {
            var sd = GSProxy.playerState.GetSettingsData();
            var ppsd = GSProxy.playerState.GetPerPlayerSettingsData(0);
            var tsd = GSProxy.gameState.GetTrackSettingsData();

            return get_gamesettings_from_settings(sd, ppsd, tsd);
        }

        private GameSettings get_gamesettings_from_screen()
        {
            return m_screen.GetValue<GameSettings>("GetGameSettings");
        }

        private static void apply_gamesettings(GameSettings gs)
        {
            var sd = GSProxy.playerState.GetSettingsData();
            var ppsd = GSProxy.playerState.GetPerPlayerSettingsData(0);
            var tsd = GSProxy.gameState.GetTrackSettingsData();

            sd.experience = gs.experience;
            sd.racePracticeQualify = gs.racePQR;
            sd.championshipPracticeQualify = gs.championshipPQR;
            sd.careerPracticeQualify = gs.careerPQR;
            sd.carHats = gs.carHats;
            ppsd.automaticTransmission = gs.automaticTransmission;
            ppsd.absBraking = gs.absBraking;
            tsd.damage = gs.damage;
            tsd.custom_ai = gs.customAI;
            tsd.raceLength = gs.raceLength;
            tsd.wearFactor = gs.wearFactor;
            tsd.playerTireWear = gs.playerTireWear;
            tsd.playerTireWearGripFalloff = gs.playerGrip;
            tsd.flag = gs.flagSettings;
            tsd.enableStages = gs.stages;
            tsd.aiFactor = gs.aiFactor;
            sd.shakeAmt = gs.shakeAmt;
        }


        protected override void mach_init()
        {
            base.mach_init();

            m_screen.DoImmediateAction("SetScreenContext", m_screen_context);

            var button_init_settings = new 
            ButtonInitializationSettings(
                GSProxy.gameState.GetGameStatePolicy().shouldAllowStageQualifying,
                m_source == ScreenSource.INTRO);


            m_screen.DoImmediateAction("InitializeButtons", button_init_settings);


            m_screen.DoImmediateAction("ShowAcceptButton", false);
            switch (m_source)
            {
                case ScreenSource.INTRO:
                    m_screen.DoImmediateAction("ShowAcceptButton", true);
                    m_screen.DoImmediateAction("ShowBackButton", true);
                    m_screen.DoImmediateAction("SetTitle", "RACE SETTINGS");
                    m_screen.DoImmediateAction("RemovePresets");
                    break;

                case ScreenSource.OPTIONS:
                    m_screen.DoImmediateAction("SetTitle", "QUICK RACE SETTINGS");
                    break;

                case ScreenSource.RACE:
                    var race = "QUICK RACE SETTINGS";
                    m_screen.DoImmediateAction("SetTitle", race);
                    break;

                case ScreenSource.CHAMPIONSHIP:
                    m_screen.DoImmediateAction("SetTitle", "CHAMPIONSHIP SETTINGS");
                    break;

                case ScreenSource.CAREER:
                    m_screen.DoImmediateAction("SetTitle", "CAREER SETTINGS");
                    break;

                case ScreenSource.CAREER_INTRO:
                    m_screen.DoImmediateAction("SetTitle", "CAREER SETTINGS");
                    m_screen.DoImmediateAction("RemovePresets");
                    break;
            }



            m_screen.DoImmediateAction("SetGameSettings", get_gamesettings_from_saved_settings());

            // run our tests and adjustments
            run_tests_and_adjustments();

        }


        protected override System.Collections.IEnumerator mach_transition_on()
        {
#if UNITY_EDITOR
            Debug.Log(@"Entering mach_transition_on");
#endif

            yield return base.mach_transition_on();

#if UNITY_EDITOR
            Debug.Log(@"Exiting mach_transition_on");
#endif
        }

        /// <summary>
        /// converts the experience return value from the difficulty popup into the dornemex experience enum
        /// </summary>
        /// <param name="ret_val"></param>
        /// <returns></returns>
        private DORNEMEX.GameState.Settings.Experience convert_diff_popup_return_to_enum(Options_DifficultySelection.Options_DifficultySelectionReturn.ReturnValue ret_val)
        {
            switch (ret_val)
            {
                case Options_DifficultySelection.Options_DifficultySelectionReturn.ReturnValue.CASUAL:
                    
                    return DORNEMEX.GameState.Settings.Experience.Casual;
                case Options_DifficultySelection.Options_DifficultySelectionReturn.ReturnValue.NORMAL:
                    
                    return DORNEMEX.GameState.Settings.Experience.Normal;
                case Options_DifficultySelection.Options_DifficultySelectionReturn.ReturnValue.HARD:
                    
                    return DORNEMEX.GameState.Settings.Experience.Skilled;
                case Options_DifficultySelection.Options_DifficultySelectionReturn.ReturnValue.EXPERT:
                    
                    return DORNEMEX.GameState.Settings.Experience.Expert;
                case Options_DifficultySelection.Options_DifficultySelectionReturn.ReturnValue.ADVANCED:
                    
                    return DORNEMEX.GameState.Settings.Experience.Advanced;
            }
            
            return DORNEMEX.GameState.Settings.Experience.Advanced;
        }


        protected override System.Collections.IEnumerator mach_update()
        {
#if UNITY_EDITOR
            Debug.Log(@"Entering mach_update");
#endif

            bool exit = false;
            while (!exit)
            {
                if (m_input_state.ACCEPT_BTN)
                {
                    if (m_source == ScreenSource.INTRO || m_source == ScreenSource.CAREER_INTRO)
                    {
                        Options_AdjustSettingsReturn retVal = new Options_AdjustSettingsReturn(HandlerAction.HA_ACCEPT);
                        retVal.proceed = false; // set this to false so we don't procede right away.
                        if (changes_were_made())
                        {
                            var popup_title = m_source == ScreenSource.CAREER_INTRO ? "START CAREER" : "SAVE CHANGES";
                            var popup_message = m_source == ScreenSource.CAREER_INTRO ? "Would you like to save your changes and start career?" : "Would you like to save your changes?";

                            var popup_handler = new Popups.BasicPopup.BasicPopupHandler(
                                HandlerAction.HA_ACCEPT, popup_title, popup_message, "Save and Continue", "Cancel", true
                                );

                            yield return MachUIWindowManager.DoScreen(popup_handler);

                            retVal.proceed = popup_handler.GetReturnValue().Accepted();

                            // if we have chosen to save the changes, then save and procede
                            if (retVal.proceed)
                            {
                                yield return save_changes(true);
                                retVal.proceed = true;
                                exit = true;
                            }
                        }
                        else
                        {
                            retVal.proceed = true;
                            exit = true;
                        }


                        SetReturnValue(retVal);
                    }
                    else
                    {
                        if (is_on_preset_selection())
                        {
                            var preset_handler = new Options_DifficultySelection.Options_DifficultySelectionHandler(
                                HandlerAction.HA_ACCEPT, GetExperience()
                            );

                            yield return MachUIWindowManager.DoScreen(preset_handler);
                            
                            var result = preset_handler.GetReturnValue();

                            if (result.selection != Options_DifficultySelection.Options_DifficultySelectionReturn.ReturnValue.EXIT)
                            {
                                // convert the select result to the appropriate setting
                                set_defaults(convert_diff_popup_return_to_enum(result.selection));
                                run_tests_and_adjustments();
                            }
                        }
                        else
                        {
                            yield return null;
                        }
                    }
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    if (m_source == ScreenSource.INTRO || m_source == ScreenSource.CAREER_INTRO)
                    {
                        Options_AdjustSettingsReturn retVal = new Options_AdjustSettingsReturn(HandlerAction.HA_BACK);
                        retVal.proceed = false; // set this to false so we don't procede right away.

                        if (m_source != ScreenSource.CAREER_INTRO && changes_were_made())
                        {
                            var popup_title = m_source == ScreenSource.CAREER_INTRO ? "START CAREER" : "SAVE CHANGES";
                            var popup_message = m_source == ScreenSource.CAREER_INTRO ? "Would you like to save your changes and start career?" : "Would you like to save your changes?";

                            var popup_handler = new Popups.BasicPopup.BasicPopupHandler(
                                HandlerAction.HA_ACCEPT, popup_title, popup_message, "Save and Continue", "Exit without saving", true
                                );

                            yield return MachUIWindowManager.DoScreen(popup_handler);

                            retVal.proceed = popup_handler.GetReturnValue().Accepted();

                            // if we have chosen to save the changes, then save and procede
                            if (retVal.proceed)
                            {
                                yield return save_changes(true);
                            }
                        }

                        SetReturnValue(retVal);
                        exit = true;
                    }
                    else
                    {
                        ClearInput();

                        if (changes_were_made())
                        {
                            if (m_source != ScreenSource.OPTIONS)
                            {
                                yield return m_screen.DoAction("HideMenu");
                            }

                            var popup_handler = new Popups.BasicPopup.BasicPopupHandler(
                                HandlerAction.HA_ACCEPT);

                            yield return MachUIWindowManager.DoScreen(popup_handler);

                            if (popup_handler.GetReturnValue().Accepted())
                            {
                                yield return save_changes(true);
                                SetReturnValue(new Options_AdjustSettingsReturn(HandlerAction.HA_CONFIRM));
                                exit = true;
                            }
                            else if (popup_handler.GetReturnValue().Canceled())
                            {
                                exit = false;
                                yield return m_screen.DoAction("ShowMenu");
                            }
                            else
                            {
                                SetReturnValue(new Options_AdjustSettingsReturn(HandlerAction.HA_CONFIRM));
                                exit = true;
                            }
                        }
                        else
                        {
                            SetReturnValue(new Options_AdjustSettingsReturn(HandlerAction.HA_BACK));
                            exit = true;
                        }
                    }
                }
                else if (m_input_state.ALT2_BTN)
                {
                    // reset the settings to the defaults of the selected difficulty preset
                    play_sound(HandlerAction.HA_OPTION);
                    var exp = m_screen.GetValue<DORNEMEX.GameState.Settings.Experience>("GetDifficultyPreset");
                    set_defaults(exp);
                    run_tests_and_adjustments();
                    yield return null;
                }
                else if (m_input_state.UP)
                {
                    m_screen.DoImmediateAction("SelectUp");
                    yield return null;
                }
                else if (m_input_state.DOWN)
                {
                    m_screen.DoImmediateAction("SelectDown");
                    yield return null;
                }
                else if (m_input_state.RIGHT)
                {
                    if (!is_on_preset_selection())
                    {
                        yield return m_screen.DoAction("SelectRight");
                    }
                    else
                    {
                        // do this just to end this input loop
                        yield return null;
                    }

                    run_tests_and_adjustments();
                }
                else if (m_input_state.LEFT)
                {
                    if (!is_on_preset_selection())
                    {
                        yield return m_screen.DoAction("SelectLeft");
                    }
                    else
                    {
                        // do this just to end this input loop
                        yield return null;
                    }
                    run_tests_and_adjustments();
                }
                else
                {
                    yield return null;
                }
            }

#if UNITY_EDITOR
            Debug.Log(@"Exiting mach_update");
#endif
        }

        bool is_on_preset_selection()
        {
            return m_screen.GetValue<string>("CurrentSelection") == "Difficulty Preset";
        }
        
        protected override System.Collections.IEnumerator mach_transition_off()
        {
#if UNITY_EDITOR
            Debug.Log(@"Entering mach_transition_off");
#endif
            if (m_source == ScreenSource.INTRO ||
            m_source == ScreenSource.OPTIONS)
            {
                DORNEMEX.GameState.GSProxy.SetCurrentGameMode(
                    DORNEMEX.GameState.GSProxy.GameMode.MAIN_MENU);
            }

            yield return base.mach_transition_off();

#if UNITY_EDITOR
            Debug.Log(@"Exiting mach_transition_off");
#endif
        }

        protected override System.Collections.IEnumerator save_changes(bool save)
        {
            // NOTE, THIS FUNCTION MUST BE CALLED BEFORE GOING OFF-SCREEN

#if UNITY_EDITOR
            Debug.Log(@"Starting save_changes");
#endif

            var gs = m_screen.GetValue<GameSettings>("GetGameSettings");

            if (m_source == ScreenSource.INTRO)
            {
                yield return set_settings_for_all_modes(gs);
            }
            else
            {
                yield return set_settings(gs, save);
            }
        }

        protected override System.Collections.IEnumerator cancel_changes(bool save)
        {
#if UNITY_EDITOR
            Debug.Log(@"Starting cancel_changes");
#endif

            
            yield break;
        }

        protected override string get_tab_name()
        {
            // overrride this if you want the UI library to handle fades and sounds for you
            return "Gameplay"; // "car" or "race" or "video" or "audio"
        }

        protected override Nullable<bool> override_as_popup()
        {
            return m_is_popup;
        }



        /// <summary>
        /// this is the constructor 
        /// </summary>
        public Options_AdjustSettingsHandler(ScreenSource source, bool is_popup, SettingsScreenContext screen_context,
        HandlerAction action_to_enter)
        : base(typeof(Options_AdjustSettings).ToString(), action_to_enter)
        {
            m_source = source;
            if (m_source == ScreenSource.INTRO ||
            m_source == ScreenSource.OPTIONS)
            {
                DORNEMEX.GameState.GSProxy.SetCurrentGameMode(
                    DORNEMEX.GameState.GSProxy.GameMode.QUICK_RACE);
            }

            m_is_popup = is_popup;
            m_screen_context = screen_context;
        }

        /// <summary>
        /// in the Options_AdjustSettings screen, the GetExitValue should be overriden
        /// to produce an HandlerAction.HA_EXIT return value. 
        /// </summary>
        public override Options_AdjustSettingsReturn GetExitValue()
        {
            // override this to return a handler action of HA_EXIT
            // assuming this screen can have an exit transition
            return new Options_AdjustSettingsReturn(HandlerAction.HA_EXIT);
        }

        // private methods/values after this point:
        private void run_tests_and_adjustments()
        {
            test_and_adjust_custom();
            test_and_adjust_length_dependents();
        }

        /// <summary>
        /// If AI difficulty is set to CUSTOM, make sure the custom setting is visible, otherwise hide it
        /// </summary>
        private void test_and_adjust_custom()
        {
            // check the enabled state of the custom ai setting and the currently selected ai factor

            var curr_fac = TrackSettingsConfig.AIFactorType.NORMAL;
            var is_custom = m_source != ScreenSource.CAREER && m_source != ScreenSource.CAREER_INTRO;
            if (is_custom)
                curr_fac = m_screen.GetValue<string, TrackSettingsConfig.AIFactorType>("GetAIFactor", Options_AdjustSettingsConstants.AI_FACTOR_ID);


            if (is_custom && curr_fac == TrackSettingsConfig.AIFactorType.CUSTOM)
            {
                if (!m_screen.GetValue<string, bool>("IsOptionSelectable", Options_AdjustSettingsConstants.AI_CUSTOM_ID))
                {
                    m_screen.DoImmediateAction("SetOptionAsVisible", Options_AdjustSettingsConstants.AI_CUSTOM_ID);
                }
            }
            else
            {
                if (m_screen.GetValue<string, bool>("IsOptionSelectable", Options_AdjustSettingsConstants.AI_CUSTOM_ID))
                {
                    m_screen.DoImmediateAction("SetOptionAsHidden", Options_AdjustSettingsConstants.AI_CUSTOM_ID);
                }
            }
        }



        /// <summary>
        /// some settings have requirements based on minimum race length
        /// </summary>
        private void test_and_adjust_length_dependents()
        {
            var comparison_val = TrackSettingsConfig.GetMinimumRaceLengthThatAllowsFlags();
            if (m_screen.GetValue<string, TrackSettingsConfig.RaceLengthType>("GetRacePayloadById", Options_AdjustSettingsConstants.RACE_LENGTH_ID) <
            comparison_val)
            {
                m_screen.DoImmediateAction("SetFlags", TrackSettingsConfig.FlagSettingsType.NO_FLAGS);
                m_screen.DoImmediateAction("SetOptionAsDisabled", Options_AdjustSettingsConstants.FLAG_ID);
            }

            else
            {
                m_screen.DoImmediateAction("SetOptionAsEnabled", Options_AdjustSettingsConstants.FLAG_ID);
            }



            m_screen.DoImmediateAction("SetOptionAsHidden", Options_AdjustSettingsConstants.PLAYER_WEAR_ID);
            m_screen.DoImmediateAction("SetOptionAsHidden", Options_AdjustSettingsConstants.PLAYER_GRIP_ID);
             
            m_screen.DoImmediateAction("SetOptionAsHidden", Options_AdjustSettingsConstants.ENABLE_STAGES_ID);
            m_screen.DoImmediateAction("SetOptionAsHidden", Options_AdjustSettingsConstants.RACE_MODE_ID);
            m_screen.DoImmediateAction("SetOptionAsHidden", Options_AdjustSettingsConstants.CHAMPIONSHIP_MODE_ID);
            m_screen.DoImmediateAction("SetOptionAsHidden", Options_AdjustSettingsConstants.CAREER_MODE_ID);
            m_screen.DoImmediateAction("SetOptionAsHidden", Options_AdjustSettingsConstants.TIRE_WEAR_ID);
            
            
            m_screen.DoImmediateAction("UpdateScrollWindow");
        }

        private void set_defaults(DORNEMEX.GameState.Settings.Experience exp)
        {
            var tsd = TrackSettingsDefaults.MakeDefaults(exp);
            var sd = GameState.Settings.Defaults.MakeDefaults(exp);
            var ppsd = sd.perPlayerSettings[0];

            var gs = get_gamesettings_from_settings(sd, ppsd, tsd);

            m_screen.DoImmediateAction("SetGameSettings", gs);
        }

        protected override bool changes_were_made()
        {
            var st = get_gamesettings_from_saved_settings();
            var sc = get_gamesettings_from_screen();

            return !GameSettings.Equals(st, sc);
        }

        private System.Collections.IEnumerator set_settings_for_all_modes(GameSettings gs)
        {
            GSProxy.SetCurrentGameMode(GSProxy.GameMode.QUICK_RACE);
            yield return set_settings(gs, false);
            GSProxy.SetCurrentGameMode(GSProxy.GameMode.CHAMPIONSHIP);
            yield return set_settings(gs, false);
            GSProxy.SetCurrentGameMode(GSProxy.GameMode.CAREER);
            yield return set_settings(gs, false);

            yield return MemCardSystem.Save();
        }

        private System.Collections.IEnumerator set_settings(GameSettings gs, bool do_save)
        {
            // NOTE: THIS IS FOR THE CURRENT GAME MODE ONLY

            if (GSProxy.IsCareerMode())
            {
                // do something to constrain the game settings to the career rules...

                // custom AI settings are override internally based on our AIFactorType so that 
                // custom AI only affects Quick Race and Championship modes.
                if (gs.raceLength < TrackSettingsConfig.RaceLengthType.LENGTH_2)
                {
                    gs.raceLength = TrackSettingsConfig.RaceLengthType.LENGTH_2;
                }

                if (gs.aiFactor == TrackSettingsConfig.AIFactorType.CUSTOM)
                {
                    if (gs.customAI >= 105)
                    {
                        gs.aiFactor = TrackSettingsConfig.AIFactorType.LEGEND;
                    }
                    else if (gs.customAI >= 100)
                    {
                        gs.aiFactor = TrackSettingsConfig.AIFactorType.EXPERT;
                    }
                    else if (gs.customAI >= 95)
                    {
                        gs.aiFactor = TrackSettingsConfig.AIFactorType.HARD;
                    }
                    else if (gs.customAI >= 90)
                    {
                        gs.aiFactor = TrackSettingsConfig.AIFactorType.NORMAL;
                    }
                    else
                    {
                        gs.aiFactor = TrackSettingsConfig.AIFactorType.EASY;
                    }
                }
            }

            apply_gamesettings(gs);

            if (do_save)
            {
                yield return MemCardSystem.Save();
            }

        }

        public DORNEMEX.GameState.Settings.Experience GetExperience()
        {
            return m_screen.GetValue<DORNEMEX.GameState.Settings.Experience>(
                "GetDifficultyPreset");
        }

        void IDifficultyListener.UpdateExperience(DORNEMEX.GameState.Settings.Experience exp)
        {
            set_defaults(exp);
        }
    }



    internal class Options_AdjustSettingsConstants
    {
        public static int[] AI_CUSTOM_PAYLOADS = new int[]
        {
            85, 86, 87, 88, 89, 90, 91, 92, 93, 94, 95, 96, 97, 98, 99, 100,
            101, 102, 103, 104, 105
        };

        public static string[] PHYSICS_LABELS = new string[]
        {"Disabled","Enabled"};

        public static string[] DAMAGE_LABELS = new string[]
        {"No Damage","Light Damage","Full Damage"};

        public static string[] TRANSMISSION_LABELS = new string[]
        {"Automatic","Manual"};
        public static string[] ANTILOCK_BRAKES_LABELS = new string[]
        {"Off", "Low", "High"};

        public static string CARHAT_LABEL_OFF = "Off";
        public static string CARHAT_LABEL_SIMPLE = "Position and Name";
        public static string CARHAT_LABEL_FULL = "Position, Name, and Status";
        
        
        public static string[] CARHAT_LABELS = new string[]
        {CARHAT_LABEL_OFF, CARHAT_LABEL_SIMPLE, CARHAT_LABEL_FULL};

        public static string[] SESSION_SETTINGS_LABELS = new string[]
        {"Session Qualify", "Quick Qualify", "Qualify / Race",
            "Quick Qualify / Race", "Race Only"
        };

        public static string[] PLAYER_WEAR_LABELS = new string[]
        {"Less Wear", "Normal", "More Wear"
        };

        public static string[] PLAYER_GRIP_LABELS = new string[]
        {"More Grip", "Normal", "Less Grip"
        };

        public const string AI_FACTOR_ID = "AI Difficulty";
        public const string AI_CUSTOM_ID = "Custom Difficulty";

        public const string DIFFICULTY_PRESET_ID = "Difficulty Preset";

        public const string DAMAGE_ID = "Damage";

        public const string TIRE_WEAR_ID = "Tire Wear / Fuel Consumption";

        public const string PLAYER_WEAR_ID = "Player Tire Wear Rate";
        public const string PLAYER_GRIP_ID = "Player Tire Grip Falloff";


        public const string RACE_LENGTH_ID = "Race Length";

        public const string FLAG_ID = "Flags";

        public const string TRANSMISSION_ID = "Transmission";
        public const string ANTILOCK_BRAKES_ID = "Brake Smoothing";

        public const string RACE_MODE_ID = "Quick Race Qualify Setting";
        public const string SPLIT_SCREEN_ID = "Split Screen Sessions";
        public const string CHAMPIONSHIP_MODE_ID = "Championship Mode Qualify Setting";
        public const string CAREER_MODE_ID = "Career Mode Qualify Setting";
        public const string QUALIFY_SETTINGS_LABEL = "Qualify Setting";

        public const string MODE_SETTINGS_TITLE = "RACE SETTINGS";
        public const string GLOBAL_SETTINGS_TITLE = "ALL MODES";
        public const string QUALIFY_SETTINGS_TITLE = "QUALIFY STYLE";

        public const string ENABLE_STAGES_ID = "Stages";
        public const string CARHAT_ID = "Car Identifiers";
        public const string SHAKEAMT_ID = "Car Shake Effect";

        public const TrackSettingsConfig.RaceLengthType MIN_CAREER_RACE_LENGTH = TrackSettingsConfig.RaceLengthType.LENGTH_2;
    }

    struct ButtonInitializationSettings
    {
        public bool allowQualifySessions;
        public bool affectsAllModes;

        public ButtonInitializationSettings(bool allows_qualify_sessions, bool affects_all_modes)
        {
            allowQualifySessions = allows_qualify_sessions;
            affectsAllModes = affects_all_modes;
        }
    }
}
