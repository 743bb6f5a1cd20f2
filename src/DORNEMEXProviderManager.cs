/*
 * Builds and owns the providers a race scene needs, hands them to the physics subsystem, and
 * drives them through the race's lifetime. Awake only subscribes to DORNEMEXRaceMessageRelayer
 * events. do_awake resolves the league, track and event, builds the car list and options,
 * constructs the providers and registers them through start_phys_dll. do_start then builds the
 * game options, starts the game master and enables physics, and the per-frame handlers forward to
 * the physics provider and game master. do_awake must run before do_start and the frame handlers,
 * and OnDestroy tears everything down and clears the static instance that GetGlobal returns.
 */
using static DLLBridge;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Globals;
using DORNEMEX.Pitboxes;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;
using NHostData;
using System.Collections;
using UnityEngine;
using PhysicsObjects;
using DORNEMEX.AutomatedTest;

//! Top-level object in a car race for persistent objects

public class DORNEMEXProviderManager : MonoBehaviour
	{

	// Fields set in unity inspector

	[Header("Critically Important Information")]
	[SerializeField] TrackIdAsset m_track_id;
	/// <summary>
	/// Used by get_track_id only when m_track_id is null, and overwritten in do_awake with the
	/// resolved event's resource id.
	/// </summary>
	[SerializeField][HideInInspector] string m_trackname; // this is actually the resource_id of the track
	[SerializeField] HangoutZones m_hangout_zones;

	[Header("Game Options For Testing")]
	[SerializeField] LeagueIdAsset m_league_id;
	[SerializeField] EventInfo m_event;

	/// <summary>
	/// Zero means off; nonzero sets the track settings' custom AI in do_awake, forces AI_CUSTOM
	/// strength in do_start, and makes IsForcingHardAI true outside the game project.
	/// </summary>
	[SerializeField][Tooltip("Set to 85->105, or zero")] int m_custom_ai_strength;

	[SerializeField] PhysType.Rules m_rules;
	[SerializeField] PhysType.DamageMode m_damage_mode;
	/// <summary>
	/// Applied in do_awake unless it is QT_MODERN with more than one player, so split screen
	/// ignores a modern qualify setting.
	/// </summary>
	[SerializeField][Tooltip("Not available in splitscreen")][HideInInspector] DORNEMEXOptionsHub.QualifyType m_qualify_type;
	[SerializeField][HideInInspector] bool m_fake_stages;
	[SerializeField] bool m_disable_heats;
	/// <summary>
	/// Overrides m_qualify_type with QT_DISABLED and also turns practice off.
	/// </summary>
	[SerializeField] bool m_race_only;
	[SerializeField] bool m_is_split_screen;
	/// <summary>
	/// A positive value replaces race, heat and B-main laps alike; zero or less keeps the options
	/// hub's values.
	/// </summary>
	[SerializeField] int m_race_laps;
	/// <summary>
	/// When set, m_ai_car_count replaces the pack-size default, but do_awake still caps it at that
	/// default.
	/// </summary>
	[SerializeField][Tooltip("Override default AI Car Count")] bool m_custom_ai_car_count;
	[SerializeField] int m_ai_car_count;
	/// <summary>
	/// Applied only when greater than zero.
	/// </summary>
	[SerializeField][HideInInspector] float m_wear_factor;

	[Header("Developer Tools")]
	[SerializeField] public float  OverrideFOV;
	[SerializeField] bool m_show_tvcam_info;
	/// <summary>
	/// Takes the league, participants and CHALLENGES game mode from the DORNEMEXScenario found
	/// under this object's parent.
	/// </summary>
	[SerializeField] bool m_test_scenario;
	[SerializeField] bool m_ai_pit_logging;
	[SerializeField] bool m_ai_diagnostics;
	[SerializeField] bool m_ai_enthusiastic_practice;
	[SerializeField] bool m_disable_catchup_mode;

	/// <summary>
	/// Both export names are returned only in the editor; a non-empty ghost car name also creates
	/// the ghost data recorder outside the game project.
	/// </summary>
	[SerializeField]string m_export_setup_name;
	[SerializeField]string m_export_ghostcar_name;


	// Fields set by program

	private DLLBridge.CPhysInitializer m_phys_subsys;
    /// <summary>
    /// Stays null unless do_awake creates it, so every use checks for null first.
    /// </summary>
    DORNEMEXGhostDataRecorder m_ghostdata_recorder;
    DORNEMEXOptionsHub m_options_hub;
	DORNEMEXGameMaster m_gm;


    DiagnosticGFXProvider m_diag_gfx;
	CRecordProvider       m_record;
	CEventProvider m_event_p;
	DORNEMEXCenterlineProvider m_centerline;
	DORNEMEXGhostDataProvider m_ghostdata;
	DORNEMEXPitStallProvider m_pitstall;
	CPitInfoProvider m_pitinfo;
	CPitTasksProvider m_pittasks;
	DORNEMEXPhysXProvider m_px;
	TVCamProvider m_tvcam;
	/// <summary>
	/// Set in do_awake, which asserts no other manager holds it, and cleared in attempt_destroy.
	/// </summary>
	static DORNEMEXProviderManager g_global;
	GarageSetupManager m_garage_setup_manager;
	DORNEMEXTerrainProvider m_terrain_provider;

	PreRaceAnimations m_prerace_animations;

	RaceIntroCutScene m_race_intro_cutscene;

	RaceStoryManager m_race_story_manager;

	TimeWarp m_timewarp;

	/// <summary>
	/// These three are exported from the current league chassis physics asset in start_phys_dll and
	/// stay null before it runs.
	/// </summary>
	Chassis m_default_chassis;
	Transmission m_default_transmission;
	Engine m_example_engine;

	/// <summary>
	/// Cached by add_track_info_objects so the getters return the same objects registered with the
	/// physics VAL collection.
	/// </summary>
	PhysicsConfig.GameConfig m_physics_game_config;

	D2DConvertedDataWarehouse.AI m_ai_config;

	/// <summary>
	/// When true, do_awake creates m_mpf_log, which update ticks, player laps and race mode
	/// restarts then feed.
	/// </summary>
	static bool ENABLE_FPS_LOG;
	MillisecondsPerFrameLogger m_mpf_log;



	// Public interface

	void OnDrawGizmos()
		{
		// Gizmos can be drawn before do_awake has built the diagnostic provider.
		if (m_diag_gfx != null)
			m_diag_gfx.RenderGizmos();
		}

	/// <summary>
	/// Handles m_record.NewLapEvent; it acts only for player cars, and lap 0 is skipped.
	/// </summary>
	void notify_new_lap(int car, int lap, float time, int pos)
		{
		if (!m_gm.IsPlayerCar(car))
			return;

		if(lap == 0)
			return;

		if(m_ghostdata_recorder != null)
		    m_ghostdata_recorder.NotifyNewPlayerLap();

        if (m_mpf_log != null)
			m_mpf_log.NotifyFinishLap(lap);
		}
	/// <summary>
	/// Gathers the AIException components on the direct children of the track's ai_exceptions
	/// object into one "aiexcept.val" collection. Children without the component are skipped, and
	/// no collection is added when the object is missing.
	/// </summary>
	static void add_ai_exceptions(CValueFileObjectCollectionProvider dst, PhysDLLGameDataObjects pdg)
		{
		GameObject g = pdg.ai_exceptions;
		if (g == null)
			return;

		CValueFileObjectCollection ex_col = new CValueFileObjectCollection("aiexcept.val");
		for (int i=0; i<g.transform.childCount; i++)
			{
			GameObject child = g.transform.GetChild(i).gameObject;
			AIException aie = child.GetComponent<AIException>();
			if (aie == null)
				continue;

			ex_col.AddObject("Exception", aie.GetBGAIExceptionObject());
			}


		dst.AddCollection(ex_col);
	}
	static RaceTrackData get_racetrack_data()
		{
		// Needs the global options hub, which do_awake creates before any caller reaches this.
		return DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.raceTrackData;
		}

	/// <summary>
	/// Returns null when the track has no ghost car entry for the chassis.
	/// </summary>
	static DORNEMEXGhostDataAsset get_ghostcar_data(RaceTrackData rtd, ChassisId chassis_id)
	{
		RaceTrackData.GhostcarData ghostcar_data = RaceTrackData.GetChassisData<RaceTrackData.GhostcarData>(rtd.ghostcars, chassis_id);
		if (ghostcar_data != null)
			return ghostcar_data.ghostcar;

		return null;
	}

	/// <summary>
	/// Registers the track info objects chosen for the current league's chassis, and keeps the game
	/// and AI configs for GetPhysicsGameConfig and GetAIConfig.
	/// </summary>
	void add_track_info_objects(CValueFileObjectCollectionProvider dst)
		{
		IChassisInfo chassis_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().chassisInfo;
		ChassisId chassis_id = chassis_info.id;

		RaceTrackData rtd = get_racetrack_data();

		//Creation of chassis-specific VAL objects is deferred to a point
		//where we know which car was selected
		RaceTrackData.AITuningData ai_tuning    = RaceTrackData.GetChassisData(rtd.ai_tuning, chassis_id);
		RaceTrackData.DrivingAidsData drv_aids  = RaceTrackData.GetChassisData(rtd.driving_aids, chassis_id);
		RaceTrackData.LitePhysics lite_physics  = RaceTrackData.GetChassisData(rtd.lite_physics, chassis_id);

		dst.AddTrackInfoObject("Wear", new PhysicsConfig.Wear());
		dst.AddTrackInfoObject("DrivingAids", PhysicsConfig.DrivingAids.Make(drv_aids));
		dst.AddTrackInfoObject("Drafting", new PhysicsConfig.Drafting());
		dst.AddTrackInfoObject("LitePhysics", PhysicsConfig.LitePhysics.Make(lite_physics, chassis_info.litePhysics));

		PhysicsConfig.GameConfig game_config = PhysicsConfig.GameConfig.Make(rtd.game_config, chassis_info.filthSettings, chassis_info.miscData.GetCosmeticRollSettings());
		dst.AddTrackInfoObject("GameConfig", game_config);
		m_physics_game_config = game_config;

		D2DConvertedDataWarehouse.AI ai_config = D2DConvertedDataWarehouse.AI.Make(ai_tuning);
		dst.AddTrackInfoObject("AI", ai_config);
		m_ai_config = ai_config;

		string[] skill_names = {"AIEasy", "AIMedium", "AIHard", "AIExpert"};

		// The index doubles as the Skill enum value, so skill_names must list skills in the enum's
		// order; for example, i = 2 builds Skill 2 under "AIHard".
		for (int i=0; i<4; i++)
			{
			D2DConvertedDataWarehouse.SkillTable st = D2DConvertedDataWarehouse.SkillTable.Make((D2DConvertedDataWarehouse.Skill)i, ai_tuning);
			dst.AddTrackInfoObject(skill_names[(int)i], st);
			}
		}
	static ICarGraphicalObjectCreator get_car_goc()
		{
		// Game projects get the full car graphics creator; track projects get the track project
		// variant.
		if (AppManager.AppRunModeIsGameProject())
			return new CarGraphicalObjectCreator();

		return new TrackProjectCarGraphicalObjectCreator();
		}

	static IPitboxGraphicalObjectCreator get_pit_goc()
		{
		return new PlaceholderPitboxGraphicalObjectCreator();
		}

	void Awake()
		{
		// Nothing is set up here. The real setup runs in do_awake, do_start and the per-frame
		// handlers, and only when DORNEMEXRaceMessageRelayer raises its events.
		DORNEMEXRaceMessageRelayer.Instance.e_OnAwake += do_awake;
		DORNEMEXRaceMessageRelayer.Instance.e_OnStart += do_start;
		DORNEMEXRaceMessageRelayer.Instance.e_OnFixedUpdate += do_fixedUpdate;
		DORNEMEXRaceMessageRelayer.Instance.e_OnGUI += do_onGUI;
		DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate += do_update;
		}

	/// <summary>
	/// Only outside the game project does this pick and set the current league. The lambda captures
	/// is_done, so the restrictor sees it turn true after SetCurrentLeague.
	/// </summary>
	IEnumerator Start()
        {
		if (!AppManager.AppRunModeIsGameProject())
			{
			bool is_done = false;

			DORNEMEXRaceMessageRelayer.TryAddRestrictor(
				new GenericMessageRestrictor(() => { return is_done; })
				);

			// Waits one frame at a time until AppManager reports it is initialised.
			while (!AppManager.IsInited())
				yield return null;

			TestRunner.Construct();

			LeagueId league_id;
			if (m_test_scenario)
				{
				DORNEMEXScenario scenario = find_test_scenario();
				league_id = scenario.GetLeagueId();
				}
			else if (m_league_id == null)
				league_id = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetDefaultLeagueIdForTrackProjects();
			else
				league_id = m_league_id.id;

			// TestRunner has the last say over the league chosen above.
			league_id = TestRunner.OverrideLeagueId(league_id);
			InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.SetCurrentLeague(league_id);

			is_done = true;
			}
        }

	/// <summary>
	/// Registers providers with the physics initializer; do_awake must already have constructed the
	/// m_ fields passed here. The car list must also exist, because pit info is sized from its
	/// racing car count.
	/// </summary>
	void start_phys_dll(PhysDLLGameDataObjects gdp)
		{
		m_phys_subsys = new DLLBridge.CPhysInitializer();

		m_phys_subsys.AddItem(gameObject.AddComponent<DORNEMEXConsoleProvider>());
		m_phys_subsys.AddItem(new LogProvider());
		m_phys_subsys.AddItem(m_diag_gfx);

		m_phys_subsys.AddItem(m_centerline);
		m_phys_subsys.AddItem(m_ghostdata);

		m_phys_subsys.AddPitTasksItem(m_pittasks, new DORNEMEXPitPhobProvider());

		m_phys_subsys.AddItem(m_record);
		m_phys_subsys.AddItem(m_event_p);
		m_phys_subsys.AddItem(m_px);

		m_phys_subsys.AddItem(m_tvcam);
		m_phys_subsys.AddItem(new CMGIInputControlProvider());
		m_phys_subsys.AddItem(m_terrain_provider);

		COptionsProvider options_p = new COptionsProvider();
		D2DOptionsBridge.AddInitialOptions(options_p);
		m_phys_subsys.AddItem(options_p);

		m_phys_subsys.AddItem(new CarDataProvider());

		// Everything chassis-specific comes from the current league's chassis, the same source
		// that add_track_info_objects reads.
		NextChassis.CarPhysicsAsset carPhysicsAsset = LeagueManager.GetCurrentLeagueChassisInfo().chassis.GetCarPhysicsAsset();

		m_default_chassis = carPhysicsAsset.chassis.Export();
		m_default_transmission = carPhysicsAsset.transmission.Export();
		m_example_engine = carPhysicsAsset.engine.Export();

		m_px.InitCollisionData(new CarCollisionSetupData());
		m_px.SetCarGOC(get_car_goc());

		IEventInfo event_info = m_options_hub.GetEventInfo();

		CValueFileObjectCollectionProvider val_collections = new CValueFileObjectCollectionProvider();

		val_collections.AddCollection(carPhysicsAsset.MakePhysicsVAL(DORNEMEXProviderManager.get_racetrack_data().track_physics));
		val_collections.AddCollection(AIObjects.MakeCatchupVAL());
		val_collections.AddCollection(GameObjects.MakeLeagueVAL(event_info.track.driverRankingCategory, event_info.track.highlineCategory));

		// This call also fills m_physics_game_config and m_ai_config.
		add_track_info_objects(val_collections);
		add_ai_exceptions(val_collections, gdp);

		m_phys_subsys.AddItem(val_collections);

		// m_pitinfo is created here, so do_awake can notify it only after this method returns.
		m_pitinfo = new CPitInfoProvider(m_centerline, CarList.GetGlobal().GetRacingCarCount());
		m_phys_subsys.AddPitInfoItem(m_pitinfo, m_pitstall);


        // In the editor, an inspector is attached to the same VAL collections that the subsystem
        // received.
        if (Policy.IsEditor())
			gameObject.AddComponent<LivePhysDataInspector>().Init(val_collections);
        }

    /// <summary>
    /// Creates an OverlaySys on a new object under the given parent; do_start passes the runtime
    /// tree root.
    /// </summary>
    void create_overlaysys(Transform parent)
        {
		GameObject go = new GameObject("OverlaySys");
		OverlaySys os = go.AddComponent<OverlaySys>();

		go.transform.parent = parent;
        }

	/// <summary>
	/// Searches below this object's parent, not below this object.
	/// </summary>
	DORNEMEXScenario find_test_scenario()
		{
		return DORNEMEXUtil.GetChildComponent<DORNEMEXScenario>(transform.parent);
		}

	/// <summary>
	/// Creates a named child object of this manager that carries a new T component.
	/// </summary>
	T fabricate<T>(string name) where T : MonoBehaviour
		{
		GameObject go = new GameObject(name);
		T obj = go.AddComponent<T>();

		go.transform.parent = transform;

		return obj;
		}

	/// <summary>
	/// Linear case-insensitive search using the current culture; it returns null when no track
	/// matches.
	/// </summary>
	static TrackId get_track_id_by_resource_id(ITrackList l, string resource_id)
		{
		for (int i=0; i<l.Count; i++)
			{
			if (l[i].resourceId.Equals(resource_id, System.StringComparison.CurrentCultureIgnoreCase))
				return l[i].id;
			}

		return null;
		}

	/// <summary>
	/// An assigned asset wins; otherwise the resource id is looked up in the current league's track
	/// list.
	/// </summary>
	static TrackId get_track_id(string resource_id, TrackIdAsset track_id_asset)
		{
		if (track_id_asset != null)
			return track_id_asset.id;

		TrackId tid = get_track_id_by_resource_id(
			InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueDataProvider().trackList,
			resource_id
			);

		return tid;
		}

	/// <summary>
	/// An inspector-assigned event wins; otherwise the event at index 0 for the track is used.
	/// </summary>
	static IEventInfo get_event_info(TrackId track_id, IEventInfo event_info)
		{
		if (event_info != null)
			return event_info;

		return EventListUtil.GetEventInfoAtTrack(track_id, 0);
		}

	/// <summary>
	/// Resolves the track and event, prepares options and the car list, then constructs the
	/// providers, starts the physics subsystem and wires lap and race mode events.
	/// </summary>
	void do_awake()
		{
		DORNEMEXDebug.Assert(g_global == null);
		g_global = this;

        LeagueId league_id = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;

		TrackId track_id = get_track_id(m_trackname, m_track_id);

		var event_info = get_event_info(track_id, m_event);

		// Later users such as Startup, the FPS log and GetTrackResourceId read the resolved track
		// through this field.
		m_trackname = event_info.track.resourceId;
		DORNEMEXOptionsHub.MaybeCreateFakeOptionsHub(event_info);
		m_options_hub = DORNEMEXOptionsHub.GetGlobal();

		if (!AppManager.AppRunModeIsGameProject())
			{
			fabricate<DORNEMEXRumbleController>("rumble-controller");
			fabricate<DORNEMEXForceFeedbackController>("ff-controller");

			if (m_test_scenario)
				{
				GSProxy.SetCurrentGameMode(GSProxy.GameMode.CHALLENGES);

				DORNEMEXScenario scenario = find_test_scenario();

				m_options_hub.SetScenario(scenario);

				IScenarioManager sm = GSProxy.gameState.GetScenarioManager();

				sm.PrepareToLaunchScenarioForTesting(scenario);

				CarList.GetGlobal().SetParticipants(sm.MakeParticipantList());
				}
			else
				{
				GSProxy.SetCurrentGameMode(GSProxy.GameMode.QUICK_RACE);

				// Heats are dropped for split screen, by the inspector flag, or when TestRunner
				// asks.
				PackSizeRules.EventType type = m_is_split_screen || m_disable_heats || TestRunner.ShouldDisableHeats()
					? PackSizeRules.EventType.NO_HEATS
					: PackSizeRules.EventType.WITH_HEATS;

				int pack_size = DORNEMEXOptionsHub.GetRealPackSizeForEvent(event_info, type);
				int num_player_cars = m_is_split_screen ? 2 : 1;

				// Example: a pack size of 40 with split screen gives 2 player cars and 38 AI cars.
				// A custom count of 50 is then capped to 38, while 20 stays 20.
				int default_ai_count = pack_size - num_player_cars;

				int ai_cars = m_custom_ai_car_count ? m_ai_car_count : default_ai_count;
				ai_cars = TestRunner.TweakAICount(ai_cars);

				if (ai_cars > default_ai_count)
					ai_cars = default_ai_count;

				CarList.GetGlobal().FabricateNewCarList(ai_cars, num_player_cars, event_info);

				if (m_qualify_type != DORNEMEXOptionsHub.QualifyType.QT_MODERN || CarList.GetGlobal().CountPlayers() == 1)
					m_options_hub.SetQualifyType(m_qualify_type);

				if (m_race_only)
					{
					m_options_hub.SetQualifyType(DORNEMEXOptionsHub.QualifyType.QT_DISABLED);
					m_options_hub.SetPracticeEnabled(false);
					}
				}

			// Outside the game project, the inspector AI strength overrides the track settings
			// when nonzero.
			TrackSettings.Data settings_data = GSProxy.gameState.GetTrackSettingsData();

			if (settings_data != null && m_custom_ai_strength != 0)
				settings_data.custom_ai = m_custom_ai_strength;
			}

		//Graphical object providers
		m_centerline = new DORNEMEXCenterlineProvider();
		m_px = new DORNEMEXPhysXProvider();
		m_pitstall = new DORNEMEXPitStallProvider();
		m_ghostdata = new DORNEMEXGhostDataProvider();
		m_record = new CRecordProvider();
		m_event_p = new CEventProvider();

		//Objects with independent logic that do not require graphic access
		m_diag_gfx = new DiagnosticGFXProvider();
		m_gm = new DORNEMEXGameMaster();

		m_tvcam = new TVCamProvider();

		m_pittasks = new CPitTasksProvider();

		m_terrain_provider = new DORNEMEXTerrainProvider();

		m_prerace_animations = new PreRaceAnimations();

		m_race_intro_cutscene = new RaceIntroCutScene();

		m_race_story_manager = new RaceStoryManager();

        // Paired with CleanUpRaceDay in attempt_destroy.
        m_options_hub.InitRaceDay();


		//Stuff that cannot be constructed outside a graphical context for whatever reasons
		PhysDLLGameDataObjects pdg = new PhysDLLGameDataObjects();

        ChassisId chassis_id = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().chassisInfo.id;

        pdg.CompatibilityInit(m_hangout_zones, get_ghostcar_data(get_racetrack_data(), chassis_id));

		m_ghostdata.NotifyAwake(pdg);

		start_phys_dll(pdg);

		int num_players = CarList.GetGlobal().CountPlayers();
		CarDataProvider cd = CarDataProvider.GetGlobal();

		LeagueId leagueId = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
        m_garage_setup_manager = new GarageSetupManager(m_options_hub.GetEventInfo().track.id, num_players, leagueId);

		// Each player index gets its current garage setup.
		for (int i = 0; i < num_players; ++i)
			cd.SetPlayerSetup(i, m_garage_setup_manager.GetCurrentSetupInfo(i).setup);

		m_gm.RestartNewRaceModeEvent += notify_new_race_mode;
		m_record.NewLapEvent += notify_new_lap;

		// These notifications come after start_phys_dll, because m_pitinfo only exists once it has
		// run.
		m_centerline.NotifyAwake(pdg);
		m_px.NotifyAwake(m_gm);
		m_pitstall.NotifyAwake(pdg);
		m_pitinfo.NotifyAwake(pdg);

		// The runtime support objects, overlays and recorder all hang under the physics provider's
		// root runtime tree.
		DORNEMEXPhysicsPrefabWarehouse.GetGlobal().CreateVariousRuntimeSupportObjects(m_px.GetRootRuntimeTree().transform);

		if (!string.IsNullOrEmpty(m_export_ghostcar_name) && !AppManager.AppRunModeIsGameProject())
            {
            GameObject go = new GameObject("GhostdataRecorder");
            m_ghostdata_recorder = go.AddComponent<DORNEMEXGhostDataRecorder>();

            go.transform.parent = m_px.GetRootRuntimeTree().transform;
            }

        if (ENABLE_FPS_LOG)
			m_mpf_log = new MillisecondsPerFrameLogger(m_trackname);
		}

	/// <summary>
	/// Builds the physics game options from the hub, applies inspector and test overrides outside
	/// the game project, then starts the race. PreEnable, Startup and Enable must keep this order.
	/// </summary>
	void do_start()
		{
		PhysType.GameOptions opts = m_options_hub.MakePhysicsGameOptions();

		if (!AppManager.AppRunModeIsGameProject())
			{
			//The AI needs this weirdness to happen before Initialization, which is a strange artifact of our initialization order

			if (m_wear_factor > 0.0f)
				opts.physics_wear_factor = m_wear_factor;

			if(m_race_laps > 0)
            {
				opts.race_laps = m_race_laps;
				opts.heat_laps = m_race_laps;
				opts.b_main_laps = m_race_laps;
            }

			opts.rules = m_rules;

			if (m_custom_ai_strength != 0)
				{
				opts.ai_strength = PhysType.AIStrength.AI_CUSTOM;
				opts.ai_custom_strength = m_custom_ai_strength;
				}

			if (m_fake_stages)
				{
				// Uses opts.race_laps, which already includes any m_race_laps override.
				m_options_hub.SetStageConfiguration(PhysType.StageConfiguration.CreateBogus(opts.race_laps));
				}

			if (m_ai_pit_logging)
				opts.flags |= PhysType.GameOptionFlags.LOG_AI;

			if (m_ai_enthusiastic_practice)
				opts.flags |= PhysType.GameOptionFlags.TESTING_AI_ENTHUSIASTIC;

			if (m_disable_catchup_mode)
				opts.flags |= PhysType.GameOptionFlags.DISABLE_CATCHUP_MODE;

			if (m_disable_heats)
				opts.flags |= PhysType.GameOptionFlags.DANGER_DISABLE_HEATS;

			opts.damage_mode = m_damage_mode;

			// Runs after the inspector overrides, so TestRunner can replace any of them.
			TestRunner.TweakGameOptions(opts);
			}
		DORNEMEXPhysicsPrefabWarehouse.GetGlobal().InstantiateInGameOverlays(m_px.GetRootRuntimeTree().transform);
		DORNEMEXPhysicsPrefabWarehouse.GetGlobal().InstantiatePitBoxController(m_px.GetRootRuntimeTree().transform).Init(get_pit_goc(), m_pitstall);

		m_px.PreEnable();
		m_gm.Startup(m_trackname, opts, m_record, m_options_hub.GetDrivingBackwardsRule());
		m_px.Enable();

		m_timewarp = new TimeWarp();

		// The recorder follows the player car of viewport 0.
		if (m_ghostdata_recorder != null)
            {
			int playercar = m_gm.GetPlayerCar(0);
			m_ghostdata_recorder.SetPlayerCar(playercar);
            }

		m_race_story_manager.BeginRaceStories();

		DORNEMEXPhysicsPrefabWarehouse.GetGlobal().InstantiateTrainingLine(m_px.GetRootRuntimeTree().transform);

		create_overlaysys(m_px.GetRootRuntimeTree().transform);

		DORNEMEX.AutomatedTest.TestRunner.Start();
		}

    /// <summary>
    /// m_timewarp is created in do_start, so this needs do_start to have run.
    /// </summary>
    void do_fixedUpdate()
        {
        m_px.NotifyFixedUpdate();
		m_timewarp.NotifyFixedUpdate();
        }

	/// <summary>
	/// Toggled with the L key in the editor.
	/// </summary>
	bool m_player_uses_lite_physics = false;

	void do_onGUI()
		{
		// Hack, for some reason the keyboard events don't reach us otherwise
		// TestRunner environment requires KeyEvent to move cameras
		if(Event.current.GetTypeForControl(0) == EventType.KeyDown)
			m_gm.NotifyKeyEvent();

		// Editor-only keys: L toggles lite physics for the player car, and D enables the AI
		// diagnostic on every racing car's rigid body.
		if (Policy.IsEditor())
			{
			if (Event.current.GetTypeForControl(0) == EventType.KeyDown)
				{
				if (Event.current.keyCode == KeyCode.L)
                    {
					m_player_uses_lite_physics = !m_player_uses_lite_physics;
					PhysDLL.PlayerCarSetLitePhysics(m_player_uses_lite_physics);
					}

				if (Event.current.keyCode == KeyCode.D)
                    {
					for (int i=0; i<CarList.GetGlobal().GetRacingCarCount(); i++)
						m_px.GetRigidBody(i).GetComponent<MGIAIDiagnostic>().BecomeEnabled();
                    }
				}

			if(m_player_uses_lite_physics)
				{
				// Blinks once per second; for example, 3.2 seconds gives a remainder of 0.2, which
				// draws white, and 3.7 draws green.
				GUI.color = (Time.realtimeSinceStartup % 1.0f < 0.5f ? Color.white : Color.green);
				GUI.Label(new Rect(Screen.width / 2, Screen.height / 4, 100, 40), "LITE");
				}

			if (m_show_tvcam_info)
				m_tvcam.NotifyOnGUI(m_gm.GetCameraProperties(0).IsTVCamera());
			}
		}

	/// <summary>
	/// Runs the physics provider before the game master on every frame.
	/// </summary>
	void do_update()
		{
		m_px.NotifyUpdate();
		m_gm.NotifyUpdate();
		
		if (m_mpf_log != null)
			m_mpf_log.NotifyUpdate();
		}

	/// <summary>
	/// Subscribed to the game master's restart event so that timings restart with each race mode.
	/// </summary>
	void notify_new_race_mode(PhysType.RaceMode rm)
		{
		if (m_mpf_log != null)
			m_mpf_log.Reset();
		}

	/// <summary>
	/// Each step checks for null, so a partly initialised manager can still be torn down.
	/// Singletons are destroyed only while instantiated, and g_global is cleared last so a new
	/// manager can pass the assert in do_awake.
	/// </summary>
	void attempt_destroy()
		{
		if (m_gm != null)
			{
			m_gm.Destroy();
			m_gm = null;
			}

		if (m_phys_subsys != null)
			{
			m_phys_subsys.Destroy();
			m_phys_subsys = null;
			}

		if (m_px != null)
			{
			m_px.Destroy();
			m_px = null;
			}

		if(m_options_hub != null)
			m_options_hub.CleanUpRaceDay();

		if(m_prerace_animations != null)
			{
			if(BaseSingleton<PreRaceAnimations>.isInstantiated)
				m_prerace_animations.Destroy();
			m_prerace_animations = null;
			}

		if (m_race_intro_cutscene != null)
			{
			if (BaseSingleton<RaceIntroCutScene>.isInstantiated)
				m_race_intro_cutscene.Destroy();
			m_race_intro_cutscene = null;
			}

		if (m_race_story_manager != null)
			{
			if (BaseSingleton<RaceStoryManager>.isInstantiated)
                {
				m_race_story_manager.EndRaceStories();
				m_race_story_manager.Destroy();
                }
			m_race_story_manager = null;
			}

		g_global = null;
		}

	/// <summary>
	/// Stops lap notifications while the record provider itself stays alive.
	/// </summary>
	public void LeaveTrack()
		{
		m_record.NewLapEvent -= notify_new_lap;
		}

	void OnDestroy()
		{
		attempt_destroy();
		}

// Global interface

	public static DORNEMEXProviderManager GetGlobal()
		{
		// Null before do_awake runs and after this manager is destroyed.
		return g_global;
		}

	public Rigidbody GetFocusRigidbody(int viewport)
		{
		// Maps the viewport to its focus car, then uses the car index to pick the rigid body.
		int car = m_gm.GetFocusCar(viewport);
		return m_px.GetRigidBody(car);
		}

	public DORNEMEXGhostDataProvider GetGhostDataProvider()
		{
		return m_ghostdata;
		}

	public CRecordProvider GetRecordProvider()
		{
		return m_record;
		}

	public DORNEMEXPhysXProvider GetPhysXProvider()
		{
		return m_px;
		}

	public DORNEMEXGameMaster GetGameMaster()
		{
		return m_gm;
		}

	public DORNEMEXPitStallProvider GetPitStallProvider()
		{
		return m_pitstall;
		}

	public CPitTasksProvider GetPitTasksProvider()
		{
		return m_pittasks;
		}

	public CEventProvider GetEventProvider()
		{
		return m_event_p;
		}

	public IPitInfoProvider GetPitInfoProvider()
		{
		return m_pitinfo;
		}

	public GarageSetupManager GetGarageSetupManager()
		{
		return m_garage_setup_manager;
		}

	public DORNEMEXTerrainProvider GetTerrainProvider()
		{
		return m_terrain_provider;
		}

    public bool IsSoundEnabled()
        {
        return true;
        }

    public bool IsForcingHardAI()
		{
		// True only for a nonzero custom AI strength outside the game project.
		return (m_custom_ai_strength != 0) && !AppManager.AppRunModeIsGameProject();
        }

	public string GetTrackResourceId()
		{
		return m_trackname;
		}

	public bool ShouldEnableAIDiagnostics()
		{
		// Outside the editor, the diagnostics flag is ignored.
		if (!Policy.IsEditor())
			return false;

		return m_ai_diagnostics;
		}

	public string GetExportSetupName()
		{
		// Outside the editor, export names read as null.
		if (!Policy.IsEditor())
			return null;

		return m_export_setup_name;
		}

	public string GetExportGhostCarName()
		{
		if (!Policy.IsEditor())
			return null;

		return m_export_ghostcar_name;
		}

	public Bounds GetCenterlineBounds()
		{
		// Needs m_centerline, which do_awake creates.
		return m_centerline.GetBounds();
		}


// Special: expose several important NexctChassis structures

	public PhysicsConfig.GameConfig GetPhysicsGameConfig()
		{
		// Null until start_phys_dll has called add_track_info_objects.
		return m_physics_game_config;
		}

	public D2DConvertedDataWarehouse.AI GetAIConfig()
		{
		return m_ai_config;
		}

	public Chassis GetDefaultChassis()
		{
		// Null until start_phys_dll exports the chassis physics asset.
		return m_default_chassis;
		}

	public Transmission GetDefaultTransmission()
		{
		return m_default_transmission;
		}

	public Engine GetExampleEngine()
		{
		return m_example_engine;
		}

	/// <summary>
	/// Drops every log line and termination notice passed to it by the physics subsystem it is
	/// registered with.
	/// </summary>
	class LogProvider : ILogProvider
		{
		void ILogProvider.AbnormallyTerminate()
			{
			}

		void ILogProvider.LogString(string s)
			{
			}
		}
    }
