/*
 * Holds one process-wide set of race options and event context, reached through a static instance
 * that Create or MaybeCreateFakeOptionsHub installs and Destroy clears. Setters write into a
 * private FriendlyGameOptions record. MakePhysicsGameOptions converts that record into a
 * PhysType.GameOptions, adding the multiplayer state and the track rating controller's effective
 * rating. Rule lookups prefer overrides on the current event and fall back to the current league's
 * rules. InitRaceDay must run before MakePhysicsGameOptions, and CleanUpRaceDay drops the rating
 * controller and restores the default options.
 */
using DORNEMEX;

/////<summary>
///// DORNEMEXOptionsHub.g_global is a pretty central object...
///// Currently this is really just a holder for the game state.
/////</summary>
public class DORNEMEXOptionsHub
{
    /// <summary>
    /// The single shared instance. It is null until Create or MaybeCreateFakeOptionsHub runs and
    /// again after Destroy, so GetGlobal can return null.
    /// </summary>
    static DORNEMEXOptionsHub g_global = null;

    //****************************************
    // Class/s
    public enum QualifyType
    {
        /// <summary>
        /// The explicit 0 fixes the numbering, so the later members take 1, 2 and 3.
        /// GetQualifyRules treats every value except QT_CLASSIC as modern.
        /// </summary>
        QT_CLASSIC  = 0,
        QT_MODERN   ,
        QT_DISABLED ,
        QT_POINTS   ,
    }


    /// <summary>
    /// Mutable option record that the setters edit in place. The constructor's values are the
    /// defaults that reset_game_options restores: 10 laps for every lap count, damage off, wear
    /// factor 1.0 and practice enabled.
    /// </summary>
    class FriendlyGameOptions
    {
        public QualifyType                  qualify_type;
        public DORNEMEX.LapCounts                lap_counts;
        public PhysType.GhostCarType        ghost_type;
        public PhysType.DamageMode          damage_mode;
        public PhysType.Rules               rules;
        public PhysType.AIPackSpread        ai_pack_spread;
        public PhysType.AITireWear          ai_tire_wear;
        public PhysType.AIFuelConsumption   ai_fuel_consumption;
        public PhysType.PlayerTireWear      player_tire_wear;
        public PhysType.PlayerTireWearGripFalloff player_tire_wear_grip_falloff;
        public PhysType.DraftInfluenceFactor      draft_influence_factor;
        public float                        physics_wear_factor;
        public bool                         is_practice_enabled;
        public bool                         is_mp_trn;
        public bool                         is_showcase_race;

        public FriendlyGameOptions()
        {
            qualify_type    = QualifyType.QT_CLASSIC;
            lap_counts.SetAll(10);
            ghost_type      = PhysType.GhostCarType.GC_NONE;
            damage_mode     = PhysType.DamageMode.DMG_OFF;
            rules           = PhysType.Rules.FLAGS_NONE;
            ai_pack_spread  = PhysType.AIPackSpread.AIPS_NORMAL;
            physics_wear_factor = 1.0f;
            is_practice_enabled = true;
            is_mp_trn = false;
            ai_tire_wear    = PhysType.AITireWear.ATW_NORMAL;
            ai_fuel_consumption = PhysType.AIFuelConsumption.AFC_NORMAL;
            player_tire_wear = PhysType.PlayerTireWear.PTW_NORMAL;
            player_tire_wear_grip_falloff = PhysType.PlayerTireWearGripFalloff.PTG_NORMAL;
            draft_influence_factor = PhysType.DraftInfluenceFactor.DIF_NORMAL;
            is_showcase_race = false;
        }
    }


    //****************************************
    // Data
    FriendlyGameOptions                     m_go;
    /// <summary>
    /// Created by InitRaceDay and cleared by CleanUpRaceDay. MakePhysicsGameOptions dereferences
    /// it, so a race day must be in progress.
    /// </summary>
    DORNEMEXTrackRatingController                m_track_rating_controller;    
    DORNEMEX.Game.RaceResultsHandler             m_race_results_handler;
    IEventInfo                              m_event_info;
    bool                                    m_is_single_lap_race;
    string                                  m_driving_backwards_rule;
    DORNEMEXScenario                             m_scenario;
    PhysType.StageConfiguration             m_stage_cfg;

    //****************************************
    public static int GetRealPackSizeForEvent(IEventInfo ei, PackSizeRules.EventType t)
    {
        // Only qualifying checks the event's pack size override. Every other event type, and a
        // qualify event without an override, uses the league's default car count.
        if (t == PackSizeRules.EventType.QUALIFY)
        {
            PackSizeRulesOverride pro = ei.rulesOverrides.GetPackSizeRulesOverride();

            if (pro != null)
                return pro.GetCarCount();
        }

        return LeagueManager.GetCurrentLeagueInfo().rules.packSize.GetDefaultCarCount(t);
    }

    //****************************************
    // Factory
    static PhysType.GameOptions make_game_options(FriendlyGameOptions go, PhysType.AIStrength ais, int ai_custom_strength, PhysType.FieldType ft, bool start_race_in_car_list_order)
    {
        // Copies the friendly record field by field. race_laps comes from the main event lap
        // count, while heat and B-main laps are copied directly.
        PhysType.GameOptions          gos;

        gos                         = new PhysType.GameOptions();
        gos.damage_mode             = go.damage_mode;
        gos.rules                   = go.rules;
        gos.field_type              = (PhysType.FieldType)ft;
        gos.heat_laps               = go.lap_counts.heat;
        gos.b_main_laps             = go.lap_counts.bMain;
        gos.race_laps               = go.lap_counts.GetMainEventLaps ();
        gos.ghost_type              = go.ghost_type;
        gos.ai_strength             = ais;
        gos.ai_custom_strength      = ai_custom_strength;
        gos.ai_pack_spread          = go.ai_pack_spread;
        gos.ai_tire_wear            = go.ai_tire_wear;
        gos.ai_fuel_consumption     = go.ai_fuel_consumption;
        gos.player_tire_wear        = go.player_tire_wear;
        gos.player_tire_wear_grip_falloff   = go.player_tire_wear_grip_falloff;
        gos.draft_influence_factor  = go.draft_influence_factor;
        gos.physics_wear_factor     = go.physics_wear_factor;
        // Flags are rebuilt from scratch on every call: useFakeLights is always set, and useMPTrn
        // is added only for a multiplayer tournament.
        gos.flags                   = (int)PhysType.GameOptionsFlags.useFakeLights;
        if (go.is_mp_trn)
            gos.flags |= (int)PhysType.GameOptionsFlags.useMPTrn;

        gos.start_race_in_carlist_order = start_race_in_car_list_order;

        return gos;
    }


    /// <summary>
    /// Replaces the whole record, which discards every setter's changes, including the practice,
    /// tournament and showcase flags.
    /// </summary>
    void reset_game_options()
    {
        m_go = new FriendlyGameOptions();
    }


    //****************************************
    // Static Helpers
    static bool should_test_stages()
    {
        return false;
    }

    static bool should_start_in_first_place()
    {
        return false;
    }

    static bool should_start_in_car_list_order()
    {
        // Multiplayer, a first-place start or the policy's forced consistent start each make the
        // grid follow car list order. should_start_in_first_place returns false, so only the other
        // two matter.
        return (IsMultiplayer() || should_start_in_first_place() || DORNEMEX.Policy.ForceConsistentStart());
    }


    //****************************************
    // Instance Methods
    public bool IsPracticeEnabled()
    {
        return m_go.is_practice_enabled;
    }

    public void SetPracticeEnabled(bool b)
    {
        m_go.is_practice_enabled = b;
    }

    public void SetMPTournament(bool is_mp_trn)
    {
        m_go.is_mp_trn = is_mp_trn;
    }

    public void SetWearFactor(DORNEMEX.TrackSettingsConfig.WearFactorType t)
    {
        // Maps WEAR_1X through WEAR_4X onto factors 1 to 4; any other enum value returns without
        // changing the current factor.
        switch (t)
        {
            case DORNEMEX.TrackSettingsConfig.WearFactorType.WEAR_1X:
                m_go.physics_wear_factor = 1.0f;
                return;
            case DORNEMEX.TrackSettingsConfig.WearFactorType.WEAR_2X:
                m_go.physics_wear_factor = 2.0f;
                return;
            case DORNEMEX.TrackSettingsConfig.WearFactorType.WEAR_3X:
                m_go.physics_wear_factor = 3.0f;
                return;
            case DORNEMEX.TrackSettingsConfig.WearFactorType.WEAR_4X:
                m_go.physics_wear_factor = 4.0f;
                return;
        }
    }
    public void SetRules(PhysType.Rules r)
    {
        m_go.rules = r;
    }

    public QualifyType GetQualifyType()
    {
        return m_go.qualify_type;
    }

    public void SetQualifyType(QualifyType q)
    {
        m_go.qualify_type = q;
    }

    public void SetDamageMode(PhysType.DamageMode d)
    {
        m_go.damage_mode = d;
    }

    public void SetPlayerTireWear(PhysType.PlayerTireWear tw)
    {
        m_go.player_tire_wear = tw;
    }

    public void SetPlayerTireWearGripFalloff(PhysType.PlayerTireWearGripFalloff g)
    {
        m_go.player_tire_wear_grip_falloff = g;
    }

    public void SetDraftInfluenceFactor(PhysType.DraftInfluenceFactor d)
    {
        m_go.draft_influence_factor = d;
    }

    public void SetMiscellaneousAIOptions(PhysType.AIPackSpread ps, PhysType.AIFuelConsumption fc, PhysType.AITireWear tw)
    {
        m_go.ai_pack_spread = ps;
        m_go.ai_fuel_consumption = fc;
        m_go.ai_tire_wear = tw;
    }

    public void SetRaceResultsHandler (DORNEMEX.Game.RaceResultsHandler race_results_handler)
    {
        m_race_results_handler = race_results_handler;
    }

    public DORNEMEX.Game.RaceResultsHandler GetRaceResultsHandler ()
    {
        return m_race_results_handler;
    }

    public IEventInfo GetEventInfo()
    {
        return m_event_info;
    }

    public void SetStageConfiguration(PhysType.StageConfiguration cfg)
    {
        // Because should_test_stages returns false, the given cfg is stored as is. The other
        // branch would replace it with a three-stage setup whose first two stages end at laps 0
        // and 1.
        if (should_test_stages())
        {
            PhysType.StageConfiguration stage_cfg;

            stage_cfg = PhysType.StageConfiguration.CreateEmpty();
            stage_cfg.stage_cnt      = 3;
            stage_cfg.end_lap[0]     = 0;
            stage_cfg.end_lap[1]     = 1;

            m_stage_cfg = stage_cfg;
        }
        else
            m_stage_cfg = cfg;
    }

    public PhysType.StageConfiguration GetStageConfiguration()
    {
        return m_stage_cfg;
    }

    public void SetRaceLaps(DORNEMEX.LapCounts laps)
    {
        // Single-lap mode takes priority, then stage testing, and only otherwise are the caller's
        // counts stored; in the first two cases laps is ignored.
        if (m_is_single_lap_race)
        {
            m_go.lap_counts.SetAll(1);
            return;
        }

        if (should_test_stages())
        {
            m_go.lap_counts.SetAll(3);
            return;
        }

        m_go.lap_counts = laps;
    }

    public string GetDrivingBackwardsRule()
    {
        return m_driving_backwards_rule;
    }

    public void SetDrivingBackwardsRule(string s)
    {
        m_driving_backwards_rule = s;
    }

    public DORNEMEXScenario GetScenario()
    {
        return m_scenario;
    }

    public void SetScenario(DORNEMEXScenario sc)
    {
        // Setting a scenario also overwrites the rules with FLAGS_BLACK_ONLY, so a SetRules call
        // made earlier is lost, though a later call still replaces it.
        m_scenario = sc;
        SetRules(PhysType.Rules.FLAGS_BLACK_ONLY); // for scenarios, we never want untetherable
    }

    public bool GetIsShowcase ()
    {
        return m_go.is_showcase_race;
    }

    public void SetIsShowcase(bool is_showcase)
    {
        m_go.is_showcase_race = is_showcase;
    }

    public HeatRules GetHeatRules()
    {
        // Checks the event override first and the league rules second. m_event_info must be set,
        // because this method and the next dereference it without a check.
        HeatRules ro = m_event_info.rulesOverrides.GetHeatRules();

        if (ro != null)
            return ro;

        return DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().rules.heatRules;
    }

    public DORNEMEX.HeatStageDifficultyMods GetHeatStageDifficultyMods()
    {
        DORNEMEX.HeatStageDifficultyMods m = m_event_info.rulesOverrides.GetHeatStageDifficultyMods();

        if (m != null)
            return m;

        return DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().rules.heatDifficultyMods;
    }

    public QualifyRules GetQualifyRules()
    {
        // Classic qualifying selects the classic rules; QT_MODERN, QT_DISABLED and QT_POINTS all
        // return the modern set.
        if (m_go.qualify_type == QualifyType.QT_CLASSIC)
            return m_event_info.classicQualifyRules;
        else
            return m_event_info.modernQualifyRules;
    }

    public static bool IsMultiplayer()
    {
        // Multiplayer is decided only by whether the game state has a network game model.
        return DORNEMEX.GameState.GSProxy.gameState.GetNetGameModel() != null;
    }

    public static bool GlobalObjectExists()
    {
        return (g_global != null);
    }

    public static DORNEMEXOptionsHub GetGlobal()
    {
        return g_global;
    }

    public static void MaybeCreateFakeOptionsHub(IEventInfo e)
    {
        // Keeps an existing instance and its state, unlike Create, which always replaces it.
        if (g_global != null)
            return;

        g_global = new DORNEMEXOptionsHub(e);
    }

    public static void Create(IEventInfo e)
    {
        g_global = new DORNEMEXOptionsHub(e);
    }

    public void Destroy()
    {
        // Only the results handler and the static reference are cleared; the instance's other
        // fields stay as they were for any code still holding it.
        m_race_results_handler      = null;
        g_global                    = null;
    }

    public void CleanUpRaceDay()
    {
        m_track_rating_controller   = null;
        reset_game_options();
    }

    public DORNEMEXTrackRatingController GetTrackRatingController()
    {
        return m_track_rating_controller;
    }

    public void InitRaceDay()
    {
        // Requires a results handler that has a player result. The stored track rating and the
        // event's qualify skill adjustment seed a new rating controller, replacing any previous
        // one.
        int track_rating = m_race_results_handler.GetPlayerResult().TrackRating;

        DORNEMEXTrackRatingController.EQualifySkillAdjustment adj = m_event_info.rulesOverrides.GetQualifySkillAdjustment();

        m_track_rating_controller = new DORNEMEXTrackRatingController(track_rating, adj);
    }

    public PhysType.GameOptions MakePhysicsGameOptions()
    {
        PhysType.FieldType  field_type;

        // The field type follows IsMultiplayer at the time of the call, not at construction.
        field_type = IsMultiplayer () ? PhysType.FieldType.FIELD_MULTIPLAYER : PhysType.FieldType.FIELD_SINGLEPLAYER;

        int ai_custom_strength = m_track_rating_controller.GetEffectiveRating ();

        // AI strength is always AI_CUSTOM, with the custom value taken from the rating
        // controller's effective rating.
        return make_game_options (m_go, PhysType.AIStrength.AI_CUSTOM, ai_custom_strength, field_type, should_start_in_car_list_order ());
    }

    /// <summary>
    /// Private, so instances come only from Create and MaybeCreateFakeOptionsHub. A new hub starts
    /// with default options, a new results handler, no scenario and an empty stage configuration.
    /// </summary>
    private DORNEMEXOptionsHub(IEventInfo default_event_info)
    {
        reset_game_options ();

        m_scenario                  = null;
        m_driving_backwards_rule    = @"";
        m_is_single_lap_race        = false;
        m_race_results_handler      = new DORNEMEX.Game.RaceResultsHandler ();
        m_event_info                = default_event_info;
        m_stage_cfg                 = PhysType.StageConfiguration.CreateEmpty ();
    }
}
