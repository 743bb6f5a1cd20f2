/*
 * Runs the Driving tab of the options menu: it reads the stored settings, lets the screen edit a
 * DrivingSettings snapshot, and on cancel compares that snapshot with the stored one. mach_init
 * records the current experience level, marks the matching default button, hides six options and
 * hides the accept button, and then mach_update polls input on each pass. Leaving with edits
 * raises a popup. Its accept path copies the screen's values into the stored settings and saves
 * through MemCardSystem, while decline leaves the stored data as it was. m_last_known_experience
 * is shared by the reset button and the difficulty listener callback.
 */
using System;
using System.Collections.Generic;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using static DORNEMEX.GameState.SettingsAddenda;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Utility.MemCard;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Options_DrivingSettings
{
    public class Options_DrivingSettingsHandler : AMachScreenHandler<Options_DrivingSettingsReturn>, IDifficultyListener
    {
        /// <summary>
        /// The experience level whose defaults the reset button restores. It is set in mach_init
        /// and replaced whenever UpdateExperience is called.
        /// </summary>
        Experience m_last_known_experience;

        /// <summary>
        /// Builds the change-detection baseline from the stored settings and their Patch1 addendum,
        /// so it reflects what was last applied, not what the screen shows.
        /// </summary>
        private static DrivingSettings get_drivingsettings_from_saved_settings()
        {
            GameState.Settings.Data set_data = GSProxy.playerState.GetSettingsData();
            GameState.SettingsAddenda.Patch1Data settings_data_patch1_t =
                GSProxy.playerState.GetSettingsAddenda().GetSettingsAddendum1Data();
            return DrivingSettings.GetDrivingSettingsFromSettings(set_data, settings_data_patch1_t);
        }

        private DrivingSettings get_drivingsettings_from_screen()
        {
            return m_screen.GetValue<DrivingSettings>("GetDrivingSettings");
        }

        /// <summary>
        /// Mirror of GetDrivingSettingsFromSettings, writing each field back under its stored name,
        /// e.g. aiImpactForces into playerCollisionRecoveryAid and aiCarsInPractice into the
        /// addendum. It does not save; set_settings decides that.
        /// </summary>
        private static void apply_drivingsettings(DrivingSettings src)
        {
            GameState.Settings.Data set_data = GSProxy.playerState.GetSettingsData();
            GameState.SettingsAddenda.Patch1Data settings_data_patch1_t =
                GSProxy.playerState.GetSettingsAddenda().GetSettingsAddendum1Data();

            set_data.drivingAidsPreset = src.drivingAidPreset;
            set_data.customDrivingAids = src.customDrivingAids.Clone();
            set_data.aiPackSpread = src.aiPackSpread;
            set_data.aiStability = src.aiStability;
            set_data.aiRecovery = src.aiRecovery;
            set_data.aiStartingGridSpread = src.aiStartingGridSpread;
            set_data.aiMechanicalFailures = src.aiMechanicalFailures;
            set_data.aiFuelConsumption = src.aiFuelConsumption;
            set_data.aiTireWear = src.aiTireWear;
            set_data.enableDraftBuddies = src.aiDraftPartnersEnabled;
            set_data.playerCollisionRecoveryAid = src.aiImpactForces;
            set_data.draftFactorSuperSpeedway = src.draftSuperSpeedway;
            set_data.draftFactorOther = src.draftOther;
            settings_data_patch1_t.aiCarsInPractice = src.aiCarsInPractice;
        }

        protected override void mach_init()
        {
            base.mach_init();
            // Captured before the screen actions below, because SetDefaultButton is given this
            // value.
            m_last_known_experience = GSProxy.playerState.GetSettingsData().experience;

            m_screen.DoImmediateAction(
                "SetDefaultButton",
                m_last_known_experience);

            m_screen.DoImmediateAction(
                "InitializeButtons");

            // The next six actions hide options by their constant keys, so the key text must match
            // what the screen registered for each option.
            m_screen.DoImmediateAction(
                "SetOptionAsHidden", 
                Options_DrivingSettingsConstants.AI_DRAFT_PARTNERS_ENABLED);

            m_screen.DoImmediateAction(
                "SetOptionAsHidden",
                Options_DrivingSettingsConstants.AI_FUEL_CONSUMPTION_ID);

            m_screen.DoImmediateAction(
                "SetOptionAsHidden",
                Options_DrivingSettingsConstants.AI_TIRE_WEAR_ID);

            m_screen.DoImmediateAction(
                "SetOptionAsHidden",
                Options_DrivingSettingsConstants.DRAFT_EFFECT_LABEL);

            m_screen.DoImmediateAction(
                "SetOptionAsHidden",
                Options_DrivingSettingsConstants.DRAFT_EFFECT_OTHER_ID);

            m_screen.DoImmediateAction(
                "SetOptionAsHidden",
                Options_DrivingSettingsConstants.DRAFT_EFFECT_SUPERSPEEDWAY_ID);

            // With the accept button hidden, edits are committed only through the popup raised on
            // cancel.
            m_screen.DoImmediateAction(
                "ShowAcceptButton",
                false);

            m_screen.DoImmediateAction(
                "UpdateScrollWindow");
        }

        protected override System.Collections.IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
        }
        
        protected override System.Collections.IEnumerator mach_update()
        {
            // The loop runs until an exit branch sets should_exit, and each pass handles at most
            // one input, checked in the order cancel, reset, up, down, right, left.
            bool should_exit = false;
            while(!should_exit)
            {
                if (m_input_state.CANCEL_BTN)
                {
                    // Input is cleared first so the same cancel press is not handled again on a
                    // later pass.
                    ClearInput();

                    if (changes_were_made())
                    {
                        // The popup has three outcomes. Accept saves and leaves, cancel re-shows
                        // the menu and keeps looping, and anything else is treated as decline and
                        // leaves without applying the edits.
                        BasicPopupHandler popup = new BasicPopupHandler(HandlerAction.HA_ACCEPT);
                        yield return MachUIWindowManager.DoScreen(popup, null);

                        if (popup.GetReturnValue().Accepted())
                        {
                            // save_changes(true) applies the screen values and waits for the
                            // memory card save before the return value is set.
                            yield return save_changes(true);
                            SetReturnValue(new Options_DrivingSettingsReturn(HandlerAction.HA_CONFIRM));
                            should_exit = true;
                        } 
                        else if (popup.GetReturnValue().Canceled())
                        {
                            should_exit = false;
                            yield return m_screen.DoAction("ShowMenu");
                        } 
                        else //decline
                        {
                            // Decline still reports HA_CONFIRM; only the no-changes path reports
                            // HA_BACK.
                            SetReturnValue(new Options_DrivingSettingsReturn(HandlerAction.HA_CONFIRM));
                            should_exit = true;
                        }
                    } 
                    else //no changes
                    {
                        SetReturnValue(new Options_DrivingSettingsReturn(HandlerAction.HA_BACK));
                        should_exit = true;
                    }
                }
                else if (m_input_state.ALT2_BTN)
                {
                    play_sound(HandlerAction.HA_OPTION);
                    // Reset replaces only what the screen shows. The stored settings change only
                    // if the player later accepts in the popup.
                    set_defaults(m_last_known_experience);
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
                    // Left and right wait for the screen's action to finish, while up and down run
                    // immediately and then yield one frame.
                    yield return m_screen.DoAction("SelectRight");
                }
                else if (m_input_state.LEFT)
                {
                    yield return m_screen.DoAction("SelectLeft");
                }
                else
                {
                    yield return null;
                }
            }
        }

        protected override System.Collections.IEnumerator save_changes(bool save)
        {
            DrivingSettings ds = m_screen.GetValue<DrivingSettings>("GetDrivingSettings");
            yield return set_settings(ds, save);
        }

        /// <summary>
        /// Nothing to undo, since edits stay on the screen until set_settings copies them.
        /// </summary>
        protected override System.Collections.IEnumerator cancel_changes(bool save)
        {
            yield break;
        }

        protected override string get_tab_name()
        {
            return "Driving";
        }

        public Options_DrivingSettingsHandler() : 
            base(
                typeof(Options_DrivingSettings).ToString(), HandlerAction.HA_PRESENT)
        {
        }

        public override Options_DrivingSettingsReturn GetExitValue()
        {
            return new Options_DrivingSettingsReturn(HandlerAction.HA_EXIT);
        }

        private void set_defaults(Experience exp)
        {
            // Defaults follow exp, but the addendum is always a fresh Patch1Data after Reset, so
            // aiCarsInPractice takes its reset value for every experience level.
            GameState.Settings.Data set_data = Defaults.MakeDefaults(exp);

            GameState.SettingsAddenda.Patch1Data settings_data_patch1_t = new Patch1Data();
            settings_data_patch1_t.Reset();
            DrivingSettings ds = DrivingSettings.GetDrivingSettingsFromSettings(set_data, settings_data_patch1_t);

            m_screen.DoImmediateAction(
                "SetDrivingSettings", ds);
        }

        protected override bool changes_were_made()
        {
            DrivingSettings ds_initial = Options_DrivingSettingsHandler.get_drivingsettings_from_saved_settings();
            DrivingSettings ds_final = get_drivingsettings_from_screen();
            // Compares stored values with the screen's values, so a reset that lands on the stored
            // values counts as no change.
            return !DrivingSettings.Equals(ds_initial, ds_final);
        }

        private System.Collections.IEnumerator set_settings(DrivingSettings ds, bool do_save)
        {
            Options_DrivingSettingsHandler.apply_drivingsettings(ds);
            // With do_save false, the values are applied without calling MemCardSystem.Save.
            if (do_save)
            {
                yield return MemCardSystem.Save();
            }
        }
        // IDifficultyListener
        void IDifficultyListener.UpdateExperience(Experience exp)
        {
            // A difficulty change moves the default button and at once overwrites the screen with
            // that experience's defaults, so unsaved edits on this tab are replaced.
            m_last_known_experience = exp;
            m_screen.DoImmediateAction("SetDefaultButton", m_last_known_experience);
            set_defaults(exp);
        }
    }
}
