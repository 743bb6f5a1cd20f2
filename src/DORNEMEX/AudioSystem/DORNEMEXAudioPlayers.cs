/*
 * Three sealed classes drive game audio through FMOD Studio: a jingle player for race winners, a
 * manager for mixer bus volumes and port routing, and a shuffled playlist music player. The jingle
 * player hooks a per-frame update that watches the race record provider, finds the first-place car
 * once per race, resolves that car's jingle id and hands it to Play. The jingle id is the saved
 * local selection, a networked human's chosen id, or the None category name. Jingle playback and
 * music cooperate: starting a jingle pauses playing music with a two-second ramp and starts the
 * jingle from the pause callback, and the jingle's STOPPED event resumes paused music. The mixer
 * manager resolves each Mixer value to a bus path through a static map set by its constructor, so
 * bus calls need a constructed instance first. The music player's playback state decides what
 * happens when a song's FMOD event stops: advance and play, advance and stay paused, or settle as
 * stopped.
 */
using System.Collections.Generic;
using System.Linq;

using FMOD.Studio;

using DORNEMEX.GameState;
using DORNEMEX.Globals;

using UnityEngine;

using Mixer = DORNEMEX.AudioSystem.Mixer;
using SerializableTypes = DORNEMEX.AudioSystem.SerializableTypes;

namespace DORNEMEX.AudioSystem
    {
    /*============================================================================
    
        JINGLEPLAYER
    
    ============================================================================*/
    public sealed class DORNEMEXJinglePlayer
        {
        /// <summary>
        /// True from the moment Play accepts a jingle until cb_jingle_finished sees STOPPED; the
        /// music player reads it through IsPlaying to keep newly started music paused.
        /// </summary>
        private bool m_jingle_is_playing;
        /// <summary>
        /// Limits update to one jingle request per race; it is cleared every frame while no car has
        /// finished, which re-arms it for the next race.
        /// </summary>
        private bool m_has_played_jingle_for_current_race;
        /// <summary>
        /// The local player's chosen entry, or null when the stored id matched nothing;
        /// GetSelectedPlayerJingle turns null into NO_JINGLE.
        /// </summary>
        private DORNEMEX.AudioSystem.SerializableTypes.JingleInfo m_player_jingle;
        /// <summary>
        /// Catalogue searched by id; the constructor keeps the caller's list by reference.
        /// </summary>
        private List<DORNEMEX.AudioSystem.SerializableTypes.JingleInfo> m_jingles;
        private Coroutine m_cort;
        /// <summary>
        /// One reused wrapper: play destroys and recreates its FMOD instance per jingle, and its
        /// PlaybackEvent is wired to cb_jingle_finished once in the constructor.
        /// </summary>
        private DORNEMEXAudioEvent m_audio_event;
        /// <summary>
        /// Mix snapshot started with a jingle when the jingle volume setting is above zero and
        /// stopped with a fade when the jingle ends.
        /// </summary>
        private DORNEMEXAudioEvent m_jingle_snapshot;

        /// <summary>
        /// Index into the sorted list from GetAllJingles, not into m_jingles, so the default is the
        /// first jingle by category and then id.
        /// </summary>
        private const int DEFAULT_JINGLE_IDX = 0;

        #region memcard
        private const int MEMCARD_VERSION = 0;
        private readonly JingleSave m_save_data;

        /// <summary>
        /// Adapter that lets the memory-card system save and restore the selected jingle; only the
        /// year-agnostic slot carries data, and the year-dependent calls hold nothing.
        /// </summary>
        private class JingleSave : DORNEMEX.Utility.MemCard.IMemCardSavable
            {
            /// <summary>
            /// Serializable record holding only the selected jingle id as written to the card.
            /// </summary>
            [System.Serializable]
            private class JingleMemcardBlock
                {
                public string name;

                public JingleMemcardBlock(string name)
                    {
                    this.name = name;
                    }
                }
            private DORNEMEXJinglePlayer player;

            public JingleSave(DORNEMEXJinglePlayer player)
                {
                this.player = player;
                }

            #region IMemCardSavable
            void DORNEMEX.Utility.MemCard.IMemCardSavable.ResetSaveDataGameYearDependent()
                {
                // no game year dependent info
                }

            void DORNEMEX.Utility.MemCard.IMemCardSavable.ResetSaveDataGameYearAgnostic()
                {
                player.SetSelectedPlayerJingle(player.GetAllJingles()[DEFAULT_JINGLE_IDX].id);
                }

            object DORNEMEX.Utility.MemCard.IMemCardSavable.GetSaveDataGameYearDependent()
                {
                return null;
                }

            object DORNEMEX.Utility.MemCard.IMemCardSavable.GetSaveDataGameYearAgnostic()
                {
                // The saved string can be the NO_JINGLE name when nothing valid is selected.
                return new JingleMemcardBlock(player.GetSelectedPlayerJingle());
                }

            List<string> DORNEMEX.Utility.MemCard.IMemCardSavable.GetRequiredUniqueUnlockableIds()
                {
                return null;
                }

            bool DORNEMEX.Utility.MemCard.IMemCardSavable.NotifyLoadGameYearDependent(object o)
                {
                return true;
                }

            /// <summary>
            /// Any payload other than a JingleMemcardBlock is rejected with false; an id no longer
            /// in the catalogue is still accepted and leaves the selection null, which reads back
            /// as NO_JINGLE.
            /// </summary>
            bool DORNEMEX.Utility.MemCard.IMemCardSavable.NotifyLoadGameYearAgnostic(object data)
                {
                if (data is JingleMemcardBlock)
                    {
                    JingleMemcardBlock jmb = data as JingleMemcardBlock;
                    player.SetSelectedPlayerJingle(jmb.name);
                    return true;
                    }
                return false;
                }
            #endregion
            }
        #endregion


        /// <summary>
        /// Linear search for an exact id match; returns the first match, or null when absent.
        /// </summary>
        private SerializableTypes.JingleInfo find_jingle(string id)
            {
            for (int i = 0; i < m_jingles.Count; i++)
                {
                SerializableTypes.JingleInfo info = m_jingles[i];
                if (info.id == id)
                    {
                    return info;
                    }
                }
            return null;
            }

        
        /// <summary>
        /// The None category's enum name, used as the sentinel id meaning no jingle; Play treats it
        /// as a request to stop.
        /// </summary>
        private static string NO_JINGLE
            {
            get {return JingleCategory.None.ToString(); }
            }


        /// <summary>
        /// Callbacks are disabled because only the jingle event's own stop notification is handled.
        /// </summary>
        private static DORNEMEXAudioEvent create_jingle_snapshot(string snapshot_event)
            {
            DORNEMEXAudioEvent ae = new DORNEMEXAudioEvent();
            ae.CreateInstance(snapshot_event, DORNEMEXAudioEvent.CallbackMode.DISABLED);
            return ae;
            }

        
        /// <summary>
        /// Null or empty ids fail before the search; otherwise an id is valid only if it is present
        /// in the catalogue.
        /// </summary>
        private bool is_valid_jingle(string id)
            {
            if (string.IsNullOrEmpty(id))
                {
                return false;
                }
            return find_jingle(id) != null;
            }


        /// <summary>
        /// An unknown id sets m_player_jingle to null rather than keeping the previous choice.
        /// </summary>
        private void set_player_jingle(string id)
            {
            SerializableTypes.JingleInfo ji = find_jingle(id);
            m_player_jingle = ji;
            }


        /// <summary>
        /// The local player always gets their saved selection; other cars get a jingle only as
        /// networked human entries, so AI and non-network entries return NO_JINGLE.
        /// </summary>
        private string get_jingle_for_car(CarList cars, int idx)
            {
            
            if (is_local_player(idx))
                {
                return GetSelectedPlayerJingle();
                }

            NetCarEntry ne = cars[idx] as NetCarEntry;

            if (ne == null || !ne.is_human)
                {
                return NO_JINGLE;
                }

            return get_net_player_jingle(ne);
            }


        /// <summary>
        /// Walks net model, connection and user list, returning NO_JINGLE if any is missing;
        /// matches the user whose mpIdx equals the car's mp_idx and passes on their jingleId only
        /// if it exists in the local catalogue, so an id unknown here also becomes NO_JINGLE.
        /// </summary>
        private string get_net_player_jingle(NetCarEntry e)
            {
            DORNEMEX.GameState.INetGameModel ngm = GSProxy.gameState.GetNetGameModel();
            if (ngm == null)
                {
                return NO_JINGLE;
                }
            DORNEMEX.GameState.INetGameConnection conn = ngm.Connection();
            if (conn == null)
                {
                return NO_JINGLE;
                }
            IList<DORNEMEX.GameState.INetUser> users = conn.GetUsers();
            if (users == null)
                {
                return NO_JINGLE;
                }
            
            for (int i = 0; i < users.Count; i++)
                {
                DORNEMEX.GameState.INetUser u = users[i];
                if (u.mpIdx == e.mp_idx)
                    {
                    string id = u.jingleId;
                    if (!is_valid_jingle(id))
                        {
                        return NO_JINGLE;
                        }
                    return id;
                    }
                }
            return NO_JINGLE;
            }


        private int get_first_place_car(CarList cars, CRecordProvider rp)
            // there shouldn't be any ties...
            {
            // Returns the lowest index of a finished non-pace car in place 1, or -1 when there is
            // none yet, which update treats as try again next frame.
            for (int i = 0; i < cars.Count(); i++)
                {
                if (!is_pace_car(i, cars) && rp.IsCarFinished(i) && rp.GetFinishPlace(i) == 1)
                    {
                    return i;
                    }
                }
            return -1;
            }


        private bool is_local_player(int car_idx)
            {
            return DORNEMEXGameMaster.GetGlobal().IsPlayerCar(car_idx);
            }


        private bool is_pace_car(int idx, CarList cars)
            {
            return cars[idx] is PaceCarEntry;
            }


        /// <summary>
        /// Any previous instance is stopped with a fade and destroyed before the new one is created
        /// with playback callbacks, so cb_jingle_finished receives this jingle's STOPPED event.
        /// </summary>
        private void play(string fmod_event)
            {
            if (m_audio_event.HasInstance)
                {
                if (m_audio_event.isPlaying)
                    {
                    m_audio_event.Stop(fade_out:true);
                    }
                m_audio_event.DestroyInstance();
                }
            
            m_audio_event.CreateInstance(fmod_event, DORNEMEXAudioEvent.CallbackMode.PLAYBACK_EVENTS);
            // With music playing, the jingle starts only from the callback after a 2-second music
            // fade; the HasInstance check covers the instance having been destroyed during that
            // wait.
            if (DORNEMEXAudio.musicPlayer.IsPlaying())
                {
                DORNEMEXAudio.musicPlayer.Pause(
                    2f,
                    () =>
                        {
                        if (m_audio_event != null && m_audio_event.HasInstance)
                            {
                            m_audio_event.Play();
                            }
                        });
                }
            else
                {
                m_audio_event.Play();
                }

            // With jingleVolume at 0 the snapshot is skipped.
            if (m_jingle_snapshot != null && GSProxy.playerState.GetSettingsData().jingleVolume > 0)
                {
                m_jingle_snapshot.Play();
                }
            }

        
        /// <summary>
        /// Every event type other than STOPPED is ignored; on STOPPED the snapshot is faded, the
        /// instance destroyed and paused music resumed.
        /// </summary>
        private void cb_jingle_finished(DORNEMEXAudioEvent.PlaybackEventType t)
            {
            if (t != DORNEMEXAudioEvent.PlaybackEventType.STOPPED)
                {
                return;
                }

            // stop snapshot
            if (m_jingle_snapshot != null)
                {
                m_jingle_snapshot.Stop(fade_out:true);
                }


            if (m_audio_event != null)
                {
                if (m_audio_event.isPlaying)
                    {
                    m_audio_event.Stop(fade_out:true);
                    }
                m_audio_event.DestroyInstance();
                }

            // Cleared before resuming music because the music player's Play pauses itself again
            // while IsPlaying still reports a jingle.
            m_jingle_is_playing = false;
            // Only paused music resumes, with a 2-second ramp; stopped music stays stopped.
            if (DORNEMEXAudio.musicPlayer.IsPaused())
                {
                DORNEMEXAudio.musicPlayer.Play(2f);
                }
            }


        /// <summary>
        /// Builds a new projected list per call, sorted by category and then id, so its order does
        /// not depend on the catalogue order.
        /// </summary>
        private List<JingleFontendInfo> get_all_jingles()
            {
            return m_jingles
                    .Select(x => new JingleFontendInfo(x.id, x.displayName, x.category))
                    .OrderBy(x => x.category)
                    .ThenBy(x => x.id)
                    .ToList();
            }

        /// <summary>
        /// Runs every frame through MessageRelay; exits early outside race mode or before the game
        /// master, provider manager or record provider exist.
        /// </summary>
        private void update()
            {
            if (DORNEMEXGameMaster.TryGlobal() == null)
                {
                return;
                }

            if (PhysDLL.GetRaceMode() != PhysType.RaceMode.RM_RACE)
                {
                return;
                }

            DORNEMEXProviderManager pm = DORNEMEXProviderManager.GetGlobal();
            if (pm == null)
                {
                return;
                }
            
            CRecordProvider rp = pm.GetRecordProvider();
            if (rp == null)
                {
                // race hasn't started yet, graceful exit
                return;
                }


            // if no cars are finished, reset to play
            if (!rp.IsAnyCarFinished())
                {
                m_has_played_jingle_for_current_race = false;
                return;
                }

            // play jingle only if we haven't yet played one
            if (m_has_played_jingle_for_current_race)
                {
                return;
                }



            CarList cars = CarList.GetGlobal();
            if (cars == null)
                {
                return;
                }

            int idx = get_first_place_car(cars, rp);
            if (idx < 0)
                {
                return;
                }

            // idx is now the winner, not the first finisher, we need that check for team races

            string id = get_jingle_for_car(cars, idx);
            // The flag is set after any request, including a NO_JINGLE one, so the winner's result
            // counts as this race's jingle either way.
            Play(id);
            m_has_played_jingle_for_current_race = true;
            }
        
        /// <summary>
        /// The savable is registered with a back reference to this instance, so memory-card resets
        /// and loads call into it; the update hook is subscribed last, after the event, snapshot
        /// and callback exist.
        /// </summary>
        public DORNEMEXJinglePlayer(
                List<DORNEMEX.AudioSystem.SerializableTypes.JingleInfo> jingles,
                string jingle_snapshot)
            {
            m_jingles = jingles;

            m_save_data = new JingleSave(this);
            Utility.MemCard.MemCardSystem.RegisterSavable(
                        "JingleSave",
                        MEMCARD_VERSION,
                        0,
                        m_save_data);

            m_audio_event = new DORNEMEXAudioEvent();
            m_jingle_snapshot = create_jingle_snapshot(jingle_snapshot);

            m_audio_event.PlaybackEvent += new System.Action<DORNEMEXAudioEvent.PlaybackEventType>(cb_jingle_finished);

            MessageRelay.Instance.e_OnUpdate += this.update;
            }
        
        public string GetSelectedPlayerJingle()
            {
            if (m_player_jingle == null)
                {
                return NO_JINGLE;
                }
            return m_player_jingle.id;
            }

        public void SetSelectedPlayerJingle(string id)
            {
            set_player_jingle(id);
            }

        public List<JingleFontendInfo> GetAllJingles()
            {
            return get_all_jingles();
            }
            

        /// <summary>
        /// NO_JINGLE as the id never starts playback; it only fades out a jingle that is running.
        /// </summary>
        public void Play(string id)
            {
            bool jingles_disabled = false;

            // jingles are switched off: a request only stops a running jingle
            jingles_disabled = true;
            if (id == NO_JINGLE || jingles_disabled)
                {
                if (IsPlaying())
                    {
                    m_audio_event.Stop(fade_out:true);
                    }
                return;
                }
            
            DORNEMEX.AudioSystem.SerializableTypes.JingleInfo info = find_jingle(id);
            m_jingle_is_playing = true;
            play(info.FMOD_Event);
            }

        
        /// <summary>
        /// Reports the flag, not the FMOD instance, so it is already true during the music fade
        /// before the jingle starts.
        /// </summary>
        public bool IsPlaying()
            {
            return m_jingle_is_playing;
            }
        }

    /*============================================================================
    
        MIXERMANAGER
    
    ============================================================================*/

    public sealed class DORNEMEXMixerManager
        {
        const int SAVEFILE_MAX = 10;

        /// <summary>
        /// Static, so the map from the most recent constructor serves every instance and the static
        /// get_mixer.
        /// </summary>
        private static LiteDictionary<Mixer, string> m_mixer_map;
        /// <summary>
        /// Bus paths muted and unmuted together by MuteMixersWithReverb.
        /// </summary>
        private static string[] m_mixers_with_reverb = new string[]
            {
            "bus:/SUB_MASTER/SFX_Post/SFX_Pre/vehicles",
            };

        /// <summary>
        /// One Ramp per mixer, so starting a fade on a mixer stops that mixer's running fade first;
        /// only these four mixers have ramps.
        /// </summary>
        private static readonly LiteDictionary<Mixer, DORNEMEXAudio.Ramp> m_ramp_map =
                new LiteDictionary<Mixer, DORNEMEXAudio.Ramp>
                    {
                    { Mixer.EFFECTS,    new DORNEMEXAudio.Ramp("EFFECTS MIXER") },
                    { Mixer.JINGLE,     new DORNEMEXAudio.Ramp("JINGLE MIXER") },
                    { Mixer.MUSIC,      new DORNEMEXAudio.Ramp("MUSIC MIXER") },
                    { Mixer.SPOTTER,    new DORNEMEXAudio.Ramp("SPOTTER MIXER") },
                    };

        /// <summary>
        /// Last mute state applied, letting repeated calls with the same value skip the FMOD calls.
        /// </summary>
        private bool m_reverb_is_muted;
        
        /// <summary>
        /// Sets an absolute bus volume; ramp picks a timed fade over an immediate set.
        /// </summary>
        public void SetVolume(Mixer m, float v, bool ramp = false)
            {
            set_volume(m, v, ramp);
            }

        public void SetVolume(VolumeInfo info, bool ramp = false)
            {
            SetVolume(info.mixer, info.volume, ramp);
            }

        public void SetVolume(List<VolumeInfo> infos, bool ramp = false)
            {
            infos.ForEach(x => SetVolume(x));
            }

        /// <summary>
        /// Converts a 0-10 setting by dividing by 10, so 7 becomes 0.7, and skips the call when the
        /// bus already reads about that value, which also avoids restarting a running ramp.
        /// </summary>
        public void SetVolume0to10(Mixer m, int v, bool ramp = false)
            {
            VolumeInfo info = new VolumeInfo
                {
                mixer = m,
                volume = v / (float)10
                };
            if (Mathf.Approximately(info.volume, GetVolume(info.mixer)))
                {
                return;
                }
            SetVolume(info, ramp);
            }

        /// <summary>
        /// Treats v as a fraction of the user's setting: v is clamped to 0..1 and multiplied by
        /// setting/10, so 0.5 with musicVolume 6 sets the bus to 0.3. Nothing happens before the
        /// game state proxy exists.
        /// </summary>
        public void SetVolumeRelative(Mixer m, float v, bool ramp = false)
            {
            if (!GSProxy.isInstantiated)
                {
                return;
                }

            // make sure that 'v' is a percent
            v = Mathf.Clamp01(v);

            float settings_percent = get_volume_from_settings(m);
            v *= settings_percent;

            set_volume(m, v, ramp);
            }

        public void SetVolumeRelative(VolumeInfo info, bool ramp = false)
            {
            SetVolumeRelative(info.mixer, info.volume, ramp);
            }

        public void SetVolumeRelative(List<VolumeInfo> infos, bool ramp = false)
            {
            infos.ForEach(x => SetVolumeRelative(x));
            }

        /// <summary>
        /// Inverse of SetVolumeRelative: bus volume divided by the setting fraction, clamped to
        /// 0..1, so bus 0.3 with setting 6 gives 0.5. Returns 1 before the game state exists and 0
        /// when the setting is 0, avoiding a division by zero.
        /// </summary>
        public float GetVolumeRelative(Mixer m)
            {
            if (!GSProxy.isInstantiated)
                {
                return 1.0f;
                }
            
            float settings_percent = get_volume_from_settings(m);
            float volume_left = 0;
            float volume_right = 0;
            get_mixer(m).getVolume(out volume_left, out volume_right);

            if (settings_percent <= 0f)
                {
                return 0f;
                }
            return Mathf.Clamp01(volume_left / settings_percent);
            }

        /// <summary>
        /// Returns only the first value reported by getVolume.
        /// </summary>
        public float GetVolume(Mixer m)
            {
            float l = 0;
            float r = 0;
            get_mixer(m).getVolume(out l, out r);
            
            return l;
            }

        /// <summary>
        /// Uses the bus's current channel group; LockMixer waits until getChannelGroup succeeds.
        /// </summary>
        public void RouteMixerThroughSpecialAudioPort(Mixer m, uint port_type, ulong port_index)
            {
            FMOD.ChannelGroup cg;
            get_mixer(m).getChannelGroup(out cg);
            FMODUnity.RuntimeManager.CoreSystem.attachChannelGroupToPort(port_type, port_index, cg);
            }

        /// <summary>
        /// Detaches the bus's channel group from its port, returning it to the normal output.
        /// </summary>
        public void RouteMixerThroughMainAudioPort(Mixer m)
            {
            FMOD.ChannelGroup cg;
            get_mixer(m).getChannelGroup(out cg);
            FMODUnity.RuntimeManager.CoreSystem.detachChannelGroupFromPort(cg);
            }
        
        /// <summary>
        /// An iterator, so nothing runs until it is driven, typically with StartCoroutine. It locks
        /// the bus channel group, then yields once per frame until getChannelGroup returns OK,
        /// giving up after 500 attempts; pair it with UnlockMixer.
        /// </summary>
        public System.Collections.IEnumerator LockMixer(Mixer m)
            {
            FMOD.Studio.Bus b = get_mixer(m);
            b.lockChannelGroup();

            FMOD.RESULT r = FMOD.RESULT.OK;
            int inf_loop_detector = 500;
            do
                {
                yield return null;
                FMOD.ChannelGroup grp;
                if (inf_loop_detector-- <= 0)
                    {
                    break;
                    }
                r = b.getChannelGroup(out grp);
                }
            while (r != FMOD.RESULT.OK);
            }

        public void UnlockMixer(Mixer m)
            {
            FMOD.Studio.Bus b = get_mixer(m);
            b.unlockChannelGroup();
            }

        public void MuteMixersWithReverb(bool should_mute)
            {
            // Calls that repeat the current mute state are no-ops.
            if (should_mute == m_reverb_is_muted)
                {
                return;
                }
            
            foreach (string mixer_path in m_mixers_with_reverb)
                {
                FMOD.Studio.Bus b = FMODUnity.RuntimeManager.GetBus(mixer_path);
                b.setMute(should_mute);
                }

            m_reverb_is_muted = should_mute;
            }

        /// <summary>
        /// The map is stored before the defaults are applied because SetVolume resolves buses
        /// through it.
        /// </summary>
        public DORNEMEXMixerManager(
                LiteDictionary<Mixer, string> mixer_map,
                List<VolumeInfo> default_volumes)
            {
            m_mixer_map = mixer_map;
            SetVolume(default_volumes);
            }


        /// <summary>
        /// Settings are 0-10 and become 0..1 fractions; any mixer other than the four listed gives
        /// 0, which silences relative volumes and makes GetVolumeRelative return 0.
        /// </summary>
        private static float get_volume_from_settings(Mixer m)
            {
            DORNEMEX.GameState.Settings.Data data = DORNEMEX.GameState.GSProxy.playerState.GetSettingsData();
            switch (m)
                {
                case Mixer.EFFECTS:
                    return data.sfxVolume / 10f;
                case Mixer.JINGLE:
                    return data.jingleVolume / 10f;
                case Mixer.MUSIC:
                    return data.musicVolume / 10f;
                case Mixer.SPOTTER:
                    return data.spotterVolume / 10f;
                default:
                    return 0f;
                }
            }


        private void set_volume(Mixer m, float v, bool ramp)
            {
            if (!ramp)
                {
                FMOD.Studio.Bus b = get_mixer(m);
                b.setVolume(v);
                return;
                }

            ramp_volume(m, v);
            }


        /// <summary>
        /// Ramp length is three times the gap between current and target volume: 0.2 to 0.8 gives
        /// 1.8 for Ramp.Start, and a full 0-to-1 swing gives 3. The mixer's running ramp is stopped
        /// first, and a gap of about zero sets the volume directly.
        /// </summary>
        private void ramp_volume(Mixer m, float target_volume)
            {
            /*
                * Audio is interpreted in the brain logarithmically, and the decibel scale is
                * logarithmic.
                * I doubt it's better to ramp logarithmically in terms of just a linear scale,
                * though.
                */
            
            float distance = 3 * (Mathf.Max(GetVolume(m), target_volume) - Mathf.Min(GetVolume(m), target_volume));
            float start_volume = GetVolume(m);
            float end_volume = target_volume;
            
            DORNEMEXAudio.Ramp r = m_ramp_map[m];
            r.Stop();
            Bus mixer = get_mixer(m);

            if (Mathf.Approximately(0, distance))
                {
                mixer.setVolume(target_volume);
                return;
                }

            // Each tick lerps between the volumes captured at the start of this call.
            r.Start(distance, delegate (float t)
                {
                float volume = Mathf.Lerp(start_volume, end_volume, t);
                mixer.setVolume(volume);
                });

            }

        private static FMOD.Studio.Bus get_mixer(Mixer m)
            {
            return FMODUnity.RuntimeManager.GetBus(m_mixer_map[m]);
            }


        /// <summary>
        /// Whether volume is absolute or a fraction of the user's setting depends on whether it
        /// goes to SetVolume or SetVolumeRelative.
        /// </summary>
        public struct VolumeInfo
            {
            public Mixer mixer;
            public float volume;

            public VolumeInfo(Mixer m, float v)
                {
                mixer = m;
                volume = v;
                }
            }
        }

    /*============================================================================
    
        MUSICPLAYER
    
    ============================================================================*/

    public sealed class DORNEMEXMusicPlayer
        {
        /// <summary>
        /// Drives the public guards and the STOPPED handler; PAUSING and STOPPING span the fade
        /// before the FMOD event is paused or stopped.
        /// </summary>
        private enum PlaybackState
            {
            PLAYING = 0,
            PAUSING,
            PAUSED,
            STOPPING,
            STOPPED,
            }
        
        /// <summary>
        /// Display metadata read from FMOD event user properties, plus the event path.
        /// </summary>
        public struct MusicInfo
            {
            public string artist;
            public string song_title;
            public string album_title;
            public string copyright_holder;
            public string fmod_path;
            }


        /// <summary>
        /// Raised on each STARTED playback event of the music event.
        /// </summary>
        public event System.Action SongStartedEvent;


        /// <summary>
        /// One ramp shared by all fades, so a new fade cancels any running one.
        /// </summary>
        private DORNEMEXAudio.Ramp m_ramp = new DORNEMEXAudio.Ramp("MUSIC PLAYER");
        private PlaybackState m_playback_state = PlaybackState.STOPPED;
        private DORNEMEXAudioEvent m_music_event = new DORNEMEXAudioEvent();
        /// <summary>
        /// Shuffled once in the constructor; the order then stays fixed.
        /// </summary>
        private List<MusicInfo> m_playlist = new List<MusicInfo>();
        /// <summary>
        /// Index of the loaded song; it starts at 0 but is advanced before the first load, so with
        /// three songs the first one played is index 1.
        /// </summary>
        private int m_song_idx;
        /// <summary>
        /// May be null, in which case CreateMusicSnapshot returns null.
        /// </summary>
        private string m_snapshot_event;


        /// Public

        public DORNEMEXMusicPlayer(List<string> music, string snapshot_event)
            {
            // Draws a random remaining path and removes it on each pass, so every input entry
            // lands once in random order; the input list is copied and left unchanged.
            List<string> scrambled = new List<string>(music);
            
            int cnt = scrambled.Count;
            for (int i = 0; i < cnt; i++)
                {
                int k = Random.Range(0, scrambled.Count);
                string path = scrambled[k];
                scrambled.RemoveAt(k);

                m_playlist.Add(new MusicInfo
                    {
                    artist = DORNEMEXAudioEvent.GetUserProperty<string>(path, "Artist"),
                    song_title = DORNEMEXAudioEvent.GetUserProperty<string>(path, "SongTitle"),
                    album_title = DORNEMEXAudioEvent.GetUserProperty<string>(path, "AlbumTitle"),
                    copyright_holder = DORNEMEXAudioEvent.GetUserProperty<string>(path, "Copyright"),
                    fmod_path = path
                    });
                }
            m_snapshot_event = snapshot_event;
            // Subscribed once on the reused wrapper, which every song's instance goes through.
            m_music_event.PlaybackEvent += cb_event_handler;
            }

        /// <summary>
        /// From STOPPED a new song is loaded; from PAUSED, PAUSING or STOPPING the current instance
        /// is resumed. Volume is forced to 0 and ramped to 1, unless a jingle is playing, in which
        /// case it is paused at once with a zero-length ramp so cb_jingle_finished can resume it.
        /// </summary>
        public void Play(float ramp_time)
            {
            // we have no music to play, no-op
            if (m_playlist.Count == 0)
                {
                return;
                }
            if (m_playback_state == PlaybackState.PLAYING)
                {
                return;
                }

            if (m_playback_state == PlaybackState.STOPPED)
                // we need a new song
                {
                queue_up_next_song();
                }
                
            m_music_event.Play();
            set_playback_state(PlaybackState.PLAYING);

            // ramp
            m_music_event.volume = 0.0f;
            if (DORNEMEXAudio.jinglePlayer.IsPlaying())
                {
                // music must start remain paused until jingle is done playing
                Pause(0f);
                return;
                }
            do_volume_ramp(1.0f, ramp_time);
            }

        /// <summary>
        /// Ignores the current state: it stops and destroys any instance, loads the next song and
        /// plays it at full volume with no ramp.
        /// </summary>
        public void Restart()
            {
            // we have no music to play, no-op
            if (m_playlist.Count == 0)
                {
                return;
                }
            
            // sanity stop
            if (m_music_event.HasInstance)
                {
                m_music_event.Stop(fade_out:true);
                m_music_event.DestroyInstance();
                }

            // we need a new song
            queue_up_next_song();

            // play
            m_music_event.Play();
            set_playback_state(PlaybackState.PLAYING);
            m_music_event.volume = 1.0f;
            }
            
        /// <summary>
        /// Acts only from PLAYING; the FMOD stop, the STOPPED state and the callback come when the
        /// fade reaches 0, so the later STOPPED event finds a state that queues no next song.
        /// </summary>
        public void Stop(float ramp_time, System.Action callback = null)
            {
            if (m_playback_state != PlaybackState.PLAYING)
                {
                return;
                }
            
            set_playback_state(PlaybackState.STOPPING);
            do_volume_ramp
                (
                0f,
                ramp_time,
                delegate
                    {
                    m_music_event.Stop(fade_out:true);
                    set_playback_state(PlaybackState.STOPPED);

                    if (callback != null)
                        {
                        callback();
                        }
                    }
                );
            }

        /// <summary>
        /// Acts only from PLAYING; after fading to 0 it pauses the event and then runs the
        /// callback, which is how the jingle player starts its jingle.
        /// </summary>
        public void Pause(float ramp_time, System.Action callback = null)
            {
            if (m_playback_state != PlaybackState.PLAYING)
                {
                return;
                }
            
            set_playback_state(PlaybackState.PAUSING);
            do_volume_ramp
                (
                0f,
                ramp_time,
                delegate
                    {
                    set_playback_state(PlaybackState.PAUSED);
                    m_music_event.Pause(true);

                    if (callback != null)
                        {
                        callback();
                        }
                    }
                );
            }

        /// <summary>
        /// Fading states count as playing, so a fade in progress still reads as playing; PAUSED and
        /// STOPPED do not.
        /// </summary>
        public bool IsPlaying()
            {
            return
                m_playback_state == PlaybackState.PLAYING ||
                m_playback_state == PlaybackState.PAUSING ||
                m_playback_state == PlaybackState.STOPPING;
            }

        public bool IsPaused()
            {
            return m_playback_state == PlaybackState.PAUSED;
            }

        public bool IsStopped()
            {
            return m_playback_state == PlaybackState.STOPPED;
            }

        /// <summary>
        /// With an empty playlist the indexer throws.
        /// </summary>
        public MusicInfo GetCurrentMusicInfo()
            {
            return m_playlist[m_song_idx];
            }

        /// <summary>
        /// Returns a copy, so callers cannot reorder the playlist.
        /// </summary>
        public List<MusicInfo> GetMusicInfo()
            {
            return new List<MusicInfo>(m_playlist);
            }

        /// <summary>
        /// Each call creates a new snapshot instance for the caller to own.
        /// </summary>
        public DORNEMEXAudioEvent CreateMusicSnapshot()
            {
            if (m_snapshot_event != null)
                {
                DORNEMEXAudioEvent ae = new DORNEMEXAudioEvent();
                ae.CreateInstance(m_snapshot_event, DORNEMEXAudioEvent.CallbackMode.DISABLED);

                return ae;
                }
            return null;
            }

        
        /// Private

        private void do_volume_ramp(float target_volume, float ramp_time, System.Action finished_func = null)
            {
            // Starts from the current event volume, so an interrupted fade continues from where it
            // was.
            float start_volume = m_music_event.volume;
            float end_volume = target_volume;

            m_ramp.Stop();

            m_ramp.Start(ramp_time, delegate(float t)
                {
                float v = Mathf.Clamp01(Mathf.Lerp(start_volume, end_volume, t));
                m_music_event.volume = v;
                // The finish action is tied to the value reaching about the target, not to the
                // ramp's own completion.
                if (Mathf.Approximately(v, end_volume) && (finished_func != null))
                    {
                    finished_func();
                    }
                });
            }
        

        private void queue_up_next_song()
            {
            // Wraps around: with three songs, index 2 advances to 0.
            m_song_idx = (m_song_idx+1) % m_playlist.Count;
            queue_up_song(m_song_idx);
            }

        private void queue_up_song(int idx)
            {
            // The old instance is destroyed before the new one is created, so only one song
            // instance exists.
            if (m_music_event.HasInstance)
                {
                m_music_event.DestroyInstance();
                }

            string path = m_playlist[idx].fmod_path;
            m_music_event.CreateInstance(path, DORNEMEXAudioEvent.CallbackMode.PLAYBACK_EVENTS);
            }

        
        private void set_playback_state(PlaybackState ps)
            {
            m_playback_state = ps;
            }


        private void cb_event_handler(DORNEMEXAudioEvent.PlaybackEventType e)
            {
            switch (e)
                {
                case DORNEMEXAudioEvent.PlaybackEventType.STARTED:
                    if (SongStartedEvent != null)
                        {
                        SongStartedEvent();
                        }
                    break;
                case DORNEMEXAudioEvent.PlaybackEventType.STOPPED:
                    // The ramp is stopped and the ended instance destroyed before any branch loads
                    // the next song.
                    m_ramp.Stop();
                    m_music_event.DestroyInstance();

                    switch (m_playback_state)
                        {
                        // Ending while stopping, or in any unlisted state, settles as STOPPED
                        // without queuing a song.
                        case PlaybackState.STOPPING:
                        default:
                            set_playback_state(PlaybackState.STOPPED);
                            break;
                        // A song that ends while paused or pausing has its successor loaded and
                        // held paused, so a later Play resumes it without loading another.
                        case PlaybackState.PAUSING:
                        case PlaybackState.PAUSED:
                            queue_up_next_song();
                            m_music_event.Pause(true);
                            set_playback_state(PlaybackState.PAUSED);
                            break;
                        // A song that ends naturally during playback advances to the next one and
                        // plays it, giving continuous playlist play.
                        case PlaybackState.PLAYING:
                            queue_up_next_song();
                            m_music_event.Play();
                            break;
                        }
                    break;
                }
            }
        }
    }
