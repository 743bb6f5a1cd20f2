/*
 * Lets the player adjust audio settings, applying each change live and then saving or reverting on
 * exit. mach_init snapshots the stored settings into m_original_settings. get_screen_settings
 * reads the current values back from the screen through named GetValue queries. set_changes writes
 * a SoundSettings into the settings data, pushes volumes and selections to the audio system, and
 * saves only when asked. Left, right and defaults apply without saving, while a confirmed discard
 * restores the snapshot and saves it; changes_were_made decides whether cancel needs a
 * confirmation popup.
 */
using System;
using System.Collections;

using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Utility.MemCard;
using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Screens.Options_SoundSettings
{
    public class Options_SoundSettingsHandler : AMachScreenHandler<Options_SoundSettingsReturn>
    {
        /// <summary>
        /// A value-type snapshot of the screen's audio options, compared field by field to detect
        /// edits.
        /// </summary>
        private struct SoundSettings : IEquatable<SoundSettings>
        {
            public int music_vol;
            public int race_music_vol;
            public int sfx_vol;
            public int spotter_vol;
            public int jingle_vol;

            public string jingle_name;
            public string spotter;
            public SpeakerOutput spotter_output;

            public float sfx_crowd_lvl;
            public float sfx_wall_reverb;
            public bool sfx_bass_boost;

            /// <summary>
            /// Integers, the enum and the bool compare exactly and strings compare by value. The
            /// two floats use Mathf.Approximately, so tiny rounding differences do not count as a
            /// change.
            /// </summary>
            public bool Equals(SoundSettings s)
            {
                return music_vol.Equals(s.music_vol) &&
                    race_music_vol.Equals(s.race_music_vol) &&
                    sfx_vol.Equals(s.sfx_vol) &&
                    spotter_vol.Equals(s.spotter_vol) &&
                    jingle_vol.Equals(s.jingle_vol) &&
                    jingle_name == s.jingle_name &&
                    spotter == s.spotter && 
                    spotter_output.Equals(s.spotter_output) && 
                    Mathf.Approximately(sfx_crowd_lvl, s.sfx_crowd_lvl) &&
                    Mathf.Approximately(sfx_wall_reverb, s.sfx_wall_reverb) && 
                    sfx_bass_boost.Equals(s.sfx_bass_boost);
            }
        }

        /// <summary>
        /// Settings as they were at init; the discard path reapplies these values.
        /// </summary>
        private SoundSettings m_original_settings;

        //-----------------------------------------------
        SoundSettings get_screen_settings()
        {
            // Each field is read fresh from the screen on every call, so the result reflects the
            // controls as currently set, not the stored data.
            return new SoundSettings {
                music_vol = m_screen.GetValue<int>("GetMusicVolume"),
                race_music_vol = m_screen.GetValue<int>("GetRaceMusicVolume"),
                sfx_vol = m_screen.GetValue<int>("GetEffectsVolume"),
                spotter_vol = m_screen.GetValue<int>("GetSpotterVolume"),
                jingle_vol = m_screen.GetValue<int>("GetJingleVolume"),
                jingle_name = m_screen.GetValue<string>("GetJingleName"),
                spotter = m_screen.GetValue<string>("GetSpotter"),
                spotter_output = m_screen.GetValue<SpeakerOutput>("GetSpotterOutput"),
                sfx_crowd_lvl = m_screen.GetValue<float>("GetCrowdLevel"),
                sfx_wall_reverb = m_screen.GetValue<float>("GetWallReverb"),
                sfx_bass_boost = m_screen.GetValue<bool>("GetBassBoost")                
            };
        }

        //-----------------------------------------------
        protected override IEnumerator save_changes(bool save)
        {
            // Saving applies what the screen currently shows, not the snapshot taken at init.
            SoundSettings settings = get_screen_settings();
            yield return set_changes(settings, save);
        }

        //-----------------------------------------------
        protected override IEnumerator cancel_changes(bool save)
        {
            // Cancelling reapplies the init snapshot, which undoes the live changes made while
            // browsing.
            yield return set_changes(m_original_settings, save);
        }

        //-----------------------------------------------
        protected override string get_tab_name()
        {
            return "Audio";
        }

        //-----------------------------------------------
        protected override void mach_init()
        {
            // The jingle name and spotter come from the audio players, the same places set_changes
            // writes them to.
            m_original_settings = new SoundSettings();

            Data data = GSProxy.playerState.GetSettingsData();
            m_original_settings.music_vol = data.musicVolume;
            m_original_settings.race_music_vol = data.raceMusicVolume;
            m_original_settings.sfx_vol = data.sfxVolume;
            m_original_settings.spotter_vol = data.spotterVolume;
            m_original_settings.jingle_vol = data.jingleVolume;
            m_original_settings.jingle_name = DORNEMEXAudio.jinglePlayer.GetSelectedPlayerJingle();
            m_original_settings.spotter_output = data.spotterOutput;
            m_original_settings.spotter = DORNEMEXAudio.spotterPlayer.GetCurrentSpotter();
            m_original_settings.sfx_crowd_lvl = data.sfx_crowdLevel;
            m_original_settings.sfx_wall_reverb = data.sfx_wallReverb;
            m_original_settings.sfx_bass_boost = data.sfx_bassBoost;            
        }

        //-----------------------------------------------
        protected override IEnumerator mach_transition_on()
        {
            //standard animation
            yield return base.mach_transition_on();
        }

        //-----------------------------------------------
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;

            while (!should_exit)
            {
                // back button input -> confirm discarding changes and exit
                if (m_input_state.CANCEL_BTN)
                {
                    ClearInput();

                    // With no edits the screen exits at once with HA_BACK; with edits, a popup
                    // asks first.
                    if (changes_were_made())
                    {
                        BasicPopupHandler popupHandler = new BasicPopupHandler(HandlerAction.HA_BACK, "Discard Changes", 
                                "Are you sure you would like to discard your changes?", "Discard", "Cancel", true);

                        yield return MachUIWindowManager.DoScreen(popupHandler, null);

                        // If the popup is declined, should_exit stays false and the loop keeps
                        // running with the live edits still applied.
                        if (popupHandler.GetReturnValue().Accepted())
                        {
                            // Restores the snapshot and saves it, then exits with HA_CONFIRM
                            // rather than HA_BACK.
                            yield return cancel_changes(true);
                            should_exit = exit_screen(HandlerAction.HA_CONFIRM);
                        }
                    }
                    else
                    {
                        should_exit = exit_screen(HandlerAction.HA_BACK);
                    }
                    
                }
                else if (m_input_state.ALT1_BTN)
                {
                    // The preview runs only when the screen allows it; otherwise the press is not
                    // cleared and no sound plays.
                    if (m_screen.GetValue<bool>("AllowPreviewJingle"))
                    {
                        ClearInput();

                        string selected_jingle = m_screen.GetValue<string>("GetJingleName");
                        DORNEMEXAudio.jinglePlayer.Play(selected_jingle);
                    }
                }
                else if (m_input_state.ALT2_BTN)
                {
                    // set defaults
                    ClearInput();                    

                    play_sound(HandlerAction.HA_OPTION);

                    // After the screen resets its controls, update_volume_from_screen applies
                    // those values live without saving.
                    yield return m_screen.DoAction("SetDefaults");

                    yield return update_volume_from_screen();
                }
                else if (m_input_state.UP)
                {
                    // Moving the selection changes no value, so it runs immediately and nothing is
                    // reapplied.
                    ClearInput();
                    m_screen.DoImmediateAction("SelectUp");                    
                }
                else if (m_input_state.DOWN)
                {
                    ClearInput();
                    m_screen.DoImmediateAction("SelectDown");
                }
                else if (m_input_state.RIGHT)
                {
                    ClearInput();
                    // Left and right change the selected value, so the new screen state goes to
                    // the audio system straight away, unsaved.
                    yield return m_screen.DoAction("SelectRight");
                    yield return update_volume_from_screen();
                }
                else if (m_input_state.LEFT)
                {
                    ClearInput();
                    yield return m_screen.DoAction("SelectLeft");
                    yield return update_volume_from_screen();
                }

                // Runs on every pass, whatever input arrived.
                m_screen.DoImmediateAction("ShowHidePreviewButton");

                yield return null;
            }
        }

        //-----------------------------------------------
        public Options_SoundSettingsHandler()
            : base(typeof(Options_SoundSettings).ToString(), HandlerAction.HA_PRESENT)
        {
        }

        //-----------------------------------------------
        public override Options_SoundSettingsReturn GetExitValue()
        {
            return new Options_SoundSettingsReturn(HandlerAction.HA_EXIT);
        }

        //-----------------------------------------------
        protected override bool changes_were_made()
        {
            SoundSettings settings = get_screen_settings();
            return !m_original_settings.Equals(settings);
        }

        //-----------------------------------------------
        private bool exit_screen(HandlerAction action_to_exit)
        {
            // The selection is always EXIT; the caller learns how the screen closed from
            // action_to_exit.
            Options_SoundSettingsReturn returnVal = 
                new Options_SoundSettingsReturn(action_to_exit)
                {
                    selection = Options_SoundSettingsReturn.ReturnValue.EXIT
                };

            SetReturnValue(returnVal);

            // Always true, so callers can assign the result straight to should_exit.
            return true;
        }

        //-----------------------------------------------
        private IEnumerator update_volume_from_screen()
        {
            SoundSettings settings = get_screen_settings();
            yield return set_changes(settings, false);
        }

        //-----------------------------------------------
        private IEnumerator set_changes(SoundSettings s, bool save)
        {
            // Settings are persisted only when save is true; the live preview paths pass false.
            Data data = GSProxy.playerState.GetSettingsData();
            data.musicVolume         = s.music_vol;
            data.raceMusicVolume     = s.race_music_vol;
            data.sfxVolume           = s.sfx_vol;
            data.jingleVolume        = s.jingle_vol;
            data.spotter             = s.spotter;
            data.spotterVolume       = s.spotter_vol;
            data.spotterOutput       = s.spotter_output;
            data.sfx_crowdLevel      = s.sfx_crowd_lvl;
            data.sfx_wallReverb      = s.sfx_wall_reverb;
            data.sfx_bassBoost       = s.sfx_bass_boost;

            //apply changes
            DORNEMEXAudio.mixerManager.SetVolume0to10(Mixer.MUSIC, data.musicVolume, false);
            DORNEMEXAudio.mixerManager.SetVolume0to10(Mixer.EFFECTS, data.sfxVolume, false);
            DORNEMEXAudio.mixerManager.SetVolume0to10(Mixer.JINGLE, data.jingleVolume, false);
            DORNEMEXAudio.mixerManager.SetVolume0to10(Mixer.SPOTTER, data.spotterVolume, false);
            // The jingle and spotter selections go to their players, which mach_init reads back
            // for the snapshot.
            DORNEMEXAudio.jinglePlayer.SetSelectedPlayerJingle(s.jingle_name);
            DORNEMEXAudio.spotterPlayer.SetCurrentSpotter(s.spotter);

            if (save)
            {
                // Waits for the save to finish before the coroutine ends, so the exit after
                // cancel_changes follows a completed save.
                yield return MemCardSystem.Save();
            }
        }
    }
}
