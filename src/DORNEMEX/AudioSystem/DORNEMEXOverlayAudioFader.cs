/*
 * A scene singleton ties audio levels to the screen-fade components found under its parent object
 * and to race-mode changes. Each frame it takes the lowest level those fades report and, when it
 * changes, applies it to the spotter fade, to effects once the initial effects ramp is done, and
 * to music only while a race start is armed. NotifyGoingToRaceMode arms that: music follows the
 * fade down, and at 0.1 or below a stored action restarts music at the racing volume and raises
 * the crowd. Other notifications switch music between the racing and general volumes captured from
 * settings in Start and toggle music around replays.
 */
using DORNEMEX.GameState;
using DORNEMEX.Globals;
using DORNEMEX.Types;
using DORNEMEX.Utility.MemCard;

using UnityEngine;

using Mixer = DORNEMEX.AudioSystem.Mixer;

namespace DORNEMEX.AudioSystem
    {
    public class DORNEMEXOverlayAudioFader : MonoSingleton<DORNEMEXOverlayAudioFader>
        {
        /// <summary>
        /// Crowd levels passed to DORNEMEXCrowdSoundController while racing and outside racing.
        /// </summary>
        public const float CROWD_VOLUME_RACING = 1.0f;
        public const float CROWD_VOLUME_NOT_RACING = 0.6f;

        /// <summary>
        /// Last applied fade level; starting at 1 means nothing is applied until a fade reports a
        /// different level.
        /// </summary>
        private float m_volume = 1.0f;
        /// <summary>
        /// Gathered once in Start; left null outside the game project, which makes Update return
        /// early.
        /// </summary>
        private VSActualFade[] m_actual_fades;

        /// <summary>
        /// 0-10 values copied from settings once in Start and later passed to SetVolume0to10.
        /// </summary>
        private int m_racing_music_volume = 10;
        private int m_general_music_volume = 10;
        /// <summary>
        /// While true, music follows the fade level; the post-fade action clears it.
        /// </summary>
        private bool m_fade_out_music_with_vsactualfade;
        private System.Action m_music_post_fade_action;
        
        /// <summary>
        /// Stays false until cr_fx_ramp finishes, so fades cannot override effects during that
        /// ramp.
        /// </summary>
        private bool m_actualfade_should_control_fx;

        private void Start()
            {
            if (!AppManager.AppRunModeIsGameProject())
                {
                // this isn't really needed so no-op
                return;
                }
            
            // Searches the whole hierarchy under the parent, so fades on sibling objects are
            // included.
            m_actual_fades = transform.parent.GetComponentsInChildren<VSActualFade>();
            
            Settings.Data d = GSProxy.playerState.GetSettingsData();
            m_racing_music_volume = d.raceMusicVolume;
            m_general_music_volume = d.musicVolume;

            DORNEMEXGameMaster.TryGlobal().RestartNewRaceModeEvent += this.cb_racemode_changed;
            }

        private void Update()
            {
            if (!AppManager.AppRunModeIsGameProject())
                {
                // we do not need to process every frame
                return;
                }
            
            if (m_actual_fades == null || m_actual_fades.Length == 0)
                {
                return;
                }

            // Volumes are pushed only on frames where the quietest level changes, for example
            // while a fade moves from 1 toward 0.
            float volume = get_quietest_volume(m_actual_fades);
            // change applicable volumes if needed
            if (!Mathf.Approximately(m_volume, volume))
                {
                set_sfx_volume(volume);
                set_music_volume(volume);
                }
            m_volume = volume;
            }

        /// Public

        public void NotifyGoingToRaceMode(PhysType.RaceMode rm)
            {
            if (!AppManager.AppRunModeIsGameProject())
                {
                return;
                }

            // Only RM_RACE arms the music fade; other modes change nothing here.
            if (rm == PhysType.RaceMode.RM_RACE)
                {
                m_fade_out_music_with_vsactualfade = true;
                // The action clears the flag first, so later fade changes no longer drive music
                // and it does not run again.
                m_music_post_fade_action = delegate
                    {
                    m_fade_out_music_with_vsactualfade = false;
                    if (DORNEMEXAudio.musicPlayer == null || DORNEMEXAudio.mixerManager == null)
                        {
                        return;
                        }

                    // start music
                    DORNEMEXAudio.musicPlayer.Restart();

                    // restore volume
                    DORNEMEXAudio.mixerManager.SetVolume0to10(Mixer.MUSIC, m_racing_music_volume);

                    DORNEMEXCrowdSoundController.SetCrowdVolume(CROWD_VOLUME_RACING);
                    };
                }
            }


        public void NotifyLeavingReplay()
            {
            if (DORNEMEXAudio.musicPlayer == null)
                {
                return;
                }

            // in replay, music is off and prepotterphrase (only there) is off
            // set flags again when exiting
            if (!DORNEMEXAudio.musicPlayer.IsPlaying())
                {
                // Music resumes with a 2-second ramp, and the spotter is told to skip the next
                // race results phrase.
                DORNEMEXAudio.musicPlayer.Play(2f);
                }

            DORNEMEXAudio.spotterPlayer.IgnoreNextRaceResultsPhrase();
            }


        public void NotifyToggleReplayMusic()
            {
            if (DORNEMEXAudio.musicPlayer == null)
                {
                return;
                }

            if (DORNEMEXAudio.musicPlayer.IsPlaying())
                {
                DORNEMEXAudio.musicPlayer.Stop(2f);
                }
            else
                {
                DORNEMEXAudio.musicPlayer.Play(2f);
                }
            }

        public void NotifyAbandonContest()
            {
            set_volume_not_racing();
            }

            
        public void NotifyPostRace()
            {
            set_volume_not_racing();
            }
        
        /// Private

        private System.Collections.IEnumerator cr_fx_ramp()
            {
            // After 0.75 s, raises effects from 0 to their setting level over 0.5 s, so at t 0.25
            // effects sit at half the setting, then hands effects to the fades.
            float t = 0f;
            yield return new WaitForSeconds(0.75f);
            
            while (t < 0.5f)
                {
                t += Time.deltaTime;
                float mix = Mathf.InverseLerp(0f, 0.5f, Mathf.Clamp(t, 0f, 0.5f));
                DORNEMEXAudio.mixerManager.SetVolumeRelative(Mixer.EFFECTS, mix);
                yield return null;
                }

            m_actualfade_should_control_fx = true;
            }
            
        /// <summary>
        /// Non-racing volumes are applied on every entry, while the effects ramp starts only as
        /// long as the fades do not yet control effects.
        /// </summary>
        public void NotfiyRacedayEntered()
            {
            set_volume_not_racing();

            if (!m_actualfade_should_control_fx)
                {
                // this ramp only happens once, when we first enter the race day scene
                StartCoroutine(cr_fx_ramp());
                }
            }


        /// <summary>
        /// Music ramps to the general volume and the crowd drops to 0.6.
        /// </summary>
        private void set_volume_not_racing()
            {
            if (!AppManager.AppRunModeIsGameProject())
                {
                return;
                }

            // restore volume
            DORNEMEXAudio.mixerManager.SetVolume0to10(Mixer.MUSIC, m_general_music_volume, true);
            DORNEMEXCrowdSoundController.SetCrowdVolume(CROWD_VOLUME_NOT_RACING);
            }
            

        /// <summary>
        /// Entering an active event, qualifying or racing ramps music to the racing volume and sets
        /// the crowd to full.
        /// </summary>
        private void cb_racemode_changed(PhysType.RaceMode rm)
            {
            if ((rm == PhysType.RaceMode.VRM_PLAYER_ENTERING_ACTIVE_EVENT) ||
                (rm == PhysType.RaceMode.RM_QUALIFY) ||
                (rm == PhysType.RaceMode.RM_RACE))
                {
                DORNEMEXAudio.mixerManager.SetVolume0to10(Mixer.MUSIC, m_racing_music_volume, true);
                DORNEMEXCrowdSoundController.SetCrowdVolume(CROWD_VOLUME_RACING);
                }
            }

        private void set_sfx_volume(float v)
            {
            if (!AppManager.AppRunModeIsGameProject())
                {
                return;
                }

            if (m_actualfade_should_control_fx)
                {
                DORNEMEXAudio.mixerManager.SetVolumeRelative(Mixer.EFFECTS, v);
                }
            // The spotter receives the fade level on every change, whether or not the fades
            // control effects yet.
            DORNEMEXAudio.spotterPlayer.MaybeSetFadeVolume(v);
            }

        private void set_music_volume(float v)
            {
            if (!AppManager.AppRunModeIsGameProject())
                {
                return;
                }

            if (m_fade_out_music_with_vsactualfade)
                // this is set true when starting a race...restore music when complete
                {
                DORNEMEXAudio.mixerManager.SetVolumeRelative(Mixer.MUSIC, v);
                // 0.1 counts as faded out: once music drops that low, the armed action restarts it
                // at the racing volume.
                if (v <= 0.1f && m_music_post_fade_action != null)
                    {
                    m_music_post_fade_action();
                    }
                }
            }


        /// <summary>
        /// Minimum of all reported levels, so 0.8, 0.3 and 1.0 give 0.3; a null or empty array
        /// gives 1, meaning no fade.
        /// </summary>
        private static float get_quietest_volume(VSActualFade[] afs)
            {
            if (afs == null || afs.Length == 0)
                {
                return 1f;
                }

            float v = afs[0].GetAudioLevel();
            for (int i = 1; i < afs.Length; i++)
                {
                float prv = afs[i].GetAudioLevel();
                if (prv < v)
                    {
                    v = prv;
                    }
                }
            return v;
            }
        }
    }
