/*
 * Persistent singleton that owns one state object per game mode plus the player state, and routes
 * game-state queries to whichever object matches the current mode. Start builds every state and
 * points the active state at the null state. SetCurrentGameMode swaps the active state, and each
 * memory-card load re-runs OnLeagueChanged across several states. After a race,
 * UpdateRaceCompleteData folds the player's result into the per-league, per-track record and the
 * general stats, then recomputes the track's win badges. It also keeps a cached track record, a
 * force-AI flag and the inspector-assigned streaming install event.
 */
using DORNEMEX.Game;
using DORNEMEX.Types;
using DORNEMEX.Utility.MemCard;
using UnityEngine;

namespace DORNEMEX.GameState
{
    public class GSProxy : MonoPersistentSingleton<GSProxy>
    {
        /// <summary>
        /// Set only at the end of Start. OnLeagueChanged and IsInited read it, so nothing touches
        /// the state objects before they exist.
        /// </summary>
        private bool m_has_initialized = false;

        /// <summary>
        /// Holds what Clone returned in CachePlayerRacesAtTrack. ClearCacheWinsAtCurrentTrack
        /// resets it to null, and GetCachedTrackRecord then returns null until the next cache call.
        /// </summary>
        private TrackRecord m_track_record_cache;
        private PlayerState m_player_state;
        private CareerState m_career_state;
        private QuickRaceState m_quick_race_state;
        private ChallengeState m_challenge_state;
        private MultiplayerGameState m_multiplayer_state;
        private NullGameState m_null_state;
        private ChampionshipStateProvider m_championship_provider;

        /// <summary>
        /// Assigned in the Unity inspector through SerializeField and read only by
        /// GetStreamingInstallEventInfo.
        /// </summary>
        [SerializeField]
		private EventInfo streamingInstallEvent;
        private bool m_force_ai_driving;
        /// <summary>
        /// Every mode-dependent call goes through this state. Start sets it to the null state, and
        /// SetCurrentGameMode changes it.
        /// </summary>
        private IGameState m_game_state;


        public enum GameMode
        {
            MAIN_MENU,
            QUICK_RACE,
            CHALLENGES,
            CHAMPIONSHIP,
            MULTIPLAYER,
            CAREER,
            INVALID,
        }
        /// <summary>
        /// Multiplayer race defaults: race length LENGTH_0 and 1x tire wear.
        /// </summary>
        public const TrackSettingsConfig.RaceLengthType MULTIPLAYER_RACE_LENGTH_DEFAULT = TrackSettingsConfig.RaceLengthType.LENGTH_0;
		public const TrackSettingsConfig.WearFactorType MULTIPLAYER_TIRE_WEAR_DEFAULT = TrackSettingsConfig.WearFactorType.WEAR_1X;

        /// <summary>
        /// Stays INVALID until SetCurrentGameMode runs. In that window m_game_state already points
        /// at the null state from Start, and the mode checks all return false.
        /// </summary>
        GameMode m_current_game_mode = GameMode.INVALID;


        private static LeagueId get_current_league()
        {
            return LeagueManager.Instance.GetCurrentLeagueInfo().id;
        }
        /// <summary>
        /// Subscribed to MemCardSystem's load event in Start, so each load pushes a league change
        /// to the states.
        /// </summary>
        void on_load()
        {
            OnLeagueChanged();
        }

        
        /// <summary>
        /// The active state is set to the null state before the other states are built.
        /// m_has_initialized is set last, after the load handler is attached. The career and
        /// challenge states are created here, but OnLeagueChanged does not forward to them.
        /// </summary>
        private void Start()
        {
            // Create all game state instances
            m_player_state =        new PlayerState();
            m_null_state =          new NullGameState();
            m_game_state = m_null_state;    // begin in the main menu

            m_quick_race_state =    new QuickRaceState(1);
            m_championship_provider =    new ChampionshipStateProvider();
            m_challenge_state =     new ChallengeState();
            m_multiplayer_state =   new MultiplayerGameState();
            m_career_state = new CareerState();

            MemCardSystem.Instance.e_OnLoad += on_load;
            m_has_initialized = true;
        }


        protected override void OnDestroy()
        {
            // Checks isInstantiated first, so the handler is removed only when a MemCardSystem
            // exists to remove it from.
            if (MemCardSystem.isInstantiated)
            {
                MemCardSystem.Instance.e_OnLoad -= on_load;
            }
            base.OnDestroy();
        }


        public static bool IsInited()
        {
            return Instance.m_has_initialized;
        }


        /// <summary>
        /// Returns early when the singleton is missing or Start has not finished, so an early call
        /// is dropped instead of reaching unbuilt states. Otherwise it forwards to the null,
        /// championship, quick race and multiplayer states. The championship provider is cast to
        /// IGameState to reach that interface's OnLeagueChanged.
        /// </summary>
        public static void OnLeagueChanged()
        {
            if (!isInstantiated || !Instance.m_has_initialized)
            {
                return;
            }

            Instance.m_null_state.OnLeagueChanged();
            ((IGameState)Instance.m_championship_provider).OnLeagueChanged();
            Instance.m_quick_race_state.OnLeagueChanged();
            Instance.m_multiplayer_state.OnLeagueChanged();
        }


        public static IGameState gameState
        {
            get { return Instance.m_game_state; }
        }


        /// <summary>
        /// Updates player 0's record for this track in the current league. races and wins grow by
        /// the result's increases, and the multiplayer counts also grow when the active state has a
        /// net game model. rating is overwritten, not summed.
        /// </summary>
        public static void UpdateRaceCompleteData(RaceResultsHandler raceReturn)
        {
            // track record
            TrackId track_id = raceReturn.TrackId;
            LeagueId league = get_current_league();
            PlayerRaceResult player_result = raceReturn.GetPlayerResult();

            TrackRecord track_record = Instance.m_player_state.GetTrackRecord(league, track_id, 0);
            track_record.races += player_result.GetRacesIncrease();
            track_record.wins += player_result.GetWinsIncrease();

            if (gameState.GetNetGameModel() != null)
            {
                track_record.mp_races += player_result.GetRacesIncrease();
                track_record.mp_wins += player_result.GetWinsIncrease();
            }

            // top_tens first takes the wins increase, then gains one more when RecentFinishPlace
            // is between 1 and 9. For example, a RecentFinishPlace of 4 with no win adds 1, while
            // a place of 0 or 10 adds only the wins increase.
            track_record.top_tens += player_result.GetWinsIncrease();
            if (0 < player_result.RecentFinishPlace && player_result.RecentFinishPlace < 10)
                ++track_record.top_tens;
            track_record.rating = player_result.TrackRating;

            // Trophies...
            TrackSettings.Data track_settings_data = gameState.GetTrackSettingsData();
            // Without track settings the difficulty is INVALID. The next check expects INVALID to
            // sort above MAX_TROPHY_CATEGORY, so that case skips the per-difficulty update.
            TrackSettingsConfig.AIFactorType difficulty = (track_settings_data != null) ? 
                    TrackSettingsConfig.GetTrophyDifficultyLevel(track_settings_data.aiFactor, track_settings_data.custom_ai) : 
                    TrackSettingsConfig.AIFactorType.INVALID;
            if (difficulty <= TrackSettingsConfig.AIFactorType.MAX_TROPHY_CATEGORY)
            {
                track_record.per_difficulty[(int)difficulty].wins += player_result.GetWinsIncrease();
                // A negative stored best_finish_place means none is recorded yet, so the first
                // non-negative result is taken. Later results replace it only when smaller: stored
                // -1 and result 3 gives 3, while stored 3 and result 5 keeps 3. A negative result
                // is ignored.
                if (player_result.BestFinishPlace >= 0)
                {
                    if (track_record.per_difficulty[(int)difficulty].best_finish_place < 0 || 
                        player_result.BestFinishPlace < track_record.per_difficulty[(int)difficulty].best_finish_place)
                    {
                        track_record.per_difficulty[(int)difficulty].best_finish_place = player_result.BestFinishPlace;
                    }
                }
                // The practice and qualify goal flags are only ever set to true here and never
                // cleared.
                if (player_result.JustBeatPracticeGoal)
                {
                    track_record.per_difficulty[(int)difficulty].practice_goal_beaten = true;
                }
                if (player_result.JustBeatQualifyGoal)
                {
                    track_record.per_difficulty[(int)difficulty].qualify_goal_beaten = true;
                }
            }

            // general stats
            GameYearAgnosticStats stats = Instance.m_player_state.GetGameYearAgnosticStats();
            // These totals come from the player state, not the active game state, so every mode
            // that calls this method adds to the same totals.
            stats.miles_raced += player_result.DistanceRaced;
            stats.wins += player_result.GetWinsIncrease();
            stats.races += player_result.GetRacesIncrease();

            // update badge count
            Instance.update_player_badge_count(league, raceReturn.TrackId, 0);
        }


        public static IPreferredDriverSaveData GetPreferredDriverSaveData()
        {
            return Instance.m_player_state;
        }


        public static GameMode GetCurrentGameMode()
        {
            return Instance.m_current_game_mode;
        }


        /// <summary>
        /// The mode is stored even when it is INVALID or unknown, and the active state then falls
        /// back to the null state. Quick race and challenges hand over the gameState their holder
        /// exposes; the other modes use the state object itself.
        /// </summary>
        public static void SetCurrentGameMode( GameMode game_mode )
        {
            Instance.m_current_game_mode = game_mode;
            switch (game_mode)
            {
                case GameMode.QUICK_RACE:
                    Instance.m_game_state = Instance.m_quick_race_state.gameState;
                    break;
                case GameMode.CHAMPIONSHIP:
                    Instance.m_game_state = Instance.m_championship_provider;
                    break;
                case GameMode.CAREER:
                    Instance.m_game_state = Instance.m_career_state;
                    break;
                case GameMode.MAIN_MENU:
                    Instance.m_game_state = Instance.m_null_state;
                    break;
                case GameMode.CHALLENGES:
                    Instance.m_game_state = Instance.m_challenge_state.gameState;
                    break;
                case GameMode.MULTIPLAYER:
                    Instance.m_game_state = Instance.m_multiplayer_state;
                    break;
                default:
                    Instance.m_game_state = Instance.m_null_state;
                    break;
            }
        }


        /// <summary>
        /// Being an iterator, the method runs nothing until the caller enumerates it, for example
        /// as a Unity coroutine. Both save halves are reset before the save starts.
        /// </summary>
        public static System.Collections.IEnumerator ResetCareerData()
        {
            // NOTE: Calling these GSProxy.functions would call the current game
            //       data's function rather than the career's one as we are not
            //       in Career mode.
            CareerState carrer_state = Instance.m_career_state;
            ((IMemCardSavable)carrer_state).ResetSaveDataGameYearDependent();
            ((IMemCardSavable)carrer_state).ResetSaveDataGameYearAgnostic();

            yield return MemCardSystem.Save();
        }


        public static bool IsSeasonMode()
        {
            // True only for championship and career.
            return (Instance.m_current_game_mode == GameMode.CHAMPIONSHIP || Instance.m_current_game_mode == GameMode.CAREER);
        }


        public static bool IsCareerMode()
        {
            return (Instance.m_current_game_mode == GameMode.CAREER);
        }


        public static bool IsMultiplayerMode()
        {
            return (Instance.m_current_game_mode == GameMode.MULTIPLAYER);
        }


        public static void ClearCacheWinsAtCurrentTrack()
        {
            Instance.m_track_record_cache = null;
        }


        public static TrackRecord GetCachedTrackRecord()
        {
            return Instance.m_track_record_cache;
        }

        public static void CachePlayerRacesAtTrack(TrackId track_id)
        {
            // Caches player 0's record for the current league and the given track.
            LeagueId level = get_current_league();
            Instance.m_track_record_cache = Instance.m_player_state.GetTrackRecord(level, track_id, 0).Clone();
        }


        public static string GetPlayerName(int player_idx)
        {
            // Index 0 takes the platform user's name. Every other index gets a one-based label, so
            // index 2 gives "Player 3".
            if (player_idx == 0)
            {
                return PlatformProxy.platformUserFeatures.GetUserInfo().name;
            }
            return string.Format("Player {0}", player_idx + 1);
        }


        public static int GetSelectedEventIndexAtTrack(TrackId track_id)
        {
            // Modes whose state returns no memory fall back to event index 0, and the setter below
            // ignores the call for them.
            ISelectedEventMemory mem = Instance.m_game_state.GetSelectedEventMemory();
            return mem != null ? mem.GetSelectedEventIdx(track_id) : 0;
        }


        public static void SetSelectedEventIndexAtTrack(TrackId track_id, int event_idx)
        {
            ISelectedEventMemory mem = Instance.m_game_state.GetSelectedEventMemory();
            if (mem != null)
            {
                mem.SetSelectedEventIdx(track_id, event_idx);
            }
        }


        public static bool GetForceAIDriving()
        {
            return Instance.m_force_ai_driving;
        }


        public static void SetForceAIDriving(bool force_ai)
        {
            Instance.m_force_ai_driving = force_ai;
        }


        /// <summary>
        /// Win counts at which badges are earned: the first badge at 5 wins, then 10, 25, 50 and
        /// 100, which caps a track record at five badges.
        /// </summary>
        int[] m_badge_win_thresholds = { 5, 10, 25, 50, 100, }; /// start at index 0(=1 badge)


        /// <summary>
        /// Returns the threshold one past badge_idx. update_player_badge_count passes its count
        /// minus one, so this reads the threshold for the next badge. The array is reached through
        /// Instance rather than this.
        /// </summary>
        int get_next_player_badge_threshold(int badge_idx)
        {
            int next = badge_idx + 1;
            return Instance.m_badge_win_thresholds[next];
        }


        /// <summary>
        /// Starting from the stored count, the loop adds a badge while fewer than five are held and
        /// wins reach the next threshold. The length test runs first, so the index never passes the
        /// array's end. For example, 1 badge and 27 wins passes 10 and 25, stops at 50 and stores
        /// 3. The count is never lowered.
        /// </summary>
        void update_player_badge_count(LeagueId league, TrackId track_id, int player_idx = 0)
        {
            TrackRecord track_record = this.m_player_state.GetTrackRecord(league, track_id, player_idx);

            // Freeing earned badges not supported yet, so just use current count.
            int num_earned_badges = track_record.win_badge_count;

            // Increment count if condition is met.
            for (; num_earned_badges < this.m_badge_win_thresholds.Length &&
                track_record.wins >= get_next_player_badge_threshold(num_earned_badges - 1); num_earned_badges++)
            { }

            track_record.win_badge_count = num_earned_badges;
        }


        public static IEventInfo GetStreamingInstallEventInfo()
        {
            return Instance.streamingInstallEvent;
        }


        public static PlayerState playerState { get { return Instance.m_player_state; } }
    }
}
