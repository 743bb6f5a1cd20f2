/*
 * Holds the quick race and split-screen mode's state and the settings data persisted to the memory
 * card. QuickRaceState is built for a player count and registers itself as a memory card savable.
 * The race flow then pulls its policy, car list, drivers and track settings through the overridden
 * getters. Changing the player count rebuilds the persona list and data provider. SettingsAddenda
 * registers patch-numbered savables that hold settings added after the main Settings.Data layout.
 * Settings, TrackSettingsDefaults and Snapshot build default settings per experience level, apply
 * audio volumes, and turn a sprite's raw pixels to and from a base64 save string.
 */
using System;
using System.Collections.Generic;

using DORNEMEX.AudioSystem;
using DORNEMEX.Utility.MemCard;

using DORNEMEX.Input;

namespace DORNEMEX.GameState
{
    /// <summary>
    ///     The game state manager
    /// </summary>
    public class QuickRaceState : BaseGameState, IMemCardSavable, IQuickRace
    {
        /// <summary>
        /// Number of local players; set only through set_player_cnt, so it always matches the size
        /// the persona list was built with.
        /// </summary>
        private int m_player_cnt;

        /// <summary>
        /// Save-data version passed to MemCardSystem at registration, together with patch number 0.
        /// </summary>
        private const int MEMCARD_VERSION = 0x0;

        /// <summary>
        /// Field initializers run before the constructor body, so this reads the track list from
        /// the global game state before this object's own provider exists.
        /// </summary>
        private SelectedEventMemory m_event_mem = new SelectedEventMemory();

        private BasicSpeedRatingRetriever m_speed_rating_retriever
        = new BasicSpeedRatingRetriever();

        public IGameState gameState { get { return this; } }

        /// <summary>
        /// Owns the track settings data that is reset, saved and loaded by the year-agnostic memory
        /// card callbacks below.
        /// </summary>
        private TrackSettings m_track_settings = new TrackSettings();

        /// <summary>
        /// Rebuilt on every player-count change; it serves both as the selected-drivers view and as
        /// the persona source of the data provider.
        /// </summary>
        private QuickRacePersonaList m_persona_list;

        private IGameDataProvider m_game_data_provider;

        private IRollingSeasonTracker m_rst = new RollingSeasonTracker();

        /// <summary>
        /// Fixed to a SimpleStageResultHandler in the constructor; no other code here replaces it.
        /// </summary>
        private IStageResultHandler m_stage_result_handler;

        /// <summary>
        /// A single policy instance is kept and mutated on each GetGameStatePolicy call, so every
        /// caller sees the same object and its latest values.
        /// </summary>
        private GameStatePolicy m_policy;

        /// <summary>
        /// Derives the practice/qualify mode from the player's race setting and adjusts it for
        /// split-screen. Example: with 2 players and a saved QUALIFY, the policy gets QUICK_QUALIFY
        /// and stage qualifying is turned off. With 1 player the saved value passes through
        /// unchanged.
        /// </summary>
        public override GameStatePolicy GetGameStatePolicy()
        {
            // A local copy of the enum, so the remapping below never writes back into the player's
            // saved settings.
            Settings.PQRSetting pqrSetting = GSProxy.playerState.GetSettingsData().racePracticeQualify;

            if (m_player_cnt > 1)
            {
                // Only the two full-qualify modes have quick counterparts; PRACTICE_QUICK_QUALIFY,
                // QUICK_QUALIFY and RACE_ONLY fall through unchanged.
                switch (pqrSetting)
                {
                    case Settings.PQRSetting.PRACTICE_QUALIFY:
                        pqrSetting = Settings.PQRSetting.PRACTICE_QUICK_QUALIFY;
                        break;

                    case Settings.PQRSetting.QUALIFY:
                        pqrSetting = Settings.PQRSetting.QUICK_QUALIFY;
                        break;
                }

                // Stage qualifying is allowed only with a single player.
                m_policy.shouldAllowStageQualifying = false;
            }
            else
            {
                m_policy.shouldAllowStageQualifying = true;
            }
            m_policy.pqrSetting = pqrSetting;

            return m_policy;
        }

        /// <summary>
        /// The order matters: the default policy and result handler exist before set_player_cnt
        /// builds the persona list. Registration comes last, so memory card callbacks only reach a
        /// fully built object.
        /// </summary>
        public QuickRaceState(int player_cnt)
        {
            m_policy = make_default_policy();
            m_stage_result_handler = new SimpleStageResultHandler();
            set_player_cnt(player_cnt);
            // Registered under the fixed key "QuickRaceState"; the memory card system then drives
            // the IMemCardSavable methods below.
            MemCardSystem.RegisterSavable("QuickRaceState", MEMCARD_VERSION, 0, this);
        }

        /// <summary>
        /// Replaces both the persona list and the data provider wrapped around it. Objects handed
        /// out earlier by GetSelectedDrivers or GetGameDataProvider are not the ones in use
        /// afterwards.
        /// </summary>
        private void set_player_cnt(int player_cnt)
        {
            m_player_cnt = player_cnt;
            m_persona_list = new QuickRacePersonaList(player_cnt);
            m_game_data_provider = new BaseGameDataProviderWithCustomPersonaList(m_persona_list);
        }

        public override ISelectedEventMemory GetSelectedEventMemory()
        {
            return m_event_mem;
        }

        public override ISpeedRatingRetriever GetSpeedRatingRetriever()
        {
            return m_speed_rating_retriever;
        }

        public override TrackSettings.Data GetTrackSettingsData()
        {
            return m_track_settings.Get();
        }

        public override IGameDataProvider GetGameDataProvider()
        {
            return m_game_data_provider;
        }

        public override ISelectedDrivers GetSelectedDrivers()
        {
            return m_persona_list;
        }

        public override IQuickRace GetQuickRace()
        {
            return this;
        }

        public override IStageResultHandler GetStageResultHandler()
        {
            return m_stage_result_handler;
        }

        public override IRollingSeasonTracker GetRollingSeasonTracker()
        {
            return m_rst;
        }

        public override void OnLeagueChanged()
        {
            m_persona_list.OnLeagueChanged();
        }

        /// <summary>
        /// Profiling takes priority over split-screen: when Policy.ProfileEachEvent() is true the
        /// result is Profiling whatever the flag says.
        /// </summary>
        private static PackSizeRules.EventType get_packsize_type(bool is_splitscreen)
        {
            return Policy.ProfileEachEvent() ? PackSizeRules.EventType.Profiling :
                (is_splitscreen ? PackSizeRules.EventType.Multiplayer :
                    PackSizeRules.EventType.Singleplayer);

        }

        /// <summary>
        /// Builds one passport per local player and hands them, with the requested car count and
        /// persona list, to one of two CarListUtility builders.
        /// </summary>
        public override List<CarEntry> MakeCarList(int car_count)
        {
            int car_cnt_calc = car_count;

            // While the debug A key is held, the field shrinks to just the players. Example:
            // car_count 40 with 2 players becomes 2.
            if (InputSys.Global().Debug_GetKeyDown(DORNEMEX.Input.DORNEMEXKeyCode.A))
            {
                car_cnt_calc = m_player_cnt;
            }

            ISelectedDrivers drivers = GetSelectedDrivers();

            // Sized to the player count, not the car count; the utility fills the rest of the
            // field from the persona list.
            CarPassport[] cars = new CarPassport[m_player_cnt];

            for (int i = 0; i < m_player_cnt; i++)
            {
                // Player i gets the championship player persona id for slot i, the quick-race
                // participant id at index i, and the appearance chosen for driver i.
                cars[i] = new CarPassport(ChampionshipPersonaList.GetPlayerPersonaId(i),
                                          ParticipantId.QUICKRACE_PLAYER_ID[i],
                                          drivers[i].appearance_id);
            }

            // When a consistent start is forced, the profiling list builder is used instead of the
            // simple one.
            if (Policy.ForceConsistentStart())
            {
                return CarListUtility.MakeProfileCarList(car_cnt_calc, cars, m_persona_list);
            }
            else
            {
                return CarListUtility.MakeSimpleCarList(car_cnt_calc, cars, m_persona_list);
            }

        }

        public override int GetPlayerCount() { return m_player_cnt; }

        /// <summary>
        /// A count of 0 or 1 reports "quickrace"; 2 or more reports "splitscreen".
        /// </summary>
        public override string GetAnalyticsName()
        {
            return m_player_cnt <= 1 ? "quickrace" : "splitscreen";
        }

        /// <summary>
        /// Returns the same fixed pair of values for every persona; persona_id is not read.
        /// </summary>
        public override PhysType.DraftBuddyConfiguration GetDraftBuddyConfiguration(PersonaId persona_id)
        {
            return new PhysType.DraftBuddyConfiguration
            {
                vs_player_active_t = 1000000,
                vs_player_inactive_t = 1,
            };
        }

        /// <summary>
        /// Explicit IQuickRace members: they share m_player_cnt and set_player_cnt with the class's
        /// own members, so either path gives the same state.
        /// </summary>
        int IQuickRace.GetPlayerCount() { return m_player_cnt; }
        void IQuickRace.SetPlayerCount(int player_cnt) { set_player_cnt(player_cnt); }

        /// <summary>
        /// Serializable wrapper saved as the year-agnostic block; it carries whatever object
        /// TrackSettings produces for saving.
        /// </summary>
        [Serializable]
        private class QuickRaceStateSaveable
        {
            public object trackSettings;
        }

        /// <summary>
        /// Resets the existing track settings data in place to the defaults for the player's
        /// current experience level.
        /// </summary>
        void IMemCardSavable.ResetSaveDataGameYearAgnostic()
        {
            TrackSettingsDefaults.SetDefaultsForExperience(m_track_settings.Get(), GSProxy.playerState.GetSettingsData().experience);
        }

        /// <summary>
        /// No year-dependent data exists for quick race; the matching get returns null and the
        /// matching load reports success.
        /// </summary>
        void IMemCardSavable.ResetSaveDataGameYearDependent()
        {
            //do nothing
        }

        object IMemCardSavable.GetSaveDataGameYearAgnostic()
        {
            // Wraps the track settings' save data in the serializable block that
            // NotifyLoadGameYearAgnostic expects back.
            return (object)(new QuickRaceStateSaveable { trackSettings = m_track_settings.GetTrackSettingsSaveData() });
        }

        object IMemCardSavable.GetSaveDataGameYearDependent()
        {
            return null;
        }

        List<string> IMemCardSavable.GetRequiredUniqueUnlockableIds()
        {
            return null;
        }

        /// <summary>
        /// A null block or one of another type returns false and leaves the track settings
        /// untouched. Otherwise success depends on TrackSettings accepting the inner object.
        /// </summary>
        bool IMemCardSavable.NotifyLoadGameYearAgnostic(object data)
        {
            if (data == null) { return false; }

            QuickRaceStateSaveable s = data as QuickRaceStateSaveable;
            if (s == null) { return false; }

            return m_track_settings.NotifyTrackSettingsLoad(s.trackSettings);
        }

        bool IMemCardSavable.NotifyLoadGameYearDependent(object data)
        {
            // do nothing
            return true;
        }
    }

    /// <summary>
    /// Remembers, per track, the index of the event last selected on it. Every known track starts
    /// at 0.
    /// </summary>
    public class SelectedEventMemory : ISelectedEventMemory
    {
        private Dictionary<TrackId, int> m_dict = new Dictionary<TrackId, int>();

        public SelectedEventMemory()
        {
            // Seeds an entry for every track in the current provider's list, so lookups for those
            // tracks never miss.
            foreach (ITrackInfo t in (IDataList<ITrackInfo, TrackId>)GSProxy.gameState.GetGameDataProvider().trackList)
            {
                m_dict[t.id] = 0;
            }
        }

        /// <summary>
        /// Uses the Dictionary indexer, so a track that was not in the list at construction and was
        /// never set throws KeyNotFoundException.
        /// </summary>
        public int GetSelectedEventIdx(TrackId track_id)
        {
            return m_dict[track_id];
        }

        /// <summary>
        /// The indexer adds a missing track rather than throwing, so any track id can be set.
        /// </summary>
        public void SetSelectedEventIdx(TrackId track_id, int event_idx)
        {
            m_dict[track_id] = event_idx;
        }
    }

    /// <summary>
    /// Registers each settings addendum as its own memory card savable, so new settings can be
    /// saved without changing the layout of Settings.Data.
    /// </summary>
    public class SettingsAddenda
    {
        /// <summary>
        /// The array order fixes each addendum's save key and index: the entry at index i is saved
        /// as "SettingsAddendum{i+1}" and read back by position.
        /// </summary>
        private IPatchySavable[] m_guys;

        public SettingsAddenda()
        {
            // Arguments are (year dependence, version, patch number): a year-agnostic block with
            // version 0 and patch 1.
            m_guys = new IPatchySavable[]
            {
                new GenericSettingsAddendum<Patch1Data>(GameYearDependence.AGNOSTIC,0,1)
            };

            for (int i = 0; i < m_guys.Length; i++)
            {
                IPatchySavable g = m_guys[i];

                // Example: the first entry registers as "SettingsAddendum1" with its version 0 and
                // patch number 1.
                MemCardSystem.RegisterSavable($"SettingsAddendum{i + 1}", g.GetVersion(), g.GetPatchNumber(), g);
            }

        }

        /// <summary>
        /// Casts the live data of the first addendum. A successful load replaces that object, so
        /// fetch it again rather than caching the reference.
        /// </summary>
        public Patch1Data GetSettingsAddendum1Data()
        {
            return (Patch1Data)m_guys[0].GetData();
        }


        /// <summary>
        /// Combines IMemCardSavable with the metadata SettingsAddenda needs to register an addendum
        /// and reach its data without knowing its type.
        /// </summary>
        interface IPatchySavable : IMemCardSavable
        {
            int GetPatchNumber();
            int GetVersion();
            GameYearDependence GetYearDependence();
            object GetData();
        }

        /// <summary>
        /// Lets GenericSettingsAddendum restore a default state for its data when the memory card
        /// system asks for a reset.
        /// </summary>
        interface IResettable
        {
            void Reset();
        }

        /// <summary>
        /// GenericSettingsAddendum fills in some boilerplate for you to provide
        /// a backwards-compatabile saveable object for incrementally changing
        /// your old game settings object.
        /// 
        /// You must create a new type to hold any new settings data.
        /// Must be marked as System.Serializable!
        /// This type must inerit from IResettable and implement its Reset() method
        /// to set the data to a reasonable default.
        /// 
        /// But DO NOT modify MEMCARD_VERSION!!! Since otherwise anyone saving to
        /// and loading from the memcard after you updated the number and before
        /// you create a new settings memcard data addendum will get nuked!
        /// 
        /// Create a new GenericSettingsAddendum<T> using your new data type and
        /// the other args, then add it to SettingsAddenda's memcard saving business.
        /// Then put it in the ctor.
        /// </summary>
        private class GenericSettingsAddendum<T> : IPatchySavable where T : class,IResettable, new()
        {
            /// <summary>
            /// Starts as a plain new T() and is not reset, so fields keep their type defaults until
            /// Reset runs or a load replaces them. For Patch1Data that means aiCarsInPractice
            /// starts as NONE, not NORMAL.
            /// </summary>
            private T m_data;

            private readonly int m_patch_number;
            private readonly int m_version;
            private readonly GameYearDependence m_year_dependence;

            /// <summary>
            /// Only stores its arguments; nothing is registered until SettingsAddenda passes this
            /// object to MemCardSystem.
            /// </summary>
            public GenericSettingsAddendum(GameYearDependence year_dependence, int version, int patch_number)
            {
                m_data = new T();

                m_patch_number = patch_number;
                m_version = version;
                m_year_dependence = year_dependence;
            }

            /// <summary>
            /// The memory card system calls both reset variants; only the one matching this
            /// addendum's year dependence touches the data.
            /// </summary>
            private void maybe_reset(GameYearDependence dep)
            {
                if (m_year_dependence == dep)
                {
                    m_data.Reset();
                }
            }

            /// <summary>
            /// Returns the live data object for the matching category, and null for the other
            /// category, which has nothing to save.
            /// </summary>
            private object maybe_get_save_data(GameYearDependence dep)
            {
                if (m_year_dependence == dep)
                {
                    return m_data;
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// A non-matching category returns true, since there is nothing to load there. In the
            /// matching category, a null block or a wrong type returns false and keeps the current
            /// data.
            /// </summary>
            private bool maybe_notify_load(object data, GameYearDependence dep)
            {
                if (m_year_dependence == dep)
                {
                    T d = data as T;
                    if (d != null)
                    {
                        // Adopts the loaded object itself as the new data, so earlier references
                        // from GetData no longer see changes.
                        m_data = d;
                        return true;
                    }
                    else { return false; }
                }
                else
                {
                    return true;
                }
            }

            public int GetPatchNumber()
            {
                return m_patch_number;
            }

            public int GetVersion()
            {
                return m_version;
            }

            public GameYearDependence GetYearDependence()
            {
                return m_year_dependence;
            }

            public object GetData()
            {
                return m_data;
            }

            void IMemCardSavable.ResetSaveDataGameYearDependent()
            {
                maybe_reset(GameYearDependence.DEPENDENT);
            }

            void IMemCardSavable.ResetSaveDataGameYearAgnostic()
            {
                maybe_reset(GameYearDependence.AGNOSTIC);
            }

            object IMemCardSavable.GetSaveDataGameYearDependent()
            {
                return maybe_get_save_data(GameYearDependence.DEPENDENT);
            }

            object IMemCardSavable.GetSaveDataGameYearAgnostic()
            {
                return maybe_get_save_data(GameYearDependence.AGNOSTIC);
            }

            /// <summary>
            /// Each IMemCardSavable entry point forwards to the maybe_ helpers with its own
            /// category, so one class serves either dependence.
            /// </summary>
            List<string> IMemCardSavable.GetRequiredUniqueUnlockableIds()
            {
                return null; //we never have to unlock memcard addenda
            }

            bool IMemCardSavable.NotifyLoadGameYearDependent(object o)
            {
                return maybe_notify_load(o, GameYearDependence.DEPENDENT);
            }

            bool IMemCardSavable.NotifyLoadGameYearAgnostic(object o)
            {
                return maybe_notify_load(o, GameYearDependence.AGNOSTIC);
            }
        }

        /// <summary>
        /// Serializable data for patch 1; Reset gives its default, which is applied only when the
        /// memory card system resets the agnostic block.
        /// </summary>
        [Serializable]
        public class Patch1Data : IResettable
        {
            public Settings.AICarsInPracticeSetting aiCarsInPractice;

            public Patch1Data() { }

            public void Reset()
            {
                aiCarsInPractice = Settings.AICarsInPracticeSetting.NORMAL;
            }
        }
    }

    // Settings memcard data
    public class Settings
    {
        /// <summary>
        /// The declaration order fixes the underlying values 0, 1, 2; the default value of a fresh
        /// field is NONE.
        /// </summary>
        public enum AICarsInPracticeSetting {NONE, FEW, NORMAL}

        public enum QuickRaceAICarsSetting { NONE, LOW, FULL }

        /// <summary>
        /// player skill levels - these are equivalent to Drivig Aid default presets
        /// </summary>
        public enum Experience { Casual, Normal, Skilled, Expert, Advanced };


        /// <summary>
        /// Graphics quality settings
        /// Translates to Quality Setting levels in the dornemex.ini file
        /// </summary>
        public enum DORNEMEXQualityLevel { LOW, MEDIUM, HIGH, CUSTOM };

        /// <summary>
        /// This setting will be used to optimize of the game for player performance
        /// </summary>
        public enum GfxOptimizationSetting { QUALITY, PERFORMANCE }

        /// <summary>
        /// Shadow quality settings
        /// Translates to Shadow Quality Setting levels in the dornemex.ini file
        /// </summary>
        public enum DORNEMEXShadowQuality { LOW, MEDIUM, HIGH };

        public enum CarHatSetting { OFF, SIMPLE, FULL };

        /// <summary>
        /// Quick race remaps PRACTICE_QUALIFY and QUALIFY to their QUICK_ variants in split-screen;
        /// RACE_ONLY is never remapped.
        /// </summary>
        public enum PQRSetting
        {
            PRACTICE_QUALIFY,
            PRACTICE_QUICK_QUALIFY,
            QUALIFY,
            QUICK_QUALIFY,
            RACE_ONLY
        }

        public enum ShiftType { PADDLE, SHIFTER }

        /// <summary>
        /// Speaker output setting
        /// translates to the platform output method
        /// </summary>
        [Flags]
        public enum SpeakerOutput
        {
            /// <summary>
            /// Flag values sort as SPEAKERS, CONTROLLER, HEADPHONES, and MakeDefaults relies on
            /// that order when it picks the spotter output.
            /// </summary>
            SPEAKERS =      0x0000001,
            CONTROLLER =    0x0000002,
            HEADPHONES =    0x0000004
        }

        /// <summary>
        /// Main serialized settings block; the whole object is saved and swapped in on load, so
        /// callers of Settings.Get see the loaded instance afterwards.
        /// </summary>
        [Serializable]
        public class Data
        {
            /// <summary>
            /// Written by Defaults.SetDefaultsForExperience and read again when NotifyLoad rebuilds
            /// graphics defaults for the loaded level.
            /// </summary>
            public Experience experience;
            public int defaultRating;   // lower rating means more variations
                                        //  - between simulated lap times for practice/qualifying
                                        //  - between lap times while racing
            public PQRSetting racePracticeQualify;
            public PQRSetting championshipPracticeQualify;
            public PQRSetting careerPracticeQualify;

            /// <summary>
            /// Applied to the mixer as the MUSIC channel by apply_volume, which ramps it on load.
            /// </summary>
            public int musicVolume;             // 0 - 10, 0 is sound off
            public int raceMusicVolume;
            public int sfxVolume;               // 0 - 10, 0 is sound off
            public int jingleVolume;            // 0 - 10, 0 is sound off
            public float sfx_crowdLevel;        // 0 - 1: 0 for no crowd, .6 default
            public float sfx_wallReverb;        // 0 - 1: 0 = off, .6 default
            public bool sfx_bassBoost;          // if enabled, turn bass boost ON

            /// <summary>
            /// Empty by default; MakeDefaults never selects a spotter.
            /// </summary>
            public string spotter;
            public int spotterVolume;   // 0 - 10, 0 is sound off
            public SpeakerOutput spotterOutput;

            public float screenScaleFactor;
            public bool playerAgeIsVerified;

            /// <summary>
            /// Reset from defaults together with the other graphics fields in NotifyLoad when the
            /// reset-graphics command-line switch is present.
            /// </summary>
            public int VSync;
            public DORNEMEXQualityLevel graphicQuality;
            public DORNEMEXShadowQuality shadowQuality;

            public int antialiasing;
            public int bloom;
            public int lensFlare;
            public int lightRays;
            public int replayDepthOfFieldEnabled;

            public CarHatSetting carHats;
            public float shakeAmt;

            /// <summary>
            /// Set per experience level by SetDefaultsForExperience, which also sets the AI and
            /// draft fields below.
            /// </summary>
            public DrivingAidPreset drivingAidsPreset;
            public DrivingAidConfiguration customDrivingAids;
            public PhysType.AIPackSpread aiPackSpread;
            public PhysType.AIStability aiStability;
            public PhysType.AIRecovery aiRecovery;
            public PhysType.AIStartingGridSpread aiStartingGridSpread;
            public PhysType.AIMechanicalFailures aiMechanicalFailures;
            public PhysType.AITireWear aiTireWear;
            public PhysType.AIFuelConsumption aiFuelConsumption;
            public PhysType.PlayerCollisionRecoveryAid playerCollisionRecoveryAid;

            public PhysType.DraftInfluenceFactor draftFactorSuperSpeedway;
            public PhysType.DraftInfluenceFactor draftFactorOther;

            public bool enableDraftBuddies;

            public GfxOptimizationSetting gfxOptimization;

            // input - should be at the end, don't modify the above unless you want
            // loads of headaches
            public PerPlayerSettings[] perPlayerSettings = new PerPlayerSettings[2];
        }

        /// <summary>
        /// One instance per local player; Data holds two of them, filled by MakeDefaults.
        /// </summary>
        [Serializable]
        public class PerPlayerSettings
        {
            // controls/player interface
            public PhysType.CameraTypeEnum cameraType;

            public bool mirrorEnabled;
            public bool automaticTransmission;  // if enabled, turn gears to -
            public PhysType.ABSBraking absBraking;
            /// <summary>
            /// An integer switch; MakeDefaults sets it to 1, while draftRumbleEnabled defaults to
            /// 0.
            /// </summary>
            public Int32 rumbleEnabled;         // general rumble setting
            public Int32 draftRumbleEnabled;

            public float steeringSensitivity;   // 0-1
            public float brakeSensitivity;      // 0-1
            public float throttleSensitivity;   // 0-1
            public float brakeRate;             // 0.5 - 1.5 
            public float throttleRate;          // 0.5 - 1.5
            /// <summary>
            /// MakeDefaults sets this to 900, while wheelSteeringRange below is a separate float
            /// set to 0.5.
            /// </summary>
            public Int32 steeringRange;

            // wheel settings
            public bool wheelHint;  // whether to display an on-screen hint to the player
            public float wheelSteeringSensitivity;
            public float wheelBrakeSensitivity;
            public float wheelThrottleSensitivity;
            public float wheelForceFeedbackStrength;
            public bool wheelForceEffectsOn;
            public ShiftType wheelShiftType;
            public bool wheelClutchOn;
            public float deadzoneSteering;  // 0-1
            public float deadzoneThrottle;  // 0-1
            public float deadzoneBrake;     // 0-1
            public float deadzoneClutch;    // 0-1

            // gamepad settings
            public float gamepadSteeringDeadzone;   // 0-1
            public float gamepadDeadzoneSteering;
            /// <summary>
            /// MakeDefaults sets it to 0.5, with gamepadSteeringDeadzone at 0.05.
            /// </summary>
            public float gamepadSteeringSpeed;      // 0-1, curve from slow to fast

            public float wheelSteeringRange;

            // feedback

            public bool skidRumble;
            public bool engineRumble;
            public TelemetryData.NumericDisplayType numDisplayType;
            public bool wheelCenterSpring;
            /// <summary>
            /// Stored as a plain integer; MakeDefaults sets 0.
            /// </summary>
            public Int32 gamepadConfiguration;  // see GamepadConfiguration.cs for settings
        }

        // these get set on every boot init
        private Data m_data;

        /// <summary>
        /// Pushes four 0 to 10 volumes into the mixer, and does nothing when no mixer manager
        /// exists yet. Only the music channel may ramp; raceMusicVolume is not applied here.
        /// </summary>
        private static void apply_volume(Data d, bool ramp_music)
        {
            DORNEMEXMixerManager mix = DORNEMEXAudio.mixerManager;
            if (mix == null)
            {
                return;
            }
            mix.SetVolume0to10(Mixer.MUSIC,   d.musicVolume, ramp_music);
            mix.SetVolume0to10(Mixer.EFFECTS, d.sfxVolume, false);
            mix.SetVolume0to10(Mixer.JINGLE,  d.jingleVolume, false);
            mix.SetVolume0to10(Mixer.SPOTTER, d.spotterVolume, false);
        }

        /// <summary>
        /// Returns the live data object, so changes made through it are what GetSaveData later
        /// saves.
        /// </summary>
        public Data Get()
        {
            return m_data;
        }

        /// <summary>
        /// Starts from the Normal experience defaults and applies the volumes at once, without a
        /// music ramp.
        /// </summary>
        public Settings()
        {
            m_data = Defaults.MakeDefaults(Experience.Normal);
            apply_volume(m_data, false);
        }

        /// <summary>
        /// Returns the live Data instance for saving, not a copy.
        /// </summary>
        public object GetSaveData()
        {
            return m_data;
        }

        /// <summary>
        /// Static, so it is shared by all Settings instances; after the first reset on a load,
        /// later loads keep their saved graphics values.
        /// </summary>
        private static bool reset_graphics_once = false; //it suffices that we do it only one time in-game.

        /// <summary>
        /// Adopts a loaded Data block and applies its volumes with the music ramp. A null block or
        /// one of another type returns false and keeps the current settings.
        /// </summary>
        public bool NotifyLoad(object o)
        {
            Data d = o as Data;
            if (d != null)
            {
                m_data = d;
                apply_volume(m_data, true);
                if (PlatformProxy.platformFeatures.GetCommandLineParams().ShouldResetGraphics() && 
                    !reset_graphics_once)
                {
                    //NOTE: if this switch is used, the game *should* always hot-restart so that this
                    //setting persists from this moment onward.
                    Data defaults = Defaults.MakeDefaults(m_data.experience);

                    // Only these eight graphics fields are taken from the defaults; all other
                    // loaded settings, including gfxOptimization, are kept.
                    m_data.VSync = defaults.VSync;
                    m_data.graphicQuality = defaults.graphicQuality;
                    m_data.shadowQuality = defaults.shadowQuality;
                    m_data.antialiasing = defaults.antialiasing;
                    m_data.bloom = defaults.bloom;
                    m_data.lensFlare = defaults.lensFlare;
                    m_data.lightRays = defaults.lightRays;
                    m_data.replayDepthOfFieldEnabled = defaults.replayDepthOfFieldEnabled;
                    reset_graphics_once = true;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public static class Defaults
        {
            /// <summary>
            /// Volumes run 0 to 10, so the default 8 maps to 0.8 in GetDefaultVolume.
            /// </summary>
            public const int DEFAULT_VOLUME = 8;

            public static float GetDefaultVolume()
            {
                return (float)DEFAULT_VOLUME / 10.0f;
            }

            /// <summary>
            /// Only the experience, rating, AI, draft and practice/qualify fields are written;
            /// volumes, graphics and per-player settings are left as they were. Normal uses the
            /// baseline values with no override branch, Casual changes the most, and Skilled,
            /// Expert and Advanced differ mainly in rating and driving-aid preset.
            /// </summary>
            public static void SetDefaultsForExperience(Data data, Experience e)
            {
                data.experience = e;

                // Defaults
                int defaultRating = 90;
                DrivingAidPreset drivingAidsPreset = DrivingAidPreset.NORMAL;
                PhysType.AIPackSpread aiPackSpread = PhysType.AIPackSpread.AIPS_NORMAL;
                PhysType.AIStability aiStability = PhysType.AIStability.Normal;
                PhysType.AIRecovery aiRecovery = PhysType.AIRecovery.Normal;
                PhysType.AIStartingGridSpread aiStartingGridSpread = PhysType.AIStartingGridSpread.Normal;
                PhysType.AIMechanicalFailures aiMechanicalFailures = PhysType.AIMechanicalFailures.None;
                PhysType.AITireWear aiTireWear = PhysType.AITireWear.ATW_NORMAL;
                PhysType.AIFuelConsumption aiFuelConsumption = PhysType.AIFuelConsumption.AFC_NORMAL;
                PhysType.PlayerCollisionRecoveryAid playerCollisionRecoveryAid = PhysType.PlayerCollisionRecoveryAid.PCRA_NORMAL;
                PhysType.DraftInfluenceFactor draftFactorSuperSpeedway = PhysType.DraftInfluenceFactor.DIF_NORMAL;
                PhysType.DraftInfluenceFactor draftFactorOther = PhysType.DraftInfluenceFactor.DIF_NORMAL;
                bool draftBuddies = true;
                // The same mode is then written to all three modes: race, championship and career.
                PQRSetting pqr = PQRSetting.PRACTICE_QUICK_QUALIFY;

                // Overrides
                if (e == Experience.Casual)
                {
                    // Casual loosens the AI pack, lowers stability and recovery, widens the
                    // starting grid and turns draft buddies off.
                    defaultRating = 85;
                    drivingAidsPreset = DrivingAidPreset.EASY;
                    aiPackSpread = PhysType.AIPackSpread.AIPS_LOOSE;
                    aiStability = PhysType.AIStability.Low;
                    aiRecovery = PhysType.AIRecovery.Low;
                    aiStartingGridSpread = PhysType.AIStartingGridSpread.High;
                    draftBuddies = false;
                }
                else if (e == Experience.Skilled)
                {
                    // These AI values equal the baseline; only the rating 97 and the HARD preset
                    // change.
                    defaultRating = 97;
                    drivingAidsPreset = DrivingAidPreset.HARD;
                    aiPackSpread = PhysType.AIPackSpread.AIPS_NORMAL;
                    aiStability = PhysType.AIStability.Normal;
                    aiRecovery = PhysType.AIRecovery.Normal;
                    aiStartingGridSpread = PhysType.AIStartingGridSpread.Normal;
                }
                else if (e == Experience.Expert)
                {
                    defaultRating = 98;
                    drivingAidsPreset = DrivingAidPreset.EXPERT;
                    aiPackSpread = PhysType.AIPackSpread.AIPS_NORMAL;
                    aiStability = PhysType.AIStability.Normal;
                    aiRecovery = PhysType.AIRecovery.Normal;
                    aiStartingGridSpread = PhysType.AIStartingGridSpread.Normal;
                }
                else if (e == Experience.Advanced)
                {
                    // Example: Advanced gives rating 100, the EXPERT preset and no draft buddies,
                    // while Expert keeps draft buddies with rating 98.
                    defaultRating = 100;
                    drivingAidsPreset = DrivingAidPreset.EXPERT;
                    aiPackSpread = PhysType.AIPackSpread.AIPS_NORMAL;
                    aiStability = PhysType.AIStability.Normal;
                    aiRecovery = PhysType.AIRecovery.Normal;
                    aiStartingGridSpread = PhysType.AIStartingGridSpread.Normal;
                    draftBuddies = false;
                }

                data.defaultRating = defaultRating;
                data.drivingAidsPreset = drivingAidsPreset;
                data.aiPackSpread = aiPackSpread;
                data.aiStability = aiStability;
                data.aiRecovery = aiRecovery;
                data.aiStartingGridSpread = aiStartingGridSpread;
                data.aiMechanicalFailures = aiMechanicalFailures;
                data.aiTireWear = aiTireWear;
                data.aiFuelConsumption = aiFuelConsumption;
                data.playerCollisionRecoveryAid = playerCollisionRecoveryAid;
                data.draftFactorSuperSpeedway = draftFactorSuperSpeedway;
                data.draftFactorOther = draftFactorOther;

                data.racePracticeQualify = pqr;
                data.championshipPracticeQualify = pqr;
                data.careerPracticeQualify = pqr;

                data.enableDraftBuddies = draftBuddies;
            }

            /// <summary>
            /// Builds a complete Data block: both per-player entries, the experience fields, then
            /// audio, graphics, display and control defaults.
            /// </summary>
            public static Data MakeDefaults(Experience e)
            {
                Data data = new Data();

                // The Data initializer only allocates an array of two null slots; these two
                // objects must exist before the per-player loop below fills them.
                for (int i = 0; i < 2; i++)
                {
                    data.perPlayerSettings[i] = new PerPlayerSettings();
                }

                SetDefaultsForExperience(data, e);

                data.musicVolume = DEFAULT_VOLUME;
                // Race music starts one step below the other channels: 7 against 8.
                data.raceMusicVolume = DEFAULT_VOLUME - 1;
                data.sfxVolume = DEFAULT_VOLUME;
                data.jingleVolume = DEFAULT_VOLUME;
                data.spotterVolume = DEFAULT_VOLUME;

                data.sfx_crowdLevel = 0.6f;
                data.sfx_wallReverb = 0.6f;
                data.sfx_bassBoost = false;

                data.VSync = 1; // vsync off - This needs to be a one. Do *NOT* change it. This fixes the PC mouse issue.
                data.graphicQuality = DORNEMEXQualityLevel.MEDIUM;
                data.shadowQuality = DORNEMEXShadowQuality.MEDIUM;
                data.antialiasing = 1;
                data.bloom = 1;
                data.lensFlare = 0;
                data.lightRays = 0;
                data.replayDepthOfFieldEnabled = 1;
                data.gfxOptimization = GfxOptimizationSetting.PERFORMANCE;

                data.customDrivingAids = new DrivingAidConfiguration();
                data.spotter = "";

                // SPEAKERS stays the output when no user has begun or when the device reports no
                // matching capability.
                data.spotterOutput = SpeakerOutput.SPEAKERS;

                if (PlatformProxy.hasUserBegun)
                {
                    // set spotter output according to device choice
                    var vals = (SpeakerOutput[])Enum.GetValues(typeof(SpeakerOutput));
                    var caps = PlatformProxy.platformUserFeatures.GetControllerAudio().GetCaps();
                    // Picks the first flag, in ascending value order, fully present in the device
                    // caps. Example: caps of CONTROLLER and HEADPHONES gives CONTROLLER.
                    for (int i = 0; i < vals.Length; i++)
                    {
                        var val = vals[i];
                        if ((caps & val) == val)
                        {
                            data.spotterOutput = val;
                            break;
                        }
                    }
                }

                data.screenScaleFactor = 1f;
                data.playerAgeIsVerified = false;
                data.carHats = CarHatSetting.SIMPLE;
                data.shakeAmt = 0.8f;

                // per player settings
                for (int i = 0; i < 2; i++)
                {
                    // Both players get identical defaults.
                    PerPlayerSettings pps = data.perPlayerSettings[i];

                    pps.cameraType = PhysType.CameraTypeEnum.CAMERA_NEAR_CHASE;
                    pps.mirrorEnabled = true;
                    pps.rumbleEnabled = 1;
                    pps.draftRumbleEnabled = 0;
                    pps.steeringSensitivity = 0.5f;
                    pps.brakeSensitivity = 0.5f;
                    pps.throttleSensitivity = 0.5f;
                    pps.brakeRate = 1.0f;
                    pps.throttleRate = 1.0f;
                    pps.automaticTransmission = true;
                    pps.absBraking = PhysType.ABSBraking.AB_OFF;
                    pps.steeringRange = 900;

                    pps.wheelHint = false;
                    pps.wheelSteeringSensitivity = 0.5f;
                    pps.wheelBrakeSensitivity = 0.5f;
                    pps.wheelThrottleSensitivity = 0.5f;
                    pps.wheelForceFeedbackStrength = 0.7f;
                    pps.wheelForceEffectsOn = true;
                    pps.wheelShiftType = ShiftType.PADDLE;
                    pps.wheelClutchOn = false;
                    // All four wheel deadzones start at 0.
                    pps.deadzoneSteering = 0;
                    pps.deadzoneThrottle = 0;
                    pps.deadzoneBrake = 0;
                    pps.deadzoneClutch = 0;

                    pps.gamepadSteeringSpeed = 0.5f;
                    pps.gamepadSteeringDeadzone = 0.05f;

                    pps.wheelSteeringRange = 0.5f;
                    pps.skidRumble = true;
                    pps.engineRumble = true;
                    pps.numDisplayType = TelemetryData.NumericDisplayType.SPEED;

                    pps.wheelCenterSpring = false;
                    pps.gamepadConfiguration = 0;
                }

                // Callers get a fresh object that shares no references with other defaults.
                return data;

            }
        }
    }

    /// <summary>
    /// Keeps at most one snapshot sprite and saves its raw texture bytes as a base64 string for the
    /// memory card.
    /// </summary>
    public class Snapshot
    {
        /// <summary>
        /// Marker meaning that no snapshot is stored; LoadData skips building a texture when it
        /// sees it.
        /// </summary>
        const string EMPTY_STR = "";

        UnityEngine.Sprite m_snapshot_sprite;

        public UnityEngine.Sprite GetSnapshot()
        {
            return m_snapshot_sprite;
        }

        /// <summary>
        /// Compresses the given texture in place before wrapping it, so the caller's texture object
        /// is changed.
        /// </summary>
        public void SetSnapshot(UnityEngine.Texture2D t)
        {
            t.Compress(false);

            create_sprite(t);
        }

        /// <summary>
        /// Destroys the previous sprite object first, then wraps the whole texture with a centred
        /// pivot at 100 pixels per unit.
        /// </summary>
        private void create_sprite(UnityEngine.Texture2D t)
        {
            if (m_snapshot_sprite != null)
            {
                UnityEngine.Object.DestroyImmediate(m_snapshot_sprite);
            }
            m_snapshot_sprite = UnityEngine.Sprite.Create(t, new UnityEngine.Rect(0, 0, t.width, t.height),
                                                          new UnityEngine.Vector2(.5f, .5f), 100);
            m_snapshot_sprite.name = "SnapshotSprite";
        }

        /// <summary>
        /// Destroys the current sprite, if any, and clears the reference; GetSnapshot returns null
        /// afterwards.
        /// </summary>
        public void ResetSnapshot()
        {
            if (m_snapshot_sprite != null)
            {
                UnityEngine.Object.DestroyImmediate(m_snapshot_sprite);
            }
            m_snapshot_sprite = null;
        }

        /// <summary>
        /// A missing sprite or texture gives the no-snapshot marker; otherwise the texture's raw
        /// bytes are base64 encoded.
        /// </summary>
        private string make_string_from_sprite(UnityEngine.Sprite sprite)
        {
            string s = EMPTY_STR;
            if ((sprite != null) && (sprite.texture != null))
            {
                s = Convert.ToBase64String(sprite.texture.GetRawTextureData());
            }
            return s;
        }

        [Serializable]
        public class SnapshotMemcardBlock
        {
            public string s;
        }

        /// <summary>
        /// Always returns a block; when there is no snapshot it carries the no-snapshot marker.
        /// </summary>
        public SnapshotMemcardBlock SaveData()
        {
            string s = make_string_from_sprite(m_snapshot_sprite);

            return new SnapshotMemcardBlock
            {
                s = s,
            };
        }

        /// <summary>
        /// A null block or one of another type returns false. A block with the no-snapshot marker
        /// returns true and keeps the current sprite.
        /// </summary>
        public bool LoadData(object data)
        {
            if (data == null) { return false; }

            SnapshotMemcardBlock s = data as SnapshotMemcardBlock;
            if (s == null) { return false; }

            if (s.s != EMPTY_STR)
            {
                // The raw bytes are loaded into the texture SnapshotHelper creates, so their size
                // has to match that texture's format and dimensions.
                var t = SnapshotHelper.CreateSnapshotTexture(SnapshotHelper.TextureUsage.LOAD);
                var rawData = Convert.FromBase64String(s.s);
                t.LoadRawTextureData(rawData);
                // Apply uploads the loaded bytes before the sprite is made from the texture.
                t.Apply();

                create_sprite(t);
            }
            return true;
        }
    }

    /// <summary>
    /// Sets per-experience defaults for track settings; QuickRaceState uses it when the memory card
    /// system resets its year-agnostic data.
    /// </summary>
    public static class TrackSettingsDefaults
    {
        /// <summary>
        /// Tire wear, grip falloff, stages and wear factor are the same for every level; the
        /// branches set the AI factor, damage, race length and flag rules.
        /// </summary>
        public static void SetDefaultsForExperience(TrackSettings.Data dst, Settings.Experience e)
        {
            dst.playerTireWear = PhysType.PlayerTireWear.PTW_NORMAL;
            dst.playerTireWearGripFalloff = PhysType.PlayerTireWearGripFalloff.PTG_NORMAL;
            dst.enableStages = TrackSettingsConfig.EnableStagesType.DISABLED;
            dst.wearFactor = TrackSettingsConfig.WearFactorType.WEAR_1X;

            if (e == Settings.Experience.Casual)
            {
                dst.aiFactor = TrackSettingsConfig.AIFactorType.EASY;
                // custom_ai is always copied from the value of the chosen AI factor, so the custom
                // value starts equal to the preset.
                dst.custom_ai = TrackSettingsConfig.GetAIFactorInfo(dst.aiFactor).value;

                dst.damage = TrackSettingsConfig.DamageSettings.NO_DAMAGE;
                // Casual race length depends on the mode: LENGTH_2 in career mode, LENGTH_1
                // elsewhere.
                dst.raceLength = GSProxy.IsCareerMode() ? TrackSettingsConfig.RaceLengthType.LENGTH_2
                                                          : TrackSettingsConfig.RaceLengthType.LENGTH_1;
                dst.flag = TrackSettingsConfig.FlagSettingsType.NO_FLAGS;
            }
            else if (e == Settings.Experience.Normal)
            {
                dst.aiFactor = TrackSettingsConfig.AIFactorType.NORMAL;
                dst.custom_ai = TrackSettingsConfig.GetAIFactorInfo(dst.aiFactor).value;

                dst.damage = TrackSettingsConfig.DamageSettings.LIGHT_DAMAGE;
                dst.raceLength = TrackSettingsConfig.RaceLengthType.LENGTH_4;
                dst.flag = TrackSettingsConfig.FlagSettingsType.NO_FLAGS;
            }
            else if (e == Settings.Experience.Skilled)
            {
                dst.aiFactor = TrackSettingsConfig.AIFactorType.HARD;
                dst.custom_ai = TrackSettingsConfig.GetAIFactorInfo(dst.aiFactor).value;

                dst.damage = TrackSettingsConfig.DamageSettings.LIGHT_DAMAGE;
                dst.raceLength = TrackSettingsConfig.RaceLengthType.LENGTH_4;
                dst.flag = TrackSettingsConfig.FlagSettingsType.ALL_FLAGS;
            }
            else if (e == Settings.Experience.Expert)
            {
                dst.aiFactor = TrackSettingsConfig.AIFactorType.EXPERT;
                dst.custom_ai = TrackSettingsConfig.GetAIFactorInfo(dst.aiFactor).value;

                dst.damage = TrackSettingsConfig.DamageSettings.FULL_DAMAGE;
                dst.raceLength = TrackSettingsConfig.RaceLengthType.LENGTH_5;
                dst.flag = TrackSettingsConfig.FlagSettingsType.ALL_FLAGS_STRICT_YELLOWS;
            }
            else
            {
                // The fall-through branch covers Advanced and any other value, giving the LEGEND
                // AI with full damage and strict yellows.
                dst.aiFactor = TrackSettingsConfig.AIFactorType.LEGEND;
                dst.custom_ai = TrackSettingsConfig.GetAIFactorInfo(dst.aiFactor).value;
                dst.damage = TrackSettingsConfig.DamageSettings.FULL_DAMAGE;
                dst.raceLength = TrackSettingsConfig.RaceLengthType.LENGTH_5;
                dst.flag = TrackSettingsConfig.FlagSettingsType.ALL_FLAGS_STRICT_YELLOWS;
            }
        }

        /// <summary>
        /// Fills a new TrackSettings.Data with the per-experience defaults above.
        /// </summary>
        public static TrackSettings.Data MakeDefaults(Settings.Experience e)
        {
            var d = new TrackSettings.Data();
            SetDefaultsForExperience(d, e);
            return d;
        }
    }
}
