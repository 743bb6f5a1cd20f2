using System;
using System.Collections.Generic;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.Globals;
using DORNEMEX.Types;
using DORNEMEX.Utility.MemCard;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using static EventTests;

public class RaceStartTests
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	static object get(object target, string field)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
			if (t.GetField(field, ALL) is FieldInfo f) return f.GetValue(target);
		throw new MissingFieldException(target.GetType().Name, field);
	}

	static TIdAsset id<TIdAsset>(string id) where TIdAsset : ScriptableObject
	{
		var ida = ScriptableObject.CreateInstance<TIdAsset>();
		TestGame.Populate("{\"m_id\":{\"m_val\":\"" + id + "\"}}", ida);
		return ida;
	}

	// The fields an asset or prefab leaves unset, as the engine loads them: serialized classes,
	// lists, arrays and strings made empty; data assets it refers to, blank.
	static T fill<T>(T target, int depth = 3) where T : class
	{
		for (var t = target.GetType(); t != null && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (var f in t.GetFields(ALL))
			{
				if (f.IsStatic || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.GetValue(target) != null)
					continue;
				var ft = f.FieldType;
				object v = null;
				if (ft == typeof(string))
					v = "";
				else if (ft.IsArray)
					v = Array.CreateInstance(ft.GetElementType(), 0);
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					v = Activator.CreateInstance(ft);
				else if (ft == typeof(ParticleSystem) && target is Component c)
				{
					v = part<ParticleSystem>(c.transform, f.Name);
					((Component)v).gameObject.AddComponent<ParticleSystemRenderer>();
				}
				else if (ft == typeof(Material))
					v = material(f.Name);
				else if (typeof(ScriptableObject).IsAssignableFrom(ft) && !ft.IsAbstract && depth > 0)
					v = fill(ScriptableObject.CreateInstance(ft), depth - 1);
				else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null && depth > 0)
					v = fill(Activator.CreateInstance(ft), depth - 1);
				if (v != null)
					f.SetValue(target, v);
			}
		return target;
	}

	// A prefab as the game's resources hold it: kept out of the running scene, cloned when used.
	static T prefab<T>(Transform holder, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(holder, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// The physics prefabs that the warehouse loads from the game's resources.
	static PhysicsPrefabResources physics_prefabs(Transform holder, ChassisIdAsset chassis)
	{
		var r = prefab<PhysicsPrefabResources>(holder, "PhysicsPrefabResources");
		var car = prefab<Rigidbody>(holder, "CarRigidBody");
		car.gameObject.AddComponent<DORNEMEXEngineSoundController>();
		car.gameObject.AddComponent<DORNEMEXTransmissionSoundController>();
		car.gameObject.AddComponent<DORNEMEXMiscSoundController>();
		fill(car.gameObject.AddComponent<DORNEMEXEngineSmokeController>());
		car.gameObject.AddComponent<DORNEMEXCarAudioLocator>();
		r.m_car_rigid_body = car;
		r.m_in_game_overlays = prefab<Transform>(holder, "InGameOverlays");
		overlays(r.m_in_game_overlays);
		r.m_black_screen = prefab<Transform>(holder, "BlackScreen");
		r.m_wall_scrape_controller = prefab<DORNEMEXWallScrapeController>(holder, "WallScrape");
		r.m_pitbox_controller = prefab<DORNEMEXPitboxController>(holder, "Pitbox");
		r.m_collision_spark_controller = fill(prefab<DORNEMEXCollisionSparkController>(holder, "Sparks"));
		r.m_collision_debris_controller = fill(prefab<DORNEMEXCollisionDebrisController>(holder, "Debris"));
		r.m_crowd_noise = prefab<DORNEMEXCrowdNoise>(holder, "CrowdNoise");
		r.m_training_line = fill(prefab<DORNEMEXTrainingLine>(holder, "TrainingLine"));
		r.m_default_skid_settings = ScriptableObject.CreateInstance<DORNEMEX.TireSkidSettings>();
		r.m_tire_smoke = r.m_lite_tire_smoke = fill(prefab<DORNEMEXTireSmokeController>(holder, "TireSmoke"));
		r.m_grass_thrower = r.m_lite_grass_thrower = fill(prefab<DORNEMEXGrassThrowerController>(holder, "GrassThrower"));
		var collision = prefab<Transform>(holder, "CollisionAssembly");
		part<MeshCollider>(collision, "Body");
		r.m_chassisdata = new[] { new PhysicsPrefabChassisData { chassis_id = chassis, car_collision_assembly = collision } };
		return r;
	}

	// A presenter as a prefab holds it: the objects and components it refers to are its children.
	static Component presenter(GameObject go, Type type, int depth = 2)
	{
		var c = go.GetComponent(type) ?? go.AddComponent(type);
		fill(c);
		for (var t = type; t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			foreach (var f in t.GetFields(ALL))
			{
				if (f.IsStatic || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) as Object != null || depth == 0)
					continue;
				if (f.FieldType == typeof(GameObject))
					f.SetValue(c, part<Transform>(go.transform, f.Name).gameObject);
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
					f.SetValue(c, presenter(part<Transform>(go.transform, f.Name).gameObject, f.FieldType, depth - 1));
			}
		return c;
	}

	// The visual packages that the overlay factory and its overlays look up by name, beside those
	// that the overlay policy names for each race mode.
	static readonly string[] VISUAL_PACKAGES =
	{
		"321Go", "BurnoutMode", "CarStatusPanel", "ChaseStandings", "ChaseStandings_Continue",
		"CoursePenaltyWarning", "CurrentLapPanel", "DamageIndicators", "LandingMenu", "LapInfoPanel",
		"LeaderboardPanel", "MultiplayerLandingMenu", "MultiplayerSpectator", "PittingOptions",
		"Pitting_AtPitStall", "Pitting_SpeedWarning", "Pitting_WrongLaneWarning",
		"PracticePostRace_InRaceday", "PracticeSponsorPanel", "QualifyPostRace_Stage2",
		"QualifyPostRace_Stage2_Session", "QualifySponsorPanel", "QualifyStandingsPanel_Session",
		"QualifyTimePanel_Session", "RaceIntro", "RaceIntroCutScene", "RacePostRace_CareerPayout",
		"RacePostRace_CareerPayout_Continue", "RacePostRace_ChallengeFail",
		"RacePostRace_ChallengeSuccess", "RacePostRace_EventEnd", "RacePostRace_FinishEvent",
		"RacePostRace_FinishEvent_Intro", "RacePostRace_FinishEvent_RaceResults",
		"RacePostRace_MultiplayerOfficial", "RacePostRace_MultiplayerPostRace",
		"RacePostRace_MultiplayerUnofficial", "RacePostRace_RaceResults",
		"RacePostRace_RaceResults_Details", "RacePostRace_RaceResults_SkipSpeedRating",
		"RacePostRace_RaceResults_SpeedRating_PromptBurnoutMode", "RacePostRace_Trophy",
		"RacePostRace_TrophyTransitionOff", "RacePostRace_TrophyTransitionOn", "Replay",
		"ReplayMinimal", "SeasonStandings", "SeasonStandings_Continue", "SubScreenPostQualify_Result",
		"SubScreenPostQualify_Waiting", "SubScreenPostRace", "SubScreenPostRaceTimeKiller",
		"SubScreenPostStage", "SubScreenPostStageFinalResults", "SubScreenPostStageLiveResults",
		"YellowFlag_BeforeSkip", "YellowFlag_SharedSummary", "YellowFlag_SubEntry",
		"YellowFlag_SubPitOptions", "YellowFlag_SubSkipConfirmed", "YellowFlag_SubSkipPrompt",
		"YellowFlag_SubSummary", "fade"
	};

	static string policy(string name, params object[] args)
	{
		return (string)typeof(OverlayFactory).Assembly.GetType("Overlay.OverlayPolicy").GetMethod(name).Invoke(null, args);
	}

	// The in-game overlays prefab: its canvas holds the audio fader and, under "Collections", one
	// visual package for each name that is looked up, each package one visual (off until shown),
	// with the presenter that the overlays take from it: the fade's, and the race day menus' with
	// the panels that they show.
	static void overlays(Transform prefab)
	{
		var names = new List<string>(VISUAL_PACKAGES) { policy("GetYFEscMenuName") };
		var menus = new List<string>();
		foreach (var rm in new object[] { PhysType.RaceMode.RM_PRACTICE, PhysType.RaceMode.RM_QUALIFY, PhysType.RaceMode.RM_RACE })
		{
			menus.Add(policy("GetRaceDayMenuOverlay", rm));
			foreach (var name in new[] { "GetEscMenuName", "GetLapPanelVisualName", "GetStaticInGameOverlaysNameTopLevel", "GetStaticInGameOverlaysNamePerPlayer" })
				names.Add(policy(name, rm));
		}
		var canvas = part<Transform>(prefab, "OverlayCanvas");
		part<DORNEMEXOverlayAudioFader>(canvas, "AudioFader");
		var collections = part<Transform>(canvas, "Collections");
		names.AddRange(menus);
		foreach (var name in names)
		{
			var vis = part<Transform>(part<VisualCollection>(collections, name).transform, name).gameObject;
			vis.SetActive(false);
			VisualComponent v = name == "fade" ? (VSFade)presenter(vis, typeof(VSFade)) : vis.AddComponent<VisualComponent>();
			set(vis.transform.parent.GetComponent<VisualCollection>(), "m_elem", new[] { v });
			if (!menus.Contains(name))
				continue;
			presenter(vis, typeof(VSRaceDayFlow));
			foreach (var panel in new[] { "PracticeGoalLapPanel", "PracticeBestLapPanel", "PracticeSkipped", "PracticeCareerBonus", "QualifyGoalTimePanel", "QualifySkipped", "CareerGoalPanel", "MainStartingPosition" })
				part<Transform>(vis.transform, panel);
		}
		((GameObject)get(collections.GetComponentInChildren<VSActualFade>(true), "m_fade_canvas")).AddComponent<CanvasGroup>();
	}

	static T part<T>(Transform parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	// A corner of the chassis prefab's suspension: two wishbones mounting one wheel, a spring
	// on the lower one and a bump shock.
	static NextChassis.QuarterCar corner(Transform parent, string name)
	{
		var qc = part<NextChassis.DoubleWishboneIndependentSuspension>(parent, name);
		var wheel = part<NextChassis.Wheel>(qc.transform, "wheel");
		wheel.radius = 0.33f;
		qc.m_upper = part<NextChassis.Wishbone>(qc.transform, "upper");
		qc.m_lower = part<NextChassis.Wishbone>(qc.transform, "lower");
		foreach (var arm in new[] { qc.m_upper, qc.m_lower })
		{
			arm.chassis_a = part<NextChassis.ChassisPoint>(arm.transform, "a");
			arm.chassis_b = part<NextChassis.ChassisPoint>(arm.transform, "b");
			arm.wheel_mount = part<NextChassis.WheelMount>(arm.transform, "mount");
			arm.wheel_mount.wheel = wheel;
		}
		qc.m_upper.wheel_mount.transform.localPosition = new Vector3(0f, 0.3f, 0f);
		qc.m_lower.spring_chassis = part<NextChassis.ChassisPoint>(qc.m_lower.transform, "spring");
		qc.m_lower.spring_arm = part<NextChassis.ArmPoint>(qc.m_lower.transform, "spring arm");
		qc.m_lower.spring_max_length = 0.3f;
		qc.m_bump_shock = part<NextChassis.ThreeStageShockConfig>(qc.transform, "shock");
		return qc;
	}

	static Material material(string name)
	{
		return new Material(Shader.Find("Standard")) { name = name };
	}

	// A tire model as the tire bundle holds it: a normal and a speed mesh, each with a tire and a
	// rim material.
	static GameObject tire(Transform holder)
	{
		var t = prefab<Transform>(holder, "Tire");
		foreach (var name in new[] { DORNEMEX.CarManager.TireLoader.MESH_NORMAL_NAME, DORNEMEX.CarManager.TireLoader.MESH_SPEED_NAME })
		{
			part<MeshFilter>(t, name).sharedMesh = new Mesh();
			t.Find(name).gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { material("Tire"), material("Rim") };
		}
		return t.gameObject;
	}

	// A line of the track scene: pairs of edge points around a circle.
	static DORNEMEXCenterline line(string name, float radius, float width)
	{
		var cl = new GameObject(name).AddComponent<DORNEMEXCenterline>();
		for (int i = 0; i < 16; ++i)
		{
			var dir = Quaternion.Euler(0f, i * 22.5f, 0f) * Vector3.forward;
			cl.AddPoint(dir * (radius - width / 2));
			cl.AddPoint(dir * (radius + width / 2));
		}
		return cl;
	}

	[Fact]
	public void ACarAssetWithThreeLevelsOfDetailGetsADamageBufferForEach()
	{
		var asset = ScriptableObject.CreateInstance<BundledCarData>();
		asset.lods = new[] { new CarVertexData { bytes = new byte[16] }, new CarVertexData { bytes = new byte[8] }, new CarVertexData { bytes = new byte[4] } };
		var data = DORNEMEX.CarManager.CarLoader.ProcessCarData(asset);
		Assert.NotNull(data.extra_buffers[(int)DORNEMEX.CarManager.CarBuffer.DAMAGE_LOD2]);
		Assert.Null(data.extra_buffers[(int)DORNEMEX.CarManager.CarBuffer.DAMAGE_SHADOW]);
	}

	[Fact]
	public void ARaceStartsOnThePhysicsLibraryWithEveryCarOfTheField()
	{
		TestGame.Start();
		AppManager.SetAppRunMode(AppManager.AppRunModeType.GAME_PROJECT);
		// The boot scene's audio object.
		if (DORNEMEXAudio.isInstantiated)
			Object.DestroyImmediate(DORNEMEXAudio.Instance.gameObject);
		new MemCardSystem();
		var audio = new GameObject("Audio");
		audio.SetActive(false);
		TestGame.Populate("{'Mixers':[{},{},{},{}],'Jingles':{'JingleCategories':[{},{},{},{},{},{},{},{},{}]},'EngineSounds':[],'TransmissionSounds':[],'MiscSounds':{},'MainBanks':[],'RacedayBanks':[],'SpotterBanks':[{'id':'Spotter1','Bank':'Spotter1','IsDefault':true}]}", audio.AddComponent<DORNEMEXAudio>());
		audio.SetActive(true);

		// The boot scene's shadow quality settings, with their quality assets.
		fill(DORNEMEXShadowQualitySettings.Instance);
		var holder = new GameObject("Prefabs");
		holder.SetActive(false);
		Object.DontDestroyOnLoad(holder);

		var track = asset<TrackInfo, TrackIdAsset>("OVAL");
		set(track, "_resourceId", "OVAL_TRACK");
		// The track's data: one entry for every chassis in each per-chassis list.
		var rtd = fill(ScriptableObject.CreateInstance<RaceTrackData>());
		foreach (var f in typeof(RaceTrackData).GetFields())
			if (f.GetValue(rtd) is System.Collections.IList l && typeof(RaceTrackData.IPerChassisData).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
			{
				var entry = (RaceTrackData.PerChassisData)fill(Activator.CreateInstance(f.FieldType.GetGenericArguments()[0]));
				entry.chassis_id = null;
				l.Add(entry);
			}
		set(track, "_raceTrackData", rtd);
		fill(track);
		var ev = asset<EventInfo, EventIdAsset>("DAY");
		TestGame.Populate("{'_event_laps':{'heat':2,'bMain':2,'mainEvent':10}}", ev);
		set(ev, "_track", track);
		fill(ev);
		// Its lighting: a fog for each session.
		var lighting = ev.lightingInfo;
		foreach (var mode in new[] { lighting.practice, lighting.qualify, lighting.stage1, lighting.stage2, lighting.stage3 })
			mode.fogInfo = fill(ScriptableObject.CreateInstance<FogInfo>());

		var chassis = ScriptableObject.CreateInstance<ChassisInfo>();
		var chassis_id = id<ChassisIdAsset>("CUP");
		set(chassis, "id_asset", chassis_id);
		set(chassis, "_resourceId", "CUP_CAR");
		var maker = ScriptableObject.CreateInstance<ManufacturerInfo>();
		maker.id_asset = id<ManufacturerIdAsset>("MAKER");
		maker.resourceId = "ford";
		set(chassis, "_manufacturers", new List<ManufacturerInfo> { maker });
		var car = prefab<NextChassis.Chassis>(holder.transform, "Chassis");
		car.m_car_physics = fill(ScriptableObject.CreateInstance<NextChassis.CarPhysicsAsset>());
		car.m_cameras = car.gameObject.AddComponent<NextChassis.PhysCamera>();
		car.m_model = car.gameObject.AddComponent<MeshFilter>();
		car.m_model_extents = new Bounds(Vector3.zero, new Vector3(2f, 1.2f, 5f));
		car.m_suspension = car.gameObject.AddComponent<NextChassis.Suspension>();
		car.m_suspension.wheel_lf = corner(car.transform, "lf");
		car.m_suspension.wheel_rf = corner(car.transform, "rf");
		car.m_suspension.wheel_lr = corner(car.transform, "lr");
		car.m_suspension.wheel_rr = corner(car.transform, "rr");
		fill(car.m_cameras);
		set(chassis, "_chassis", car);
		set(chassis, "_shadow_imposter_scales", new[] { Vector3.one, Vector3.one, Vector3.one, Vector3.one });
		fill(chassis);
		set(((IChassisInfo)chassis).GetMiscData(), "m_cockpit", prefab<Transform>(holder.transform, "Cockpit").gameObject);
		var rivals = new[] { asset<Persona, PersonaIdAsset>("ACE"), asset<Persona, PersonaIdAsset>("BO") };
		set(rivals[0], "_car_number_string", "7");
		set(rivals[1], "_car_number_string", "11");
		in_quick_race(new[] { ev }, rivals, _ => race_in(holder, ev, chassis, chassis_id, maker));
	}

	void race_in(GameObject holder, EventInfo ev, ChassisInfo chassis, ChassisIdAsset chassis_id, ManufacturerInfo maker)
	{
		// The league's chassis, and its data store, which stays while the race's scenes load.
		var lm = (LeagueManager)InterfaceSingleton<LeagueManager, ILeagueManager>.Instance;
		set(get(lm, "m_cur_league_info"), "_chassis_info", chassis);
		Object.DontDestroyOnLoad(((Component)get(lm, "m_cur_data_store")).gameObject);
		// The game data warehouse of the start's bundles.
		var game_data = prefab<GameDataWarehouse>(holder.transform, "GameDataWarehouse");
		fill(game_data);
		set(GameDataManager.Instance, "m_present_warehouse", game_data);

		// The looks of the rivals, from the car appearance bundle.
		var map = ScriptableObject.CreateInstance<MasterCarAppearanceMap>();
		TestGame.Populate("{'m_map':[{'personaId':{'m_val':'ACE'},'appearances':[{'appearance':{'m_val':'ace_car'}}]},{'personaId':{'m_val':'BO'},'appearances':[{'appearance':{'m_val':'bo_car'}}]}]}", map);
		set(CarAppearanceManager.Instance, "m_map", map);
		// This test plays the race entry's part: a game runner or car manager left by an earlier
		// start goes.
		if (DORNEMEX.UI.CoreRunner.isInstantiated)
			Object.DestroyImmediate(DORNEMEX.UI.CoreRunner.Instance);
		if (DORNEMEX.CarManager.CarManager.isInstantiated)
			Object.DestroyImmediate(DORNEMEX.CarManager.CarManager.Instance.gameObject);
		var cars = new GameObject("CarManager").AddComponent<DORNEMEX.CarManager.CarManager>();
		for (int frame = 0; frame < 10; ++frame)
			StandInPlayer.Step();

		// What the race entry does before it loads the race loader scene.
		DORNEMEXOptionsHub.Create(ev);
		CarList.GetGlobal().SetParticipants(GSProxy.gameState.MakeCarList(3));

		// The boot scene's car manager, with the car and pace car models of its bundles, and
		// the looks of the field as the race entry loads them.
		var loader = ((DORNEMEX.CarManager.CarLoader[])get(cars, "m_car_loader"))[0];
		// The car model: its blender and a renderer for each level of detail.
		var shell = prefab<DORNEMEX.CarManager.CarBlender>(holder.transform, "Car");
		var model = part<LODGroup>(shell.transform, "Model");
		foreach (var lod in new[] { "LOD0", "LOD1", "LOD2", "Shadow" })
		{
			part<MeshFilter>(model.transform, "Body_" + lod).sharedMesh = new Mesh();
			model.transform.Find("Body_" + lod).gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { material("Body") };
		}
		((Dictionary<string, DORNEMEX.CarManager.CarData>)get(loader, "m_loaded_cars"))["ford"] = new DORNEMEX.CarManager.CarData { shell = shell.gameObject, animators = new DORNEMEX.CarAnimator[0] };
		set(get(cars, "m_pacecar_loader"), "m_shell", prefab<Transform>(holder.transform, "Pacecar").gameObject);
		var tires = ((DORNEMEX.CarManager.TireLoader[])get(cars, "m_tire_loader"))[0];
		var tire_type = typeof(DORNEMEX.CarManager.TireLoader).GetNestedType("Tire", BindingFlags.NonPublic);
		var four = Array.CreateInstance(tire_type, 4);
		for (int i = 0; i < 4; ++i)
			four.SetValue(Activator.CreateInstance(tire_type, tire(holder.transform), tire(holder.transform), material("Tire"), material("Tire")), i);
		set(tires, "m_tires", four);
		set(tires, "m_rim_mat", material("Rim"));
		set(tires, "m_rim_mat_instanced", material("Rim"));
		set(tires, "m_is_loaded", true);
		var looks = (Dictionary<CarAppearanceId, ICarAppearance>)get(CarAppearanceManager.Instance, "m_loaded");
		for (int i = 0; i < CarList.GetGlobal().Count(); ++i)
		{
			var look = CarList.GetGlobal()[i].passport.appearance_id;
			looks[look] = new CarAppearance { id = look, chassis = ((IChassisInfo)chassis).id, manufacturer = maker.id };
		}

		// The race loader scene's objects, and the track scene's, as the race entry loads them.
		DORNEMEXProviderManager pm = null;
		StandInPlayer.PopulateScene = scene =>
		{
			// The race day garage's scenes: its rig, and a light group with its camera for each
			// time of day.
			if (scene.name == "TrackGarage_Resources_Common")
			{
				var rig = new GameObject("GarageRig");
				part<Transform>(rig.transform, "Car_Locator");
				part<Transform>(rig.transform, "CarShadow");
			}
			else if (scene.name.StartsWith("TrackGarage_Resources_TOD"))
				part<Camera>(new GameObject(scene.name.Replace("Resources", "Cam_Lights")).transform, "Camera");
			if (scene.name != "RaceLoader")
				return;
			// The race day garage animation, and the track scene's time of day.
			new GameObject("RaceDayAnimations").AddComponent<RaceDayAnimations>();
			part<TimeOfDayToggle>(new GameObject("Track").transform, "TimeOfDay");
			line("Centerline", 100f, 12f);
			line("PitLine1", 90f, 6f);
			var stalls = new GameObject("PitStalls").AddComponent<DORNEMEXPitStalls>();
			var stall_list = new List<DORNEMEXPitStalls.PitStall>();
			for (int i = 0; i < 4; ++i)
				stall_list.Add(new DORNEMEXPitStalls.PitStall { position = new Vector3(90f, 0f, 10f * i), forward = Vector3.forward });
			set(stalls, "m_l", stall_list);

			var loader_go = new GameObject("RaceLoader");
			loader_go.AddComponent<DORNEMEXWheelDrawer>();
			var prefabs = loader_go.AddComponent<DORNEMEXPhysicsPrefabWarehouse>();
			// Its load from the resources, done: the resources are not here.
			prefabs.StopAllCoroutines();
			set(prefabs, "m_resources", physics_prefabs(holder.transform, chassis_id));
			// One sky box, with its sun, for every slot.
			var sky = prefab<DORNEMEXSkyBox>(holder.transform, "SkyBox");
			part<Light>(sky.transform, "Light");
			set(prefabs, "m_loaded_skyboxes", Array.ConvertAll(new int[DORNEMEXPhysicsPrefabWarehouse.TOTAL_SKYBOXES], i => sky.transform));
			set(prefabs, "m_is_loaded", true);
			pm = new GameObject("ProviderManager").AddComponent<DORNEMEXProviderManager>();
			set(pm, "m_trackname", "OVAL_TRACK");
			// As the race entry does once the loader scene is in: the spotter joins the scene's
			// message relayer.
			DORNEMEXAudio.spotterPlayer.Start();
		};

		var errors = new List<string>();
		Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error || type == LogType.Assert) errors.Add(text); };
		Application.logMessageReceivedThreaded += log;
		SceneManager.LoadScene("RaceLoader");
		try
		{
			for (int frame = 0; frame < 120 && errors.Count == 0; ++frame)
				StandInPlayer.Step();
			Assert.True(errors.Count == 0, string.Join("\n", errors));

			// The library was started, and the game master has the field: one player car, the
			// rest AI and the pace car, each made as the library asked for it.
			Assert.Same(pm, DORNEMEXProviderManager.GetGlobal());
			var gm = DORNEMEXGameMaster.GetGlobal();
			var field = CarList.GetGlobal();
			Assert.Equal(1, gm.GetPlayerCount());
			Assert.Equal(0, gm.GetPlayerCar(0));
			var px = pm.GetPhysXProvider();
			for (int i = 0; i < field.Count(); ++i)
			{
				var body = px.GetRigidBody(i);
				Assert.Equal("phys", body.name);
				Assert.StartsWith(string.Format("Car{0:00} {1}", i, field[i].car_type), body.transform.parent.name);
			}
			Assert.Equal(3, field.GetRacingCarCount());
			Assert.True(field[3].IsPaceCar());

			// The overlays started, and the race day flow shows its first menu, practice's, with
			// the practice panels.
			var flow = Assert.Single(Object.FindObjectsOfType<VSRaceDayFlow>());
			Assert.Equal(policy("GetRaceDayMenuOverlay", PhysType.RaceMode.RM_PRACTICE), flow.name);
			Assert.True(flow.transform.Find("PracticeGoalLapPanel").gameObject.activeSelf);
			Assert.False(flow.transform.Find("QualifyGoalTimePanel").gameObject.activeSelf);
		}
		finally
		{
			// Leaving the race: its scenes go, and what the start held for it.
			Application.logMessageReceivedThreaded -= log;
			StandInPlayer.PopulateScene = null;
			DORNEMEXAudio.spotterPlayer.Stop();
			SceneManager.LoadScene("EmptyScene");
			StandInPlayer.Step();
			DORNEMEXOptionsHub.GetGlobal().Destroy();
			foreach (var go in new[] { holder, cars.gameObject })
				Object.DestroyImmediate(go);
		}
	}
}
