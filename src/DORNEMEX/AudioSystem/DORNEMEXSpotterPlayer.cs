/*
 * Plays the race spotter and announcer voice lines through one shared audio event instance,
 * choosing each line from race state. Start subscribes to the race message relayer. Its start
 * callback registers for pause and race-mode notifications and creates the nested Announcer, and
 * Stop undoes all of these. On each update tick the announcer's state handler runs its lap,
 * qualifying, practice and chatter logic. Then, once the event has stopped, the next spotter
 * phrase is pulled from PhysDLL and mapped to an announcer phrase. Event paths are a per-spotter
 * prefix plus an enum name and optional postfixes, and a line plays only if that event exists.
 */
using System.Collections.Generic;
using PhysType;
using Overlay;
using System;
using System.Collections;
using DORNEMEX.AudioSystem.SerializableTypes;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;
using DORNEMEX.TrackData;
using DORNEMEX.GameState;

namespace DORNEMEX.AudioSystem {
    /// <summary>
    /// Class that manages sound events.
    /// </summary>
    public sealed class DORNEMEXSpotterPlayer : IPauseListener {
        public const string DEFAULT_SPOTTER_STRING = "";

        //------------------------------------------------------------------------------------------------------
        // Private
        //------------------------------------------------------------------------------------------------------
        private const string SPOTTER_EVENT_PREFIX = "event:/Announcer/";
        /// <summary>
        /// Relative mixer volume at or below which a fade that is lowering the volume also cuts off
        /// the current phrase (see MaybeSetFadeVolume).
        /// </summary>
        private const float FADE_STOP_LEVEL = 0.15f;
        /// <summary>
        /// Unlock category passed with a bank's DLC key when checking whether a DLC spotter may be
        /// offered.
        /// </summary>
        private const string UNLOCK_CATEGORY = "Spotter";
        /// <summary>
        /// The single event instance shared by the spotter and the announcer. Every play path
        /// destroys the old instance before creating a new one, so a new line replaces whatever was
        /// loaded.
        /// </summary>
        private readonly DORNEMEXAudioEvent m_evt = new DORNEMEXAudioEvent();
        /// <summary>
        /// All known spotter banks. The player is selected from this list and it is filtered for
        /// the selection menu.
        /// </summary>
        private List<SpotterBankInfo> m_spotter_infos;
        /// <summary>
        /// When not NONE or MAX, this value is appended in parentheses to the event names of the
        /// finish phrases in m_overridable_phrases.
        /// </summary>
        private SpotterPhraseOverride m_phrase_override = SpotterPhraseOverride.NONE;
        private SpotterBankInfo m_selected_spotter;
        /// <summary>
        /// Event path prefix for the selected spotter, rebuilt by SetCurrentSpotter. Every spotter
        /// and announcer event string starts with it.
        /// </summary>
        private string m_fmod_path;
        /// <summary>
        /// Set from the race-mode callback. While true, play_spotter_phrase plays nothing.
        /// </summary>
        private bool m_burnout_mode;
        /// <summary>
        /// Created in cb_start, so it is null until the relayer's start event has fired.
        /// </summary>
        private Announcer m_announcer;

        /// <summary>
        /// Phrases skipped by VerifySpotterPhrases when it checks that events exist.
        /// </summary>
        private static readonly List<SpotterPhraseID> m_unused_phrases = new List<SpotterPhraseID>() {
            SpotterPhraseID.SP_X_CAR_LEFT, SpotterPhraseID.SP_X_CAR_RIGHT, SpotterPhraseID.SP_GREEN_FLAG_RACING, SpotterPhraseID.SP_ENGINE_DAMAGED, SpotterPhraseID.SP_RADIATOR_DAMAGED
            ,SpotterPhraseID.SP_BRAKE_DAMAGE, SpotterPhraseID.SP_CLUTCH_FAILURE, SpotterPhraseID.SP_GRILLE_DEBRIS, SpotterPhraseID.SP_POWER_STEERING, SpotterPhraseID.SP_GOT_LEAD 
            ,SpotterPhraseID.SP_LOST_LEAD, SpotterPhraseID.SP_X_IS_PITTING, SpotterPhraseID.SP_PITS_ARE_OPEN, SpotterPhraseID.SP_PITS_ARE_CLOSED, SpotterPhraseID.SP_RESTART_IS_IMMINENT
            ,SpotterPhraseID.SP_HERE_COME_LAPPED_CARS, SpotterPhraseID.SP_X_HAS_CRASHED, SpotterPhraseID.SP_THERES_A_WRECK_X, SpotterPhraseID.SP_THERES_A_SPIN_X, SpotterPhraseID.SP_CAR_FIRST
            ,SpotterPhraseID.SP_CAR_LAST, SpotterPhraseID.SP_TURN1, SpotterPhraseID.SP_TURN2, SpotterPhraseID.SP_TURN3, SpotterPhraseID.SP_TURN4  };
        /// <summary>
        /// Finish phrases that take the phrase override suffix when an override is active.
        /// </summary>
        private static readonly List<SpotterPhraseID> m_overridable_phrases = new List<SpotterPhraseID>() {
            SpotterPhraseID.SP_BAD_FINISH, SpotterPhraseID.SP_TOP_FIVE, SpotterPhraseID.SP_TOP_TEN, SpotterPhraseID.SP_TOP_TWENTY, SpotterPhraseID.SP_WON
        };
        /// <summary>
        /// Finish phrases that a career goal-achieved line may replace (see
        /// should_use_goal_achieved_phrase).
        /// </summary>
        private static readonly List<SpotterPhraseID> m_career_goal_replaceable_phrases = new List<SpotterPhraseID>() {
            SpotterPhraseID.SP_BAD_FINISH, SpotterPhraseID.SP_TOP_TWENTY ,
        };

        //------------------------------------------------------------------------------------------------------
        // Publics
        //------------------------------------------------------------------------------------------------------

        public DORNEMEXSpotterPlayer(List<SpotterBankInfo> infos) {
            // The list is kept by reference, not copied, and SetToDefault immediately selects the
            // entry flagged IsDefault.
            m_spotter_infos = infos;
            SetToDefault();
        }

        /// <summary>
        /// Only hooks the relayer. Pause registration, race-mode subscription and the Announcer are
        /// deferred to cb_start.
        /// </summary>
        public void Start() {
            // Each update tick drives announcer logic and pulls the next spotter phrase.
            DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate += cb_update;
            DORNEMEXRaceMessageRelayer.Instance.e_OnStart += cb_start;
        }

        /// <summary>
        /// Reverses Start and cb_start. Each global is looked up with TryGlobal or an
        /// IsInstantiated check, so Stop still works while those objects are being torn down.
        /// </summary>
        public void Stop() {
            DORNEMEXPauseController pause_controller = DORNEMEXPauseController.TryGlobal();
            if ( pause_controller != null) {
                pause_controller.Unregister(this);
            }

            DORNEMEXGameMaster gamemaster = DORNEMEXGameMaster.TryGlobal();
            if ( gamemaster != null) {
                gamemaster.RestartNewRaceModeEvent -= cb_new_race_mode;
            }
            // Stops any playing line before the instance is destroyed.
            if (m_evt.isPlaying) { m_evt.Stop(false); }
            m_evt.DestroyInstance();

            if ( DORNEMEXRaceMessageRelayer.IsInstantiated) {
                DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate -= cb_update;
                DORNEMEXRaceMessageRelayer.Instance.e_OnStart -= cb_start;
            }
        }

        /// <summary>
        /// Forwarded to the announcer, which marks the intro as skipped so the volume fade is
        /// obeyed again during the long intro. This relies on cb_start having created m_announcer.
        /// </summary>
        public void NotifyIntroSkip() {
            if ( SpotterIsAnnouncer()) {
				m_announcer.NotifyIntroSkip();
			}
        }

        /// <summary>
        /// Applies a fade level to the spotter mixer channel unless the announcer says the fade
        /// should be ignored, in which case the channel is held at full volume.
        /// </summary>
        public void MaybeSetFadeVolume(float v) {
            bool should_obey_volume_fade = true;
            if ( SpotterIsAnnouncer()) {
				should_obey_volume_fade = m_announcer.ShouldObeyVolumeFade();
			}

            if ( should_obey_volume_fade) {
                // weird logic here because setting volume to the same volume repeatedly kills the fade sound
                bool do_set = v < DORNEMEXAudio.mixerManager.GetVolumeRelative(Mixer.SPOTTER);
                DORNEMEXAudio.mixerManager.SetVolumeRelative(Mixer.SPOTTER, v);
                if ( v <= FADE_STOP_LEVEL && do_set) {
                    ForceStopCurrentPhrase();
                }
            }
            else {
                // Ignored fades, such as during an unskipped long intro, force the channel back to
                // 1.0 so the intro stays audible.
                DORNEMEXAudio.mixerManager.SetVolumeRelative(Mixer.SPOTTER, 1.0f);
            }
        }

        public void AnnouncerTalkAboutQualifyResults() {
            if ( SpotterIsAnnouncer()) {
                m_announcer.PlayAnnouncerPhrase( Announcer.AnnouncerPhraseID.AN_QUALIFY_RESULTS);
            }
        }

        public void AnnouncerTalkAboutPracticeResults() {
            if ( SpotterIsAnnouncer()) {
                m_announcer.PlayAnnouncerPhrase( Announcer.AnnouncerPhraseID.AN_PRACTICE_RESULTS);
            }
        }

        /// <summary>
        /// Arms a one-shot flag in the announcer that swallows the next AN_RACE_RESULTS request.
        /// </summary>
        public void IgnoreNextRaceResultsPhrase() {
            if ( SpotterIsAnnouncer()) {
                m_announcer.IgnoreNextRaceResultsPhrase();
            }
        }

        public void AnnouncerTalkAboutRaceResults() {
            if ( SpotterIsAnnouncer()) {
                m_announcer.PlayAnnouncerPhrase( Announcer.AnnouncerPhraseID.AN_RACE_RESULTS);
            }
        }

        /// <summary>
        /// Stops immediately (Stop(true)) and does nothing when no instance has been created yet.
        /// </summary>
        public void ForceStopCurrentPhrase() {
            if ( m_evt != null && m_evt.HasInstance) {
                m_evt.Stop( true );
            }
        }

        public void StartRacedayAnnouncerChatter() {
            if ( SpotterIsAnnouncer()) {
                m_announcer.StartRacedayAnnouncerChatter();
            }
        }

        /// <summary>
        /// Returns friendly names of non-DLC banks and unlocked DLC banks, in list order.
        /// </summary>
        public List<string> GetAllSpotters() {
            return m_spotter_infos.FindAll(can_be_selected).ConvertAll(x => x.FriendlyName);
		}

        /// <summary>
        /// A null or empty name selects the default bank. Otherwise the first bank whose friendly
        /// name matches exactly is selected.
        /// </summary>
        public void SetCurrentSpotter(string name) {
			if (string.IsNullOrEmpty(name)) {
				m_selected_spotter = m_spotter_infos.Find(x => x.IsDefault);
			} else {
				m_selected_spotter = m_spotter_infos.Find(x => x.FriendlyName == name);
			}
            string bank_str = m_selected_spotter.id;
            // The bank id becomes a folder under the announcer prefix. For example, an id "Bravo"
            // gives "event:/Announcer/Bravo/", while an empty id leaves just the prefix.
            m_fmod_path = SPOTTER_EVENT_PREFIX + (string.IsNullOrEmpty(bank_str) ? string.Empty : bank_str + "/");
        }

        public string GetCurrentSpotter() {
			return m_selected_spotter.FriendlyName;
		}

        public string GetBankForCurrentSpotter() {
            return m_selected_spotter.Bank;
        }

		public void SetToDefault() {
			SetCurrentSpotter(null);
		}

        /// <summary>
        /// Pause and resume are applied to the shared event instance only.
        /// </summary>
        void IPauseListener.NotifyPauseStatus( bool is_paused) {
			if(m_evt == null) { return; }
			m_evt.Pause(is_paused);
        }

        /// <summary>
        /// Returns true unconditionally, so every caller in this class takes its announcer branch.
        /// </summary>
        public bool SpotterIsAnnouncer() { 
            return true; 
        }

        /// <summary>
        /// Set externally. Read when building spotter event names and when deciding on the career
        /// goal-achieved line.
        /// </summary>
        public SpotterPhraseOverride phraseOverride {
            get { return m_phrase_override; }
            set{ m_phrase_override = value; }
        }

        //------------------------------------------------------------------------------------------------------
        // Debug
        //------------------------------------------------------------------------------------------------------
        public void VerifySpotterPhrases() {
            if ( SpotterIsAnnouncer()) {
                return;
            }

            Action<string> verify = x => {
                DORNEMEXAudio.EventExists(x);
            };

            m_spotter_infos.ForEach(info => {
                string bank_str = info.id;
                // Always adds the slash here, unlike SetCurrentSpotter, which omits it for an
                // empty id.
                string prefix = SPOTTER_EVENT_PREFIX + bank_str + "/";

                for ( int i = 1; i < (int)SpotterPhraseID.SP_MAX; i++) {
                    if ( i > 70 && i < 113) { continue; }

                    SpotterPhraseID phrase = (SpotterPhraseID)i;
                    if ( m_unused_phrases.Contains(phrase)) { continue; }

                    // Concatenating an enum appends its member name, so the event name is the enum
                    // member's name.
                    string event_string = prefix + phrase;
                    verify.Invoke( event_string);

                    if ( is_overridable( phrase)) {
                        for ( int overrideID = 0; overrideID < 5; overrideID++) {
                            verify.Invoke( event_string + get_override_string(phrase));
                        }
                    }
                }
            });
        }

        //------------------------------------------------------------------------------------------------------
        // Callbacks
        //------------------------------------------------------------------------------------------------------
		private void cb_new_race_mode( PhysType.RaceMode rm) { 
			m_burnout_mode = (rm == RaceMode.VRM_BURNOUT_MODE);
			if( SpotterIsAnnouncer()) {
				m_announcer.NotifyRaceModeChanged( rm);
			}        
        }

		/// <summary>
		/// Runs when the race starts. Pause registration and the race-mode subscription here are
		/// undone in Stop. A fresh Announcer is built each time, and it replaces the static player
		/// reference the nested class uses.
		/// </summary>
		private void cb_start() { 
            DORNEMEXPauseController.GetGlobal().Register( this );
			DORNEMEXGameMaster.GetGlobal().RestartNewRaceModeEvent += cb_new_race_mode;
            if ( SpotterIsAnnouncer()) {
                m_announcer = new Announcer( this );
            }
        }

		/// <summary>
		/// Announcer state runs every tick first, so lap and chatter logic proceed even while a
		/// line is playing.
		/// </summary>
		private void cb_update() {
            if ( m_announcer != null) { m_announcer.Update(); }

            // not done yet!
            DORNEMEXAudioEvent.PlaybackState playback_state = m_evt.playbackState;
            // A new spotter phrase is only requested once the current event reports Stopped, so a
            // playing, starting or stopping line is never interrupted by the spotter.
            if ( playback_state != DORNEMEXAudioEvent.PlaybackState.Stopped) {
                return;
            }

            // The native id is cast straight to SpotterPhraseID; ids with no announcer mapping
            // become AN_NONE and play nothing.
            SpotterPhraseID phrase = (SpotterPhraseID)PhysDLL.SpotterGrabNextPhrase();

            if ( SpotterIsAnnouncer()) {
                m_announcer.PlaySpotterPhraseAsAnnouncerPhrase( phrase);
            }
            else {
                play_spotter_phrase( phrase);
            }
        }

        /// <summary>
        /// Plays a spotter phrase directly. It does nothing while the announcer is active, in
        /// burnout mode, or for the two placeholder ids.
        /// </summary>
        private void play_spotter_phrase(SpotterPhraseID phrase) {
            if ( SpotterIsAnnouncer()) {
                return;
            }

            if ( m_burnout_mode) {
                return;
            }

            // SP_NONE and SP_MAX are not real phrases and have no event.
            if ( phrase == SpotterPhraseID.SP_NONE || phrase == SpotterPhraseID.SP_MAX) {
                return;
            }

            // On road-course tracks the six lateral call-outs are swapped for their road-course
            // variants, and every other phrase passes through.
            if ( is_road_course()) {
                phrase = maybe_get_roadcourse_phrase( phrase);
            }

            string event_string = get_event_string( phrase);

            // The old instance is destroyed even when the new event does not exist, so a missing
            // event leaves silence rather than the previous line.
            m_evt.DestroyInstance();
            if ( DORNEMEXAudio.EventExists( event_string)) {
                m_evt.CreateInstance( event_string);
                m_evt.Play();
            }
        }

        /// <summary>
        /// A career goal-achieved line takes priority and carries no override suffix. Otherwise the
        /// name is the path plus the phrase name plus any override. For example, SP_WON with
        /// override CC_B gives path + "SP_WON(CC_B)".
        /// </summary>
        private string get_event_string(SpotterPhraseID phrase) {
            if ( should_use_goal_achieved_phrase( phrase)) {
                return m_fmod_path + SpotterPhraseID.SP_GOAL_ACHIEVED;
            }

            string event_string = m_fmod_path + phrase;
            string optional_override_string = get_override_string( phrase);

			return optional_override_string != null ? event_string + optional_override_string : event_string;
        }

        /// <summary>
        /// Returns null, meaning no suffix, when the override is NONE or MAX or the phrase is not a
        /// finish phrase.
        /// </summary>
        private string get_override_string(SpotterPhraseID phrase) {
            return ( m_phrase_override != SpotterPhraseOverride.NONE &&
                     m_phrase_override != SpotterPhraseOverride.MAX &&
                     is_overridable( phrase)) ? "(" + m_phrase_override + ")" : null;
        }

        private static bool is_overridable(SpotterPhraseID phrase) { 
			return m_overridable_phrases.Contains( phrase);
		}

        //------------------------------------------------------------------------------------------------------
        // Career Helpers
        //------------------------------------------------------------------------------------------------------
        private bool should_use_goal_achieved_phrase(SpotterPhraseID phrase) {
            if ( m_phrase_override != SpotterPhraseOverride.NONE && m_phrase_override != SpotterPhraseOverride.CC_B) { return false; }
            if ( !m_career_goal_replaceable_phrases.Contains( phrase)) { return false; }
            if ( !did_achieve_goal()) { return false; }
            return true;
        }

        /// <summary>
        /// Lower positions are better, so finishing 8th against a goal of 10th counts as achieved,
        /// and finishing exactly on the goal also counts.
        /// </summary>
        private static bool did_achieve_goal() { 
			ICareerStatus career_status = DORNEMEXGameMaster.GetGlobal().GetCareerStatus();
            return ( career_status.GetFinishPosition() <= career_status.GetGoalPos());
        }

        private SpotterPhraseID maybe_get_roadcourse_phrase( SpotterPhraseID phrase) {
            switch ( phrase) {
                case SpotterPhraseID.SP_CAR_LEFT: return SpotterPhraseID.SP_CAR_LEFT_ROAD_COURSE;
                case SpotterPhraseID.SP_CAR_RIGHT: return SpotterPhraseID.SP_CAR_RIGHT_ROAD_COURSE;
                case SpotterPhraseID.SP_CLEAR_LEFT: return SpotterPhraseID.SP_CLEAR_LEFT_ROAD_COURSE;
                case SpotterPhraseID.SP_CLEAR_RIGHT: return SpotterPhraseID.SP_CLEAR_RIGHT_ROAD_COURSE;
                case SpotterPhraseID.SP_STAY_LEFT: return SpotterPhraseID.SP_STAY_LEFT_ROAD_COURSE;
                case SpotterPhraseID.SP_STAY_RIGHT: return SpotterPhraseID.SP_STAY_RIGHT_ROAD_COURSE;
            }
            return phrase;
        }

        private static bool is_road_course() {
            // A missing event info is treated as not a road course.
            IEventInfo event_info = DORNEMEXOptionsHub.GetGlobal().GetEventInfo();
            return event_info != null && event_info.track.spotterTrackType == TrackType.ROAD;
        }

        private static bool is_big_event() {
            // Used by the announcer when choosing heat intro postfixes. Missing heat rules count
            // as not a big event.
            HeatRules r = DORNEMEXOptionsHub.GetGlobal().GetHeatRules();
            return r != null && r.IsBigEvent();
        }

        private static bool can_be_selected(SpotterBankInfo info) {
            // Non-DLC banks are always selectable. DLC banks need their unlock key under the
            // Spotter category.
            return !info.IsDLC || BaseSingleton<DLCUnlockManager>.Instance.IsUnlocked(UNLOCK_CATEGORY, info.DLCUnlockKey);
        }

        /// <summary>
        /// Announcer logic built on the outer player's event and path. Both the player reference
        /// and the intro-skipped flag are static, so they are shared by all Announcer instances,
        /// and the newest instance's player is used by every static helper.
        /// </summary>
        private class Announcer {
            private static DORNEMEXSpotterPlayer m_spotter_player;
            private static bool m_user_skipped_intro;
            private bool m_ignore_next_race_results_phrase;
            private AnnouncerSpecialStateHandler m_special_state_handler = new AnnouncerSpecialStateHandler();

            public Announcer( DORNEMEXSpotterPlayer spotter_player) {
                m_spotter_player = spotter_player;
            }

            /// <summary>
            /// Maps spotter phrases to announcer phrases. Finish phrases depend on field size, and
            /// any unmapped phrase, including SP_NONE, yields AN_NONE, which play_announcer_phrase
            /// ignores.
            /// </summary>
            private static AnnouncerPhraseID get_announcer_phrase_from_spotter_phrase(SpotterPhraseID sp) {
                switch ( sp) {
                    case( SpotterPhraseID.SP_TEN_TO_GO): 	        return AnnouncerPhraseID.AN_TEN_TO_GO;
                    case( SpotterPhraseID.SP_FIVE_TO_GO): 	        return AnnouncerPhraseID.AN_FIVE_TO_GO;
                    case( SpotterPhraseID.SP_TWO_TO_GO): 	        return AnnouncerPhraseID.AN_TWO_TO_GO;
                    case( SpotterPhraseID.SP_LAST_LAP):		        return AnnouncerPhraseID.AN_LAST_LAP;
                    case( SpotterPhraseID.SP_HALF_WAY): 	        return AnnouncerPhraseID.AN_HALF_WAY;
                    case( SpotterPhraseID.SP_GREEN_FLAG): 	        return AnnouncerPhraseID.AN_GREEN_FLAG;
                    case( SpotterPhraseID.SP_GETREADY): 	        return AnnouncerPhraseID.AN_GET_READY;
                    case( SpotterPhraseID.SP_BEST_LAP): 	        return AnnouncerPhraseID.AN_BEST_LAP;
                    case( SpotterPhraseID.SP_BEST_LAP_EVER): 	    return AnnouncerPhraseID.AN_BEST_LAP;
                    case( SpotterPhraseID.SP_WON): 		            return get_finish_phrase( sp);
                    case( SpotterPhraseID.SP_TOP_FIVE): 	        return get_finish_phrase( sp);
                    case( SpotterPhraseID.SP_TOP_TEN): 		        return get_finish_phrase( sp);
                    case( SpotterPhraseID.SP_TOP_TWENTY): 	        return get_finish_phrase( sp);
                    case( SpotterPhraseID.SP_BAD_FINISH): 	        return get_finish_phrase( sp);
                    case( SpotterPhraseID.SP_DONE_QUALIFY): 	    return AnnouncerPhraseID.AN_QUALIFY_FINISH;
                    case( SpotterPhraseID.SP_QUALIFY_LAP): 	        return AnnouncerPhraseID.AN_QUALIFY_LAP_START;
                    case( SpotterPhraseID.SP_WRONG_WAY): 	        return AnnouncerPhraseID.AN_WRONG_WAY;
                    case( SpotterPhraseID.SP_YELLOW_FLAG): 	        return AnnouncerPhraseID.AN_YELLOW_FLAG;
                }
                return AnnouncerPhraseID.AN_NONE;
            }

            /// <summary>
            /// Picks a finish line by active car count. With 10 or fewer cars only a win is singled
            /// out; up to 15 cars a top five also counts; larger fields add top ten and map top
            /// twenty to AN_PLAYER_BOTTOM. For example, with 12 cars SP_TOP_TEN gives
            /// AN_RACE_FINISH.
            /// </summary>
            private static AnnouncerPhraseID get_finish_phrase( SpotterPhraseID sp) {
                int active_racing_cars = OverlayHelper.GetActiveRacingCarCount();
                if ( active_racing_cars <= 10) {
                    return sp == SpotterPhraseID.SP_WON ? AnnouncerPhraseID.AN_PLAYER_WIN : AnnouncerPhraseID.AN_RACE_FINISH;
                }
                if ( active_racing_cars <= 15) {
                    switch ( sp) {
                        case( SpotterPhraseID.SP_WON): return AnnouncerPhraseID.AN_PLAYER_WIN;
                        case( SpotterPhraseID.SP_TOP_FIVE): return AnnouncerPhraseID.AN_PLAYER_TOP_FIVE;
                    }
                    return AnnouncerPhraseID.AN_RACE_FINISH;
                }
                switch ( sp) {
                    case( SpotterPhraseID.SP_WON): return AnnouncerPhraseID.AN_PLAYER_WIN;
                    case( SpotterPhraseID.SP_TOP_FIVE): return AnnouncerPhraseID.AN_PLAYER_TOP_FIVE;
                    case( SpotterPhraseID.SP_TOP_TEN): return AnnouncerPhraseID.AN_PLAYER_TOP_TEN;
                    case( SpotterPhraseID.SP_TOP_TWENTY): return AnnouncerPhraseID.AN_PLAYER_BOTTOM;
                }
                return AnnouncerPhraseID.AN_RACE_FINISH;
            }

            private static void play_announcer_phrase( AnnouncerPhraseID phrase, string optional_postfix = null) {
                if ( phrase == AnnouncerPhraseID.AN_NONE) { return; }
                // A null postfix adds nothing to the string, so the name is the spotter path plus
                // the phrase name.
                string original_string = m_spotter_player.m_fmod_path + phrase + optional_postfix;

                // Race results wait for the current line to finish through a coroutine. Every
                // other phrase cuts off whatever is loaded right away.
                if ( phrase == AnnouncerPhraseID.AN_RACE_RESULTS) {
                    DORNEMEXCoroutine.StartCoroutine( play_announcer_phrase_when_current_phrase_is_finished( original_string));
                }
                else {
                    destroy_old_event_and_play_if_exists( original_string);
                }

            }

            /// <summary>
            /// Polls once per frame until the shared event is no longer really playing, then plays
            /// the event. A line started in the meantime is replaced when this resumes.
            /// </summary>
            private static IEnumerator play_announcer_phrase_when_current_phrase_is_finished( string event_string) {
                while ( m_spotter_player.m_evt.isReallyPlaying) {
                    yield return null;
                }
                destroy_old_event_and_play_if_exists( event_string);
            }

            /// <summary>
            /// Same replace-then-play order as play_spotter_phrase, but the event is played at the
            /// world origin.
            /// </summary>
            private static void destroy_old_event_and_play_if_exists( string event_string) {
                m_spotter_player.m_evt.DestroyInstance();
                if ( DORNEMEXAudio.EventExists( event_string)) {
                    m_spotter_player.m_evt.CreateInstance( event_string);
                    m_spotter_player.m_evt.PlayAt(UnityEngine.Vector3.zero);
                }
            }

            public void NotifyIntroSkip() { 
                m_user_skipped_intro = true;
            }

            /// <summary>
            /// During heats, the green flag of the last main event (postfix "_A") is swapped for
            /// its own line, but only while the focus car's current lap is still 0.
            /// </summary>
            public void PlaySpotterPhraseAsAnnouncerPhrase( SpotterPhraseID sp) {
                AnnouncerPhraseID ap = get_announcer_phrase_from_spotter_phrase( sp);
                if ( ap == AnnouncerPhraseID.AN_GREEN_FLAG && DORNEMEXGameMaster.GetGlobal().AreHeatsActive()) {
                    HeatRules.SimpleStageType stage_type;
                    int sequence;
                    AnnouncerSpecialStateHandler.GetStageInfo( out stage_type, out sequence);
                    if ( stage_type == HeatRules.SimpleStageType.MAIN) {
                        if ( m_special_state_handler.GetMainEventPostfix( sequence) == "_A" && m_special_state_handler.GetCurrentLap() == 0) {
                            ap = AnnouncerPhraseID.AN_GREEN_FLAG_A_MAIN;
                        }
                    }
                }
                play_announcer_phrase( ap);
            }

            public void IgnoreNextRaceResultsPhrase() {
                m_ignore_next_race_results_phrase = true;
            }

            /// <summary>
            /// The ignore flag is consumed only by an AN_RACE_RESULTS request. Other phrases pass
            /// through and leave it armed.
            /// </summary>
            public void PlayAnnouncerPhrase( AnnouncerPhraseID ap) {
                if ( m_ignore_next_race_results_phrase && ap == AnnouncerPhraseID.AN_RACE_RESULTS) {
                    m_ignore_next_race_results_phrase = false;
                    return;
                }

                play_announcer_phrase( ap);
            }

            public void NotifyRaceModeChanged( RaceMode rm) {
                m_special_state_handler.NotifyRaceModeChanged( rm);
            }

            public void StartRacedayAnnouncerChatter() {
                m_special_state_handler.StartRacedayAnnouncerChatter();
            }

            public bool ShouldObeyVolumeFade() { 
                return m_special_state_handler.ShouldObeyVolumeFade(); 
            }

            public void Update() { 
                m_special_state_handler.Update();
            }

            //------------------------------------------------------------------------------------------------------
            // AnnouncerSpecialStateHandler
            //------------------------------------------------------------------------------------------------------
            private class AnnouncerSpecialStateHandler {
                /// <summary>
                /// Event volume set while pre-race chatter runs. StopRacedayAnnouncerChatter
                /// restores 1.0.
                /// </summary>
                private const float ANNOUNCER_CHATTER_VOLUME = 0.5f;
                /// <summary>
                /// Seconds of silence between chatter lines; the timer only advances while the
                /// event is stopped.
                /// </summary>
                private const float ANNOUNCER_CHATTER_DELAY = 10.0f;
                /// <summary>
                /// Seconds of silence before the one-time raceday intro line.
                /// </summary>
                private const float ANNOUNCER_INTRO_DELAY = 1.5f;

				/// <summary>
				/// Qualifying feedback starts once the focus car's lap counter reaches 2 and is
				/// given in full only on that lap.
				/// </summary>
				private const int LAP_TO_START_CARING_ABOUT_QUALIFY_TIME = 2;
                /// <summary>
                /// Practice goal checks start once the lap counter exceeds 1.
                /// </summary>
                private const int LAP_TO_START_CARING_ABOUT_PRACTICE_TIME = 1;

                /// <summary>
                /// Generic lap lines are skipped when more than this many laps remain.
                /// </summary>
                private const int MAX_LAPS = 40;

                /// <summary>
                /// Laps-to-go values with no generic lap line.
                /// </summary>
                private readonly List<int> m_laps_with_no_generic_phrase = new List<int>() {0,1,2,5,10,20};

                //for raceday
                private bool m_has_said_raceday_intro;
                private bool m_do_raceday_announcer_chatter;

                //for practice mode
                private bool m_has_said_practice_goal_message;
                private bool m_has_said_practice_intro;

                private RaceMode m_race_mode;
                private int m_laps_to_go;
                private int m_cur_lap;
                /// <summary>
                /// Seconds of silence accumulated toward the next intro or chatter line. It is
                /// reset after each line and when chatter starts.
                /// </summary>
                private float m_chatter_t;

                public bool ShouldObeyVolumeFade() {
                    // Fades are ignored only during the long race intro, and only until the user
                    // skips it.
                    return m_race_mode != RaceMode.VRM_RACE_LONG_INTRO || m_user_skipped_intro;
                }

                /// <summary>
                /// Picks an intro line for the new mode and stores the mode last, so the next
                /// Update already sees it. The practice intro plays once per handler, while qualify
                /// plays on every entry.
                /// </summary>
                public void NotifyRaceModeChanged( RaceMode rm) {
                    AnnouncerPhraseID intro_phrase = AnnouncerPhraseID.AN_NONE;
                    string optional_postfix = null;
                    if ( rm == RaceMode.VRM_PLAYER_ENTERING_ACTIVE_EVENT) {
                        if ( !m_has_said_practice_intro) {
                            intro_phrase = AnnouncerPhraseID.AN_MODE_START_PRACTICE;
                            m_has_said_practice_intro = true;
                        }
                    }
                    else if ( rm == RaceMode.RM_QUALIFY) {
                        intro_phrase = AnnouncerPhraseID.AN_MODE_START_QUALIFY;
                    }
                    else if ( rm == RaceMode.VRM_RACE_LONG_INTRO) {
                        // Each long intro clears the static skip flag, so fades are ignored again
                        // until the next skip.
                        m_user_skipped_intro = false;
                        intro_phrase = get_announcer_rolling_start_phrase( out optional_postfix);
                    }
                    else if ( rm == RaceMode.RM_RACE) {
                        // Entering the race stops any loaded line but plays no intro here.
                        if ( m_spotter_player.m_evt.HasInstance) {
                            m_spotter_player.m_evt.Stop( false);
                        }
                    }

                    if ( intro_phrase != AnnouncerPhraseID.AN_NONE) {
                        // Any intro first ends chatter, which force-stops the current line and
                        // restores full volume.
                        StopRacedayAnnouncerChatter();
                        play_announcer_phrase( intro_phrase, optional_postfix);
                    }
                    m_race_mode = rm;
                }

                public void StartRacedayAnnouncerChatter() { 
                    m_chatter_t = 0.0f;
                    m_do_raceday_announcer_chatter = true;
                    m_spotter_player.m_evt.volume = ANNOUNCER_CHATTER_VOLUME;
                }

                public void StopRacedayAnnouncerChatter() {
                    m_spotter_player.ForceStopCurrentPhrase();
                    m_do_raceday_announcer_chatter = false;
                    m_spotter_player.m_evt.volume = 1.0f;
                }

                public int GetCurrentLap() {
                    return m_cur_lap;
                }

                /// <summary>
                /// Reads focus car 0 and notes whether its lap counter changed since the last tick,
                /// then runs the branch for the stored race mode. Chatter runs only when the mode
                /// is not race, practice or qualify.
                /// </summary>
                public void Update() {
                    DORNEMEXGameMaster gamemaster = DORNEMEXGameMaster.TryGlobal();
                    if ( gamemaster == null) { return; }

                    LCarStats stats = gamemaster.GetFocusCarStats( 0);

                    bool did_cur_lap_update = false;
                    if ( m_cur_lap != stats.cur_lap) {
                        m_cur_lap = stats.cur_lap;
                        did_cur_lap_update = true;
                    }

                    if ( m_race_mode == RaceMode.RM_RACE) {
                        // Generic lines are considered only when laps-to-go changes under a green
                        // flag, so they come at most once per lap-count change.
                        int laps_to_go = VSLapPanelHelper.GetLapsToGo( gamemaster, stats);
                        if ( m_laps_to_go != laps_to_go) {
                            m_laps_to_go = laps_to_go;
                            if ( gamemaster.GetRaceFlag() == RaceFlag.RF_GREEN) {
                                maybe_say_generic_lap_phrase();
                            }
                        }
                    }
                    else if ( m_race_mode == RaceMode.VRM_PLAYER_ENTERING_ACTIVE_EVENT || m_race_mode == RaceMode.VRM_RESTARTING_INTERACTIVE_PRACTICE_MODE) {
                        // The practice goal line plays at most once per handler.
                        if ( m_has_said_practice_goal_message) { return; }
                        if ( did_cur_lap_update && m_cur_lap > LAP_TO_START_CARING_ABOUT_PRACTICE_TIME) {
                            float last_lap_time = stats.last_laptime;
                            float goal_time = gamemaster.GetPracticeQualifyGoalTime();
							// The line is only said when nothing is playing. If a line is playing
							// on that lap, the check waits for a later lap.
							if ( last_lap_time <= goal_time && is_stopped()) {
								play_announcer_phrase( AnnouncerPhraseID.AN_BEAT_PRACTICE_GOAL);
                                m_has_said_practice_goal_message = true;
                            }
                        }
                    }
                    else if ( m_race_mode == RaceMode.RM_QUALIFY) {
                        if ( did_cur_lap_update && m_cur_lap >= LAP_TO_START_CARING_ABOUT_QUALIFY_TIME) {
                            float last_lap_time = stats.last_laptime;
                            CarList cl = CarList.GetGlobal();
                            
                            // figure out how many cars are faster than me
                            DetailedQualifyResult dqr;
                            int cars_faster = 0;
                            for ( int i = 0; i < cl.Count(); i++) {
                                if ( !cl[i].IsPlayerCar()) {
                                    PhysDLL.QMGetQualifyResult( out dqr, i);
                                    // Counts AI cars whose valid qualifying time is at least as
                                    // fast as the player's last lap, which gives the player's
                                    // place minus one.
                                    if ( dqr.is_valid && last_lap_time >= dqr.lap_time) {
                                        cars_faster++;
                                    }
                                }
                            }

                            int goal_position = gamemaster.GetQualifyGoalPosition();
                            // When the player sits outside the top ten but within a goal position
                            // beyond tenth, only the goal line is said, and only on lap 2. For
                            // example, goal 20 with 12 cars faster gives AN_QUALIFY_GOAL.
                            if ( cars_faster > 10 && cars_faster <= goal_position && goal_position > 10) {
                                if ( m_cur_lap == LAP_TO_START_CARING_ABOUT_QUALIFY_TIME) {
                                    play_announcer_phrase( AnnouncerPhraseID.AN_QUALIFY_GOAL);
                                }
                            }
                            else {
                                string postfix = get_qualify_lap_postfix( cars_faster);
                                // Otherwise a rating line plays on lap 2, and on later laps only
                                // when no car is faster. For example, 3 cars faster on lap 2 plays
                                // AN_QUALIFY_LAP with "_A".
                                if ( m_cur_lap == LAP_TO_START_CARING_ABOUT_QUALIFY_TIME || cars_faster <= 0) {
                                    play_announcer_phrase( AnnouncerPhraseID.AN_QUALIFY_LAP, postfix);
                                }
                            }
                        }
                    }
                    else if ( m_do_raceday_announcer_chatter) {
                        if ( is_stopped()) {
                            // Time counts only while no line is playing, so the delays measure
                            // silence.
                            m_chatter_t += UnityEngine.Time.deltaTime;
                        }
                        if ( !m_has_said_raceday_intro) {
                            if ( m_chatter_t >= ANNOUNCER_INTRO_DELAY) {
                                m_chatter_t = 0.0f;
                                m_has_said_raceday_intro = true;
                                // The postfix is the track's full name in upper case with spaces
                                // replaced by underscores. For example, "Mill Creek" gives
                                // "_MILL_CREEK".
                                string optional_postfix = "_" + DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.fullName.ToUpper().Replace( ' ', '_');
                                play_announcer_phrase( AnnouncerPhraseID.AN_RACEDAY_INTRO, optional_postfix);
                            }
                        }
                        else if ( is_stopped() && m_chatter_t >= ANNOUNCER_CHATTER_DELAY) {
                            play_announcer_phrase( DORNEMEXOptionsHub.GetGlobal().GetIsShowcase() ? AnnouncerPhraseID.AN_RACEDAY_CHATTER_SHOWCASE : AnnouncerPhraseID.AN_RACEDAY_CHATTER);
                            m_chatter_t = 0.0f;
                        }
                    }
                }

                private bool is_stopped() { 
                    return m_spotter_player.m_evt.playbackState == DORNEMEXAudioEvent.PlaybackState.Stopped;
                }

                /// <summary>
                /// Maps the number of faster cars to a rating postfix: 0 gives "_S", 1 to 5 "_A", 6
                /// to 15 "_B", 16 to 30 "_C", and more than 30 "_D".
                /// </summary>
                private string get_qualify_lap_postfix( int place) {
                    if ( place <= 0) { return "_S"; }
                    if ( place <= 5) { return "_A"; }
                    if ( place <= 15) { return "_B"; }
                    if ( place <= 30) { return "_C"; }
                    return "_D";
                }

                /// <summary>
                /// Without active heats it reports MAX and sequence -1. Otherwise it reads the
                /// native stage index and converts it to a stage type and a sequence within that
                /// type.
                /// </summary>
                public static void GetStageInfo( out HeatRules.SimpleStageType type, out int sequence) {
                    if ( !DORNEMEXGameMaster.GetGlobal().AreHeatsActive()) {
                        type = HeatRules.SimpleStageType.MAX;
                        sequence = -1;
                        return;
                    }

                    int stage_index = PhysDLL.HMGetCurrentStageIdx();
                    type = HeatHelper.GetSimpleStageType( stage_index);
                    sequence = HeatHelper.FindStageSequenceIndex( type, stage_index);
                }

                /// <summary>
                /// Chooses the rolling-start intro. Without enabled and active heats it is the
                /// plain race start; otherwise it depends on the stage type, and any other type
                /// keeps the plain start.
                /// </summary>
                private AnnouncerPhraseID get_announcer_rolling_start_phrase( out string postfix) {
                    postfix = null;
                    AnnouncerPhraseID ap = AnnouncerPhraseID.AN_MODE_START_RACE;

                    DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
                    if ( !gm.AreHeatsEnabled() || !gm.AreHeatsActive()) {
                        return AnnouncerPhraseID.AN_MODE_START_RACE;
                    }

                    HeatRules.SimpleStageType type;
                    int stage_sequence;
                    GetStageInfo( out type, out stage_sequence);

                    switch ( type) {
                        case HeatRules.SimpleStageType.QUALIFY_DASH:
                            ap = AnnouncerPhraseID.AN_QUALIFY_DASH;
                            break;
                        case HeatRules.SimpleStageType.HEAT:
                            // Heat sequences are zero-based, so the first heat gets "_1".
                            postfix = "_" + (stage_sequence + 1);
                            ap = AnnouncerPhraseID.AN_HEAT;
                            break;
                        case HeatRules.SimpleStageType.MAIN:
                            postfix = GetMainEventPostfix( stage_sequence);
                            ap = AnnouncerPhraseID.AN_MAIN;
                            break;
                    }

                    if ( ap != AnnouncerPhraseID.AN_MODE_START_RACE) {
                        if ( DORNEMEXOptionsHub.GetGlobal().GetIsShowcase()) {
                            if ( ap == AnnouncerPhraseID.AN_MAIN || ap == AnnouncerPhraseID.AN_HEAT) {
                                // Showcase postfixes apply only to heat and main lines; a qualify
                                // dash keeps no postfix.
                                postfix += "_SHOWCASE";
                            }
                        }
                        else if ( is_big_event() && ap == AnnouncerPhraseID.AN_HEAT) {
                            // Only heats get the big-event postfix. For example, the second heat
                            // of a big event looks for AN_HEAT_2_BIGEVENT.
                            postfix += "_BIGEVENT";
                        }

                        // Falls back to the plain race start when the composed event does not
                        // exist.
                        if ( !DORNEMEXAudio.EventExists( m_spotter_player.m_fmod_path + ap + postfix)) {
                            postfix = null;
                            ap = AnnouncerPhraseID.AN_MODE_START_RACE;
                        }
                    }

                    return ap;
                }

                /// <summary>
                /// Letters count down from the last main event. With 3 mains, max_index is 2, so
                /// sequence 0 gives "_C" and sequence 2 gives "_A".
                /// </summary>
                public string GetMainEventPostfix(int seq) {
                    int stage_count = HeatHelper.GetNumberOfStagesByType( HeatRules.SimpleStageType.MAIN);
                    int max_index = stage_count - 1; 
                    return "_" + (char)((int)'A' + max_index - seq);
                }
                
                /// <summary>
                /// Says an indoor, outdoor or showcase lap line when 1 to 40 laps remain, the value
                /// is not in the excluded list, the lap counter is past 1, no replay is playing
                /// back, and nothing is playing.
                /// </summary>
                private void maybe_say_generic_lap_phrase() {
                    if ( m_race_mode != RaceMode.RM_RACE) { return; }
                    if ( m_laps_to_go > MAX_LAPS || m_laps_to_go <= 0) { return; }
                    if ( m_laps_with_no_generic_phrase.Contains( m_laps_to_go)) { return; }
                    if ( m_cur_lap <= 1) { return; }

                    DORNEMEXReplayController replay_play_controller = DORNEMEXReplayController.TryGlobal();
                    if ( replay_play_controller != null && replay_play_controller.IsPlaybackMode()) { return; }

                    // The integer Range excludes its upper bound, so this is a 50% chance per
                    // eligible laps-to-go change.
                    if ( !m_spotter_player.m_evt.isPlaying && UnityEngine.Random.Range( 0, 2) == 0) {
						AnnouncerPhraseID phrase = DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.indoor ? AnnouncerPhraseID.AN_GENERIC_LAP_INDOOR : AnnouncerPhraseID.AN_GENERIC_LAP_OUTDOOR;
						play_announcer_phrase( DORNEMEXOptionsHub.GetGlobal().GetIsShowcase() ? AnnouncerPhraseID.AN_GENERIC_SHOWCASE_LAP : phrase);
                    }
                }
            }

            /// <summary>
            /// Member names become the event names under the spotter path, so renaming a member
            /// changes which audio event is looked up.
            /// </summary>
            public enum AnnouncerPhraseID {
				AN_NONE,
				AN_TEN_TO_GO,
				AN_FIVE_TO_GO,
				AN_TWO_TO_GO,
				AN_LAST_LAP,
				AN_HALF_WAY,
				AN_GREEN_FLAG,		
                AN_GREEN_FLAG_A_MAIN,		
				AN_GET_READY,
				AN_BEST_LAP,
				AN_BEST_LAP_EVER,
				AN_RACE_FINISH,
				AN_QUALIFY_FINISH,
				AN_QUALIFY_LAP_START,
				AN_QUALIFY_GOAL,
				AN_WRONG_WAY,
				AN_YELLOW_FLAG,
                AN_MODE_START_PRACTICE,
                AN_MODE_START_QUALIFY,
                AN_MODE_START_RACE,
                AN_HEAT,
                AN_QUALIFY_DASH,
                AN_MAIN,
                AN_GENERIC_LAP_INDOOR,
                AN_GENERIC_LAP_OUTDOOR,
                AN_GENERIC_SHOWCASE_LAP,
                AN_RACEDAY_CHATTER,
                AN_RACEDAY_CHATTER_SHOWCASE,
                AN_RACEDAY_INTRO,
                AN_QUALIFY_LAP,
                AN_BEAT_PRACTICE_GOAL,
				AN_PRACTICE_RESULTS,
				AN_QUALIFY_RESULTS,
				AN_RACE_RESULTS,
				AN_PLAYER_WIN,
				AN_PLAYER_TOP_FIVE,
				AN_PLAYER_TOP_TEN,
				AN_PLAYER_BOTTOM,
            };
        }
    }
}
