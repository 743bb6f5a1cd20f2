using UnityEngine;
using DORNEMEX.Types;
using System;
using System.Collections.Generic;
using RaceCameras;
using Overlay;
using DORNEMEX.CharacterManager;
using DORNEMEX.Utility;
using DORNEMEX.CarManager;
using DORNEMEX.TrackSupport;

namespace DORNEMEX
{
	/// <summary>
	/// Singleton that builds the race-day garage set. As a relay restrictor it holds back race
	/// messages until Start has finished loading the garage scenes.
	/// </summary>
	public class RaceDayAnimations : MonoSingleton<RaceDayAnimations>, IMGIRaceMessageRelayRestrictor
	{
		private delegate void SetResult(GameObject result);

		private const int VIEWPORT_IDX = 0;
		private const int MAX_LIGHT_GROUPS = 10;

		private const string COMMON_SCENE_NAME = "TrackGarage_Resources_Common";
		private const string LIGHT_SCENE_NAME_TEMPLATE = "TrackGarage_Resources_TOD{0}";
		private const string LIGHT_PREFAB_NAME_TEMPLATE = "TrackGarage_Cam_Lights_TOD{0}"; // within the light group scene

		private const string UNIFORM_MAT_NAME = "L_Body";
		private const string HELMET_MAT_NAME = "L_Hat";

		[SerializeField]
		private int m_locator_setups = 3;

		private bool m_done_loading = false;

		private GameObject m_garage_rig_prefab;

		private int m_garage_layer;
		private int m_garage_no_sunlight_layer;

		private GameObject m_garage_rig = null;
		private GameObject m_current_light_group = null;
		private Camera m_camera = null;
		private CarInstanceUI m_car_instance = null;
		private CarManager.CarBlender m_car_blender = null;
		private CarManager.CarBlender.CarPropertyBlockHandler m_car_lod0_pbh = null;
		private SubmeshRenderer[] m_car_renderers = null;

		protected override void Awake()
		{
			base.Awake();
			// Registered in Awake so messages are blocked before the Start coroutine has begun
			// loading. Splitscreen and track projects never register.
			if (may_need_to_activate()) {
				DORNEMEXRaceMessageRelayer.TryAddRestrictor(this);
			}

			m_garage_layer = LayerMask.NameToLayer("TrackGarage");
			m_garage_no_sunlight_layer = LayerMask.NameToLayer("TrackGarage_NoSunlight");
		}

		/// <summary>
		/// This is the garage, set up raceday garage stuff
		/// </summary>
		private System.Collections.IEnumerator Start()
		{
			// Load order matters. The light groups are parented under the rig prefab, so the
			// common scene must be loaded first. The flag is set only after all three loads.
			if (!may_need_to_activate()) yield break;
			SetResult setPrefabAnim = (GameObject obj) => { m_garage_rig_prefab = obj; };
			yield return load_prefab_from_scene(setPrefabAnim, gameObject, COMMON_SCENE_NAME);

			// Sunset and night share one light set, so loading DAY and NIGHT covers every time of
			// day.
			yield return load_light_prefab(m_garage_rig_prefab, EventData.TimeOfDay.DAY);
			yield return load_light_prefab(m_garage_rig_prefab, EventData.TimeOfDay.NIGHT);
			m_done_loading = true;
		}

		private static bool may_need_to_activate()
		{
			return !OverlayHelper.IsSplitscreen() && !OverlayHelper.IsTrackProject();
		}

		private static int tod_to_garage_idx(EventData.TimeOfDay tod)
		{
			// DAY maps to scene "TrackGarage_Resources_TOD0" and prefab
			// "TrackGarage_Cam_Lights_TOD0". SUNSET and NIGHT both map to index 5, so they share
			// one light set. Unknown values fall back to the day set.
			switch (tod)
			{
				case EventData.TimeOfDay.DAY:
					return 0;
				case EventData.TimeOfDay.SUNSET:
					return 5; // sunset isn't repeated.
				case EventData.TimeOfDay.NIGHT:
					return 5; // night isn't repeated.
				default: //SHould never happen
					return 0;
			}
		}

		private static System.Collections.IEnumerator load_light_prefab(GameObject parent, EventData.TimeOfDay tod)
		{
			int garage_idx = tod_to_garage_idx(tod);
			string scene_name = string.Format(LIGHT_SCENE_NAME_TEMPLATE, garage_idx);
			GameObject light_group = null;
			SetResult set_light_group = (GameObject g) => { light_group = g; };
			yield return load_prefab_from_scene(set_light_group, parent, scene_name);
		}

		/// <summary>
		/// Takes only the first root object of the loaded scene. It is moved into the parent's
		/// scene before the additive scene is unloaded, because unloading destroys whatever is
		/// still in it. It is left inactive until it is instantiated or enabled later.
		/// </summary>
		private static System.Collections.IEnumerator load_prefab_from_scene(SetResult output, GameObject parent, string scene_name)
		{
			yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene_name, UnityEngine.SceneManagement.LoadSceneMode.Additive);

			var garage_scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene_name);
			var parent_scene = parent.scene;
			GameObject garage_root = garage_scene.GetRootGameObjects()[0];
			UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(garage_root, parent_scene);
			// Light groups loaded under the rig prefab become children of every rig cloned from
			// it, which is how update_tod finds them with Find.
			garage_root.transform.SetParent(parent.transform);
			garage_root.SetActive(false);

			output(garage_root);

			yield return UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(garage_scene);
		}

		/// <summary>
		/// Clears the caller's buffer first so one list can be reused across calls. Visit order
		/// does not matter, because every node gets the same layer.
		/// </summary>
		private static void set_layer_recursively(GameObject obj, int layer, List<GameObject> stack)
		{
			// Avoid implementing a recursive function by accident.
			stack.Clear();
			stack.Add(obj);
			while (stack.Count > 0) {
				// Because transforms can hold child lists, the correct order of adding children is not guaranteed.
				// We therefore add them all to a buffer before using any, and then use from the end of the list to
				// minimize memcpys.
				GameObject cur = stack[stack.Count - 1];
				stack.RemoveAt(stack.Count - 1);

				cur.layer = layer;
				Transform trans = cur.transform;
				for (int i = 0; i < trans.childCount; i++) {
					Transform child = trans.GetChild(i);
					stack.Add(child.gameObject);
				}
			}
		}

		/// <summary>
		/// Each prerace child is cloned at most once, into the first locator whose name matches
		/// exactly. If there are no prerace objects, nothing is created.
		/// </summary>
		private static void create_objects_from_loaded_prerace_objects(Transform locator_root, int layer, Texture uniform, Texture helmet)
		{
			// Search prerace objects for children that match references in locator_root.  Copy objects if found.
			List<GameObject> set_layer_stack = new List<GameObject>();

			var prerace_root = VictorySequenceManager.VictorySequenceManager.GetPreraceObjects();
			if (prerace_root == null) return;

			Transform parent = prerace_root.transform;
			for (int i = 0; i < parent.childCount; i++) {
				GameObject prerace_obj = parent.GetChild(i).gameObject;
				for (int j = 0; j < locator_root.childCount; j++) {
					Transform locator = locator_root.GetChild(j);
					if (prerace_obj.name == locator.gameObject.name) {

						GameObject clone = GameObject.Instantiate(prerace_obj);
						set_layer_recursively(clone, layer, set_layer_stack);
						// Passing false keeps the clone's local transform, so it sits at the
						// locator's pose. It is activated only after the textures are set.
						clone.transform.SetParent(locator, false);

						apply_uniform(clone, uniform);
						apply_helmet(clone, helmet);

						clone.SetActive(true);
						break;
					}
				}
			}
		}

		/// <summary>
		/// For base "Animated_Objects" and idx 2, this tries "Animated_Objects_&lt;league id&gt;2"
		/// first, then "Animated_Objects2". A negative idx drops the number.
		/// </summary>
		private static Transform find_group(Transform parent, string base_str, ILeagueInfo league_info, int idx)
		{
			// First check for group names including league name, otherwise index only
			string league_id = league_info.resourceId;
			string idx_str = idx < 0 ? "" : idx.ToString();
			string frm_str = string.Format("{0}_{1}{2}", base_str, league_id, idx_str);
			Transform locator = parent.Find(frm_str);
			if (locator != null) return locator;

			frm_str = string.Format("{0}{1}", base_str, idx_str);
			return parent.Find(frm_str);
		}

		/// <summary>
		/// The LOD renderers are disabled so the car only appears through the explicit Draw calls
		/// in do_update.
		/// </summary>
		private static void disable_lod(CarBlender blender, CarManager.CarLOD lod)
		{
			blender.GetCarPropertyBlockHandler(lod).renderer.enabled = false;
		}

		private void do_update()
		{
			// Property blocks are still pushed when there is no camera. Drawing needs the camera,
			// and null entries are skipped head-animation submeshes.
			if (m_car_renderers == null) return;

			m_car_blender.SetCarProperties(m_car_lod0_pbh);

			if (m_camera == null) return;
			for (int i = 0; i < m_car_renderers.Length; i++) {
				if (m_car_renderers[i] != null) {
					m_car_renderers[i].Draw(m_camera);
				}
			}
		}

		private void update_tod(EventData.TimeOfDay tod)
		{
			// Remove old lights
			if (m_camera != null) {
				RaceCameraPackage race_cam = RaceCameraPackage.Instance;
				race_cam.EndOverrideCamera(0, m_camera);
			}
			if (m_current_light_group != null) {
				m_current_light_group.SetActive(false);
			}

			// Get new lights
			int garage_idx = tod_to_garage_idx(tod);
			string light_prefab_name = string.Format(LIGHT_PREFAB_NAME_TEMPLATE, garage_idx);
			Transform new_light_group_tfm = null;
			if (m_garage_rig != null) {
				new_light_group_tfm = m_garage_rig.transform.Find(light_prefab_name);
			}

			if (new_light_group_tfm != null) {
				m_current_light_group = new_light_group_tfm.gameObject;
				m_current_light_group.SetActive(true);
				m_camera = m_current_light_group.GetComponentInChildren<Camera>(true);
				// Only the two garage layers are drawn, over a black background.
				m_camera.cullingMask = (1 << m_garage_layer) | (1 << m_garage_no_sunlight_layer);

				m_camera.clearFlags = CameraClearFlags.SolidColor;
				m_camera.backgroundColor = Color.black;

				RaceCameraPackage race_cam = RaceCameraPackage.Instance;
				race_cam.BeginOverrideCamera(0, m_camera);

				AmbientLightData data;
				// Ambient light changes only when the group has AmbientLightData. Otherwise the
				// previous settings stay.
				if (m_current_light_group.TryGetComponent<AmbientLightData>(out data)) {
					RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;
					RenderSettings.ambientSkyColor = data.SkyColor;
					RenderSettings.ambientEquatorColor = data.EquatorColor;
					RenderSettings.ambientGroundColor = data.GroundColor;
				}
			} else {
				// With no matching group the camera is cleared, so do_update stops drawing the
				// car.
				m_current_light_group = null;
				m_camera = null;
			}
		}

		/// <summary>
		/// Uses the player car at index 0 to pick the driver's textures.
		/// </summary>
		private static Texture get_uniform()
		{
			int pidx = DORNEMEXGameMaster.GetGlobal().GetPlayerCar(0);
			ICarAppearance car_appearance = CarAppearanceManager.GetCarAppearance(CarList.GetGlobal()[pidx].passport.appearance_id);
			return car_appearance.uniform;
		}

		private static Texture get_helmet()
		{
			int pidx = DORNEMEXGameMaster.GetGlobal().GetPlayerCar(0);
			ICarAppearance car_appearance = CarAppearanceManager.GetCarAppearance(CarList.GetGlobal()[pidx].passport.appearance_id);
			return car_appearance.helmet;
		}

		/// <summary>
		/// A null texture leaves the object untouched. Uniform and helmet share one TextureSwapper,
		/// which is added if missing.
		/// </summary>
		private static void apply_uniform(GameObject obj, Texture uniform)
		{
			if (uniform != null) {
				TextureSwapper texswap = obj.GetComponent<TextureSwapper>();
				if (texswap == null) texswap = obj.AddComponent<TextureSwapper>();
				texswap.SetTexture(UNIFORM_MAT_NAME, uniform);
			}
		}

		private static void apply_helmet(GameObject obj, Texture helmet)
		{
			if (helmet != null) {
				TextureSwapper texswap = obj.GetComponent<TextureSwapper>();
				if (texswap == null) texswap = obj.AddComponent<TextureSwapper>();
				texswap.SetTexture(HELMET_MAT_NAME, helmet);
			}
		}

		private void setup_driver(Transform parent_xform, Texture uniform, Texture helmet)
		{
			var driver = CharacterManager.CharacterManager.CreateCharacter(CharacterType.CT_ANIM, 0);
			var go = driver.GetGameObject();
			go.transform.SetParent(parent_xform, false);
			apply_uniform(go, uniform);
			apply_helmet(go, helmet);

			// The layer is set last so it reaches every child CreateCharacter made.
			set_layer_recursively(go, m_garage_layer, new List<GameObject>());
		}

		/// <summary>
		/// Does nothing while a rig exists, so repeated calls build it once until DeactivateAnim.
		/// It needs the rig prefab that Start loads.
		/// </summary>
		public void ActivateAnim()
		{
			if (m_garage_rig == null) {
				m_garage_rig = GameObject.Instantiate(m_garage_rig_prefab, transform);
				m_garage_rig.SetActive(true);
				Transform rig_transform = m_garage_rig.transform;

				// We want garage rendering updates to occur in LateUpdate, which is what we use do_update()
				// for.  However: LateUpdate only occurs if the cut scene has RaceEndMessageRelayer, the
				// overlay race has DORNEMEXRaceMessageRelayer, and the game project has RaceMessageRelayer.
				// Therefore, we set up a new link in the chain to run in LateUpdate, and be called when
				// the overlay's message in LateUpdate.
				DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate += do_update;

				TimeOfDayToggle tod_toggle = TimeOfDayToggle.GetGlobal();
				tod_toggle.TimeOfDayUpdateEvent += update_tod;
				tod_toggle.RaceDayOverrideLights(true);

				// Random.Range with ints excludes the max. With m_locator_setups of 3, this gives
				// 1, 2 or 3.
				int random_locator = UnityEngine.Random.Range(1, m_locator_setups + 1); // range is [1, m_locator_setups]
				ILeagueInfo league_info = LeagueManager.Instance.GetCurrentLeagueInfo();

				Transform locator_root = find_group(rig_transform, "Animated_Objects", league_info, random_locator);

				Transform car_shadow = rig_transform.Find("CarShadow");
				Transform car_locator = rig_transform.Find("Car_Locator");

				Texture uniform = get_uniform();
				Texture helmet = get_helmet();

				Transform driver_locator = rig_transform.Find("Driver_Locator");
				Transform driver_shadow = rig_transform.Find("DriverShadow");

				if (driver_locator != null) {
					setup_driver(driver_locator, uniform, helmet);
				}

				if (car_shadow != null) {
					car_shadow.gameObject.SetActive(true);
				}

				create_objects_from_loaded_prerace_objects(locator_root, m_garage_layer, uniform, helmet);

				DORNEMEXProviderManager global = DORNEMEXProviderManager.GetGlobal();
				NHostData.IPitStallProvider pit_stall_provider = global.GetPitStallProvider();
				NHostData.ITerrainProvider terrain_provider = global.GetTerrainProvider();
				CarList carList = CarList.GetGlobal();
				int view = OverlayHelper.GetDefaultPlayerForViewport(0);
				int player = DORNEMEXGameMaster.GetGlobal().GetPlayerCar(view);
				ICarAppearance car_appearance = CarAppearanceManager.GetCarAppearance(carList[player].passport.appearance_id);
				m_car_instance = CarManager.CarManager.CreateUICarForTrackGarage(car_appearance.manufacturer, car_appearance.chassis);
				m_car_instance.SetPaintjob(car_appearance); // We need to do first, as otherwise frames will be rendered
															// with old and then show the new one.

				set_layer_recursively(m_car_instance.gameObject, m_garage_layer, new List<GameObject>());

				// Now we update the layers of the instance.  We don't need to run SetLayerForAllRenderers
				// as we're just setting the target layer.
				m_car_instance.transform.SetParent(car_locator, false);

				IChassisInfo chassis_info = ChassisManager.GetChassisInfo(car_appearance.chassis);
				if (chassis_info.GetMiscData().GetGarageShouldOverideCarShadowPos()) {
					car_shadow.localPosition = chassis_info.GetMiscData().GetGarageCarShadowPos();
					car_shadow.localEulerAngles = chassis_info.GetMiscData().GetGarageCarShadowRot();
					car_shadow.localScale = chassis_info.GetMiscData().GetGarageCarShadowScale();
				}
				if (chassis_info.GetMiscData().GetGarageShouldOverideCarPos()) {
					car_locator.localPosition = chassis_info.GetMiscData().GetGarageCarPos();
					car_locator.localEulerAngles = chassis_info.GetMiscData().GetGarageCarRot();
					car_locator.localScale = chassis_info.GetMiscData().GetGarageCarScale();
				}
				if (chassis_info.GetMiscData().GetGarageShouldOverideDriverShadowPos()) {
					driver_shadow.localPosition = chassis_info.GetMiscData().GetGarageDriverShadowPos();
					driver_shadow.localEulerAngles = chassis_info.GetMiscData().GetGarageDriverShadowRot();
					driver_shadow.localScale = chassis_info.GetMiscData().GetGarageDriverShadowScale();
				}
				if (chassis_info.GetMiscData().GetGarageShouldOverideDriverPos()) {
					driver_locator.localPosition = chassis_info.GetMiscData().GetGarageDriverPos();
					driver_locator.localEulerAngles = chassis_info.GetMiscData().GetGarageDriverRot();
					driver_locator.localScale = chassis_info.GetMiscData().GetGarageDriverScale();
				}

				m_car_blender = m_car_instance.gameObject.GetComponentInChildren<CarBlender>();
				m_car_lod0_pbh = m_car_blender.GetCarPropertyBlockHandler(CarLOD.LOD0);
				m_car_renderers = SubmeshRenderer.GetRendererForEachSubmesh(m_car_lod0_pbh.renderer.gameObject);

				// Head-animation submeshes are nulled so do_update skips them. All others share
				// the LOD0 property block that do_update refreshes.
				for (int i = 0; i < m_car_renderers.Length; i++) {
					if (m_car_renderers[i].material.name.ToLower().EndsWith("_headanimation")) {
						// We do not handle properties here.
						m_car_renderers[i] = null;
					} else {
						m_car_renderers[i].property_block = m_car_lod0_pbh.pblock;
					}
				}

				// Runs after the renderers are collected from LOD0, which only need its
				// GameObject.
				disable_lod(m_car_blender, CarManager.CarLOD.LOD0);
				disable_lod(m_car_blender, CarManager.CarLOD.LOD1);
				disable_lod(m_car_blender, CarManager.CarLOD.LOD2);

				var stall = pit_stall_provider.GetStallForCar(player);
				pit_stall_provider.GetStallLocOr(out CalmeNo.Point2D stall_origin, out CalmeNo.Point2D _, stall);
				var query = new NHostData.TerrainHeightQuery {
					x = stall_origin.x,
					z = stall_origin.y,
					flags = 2,
					cur_cookie = -1
				};
				terrain_provider.PerformQuery(out NHostData.TerrainHeightResult result, query);

				// The stall's 2D y becomes world z, and the height comes from the terrain query at
				// the stall origin.
				rig_transform.position = new Vector3(stall_origin.x, result.height, stall_origin.y);

				DORNEMEXShadowQualitySettings.Instance.UseRacedaySettings(true);
			}
		}

		/// <summary>
		/// Undoes ActivateAnim. Destroying the rig also destroys the car, driver, props and light
		/// camera parented beneath it.
		/// </summary>
		public void DeactivateAnim()
		{
			if (m_garage_rig != null) {
				DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate -= do_update;

				// The camera override is ended before Destroy, since the camera lives inside the
				// rig.
				if (m_camera != null) {
					RaceCameraPackage race_cam = RaceCameraPackage.Instance;
					race_cam.EndOverrideCamera(0, m_camera);
				}

				Destroy(m_garage_rig);
				m_garage_rig = null;
				m_current_light_group = null;
				m_camera = null;
				m_car_instance = null;
				m_car_blender = null;
				m_car_lod0_pbh = null;
				m_car_renderers = null;
				DORNEMEXShadowQualitySettings.Instance.UseRacedaySettings(false);
				TimeOfDayToggle tod_toggle = TimeOfDayToggle.GetGlobal();
				tod_toggle.TimeOfDayUpdateEvent -= update_tod;
				tod_toggle.RaceDayOverrideLights(false);
			}
		}

		/// <summary>
		/// Stays false until all garage scenes have loaded.
		/// </summary>
		bool IMGIRaceMessageRelayRestrictor.MessagesAreAllowed()
		{
			return m_done_loading;
		}
	}
}
