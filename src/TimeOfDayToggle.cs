using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using DORNEMEX;
using DORNEMEX.EventData;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;

// Logic for dynamically toggling between day and night in-game.
public partial class TimeOfDayToggle : MonoBehaviour
{
	private const int EVENT_DATA_STAGE_COUNT = 3;
	private const int HEATS_STAGE_COUNT = 3;
	private const int NUM_OF_CONCURRENTLY_LOADED_SKYBOXES = 1;

	[SerializeField]
	[HideInInspector]
	private bool m_track_was_preprocessed;

	// Some objects should only appear during particular race stages, and are
	// toggled TOD + Event toggles. Assign them here.
	[SerializeField]
	private GameObject[] m_sunsetLights;

	[SerializeField]
	private GameObject[] m_nightLights;

	[SerializeField]
	private GameObject[] m_dayLights;

	/// <summary>
	/// Stage1..Stage3 must stay contiguous and in order, because Preload subtracts FirstStage to
	/// get a stage number.
	/// </summary>
	public enum EventTimeSlot : int
	{
		Invalid = 0,
		Practice,
		Qualify,
		Stage1,
		Stage2,
		Stage3,

		FirstStage = Stage1,
	}
	/// <summary>
	/// Invalid means no slot has been applied yet, so Initialize will apply the next one it is
	/// given.
	/// </summary>
	private EventTimeSlot m_initialized_time_slot;

	private List<GameObject> m_event01 = new List<GameObject>();
	private List<GameObject> m_event02 = new List<GameObject>();

	private int m_signage_idx;

	// Enum for controlling different lighting conditions.
	private TimeOfDay m_tod;

	// Current skybox.
	private int m_sky_idx = -1;

	// Direction of the sun.
	private Vector3 m_sun_dir;

	// Current fog settings.
	private FogInfo m_fog_info;

	private bool m_rd_anim_override_lights;

	private GameObject m_sky_box;
	private DORNEMEXSkyBox m_dornemex_sky_box;
	private Light m_sky_box_light;

	private Vector3 m_original_sun_dir;

	private static TimeOfDayToggle g_global;

	public event Action<TimeOfDay> TimeOfDayUpdateEvent;

	private static bool array_contains(GameObject[] arr, GameObject go)
	{
		return Array.IndexOf(arr, go) >= 0;
	}

	private static void set_all_lights_active(GameObject[] lights, bool on)
	{
		if (lights == null)
		{
			return;
		}

		for (int i = 0; i < lights.Length; ++i)
		{
			var elem = lights[i];
			if (elem != null)
			{
				elem.SetActive(on);
			}
		}
	}

	private void configure_racecamerapackage(bool is_day, int sky_idx, FogInfo fog_info)
	{
		var track = DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track;

		var configuration = new RaceCameras.RaceCameraPackage.Configuration();
		configuration.fog_settings = fog_info.fogSettings;
		configuration.camera_package_idx = m_dornemex_sky_box.CamPackageIdx;
		configuration.is_night = !is_day;
		configuration.vp0_camera_props = DORNEMEXGameMaster.GetGlobal().GetCameraProperties(0);

		RaceCameras.RaceCameraPackage.Instance.Configure(configuration);
	}

	private void update_sun_direction(Vector3 normal_sun_dir, Vector3 override_sun_dir)
	{
		// A zero vector means "no override". The values are Euler angles, not a direction vector.
		var dir = (override_sun_dir == Vector3.zero) ? normal_sun_dir : override_sun_dir;
		m_sky_box_light.transform.localEulerAngles = dir;
		m_sun_dir = dir;
	}

	private void update_time_of_day(bool override_lights, EventTimeSlot time_slot)
	{
		var event_info = DORNEMEXOptionsHub.GetGlobal().GetEventInfo();

		int sky_idx = get_sky_idx_from_event(event_info, time_slot);
		int signage_idx = event_info.eventSignageIdx;
		var sun_override = get_sun_override_from_event(event_info, time_slot);
		var fog_info = get_fog_info_from_event(event_info, time_slot);

		update_time_of_day(override_lights, sky_idx, signage_idx, sun_override, fog_info);
		// The slot is recorded so that Initialize with the same slot becomes a no-op.
		m_initialized_time_slot = time_slot;
	}

	private static void set_skybox_reflectionprobe_extents(GameObject g)
	{
		var rp = g.GetComponent<ReflectionProbe>();
		if (rp == null)
		{
			return;
		}

		var bounds = DORNEMEXProviderManager.GetGlobal().GetCenterlineBounds();

		if (bounds.size.magnitude < 1.0f)
		{
			return;
		}

		// For example, bounds of 400x10x300 give a probe of 1000x800x750, centred on the
		// centerline.
		var extents = bounds.size * 2.5f;
		extents.y = 800.0f;
		rp.size = extents;
		rp.center = bounds.center;
	}

	private void destroy_current_sky_box()
	{
		if (m_sky_box != null)
		{
			Destroy(m_sky_box);
			m_sky_box = null;
		}
	}

	private void update_time_of_day(bool override_lights, int sky_idx, int signage_idx, Vector3 sun_override, FogInfo fog_info)
	{
		// Just set the skybox if it's not already active.
		if (sky_idx != m_sky_idx)
		{
			destroy_current_sky_box();

			// Skyboxes must be parented in the heirarchy in order to be
			// culled by the PVS system. This causes a problem with
			// local positions drifting during loading. So parent the
			// skybox prefab to the root tree.
			var parent_xf = DORNEMEXProviderManager.GetGlobal().GetPhysXProvider().GetRootRuntimeTree().transform;
 			m_sky_box = DORNEMEXPhysicsPrefabWarehouse.GetGlobal().InstantiateRaceSkyBox(parent_xf, sky_idx);
			m_dornemex_sky_box = m_sky_box.GetComponent<DORNEMEXSkyBox>();

			if (m_dornemex_sky_box != null)
			{
				var mat = m_dornemex_sky_box.SkyBoxMaterial;
				
				if (RenderSettings.skybox != mat)
				{
					RenderSettings.skybox = mat;
				}
			}

			// The skybox prefab must have a direct child named "Light" carrying a Light component.
			var sunXf = m_sky_box.transform.Find("Light");
			m_sky_box_light = sunXf.GetComponent<Light>();
			// This captures the prefab's own sun angles so that a zero override returns to them.
			m_original_sun_dir = sunXf.localEulerAngles;
		}

		m_tod = m_dornemex_sky_box.timeOfDay;

		var is_day = (m_tod == TimeOfDay.DAY);
		var is_sunset = (m_tod == TimeOfDay.SUNSET);

		// Sky-box overrides seem to work all overridden with a best-effort
		// basis.  What you need to keep in mind is that skybox overrides
		// should be kept within the range of looking like they are reasonable
		// in a sunlight context vs. a night context.  Yes in some cases a day
		// skybox can be override with a night skybox BUT the original lighting
		// based on the original skybox will still occur BUT the night fog
		// settings and the night skybox will be used.

		m_sky_box.SetActive(!override_lights);
		update_sun_direction(m_original_sun_dir, sun_override);
		// Only DAY keeps the skybox sun. Sunset and night rely on the placed light groups.
		m_sky_box_light.enabled = is_day;

		// Every group is turned off first so that at most the matching group ends up active. The
		// night relocation parent sits in both the sunset and night groups.
		set_all_lights_active(m_dayLights, false);
		set_all_lights_active(m_sunsetLights, false);
		set_all_lights_active(m_nightLights, false);

		if (!override_lights)
		{
			if (is_day)
			{
				set_all_lights_active(m_dayLights, true);
			}

			if (is_sunset)
			{
				set_all_lights_active(m_sunsetLights, true);
			}

			// Any time of day that is neither DAY nor SUNSET counts as night.
			if (!is_day && !is_sunset)
			{
				set_all_lights_active(m_nightLights, true);
			}
		}

		// Toggle reflection probe mode.
		var dornemex_render_pipeline = DORNEMEXRenderPipeline.TryGlobal();
		
		if (dornemex_render_pipeline != null)
		{
			// Overridden lights always use DAY lighting mode, whatever the sky.
			if (is_day || override_lights)
			{
				dornemex_render_pipeline.SetSceneLightingMode(DORNEMEXSceneLightingMode.DAY);
			}
			else
			{
				dornemex_render_pipeline.SetSceneLightingMode(DORNEMEXSceneLightingMode.NIGHT);
			}
		}

		if (!override_lights)
		{
			// Force the ambient mode to gradient. This is diffuse GI.
			// This ensures Unity does not use the spherical harmonic
			// lighting as specified in Lighting.asset.
			RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;

			// Set color gradations for ambient color.
			RenderSettings.ambientSkyColor = m_dornemex_sky_box.SkyColor;
			RenderSettings.ambientEquatorColor = m_dornemex_sky_box.EquatorColor;
			RenderSettings.ambientGroundColor = m_dornemex_sky_box.GroundColor;
		}

		// Signage index 1 shows the Event01 objects and 2 shows the Event02 objects. Any other
		// value hides both.
		if (m_event01 != null)
		{
			for (int i = 0; i < m_event01.Count; i++)
				if (m_event01[i] != null)
				{
					m_event01[i].SetActive(signage_idx == 1);
				}
		}

		if (m_event02 != null)
		{
			for (int i = 0; i < m_event02.Count; i++)
				if (m_event02[i] != null)
				{
					m_event02[i].SetActive(signage_idx == 2);
				}
		}

		configure_racecamerapackage(is_day, sky_idx, fog_info);

		// These are cached so that RaceDayOverrideLights and the debug keys can replay the same
		// settings.
		m_fog_info = fog_info;

		m_sky_idx = sky_idx;
		m_signage_idx = signage_idx;

		// Raised on every update, even when the time of day did not change.
		if (TimeOfDayUpdateEvent != null)
		{
			TimeOfDayUpdateEvent(m_tod);
		}
	}

	/// <summary>
	/// This function mimics the logic embedded in Initialize(EventTimeSlot),
	/// but does not need the skybox to be loaded.
	/// This is necessary for some backend game systems that need the index
	/// even if that heat does not tod-toggle.
	/// </summary>
	public static int GetRaceDayRaceSkyIndex()
	{
		var event_info = DORNEMEXOptionsHub.GetGlobal().GetEventInfo();
		var time_slot = GetFirstRaceTimeSlot();
		return get_sky_idx_from_event(event_info, time_slot);
	}

	public static EventTimeSlot GetFirstRaceTimeSlot()
	{
		return GetRaceTimeSlotForStage(0);
	}

	public static EventTimeSlot GetLastRaceTimeSlot()
	{
		int stage = get_stage_count() - 1;
		return GetRaceTimeSlotForStage(stage);
	}

	public static EventTimeSlot GetRaceTimeSlotForStage(int stage)
	{
		if (Overlay.OverlayHelper.IsMultiplayer())
		{
			return EventTimeSlot.Stage3;
		}

		// There are three Stage slots (for Stage1, 2, and 3) and
		// three Heat slots (for Heat, Dash, and Main).
		// If a custom event is configured with two stages, Stage2 and
		// Stage3 slots will be used.  Similarly, if a custom event is
		// configured with one stage, only Stage3 will be used.
		// Stage3 is used for multi-player.
		int stage_cnt = get_stage_count();

		// Heat events always spread over all three slots.
		if (does_this_event_have_heats())
		{
			stage_cnt = HEATS_STAGE_COUNT;
		}

		switch (DORNEMEXMath.iMin(DORNEMEXMath.iMax(EVENT_DATA_STAGE_COUNT - stage_cnt, 0) + stage, 2))
		{
			case 0:
				return EventTimeSlot.Stage1;
			case 1:
				return EventTimeSlot.Stage2;
			case 2:
				return EventTimeSlot.Stage3;
			default:
				return EventTimeSlot.Stage3;
		}
	}

	/// <summary>
	/// Returns the proper time slot for ensuing race heat.
	/// </summary>
	private static EventTimeSlot get_next_race_time_slot()
	{
		var dornemex = DORNEMEXGameMaster.TryGlobal();
		if (dornemex == null)
		{
			return GetFirstRaceTimeSlot();
		}

		if (!dornemex.AreHeatsActive())
		{
			return GetFirstRaceTimeSlot();
		}

		// We're in heats mode:
		// Use the later of the pending stage index (set by HMSetRaceStage())
		// and the current stage index, so the slot of an upcoming heat can be
		// predicted before it starts.
		int stage_idx = PhysDLL.HMGetPendingStageIdx();
		int current_stage_idx = PhysDLL.HMGetCurrentStageIdx();

		// Taking the later index keeps the slot from moving back while a pending stage is behind
		// the current one.
		return GetTimeSlotForHeatType(HeatHelper.GetSimpleStageType(DORNEMEXMath.iMax(stage_idx, current_stage_idx)));
	}

	public static EventTimeSlot GetTimeSlotForHeatType(HeatRules.SimpleStageType ht)
	{
		switch (ht)
		{
			case HeatRules.SimpleStageType.HEAT:
				return GetRaceTimeSlotForStage(0);
			case HeatRules.SimpleStageType.QUALIFY_DASH:
				return GetRaceTimeSlotForStage(1);
			case HeatRules.SimpleStageType.MAIN:
				return GetRaceTimeSlotForStage(2);
			default:
				return GetFirstRaceTimeSlot();
		}
	}

	/// <summary>
	/// Used to calculate what TOD to initialize based on a lifecycle game mode.
	/// </summary>
	public static EventTimeSlot GetTimeSlotForStartOfRaceMode(PhysType.RaceMode rm)
	{
		switch (rm)
		{
			case PhysType.RaceMode.VRM_SLEEPY_PRACTICE:
			case PhysType.RaceMode.RM_PRACTICE:
				return EventTimeSlot.Practice;
			case PhysType.RaceMode.RM_QUALIFY:
				return EventTimeSlot.Qualify;
			case PhysType.RaceMode.RM_RACE:
				return get_next_race_time_slot();
			default:
				return EventTimeSlot.Practice;
		}
	}

	private void Awake()
	{
		if (m_dayLights == null)
		{
			m_dayLights = new GameObject[0];
		}

		if (m_nightLights == null)
		{
			m_nightLights = new GameObject[0];
		}

		// The real setup runs on the relayer's awake and late-start events, not here.
		DORNEMEXRaceMessageRelayer.Instance.e_OnAwake += do_awake;
		DORNEMEXRaceMessageRelayer.Instance.e_OnLateStart += do_start;
		
		if (Policy.IsDebugBuild())
		{
			DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate += do_update_debug;
		}

		// Only one instance is tracked. The last Awake wins, and OnDestroy clears it.
		g_global = this;

		// Requires a parent. Signage objects are found by name among the direct siblings only.
		for (int i = 0; i < transform.parent.childCount; ++i)
		{
			if (transform.parent.GetChild(i).name.EndsWith("_Event01") || transform.parent.GetChild(i).name == "event_01_combinations")
				m_event01.Add(transform.parent.GetChild(i).gameObject);
			if (transform.parent.GetChild(i).name.EndsWith("_Event02") || transform.parent.GetChild(i).name == "event_02_combinations")
				m_event02.Add(transform.parent.GetChild(i).gameObject);
		}

		m_initialized_time_slot = EventTimeSlot.Invalid;
	}

	/// <summary>
	/// Fills the first null slot before growing. The array may be replaced, hence ref.
	/// </summary>
	private void array_add<T>(ref T[] arr, T elem)
	{
		for (int i = 0; i < arr.Length; ++i)
		{
			if (arr[i] == null)
			{
				arr[i] = elem;

				return;
			}
		}

		var temp = new T[arr.Length + 1];
		Array.Copy(arr, temp, arr.Length);
		temp[temp.Length - 1] = elem;
		arr = temp;
	}	

	private void do_awake()
	{
		// Preprocessed tracks skip probe pruning and relocation, and only they enable this
		// keyword. OnDestroy disables it.
		if (m_track_was_preprocessed)
		{
			Shader.EnableKeyword("ENABLE_LIGHT_BILLBOARDS");

			return;
		}

		var gameXFDebug = transform.parent.gameObject;

		var components = gameXFDebug.GetComponentsInChildren<ReflectionProbe>();
		for (int i = 0; i < components.Length; ++i)
		{
			// Only probes named with the "flagstandreflectionprobe" prefix (case-insensitive) stay
			// active.
			if (!ReflectionProbeIsUsed(components[i]))
			{
				components[i].gameObject.SetActive(false);
			}
		}

		RelocateTODExclusiveObjects();
	}

	private void do_start()
	{
		// See SP-24696
		var temp = GameObject.Find("TempSunLight");
		if (temp != null)
		{
			temp.SetActive(false);
		}

		// There could be any number of TOD exclusive animations, so just look at the name.
		var xf = transform.parent;
		for (int i = 0; i < xf.childCount; ++i)
		{
			// Each direct child whose name ends in "_Animated" gets its own controller.
			if (xf.GetChild(i).name.EndsWith("_Animated"))
			{
				new TrackAnimationController(xf.GetChild(i));
			}
		}
	}

	public TimeOfDay GetCurrentTimeOfDay()
	{
		return m_tod;
	}

	public void OverrideSunRotationForVictorySequence(Vector3 sun_override)
	{
		update_sun_direction(m_original_sun_dir, sun_override);
	}

	/// <summary>
	/// Passes the current sky index, so nothing is reinstantiated. Passing m_sun_dir as the
	/// override keeps the current sun angles, including a victory override.
	/// </summary>
	public void RaceDayOverrideLights(bool b)
	{
		// This really just shouldn't be called every frame. Shouldn't even be called every heat.
		update_time_of_day(b, m_sky_idx, m_signage_idx, m_sun_dir, m_fog_info);
		// The flag is stored so that later Initialize and AdvanceToStage calls keep the same
		// override state.
		m_rd_anim_override_lights = b;
	}

	public bool IsReadyToInitialize()
	{
		if (m_sky_box != null)
		{
			return true;
		}

		return false;
	}

	void OnDestroy()
	{
		Shader.DisableKeyword("ENABLE_LIGHT_BILLBOARDS");

		g_global = null;
	}

	static bool is_alt_down()
	{
		return InputSys.Global().Debug_GetKeyDown(DORNEMEX.Input.DORNEMEXKeyCode.LEFT_ALT) ||
				InputSys.Global().Debug_GetKeyDown(DORNEMEX.Input.DORNEMEXKeyCode.RIGHT_ALT);
	}

	int maybe_increment_time()
	{
		if (is_alt_down() && InputSys.Global().Debug_GetKeyHit(DORNEMEX.Input.DORNEMEXKeyCode.G))
		{
			int new_idx = m_sky_idx + 1;
			// Cycles through sky indices 0..12, the same 13 that all_skyboxes preloads.
			if (new_idx >= 13)
			{
				new_idx = 0;
			}
			return new_idx;
		}
		return m_sky_idx;
	}

	int maybe_increment_event()
	{
		if (is_alt_down() && InputSys.Global().Debug_GetKeyHit(DORNEMEX.Input.DORNEMEXKeyCode.H))
		{
			int new_idx = m_signage_idx + 1;
			// Cycles signage between 1 and 2.
			if (new_idx > 2)
			{
				new_idx = 1;
			}
			return new_idx;
		}
		return m_signage_idx;
	}

	private void do_update_debug()
	{
		int new_sky = maybe_increment_time();
		int new_event = maybe_increment_event();

		// Only reapplies when a debug key actually changed something.
		if (new_sky != m_sky_idx || new_event != m_signage_idx)
		{
			update_time_of_day(m_rd_anim_override_lights, new_sky, new_event, m_sun_dir, m_fog_info);
		}
	}

	public static TimeOfDayToggle GetGlobal()
	{
		return g_global;
	}

	// Grabs the lighting info based on the time slot.
	private static EventLightingInfo.Mode get_lighting_info(IEventInfo event_info, EventTimeSlot time_slot)
	{
		var info = event_info.lightingInfo;

		switch (time_slot)
		{
			case EventTimeSlot.Practice:
				return info.practice;
			case EventTimeSlot.Qualify:
				return info.qualify;
			case EventTimeSlot.Stage1:
				return info.stage1;
			case EventTimeSlot.Stage2:
				return info.stage2;
			case EventTimeSlot.Stage3:
				return info.stage3;
			default:
				return info.stage3;
		}
	}

	private static int get_sky_idx_from_event(IEventInfo event_info, EventTimeSlot time_slot)
	{
		return get_lighting_info(event_info, time_slot).skyIdx;
	}

	private static Vector3 get_sun_override_from_event(IEventInfo event_info, EventTimeSlot time_slot)
	{
		var info = get_lighting_info(event_info, time_slot);
		return info.sunOverride;
	}

	private static FogInfo get_fog_info_from_event(IEventInfo event_info, EventTimeSlot time_slot)
	{
		var info = get_lighting_info(event_info, time_slot);
		return info.fogInfo;
	}

	public static bool ReflectionProbeIsUsed(ReflectionProbe probe)
	{
		return probe.gameObject.name.StartsWith("flagstandreflectionprobe", StringComparison.OrdinalIgnoreCase);
	}

	private static bool does_this_event_have_heats()
	{
		var heat_rules = DORNEMEXOptionsHub.GetGlobal().GetHeatRules();
		return heat_rules != null;
	}

	private static int get_stage_count()
	{
		var heat_rules = DORNEMEXOptionsHub.GetGlobal().GetHeatRules();
		if (heat_rules != null)
		{
			return HEATS_STAGE_COUNT;
		}

		// A configured count of 0 is treated as one stage.
		return DORNEMEXMath.iMax(DORNEMEXOptionsHub.GetGlobal().GetStageConfiguration().stage_cnt, 1);
	}

	private static int[] all_skyboxes()
	{
		var to_preload = new int[13];
		for (int i = 0; i < to_preload.Length; ++i)
		{
			to_preload[i] = i;
		}
		return to_preload;
	}

	private void invalidate_skybox()
	{
		destroy_current_sky_box();

		m_sky_box_light = null;
		m_sky_idx = -1;
		m_dornemex_sky_box = null;

		RenderSettings.skybox = null;

		m_initialized_time_slot = EventTimeSlot.Invalid;
	}

	public static int[] GetInitialSkyboxSet()
	{
		// The editor and non-game run modes preload all 13 skies.
		if (Application.isEditor || !DORNEMEX.Globals.AppManager.AppRunModeIsGameProject())
		{
			return all_skyboxes();
		}

		var event_info = DORNEMEXOptionsHub.GetGlobal().GetEventInfo();
		
		if (Overlay.OverlayHelper.IsMultiplayer())
		{
			// In multiplayer the only race slot is Stage3.
			var last_race_slot = GetLastRaceTimeSlot();
			return new int[]
			{
				get_sky_idx_from_event(event_info, last_race_slot) 
			};
		}

		var first_race_slot = GetFirstRaceTimeSlot();
		// With a count of 1, only the practice sky is preloaded here.
		var to_preload = new int[NUM_OF_CONCURRENTLY_LOADED_SKYBOXES];

		for (int i = 0; i < to_preload.Length; ++i)
		{
			var time_slot = EventTimeSlot.Invalid;
				
			switch (i)
			{
				case 0:
					time_slot = EventTimeSlot.Practice;
					break;
				case 1:
					time_slot = EventTimeSlot.Qualify;
					break;
				default:
					time_slot = first_race_slot;
					break;
			}
				
			to_preload[i] = get_sky_idx_from_event(event_info, time_slot);
		}

		return to_preload;
	}

	private static bool time_slot_is_stage(EventTimeSlot time_slot)
	{
		switch (time_slot)
		{
			case EventTimeSlot.Practice:
			case EventTimeSlot.Qualify:
			case EventTimeSlot.Invalid:
				return false;
			case EventTimeSlot.Stage1:
			case EventTimeSlot.Stage2:
			case EventTimeSlot.Stage3:
				return true;
		}

		return false;
	}

	public bool InitRequiresPreload(EventTimeSlot time_slot)
	{
		if (Overlay.OverlayHelper.IsMultiplayer())
		{
			// Multiplayer always uses Stage3, whose sky GetInitialSkyboxSet already loaded.
			return false;
		}

		return m_initialized_time_slot != time_slot;
	}

	public IEnumerator Preload(EventTimeSlot time_slot)
	{
		// This resets the sky index to -1 and the slot to Invalid, so the next update instantiates
		// from the newly loaded set.
		invalidate_skybox();

		int[] to_preload;
		if (Application.isEditor)
		{
			to_preload = all_skyboxes();
		}
		else
		{
			to_preload = new int[NUM_OF_CONCURRENTLY_LOADED_SKYBOXES];

			var event_info = DORNEMEXOptionsHub.GetGlobal().GetEventInfo();

			if (time_slot_is_stage(time_slot))
			{
				// Stage slots are remapped through the stage count. For example, in a 2-stage
				// event Stage2 gives stage 1, which maps to Stage3.
				int stage = (int)time_slot - (int)EventTimeSlot.FirstStage;
				var race_slot = GetRaceTimeSlotForStage(stage);
				to_preload[0] = get_sky_idx_from_event(event_info, race_slot);
			}
			else
			{
				to_preload[0] = get_sky_idx_from_event(event_info, time_slot);
			}			
		}

		var load_skyboxes = DORNEMEXPhysicsPrefabWarehouse.GetGlobal().TimeOfDayToggleLoadRaceSkyboxSet(to_preload);
		// Advances the loader by one step per frame.
		while (load_skyboxes.MoveNext())
		{
			yield return null;
		}
	}

	public void Initialize(EventTimeSlot time_slot)
	{
		if (time_slot == EventTimeSlot.Invalid)
		{
			return;
		}

		// Reapplying the same slot is skipped. AdvanceToStage has no such check and always
		// reapplies.
		if (time_slot == m_initialized_time_slot)
		{
			return;
		}

		update_time_of_day(m_rd_anim_override_lights, time_slot);
	}

	public void AdvanceToStage(int stage)
	{
		var time_slot = GetRaceTimeSlotForStage(stage);
		update_time_of_day(m_rd_anim_override_lights, time_slot);
	}


	/// <summary>
	/// Walks the tree depth first. Inactive objects and members of the light groups are skipped
	/// along with their subtrees. A "_NightONLY" or "_DayONLY" object is moved whole, and its
	/// children are not visited.
	/// </summary>
	public void RelocateTODExclusiveObjects()
	{
		var dayNightRoot = transform.parent.gameObject;

		// Find all the geometry for Day and Night environments. Use the heirarchy structure.
		var geometries = new List<GameObject>();
		geometries.Add(dayNightRoot);

		// Both parents start at the scene root so the walk below cannot visit them.
		var nightTimeParent = new GameObject("RelocatedObjects_NightTime");
		var dayTimeParent = new GameObject("RelocatedObjects_DayTime");
		nightTimeParent.isStatic = true;
		dayTimeParent.isStatic = true;

		while (geometries.Count > 0)
		{
			GameObject go = geometries[geometries.Count - 1];
			geometries.RemoveAt(geometries.Count - 1);

			if (!go.activeSelf)
			{
				continue;
			}

			if (array_contains(m_dayLights, go) || array_contains(m_nightLights, go))
			{
				continue;
			}

			var gTr = go.transform;

			if (go.name.EndsWith("_NightONLY"))
			{
				gTr.SetParent(nightTimeParent.transform);
				continue;
			}
			else if (go.name.EndsWith("_DayONLY"))
			{
				gTr.SetParent(dayTimeParent.transform);
				continue;
			}

			int childCnt = gTr.childCount;
			for (int i = 0; i < childCnt; ++i)
			{
				geometries.Add(gTr.GetChild(i).gameObject);
			}
		}

		nightTimeParent.transform.SetParent(dayNightRoot.transform);
		dayTimeParent.transform.SetParent(dayNightRoot.transform);

		// Night-only geometry is also shown at sunset.
		array_add(ref m_sunsetLights, nightTimeParent);
		array_add(ref m_nightLights, nightTimeParent);
		array_add(ref m_dayLights, dayTimeParent);

		var MeshColliderz = nightTimeParent.GetComponentsInChildren<MeshRenderer>();
		foreach (var mr in MeshColliderz)
		{
			// Night-only renderers never cast shadows.
			mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}
	}
}
