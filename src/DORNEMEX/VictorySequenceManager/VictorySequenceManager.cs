using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DORNEMEX.Globals;
using DORNEMEX.Types;
using DORNEMEX.TrackSupport;
using DORNEMEX.Utility;
using DORNEMEX.Utility.AssetBundles;
using RaceCameras;

namespace DORNEMEX.VictorySequenceManager
{
	/// <summary>
	/// Loads the victory scene additively from a bundle, looks up its named objects, and overrides
	/// the race camera with the scene camera while shown.
	/// </summary>
	public class VictorySequenceManager : MonoSingleton<VictorySequenceManager>, IMGIRaceMessageRelayRestrictor 
	{
		private bool m_is_loaded = false;
		private bool m_is_visible = false;
		private GameObject m_victory_sequence_root;
		private GameObject m_camera;
		private GameObject m_night_lights;
		private GameObject m_locator_driver;
		private GameObject m_locator_star_driver;
		private GameObject m_locator_car;
		private GameObject m_trophy_stand;
		private GameObject m_locator_trophy_on_stand;
		private GameObject m_locator_trophy_on_ground;
		private GameObject m_prerace_objects;
		private ReflectionProbe m_victory_sequence_probe;		

		/// <summary>
		/// Both names are looked up by these exact strings and must match the built bundle and
		/// scene.
		/// </summary>
		private const string SCENE_BUNDLE = "victorysequence.sab";
		private const string SCENE_NAME = "VictorySequence_Concept_06_EXPORT";

		private const bool USE_SCENE_REFLECTION_PROBE = false; // <<< can change to true for debug probes... didn't work with def shader...

		// preset names of objs that need to be found in scene
		private const string VICTORY_SEQUENCE_ROOT_NAME = "VictorySequence_Concept02";
		private const string VICTORY_SEQUENCE_REFLECTION_PROBE_NAME = "Reflection_Probe";
		private const string VICTORY_SEQUENCE_NIGHT_LIGHTS_NAME = "Lights";
		private const string VICTORY_SEQUENCE_CAMERA_NAME = "Camera_VictorySequence";
		private const string VICTORY_SEQUENCE_CONTAINER_NAME = "VictorySequence";
		/// <summary>
		/// Matched with Contains, so every direct child of the container whose name includes this
		/// text gets the uniform.
		/// </summary>
		private const string VICTORY_SEQUENCE_CREW_NAME = "Mechanic_01"; // prefix of the 3 names of the crew members
		private const string VICTORY_SEQUENCE_CREW_UNIFORM_MAT = "L_Body"; // name of the mat of the uniform
		private const string VICTORY_SEQUENCE_CREW_HAT_MAT = "Pitcrew_Cap"; // name of the mat of the winning hat
		private const string PRERACE_OBJECTS = "PreRaceObjects";
		private const string MONSTER_GIRL = "MonsterEnergyGirl";
		private const string EXTRA_MECHANIC = "Mechanic_Extra";

		// Locator pt is a point where a 3d object can be snapped to.  Snapping app object to these places, we can
		// compute the object's position in the world.
		// So we can maintain the identity of the "driver" locator, and it always represents the driver, not some arbitrary locator pt.
		public enum VSLocatorType
		{
			VSL_DRIVER,
			VSL_STAR_DRIVER,
			VSL_CAR,
			VSL_TROPHY_ON_STAND,
			VSL_TROPHY_ON_GROUND,
		}

		// preset names of unity objects in the scene that are to be snapped to.
		private const string LOCATOR_DRIVER_NAME = "DUMMY_Driver";
		private const string LOCATOR_STAR_DRIVER_NAME = "DUMMY_StarDriver";
		private const string LOCATOR_CAR_NAME = "DUMMY_Car";
		private const string LOCATOR_TROPHY_ON_STAND_NAME = "DUMMY_Trophy";
		private const string LOCATOR_TROPHY_ON_GROUND_NAME = "DUMMY_Trophy_NoStand";


		private const float REFLECTION_PROBE_INTENSITY_DAY = 1.0f;
		private const float REFLECTION_PROBE_INTENSITY_NIGHT = 1.0f; // tweak these values to increase/decrease reflectivity of env map for day/night scenes


		/// <summary>
		/// For example, a league whose resourceId is "X" maps to the object name "X_TrophyStand".
		/// </summary>
		private static string get_trophy_stand_obj_name(LeagueId league)
		{
			ILeagueInfo league_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league);
			return string.Format("{0}_TrophyStand", league_info.resourceId);
		}

		private static bool use_scene_reflection_probe()
		{
			return USE_SCENE_REFLECTION_PROBE;
		}


		IEnumerator load_victory_sequence_asset_bundle()
		{
			// The same string must be passed to PopLoad below, or the spinner stays up.
			LoadingIndicator.PushLoad("Victory Sequence Loader");
			AssetBundleManager.IsVerboseToLog();
			yield return AssetBundleManager.LoadBundleAsync(SCENE_BUNDLE); // supply cleartext name. must be found by AB Mgr
			// Additive, so the currently loaded scene stays in place alongside the victory scene.
			yield return SceneManager.LoadSceneAsync(SCENE_NAME, LoadSceneMode.Additive);

			yield return null;

			// From here on, IsSane reports true.
			m_is_loaded = true;

			// The bundle is released only after the scene load has completed and a further frame
			// has passed.
			AssetBundleManager.UnloadBundle(SCENE_BUNDLE);

			if (AssetBundleObjectImporter.isInstantiated)
			{
				AssetBundleObjectImporter.Instance.FindExportedObjs();   // must call when CVImporter is loaded, but is not calling appropriately 
			}

			// Handles must be filled before show_victory_sequence, which uses the root and the
			// camera.
			init_object_handles();

			// Starts hidden. Because m_is_visible is still false, no camera override is ended
			// here.
			show_victory_sequence(is_active: false);
			use_scene_reflection_probe();
			LoadingIndicator.PopLoad("Victory Sequence Loader");
			// Runs after PopLoad, so the spinner is already gone while unused assets are freed.
			yield return Resources.UnloadUnusedAssets();
		}


		// AudioListener
		private static void add_audio_listener_to_camera(GameObject cam)
		{
			AudioListener listener = cam.GetComponent<AudioListener>();
			// Reuses an existing listener so the camera never holds two.
			if (listener == null)
			{
				listener = cam.AddComponent<AudioListener>();
			}
			listener.enabled = true;
		}

		void init_object_handles()
		{
			// Only the current league's stand stays active; it is kept in m_trophy_stand for
			// SetStandActive.
			configure_trophy_stands_and_other_stuff();

			m_camera = get_object(VICTORY_SEQUENCE_CAMERA_NAME);
			m_victory_sequence_root = get_object(VICTORY_SEQUENCE_ROOT_NAME);
			m_night_lights = get_object(VICTORY_SEQUENCE_NIGHT_LIGHTS_NAME);
			m_prerace_objects = get_object(PRERACE_OBJECTS);
			m_locator_car = get_object(LOCATOR_CAR_NAME);
			m_locator_driver = get_object(LOCATOR_DRIVER_NAME);
			m_locator_star_driver = get_object(LOCATOR_STAR_DRIVER_NAME);
			m_locator_trophy_on_ground = get_object(LOCATOR_TROPHY_ON_GROUND_NAME);
			m_locator_trophy_on_stand = get_object(LOCATOR_TROPHY_ON_STAND_NAME);

			add_audio_listener_to_camera(m_camera);
			// The scene camera stays off until Show turns it on.
			m_camera.SetActive(false);
			m_victory_sequence_root.SetActive(true); // turning on VSL so Awakes on cloth sims can occur before pool has grabbed children in LoadVictorySequence

			if (use_scene_reflection_probe())
			{
				GameObject go = get_object(VICTORY_SEQUENCE_REFLECTION_PROBE_NAME);
				m_victory_sequence_probe = go.GetComponent<ReflectionProbe>();
			}
		}

		bool is_sane()
		{
			return false;
		}

		static GameObject get_object(string name)
		{
			return AssetBundleObjectImporter.GetObject<GameObject>(name);
		}

		void configure_trophy_stands_and_other_stuff()
		{
			LeagueId league = LeagueManager.GetCurrentLeagueId();

			LeagueManager.ForAllValidLeagues((LeagueId lg) => 
				{
					GameObject stand_obj = get_object(get_trophy_stand_obj_name(lg));
					stand_obj.SetActive(lg == league);
					if (lg == league)
					{
						m_trophy_stand = stand_obj;
					}
				}
			);

			get_object(MONSTER_GIRL).SetActive(false);
			get_object(EXTRA_MECHANIC).SetActive(true);
		}

		/// <summary>
		/// BeginOverrideCamera and EndOverrideCamera are paired through m_is_visible, so repeated
		/// Show or Hide calls never stack or unbalance the override.
		/// </summary>
		void show_victory_sequence(bool is_active)
		{
			m_victory_sequence_root.SetActive(is_active);
			if (use_scene_reflection_probe())
			{
				m_victory_sequence_probe.gameObject.SetActive(is_active);
			}

			RaceCameraPackage rcp = RaceCameraPackage.Instance;
			Camera cam = m_camera.GetComponent<Camera>();

			if (is_active)
			{
				if (!m_is_visible)
				{
					rcp.BeginOverrideCamera(0, cam);
				}
				m_is_visible = true;
			}
			else
			{
				if (m_is_visible)
				{
					rcp.EndOverrideCamera(0, cam);
				}
				m_is_visible = false; ;
			}

			m_camera.SetActive(is_active);
		}

		/* PUBLIC API */

		public static bool IsSane()
		{
			// False until the load coroutine has found all object handles.
			return Instance.m_is_loaded;
		}

		// useful for clearing space for a spinner
		public static void Hide()
		{
			Instance.show_victory_sequence(false);
		}

		public static void Show()
		{
			Instance.show_victory_sequence(true);
		}

		public static GameObject GetPreraceObjects()
		{
			return Instance.m_prerace_objects;
		}

		public static void SetActiveNight(bool is_active)
		{
			Instance.m_night_lights.SetActive(is_active);
			if (use_scene_reflection_probe())
			{
				Instance.m_victory_sequence_probe.intensity = is_active ? REFLECTION_PROBE_INTENSITY_NIGHT : REFLECTION_PROBE_INTENSITY_DAY;
			}
		}

		public static void ClearLocators()
		{
			// Destroy is deferred to the end of the frame, so childCount does not shrink during
			// the loop and every child is reached.
			Action<VSLocatorType> CLEAR_LOCATOR = (VSLocatorType l) =>
				{
					Transform snap_trans = Instance.get_snap_transform(l);
					for (int i = 0; i < snap_trans.childCount; ++i)
					{
						GameObject.Destroy(snap_trans.GetChild(i).gameObject);
					}
				};

				CLEAR_LOCATOR(VSLocatorType.VSL_CAR);
				CLEAR_LOCATOR(VSLocatorType.VSL_DRIVER);
				CLEAR_LOCATOR(VSLocatorType.VSL_STAR_DRIVER);
				CLEAR_LOCATOR(VSLocatorType.VSL_TROPHY_ON_GROUND);
				CLEAR_LOCATOR(VSLocatorType.VSL_TROPHY_ON_STAND);
		}

		/// <summary>
		/// Returns null for any value outside the listed locators; callers use the result without
		/// checking.
		/// </summary>
		Transform get_snap_transform(VSLocatorType l)
		{
			switch (l)
			{
				case VSLocatorType.VSL_CAR: return m_locator_car.transform;
				case VSLocatorType.VSL_DRIVER: return m_locator_driver.transform;
				case VSLocatorType.VSL_STAR_DRIVER: return m_locator_star_driver.transform;
				case VSLocatorType.VSL_TROPHY_ON_GROUND: return m_locator_trophy_on_ground.transform;
				case VSLocatorType.VSL_TROPHY_ON_STAND: return m_locator_trophy_on_stand.transform;
			}

			return null;
		}

		public static void SnapToLocator(VSLocatorType locator_type, GameObject obj_to_be_snapped)
		{
			Transform trans = Instance.get_snap_transform(locator_type);

			// Parenting with worldPositionStays false plus a zero local pose puts the object
			// exactly on the locator, inheriting its rotation and scale.
			obj_to_be_snapped.transform.SetParent(trans, worldPositionStays: false);
			obj_to_be_snapped.transform.localPosition = Vector3.zero;
			obj_to_be_snapped.transform.localRotation = Quaternion.identity;
		}

		// for reseting position of victory sequence (from previous victory sequence position) to default position set in the scene file
		public static void SetPosition(Vector3 pos)
		{
			Instance.m_victory_sequence_root.transform.position = pos;

			// when changing VS position, also update reflection probe... (even though sometimes VS probes? for debug mode)
			if (use_scene_reflection_probe())
			{
				Instance.m_victory_sequence_probe.gameObject.SetActive(false);
				Instance.m_victory_sequence_probe.gameObject.SetActive(true);
			}
		}

		public static void SetLookAt(Vector3 look_at_pos)
		{
			// LookRotation treats the argument as a direction, not a point. For example, (0,0,1)
			// faces world forward wherever the root stands.
			Instance.m_victory_sequence_root.transform.rotation = Quaternion.LookRotation(look_at_pos);
		}

		public static void Rotate(Vector3 axis, float angle)
		{
			// Transform.Rotate defaults to local space, so the rotation adds to the current
			// orientation.
			Instance.m_victory_sequence_root.transform.Rotate(axis, angle);
		}

		public static void SetEulerAngles(Vector3 euler_angles)
		{
			Instance.m_victory_sequence_root.transform.transform.eulerAngles = euler_angles;
		}

		public static void SetStandActive(bool active)
		{
			Instance.m_trophy_stand.SetActive(active);
		}

		/// <summary>
		/// Does nothing when the appearance has no uniform texture; otherwise the same texture goes
		/// onto both the uniform and the cap materials.
		/// </summary>
		public static void UpdateCrewUniforms(ICarAppearance ap)
		{
			Texture tex = ap.uniform;

			if (tex != null)
			{
				// need to set each material on each crew member's uniforms to the one passed in (player's uniform)
				var vs_trans = Instance.m_victory_sequence_root.transform;
				Transform vs_container = Instance.m_victory_sequence_root.transform.Find(VICTORY_SEQUENCE_CONTAINER_NAME);

				// Only direct children of the container are checked, not deeper descendants.
				for (int i = 0; i < vs_container.childCount; ++i)
				{
					Transform tr = vs_container.GetChild(i);
					if (tr.name.Contains(VICTORY_SEQUENCE_CREW_NAME))
					{
						GameObject crew_go = tr.gameObject;
						TextureSwapper crew_texture_swapper = crew_go.GetComponent<TextureSwapper>();
						if (crew_texture_swapper == null)
						{
							crew_texture_swapper = crew_go.AddComponent<TextureSwapper>();
						}
						crew_texture_swapper.SetTexture(VICTORY_SEQUENCE_CREW_UNIFORM_MAT, tex);
						crew_texture_swapper.SetTexture(VICTORY_SEQUENCE_CREW_HAT_MAT, tex);
					}
				}
			}
		}

		// mostly here as an example for the future
		public static IEnumerator RefreshReflectionProbe()
		{
			// Returns at once while the scene probe flag is off.
			if (!use_scene_reflection_probe())
			{
				yield break;
			}

			yield return null;
			int probe_id = Instance.m_victory_sequence_probe.RenderProbe();
			// Polls once per frame until the render started by RenderProbe has finished.
			while (!Instance.m_victory_sequence_probe.IsFinishedRendering(probe_id))
			{
				yield return null;
			}
		}

		/* END PUBLIC API */

		protected override void OnDestroy() 
		{
			// Destroys the victory scene root together with the manager, then clears every handle.
			if (Instance.m_victory_sequence_root != null)
			{
				UnityEngine.Object.Destroy(Instance.m_victory_sequence_root);
			}
			Instance.m_victory_sequence_probe = null;
			Instance.m_victory_sequence_root = null;
			Instance.m_camera = null;
			Instance.m_trophy_stand = null;
			Instance.m_night_lights = null;
			Instance.m_locator_driver = null;
			Instance.m_locator_star_driver = null;
			Instance.m_locator_car = null;
			Instance.m_locator_trophy_on_stand = null;
			Instance.m_locator_trophy_on_ground = null;
			UnityEngine.Object.Destroy(Instance.gameObject);
			base.OnDestroy();
		}

		bool IMGIRaceMessageRelayRestrictor.MessagesAreAllowed()
		{
			return is_sane();
		}

		IEnumerator Start()
		{
            yield break;
		}
	}
}
