/*
 * Loads one bundled PhysicsPrefabResources asset and a chosen set of race skybox prefabs, then
 * hands out fresh instances of the car, effect, overlay and camera prefabs it holds. Awake
 * publishes the instance as the global, registers it as a race-message restrictor and starts the
 * load coroutine; messages stay disallowed until m_is_loaded turns true at the end of loading. The
 * Instantiate methods read m_resources, so they need loading to have finished. Skybox sets can be
 * switched later: unwanted ones are destroyed and unused assets unloaded before missing ones are
 * loaded inactive as templates for InstantiateRaceSkyBox.
 */
using System;
using System.IO;


using System.Collections;
using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.Globals;
using DORNEMEX.GameState;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;
using RaceCameras;
using UnityEngine;

public class DORNEMEXPhysicsPrefabWarehouse : MonoBehaviour, IMGIRaceMessageRelayRestrictor
{
    private static DORNEMEXPhysicsPrefabWarehouse g_global;
    /// <summary>
    /// -1 until InstantiateRaceSkyBox is first called.
    /// </summary>
    private int m_skybox_idx = -1;
    private PhysicsPrefabResources m_resources;
    private bool m_is_loaded;
    /// <summary>
    /// One slot per skybox index; null means not loaded, otherwise an inactive template object.
    /// </summary>
    private Transform[] m_loaded_skyboxes;

    [SerializeField]
    private bool m_track_project_lite_particles = false;

    private const string RES_PATH_ALL_RESOURCES = "PhysicsPrefabResources";
    private const string RES_PATH_RACE_SKY_BOX = "RaceSkyBox";
    /// <summary>
    /// Sizes the skybox table, so every skybox index must be 0..12.
    /// </summary>
    public const int TOTAL_SKYBOXES = 13;
    private const int LITE_PARTICLE_CAR_COUNT = 25;

	// Note, it is not evident that these should be in Resources folder since
	// this is more or less a loaded-all-at-once code lump.
    const string PATH_PREFIX = "PhysicsPrefabs/";

    /// <summary>
    /// Clones the prefab, optionally parents it, and returns the same component type from the
    /// clone.
    /// </summary>
    private static T instantiate<T>(T prefab_component, Transform parent_xform = null) where T : UnityEngine.Component
    {
        Component c = Instantiate<T>(prefab_component);

        if (parent_xform != null)
            c.gameObject.transform.SetParent(parent_xform);

        return c.gameObject.GetComponent<T>();
    }

    private IEnumerator load_all_resource()
    {
        var req = Resources.LoadAsync<PhysicsPrefabResources>(PATH_PREFIX + RES_PATH_ALL_RESOURCES);
        yield return req;
        // A clone is kept, and OnDestroy destroys that clone.
        m_resources = (PhysicsPrefabResources)Instantiate(req.asset);
    }

    private static bool is_track_project()
    {
        return !AppManager.AppRunModeIsGameProject();
    }

    private string get_sky_package_path(int sky_idx)
    {
        // Example: index 3 gives RaceSkyBox3.prefab inside the SkyBoxes folder.
        string path = Path.Combine("Assets/DORNEMEX/Data/Race/SkyBoxes", string.Format("{0}{1}.prefab", RES_PATH_RACE_SKY_BOX, sky_idx));
        return path;
    }

    //
    //Track projects use the m_track_project_lite_particles setting; otherwise lite particles
    //are used once the field reaches LITE_PARTICLE_CAR_COUNT cars.
    //
    private bool should_use_lite_particles()
    {
        if(is_track_project())
        {
            return m_track_project_lite_particles;
        }

        // Example: 24 cars use full particles, 25 or more use lite ones.
        return CarList.GetGlobal().Count() >= LITE_PARTICLE_CAR_COUNT;
    }

    //
    //Only does work for track projects, once the app manager has been initialized.
    //
    private IEnumerator handle_track_project_startup()
    {
        if (!is_track_project())
        {
            yield break;
        }

        // Waits one frame at a time until the app manager is initialised.
        while (!AppManager.IsInited())
        {
            yield return null;
        }

        //
        //Only occurs with a track project. For game projects, this work takes place in Boot scene.
        //
        LoadPhysCam.DoLoadPhysCam(null);
        if (!MonoLazySingleton<AtTrackEffects>.IsInstantiated)
        {
            // Accessing the instance forces the singleton instantiation in track projects.
            var atTrackEffects = MonoLazySingleton<AtTrackEffects>.Instance;
        }
        InstantiateMachStyleSupplier();
    }

    private IEnumerator load_resources()
    {
        // Must exist before the skybox load below indexes it.
        m_loaded_skyboxes = new Transform[TOTAL_SKYBOXES];
        // Resources load first, because the track-project startup calls
        // InstantiateMachStyleSupplier, which reads m_resources.
        yield return load_all_resource();
        yield return TimeOfDayToggleLoadRaceSkyboxSet(TimeOfDayToggle.GetInitialSkyboxSet());

        yield return handle_track_project_startup();

        m_is_loaded = true;
    }

    public GameObject InstantiateCarShellForTrackProject(ChassisId id)
    {
        return instantiate<Transform>(m_resources.GetChassisData(id).car_shell_for_track_projects).gameObject;
    }

    public GameObject InstantiateCarCollisionAssembly(ChassisId id)
    {
        return instantiate<Transform>(m_resources.GetChassisData(id).car_collision_assembly).gameObject;
    }

    public GfxWheelBehaviour InstantiateCarWheelForTrackProject(ChassisId id)
    {
        return instantiate<GfxWheelBehaviour>(m_resources.GetChassisData(id).car_wheel_for_track_projects);
    }

    public GameObject InstantiateCarRigidBody()
    {
        return instantiate<Rigidbody>(m_resources.m_car_rigid_body).gameObject;
    }

    public MachStyleSupplier InstantiateMachStyleSupplier()
    {
        return instantiate<MachStyleSupplier>(m_resources.m_mach_style_supplier);
    }

    public void InstantiateInGameOverlays(Transform parent_xform)
    {
        instantiate<Transform>(m_resources.m_in_game_overlays, parent_xform);
    }

    public GameObject InstantiateBlackScreen()
    {
        return instantiate<Transform>(m_resources.m_black_screen).gameObject;
    }

    public DORNEMEXTrainingLine InstantiateTrainingLine(Transform parent_xform)
    {
        return instantiate<DORNEMEXTrainingLine>(m_resources.m_training_line, parent_xform);
    }

    public DORNEMEXTireSmokeController InstantiateTireSmokeController(Transform parent_xform)
    {
        // Decided at each call, so the car count at that moment picks the prefab.
        DORNEMEXTireSmokeController prefab = (should_use_lite_particles()) ? m_resources.m_lite_tire_smoke : m_resources.m_tire_smoke;

        return instantiate<DORNEMEXTireSmokeController>(prefab, parent_xform);
    }

    public DORNEMEXGrassThrowerController InstantiateGrassThrowerController(Transform parent_xform)
    {
        DORNEMEXGrassThrowerController prefab = (should_use_lite_particles()) ? m_resources.m_lite_grass_thrower : m_resources.m_grass_thrower;

        return instantiate<DORNEMEXGrassThrowerController>(prefab, parent_xform);
    }

    public DORNEMEXWallScrapeController InstantiateWallScrapeController()
    {
        return instantiate<DORNEMEXWallScrapeController>(m_resources.m_wall_scrape_controller);
    }

    public DORNEMEXPitboxController InstantiatePitBoxController(Transform parent_xform)
    {
        return instantiate<DORNEMEXPitboxController>(m_resources.m_pitbox_controller, parent_xform);
    }

    public TireSkidSettings InstantiateDefaultTireSkidSettings()
    {
        // Returns a clone, so changes made by the caller leave the loaded settings untouched.
        return Instantiate(m_resources.m_default_skid_settings);
    }

    public void CreateVariousRuntimeSupportObjects(Transform parent_xform)
    {
        instantiate<DORNEMEXCollisionSparkController>(m_resources.m_collision_spark_controller, parent_xform);
        instantiate<DORNEMEXCollisionDebrisController>(m_resources.m_collision_debris_controller, parent_xform);
        instantiate<DORNEMEXCrowdNoise>(m_resources.m_crowd_noise, parent_xform);
    }

    public IEnumerator TimeOfDayToggleLoadRaceSkyboxSet(int[] sky_indices)
    {
        // Marks which indices the requested set wants; duplicates are harmless, but an index of
        // TOTAL_SKYBOXES or more throws.
        var skyboxes_to_load = new bool[m_loaded_skyboxes.Length];

        for (int i = 0; i < sky_indices.Length; i += 1)
        {
            skyboxes_to_load[sky_indices[i]] = true;
        }

        bool unloaded_one = false;

        for (int i = 0; i < skyboxes_to_load.Length; i += 1)
        {
            if (!skyboxes_to_load[i] && m_loaded_skyboxes[i] != null)
            {
                // Destroyed immediately so the object no longer references its assets when
                // UnloadUnusedAssets runs.
                DestroyImmediate(m_loaded_skyboxes[i].gameObject);
                m_loaded_skyboxes[i] = null;
                unloaded_one = true;
            }
        }

        if (unloaded_one)
        {
            // Only run when something was removed, then awaited frame by frame.
            var unload_async_op = Resources.UnloadUnusedAssets();

            while (!unload_async_op.isDone)
            {
                yield return null;
            }
        }

        for (int sky_idx = 0; sky_idx < skyboxes_to_load.Length; sky_idx += 1)
        {
            // Skips indices that are unwanted or already loaded, so switching sets loads only what
            // is missing.
            if (!skyboxes_to_load[sky_idx] || m_loaded_skyboxes[sky_idx] != null)
            {
                continue;
            }

            string skybox_path = get_sky_package_path(sky_idx);
            var req = DORNEMEX.DORNEMEXResources.LoadAsync<UnityEngine.Object>(skybox_path, (o) =>
            {
                var go = Instantiate(o) as GameObject;
                if (go != null)
                {
                    m_loaded_skyboxes[sky_idx] = go.transform;
                    // Kept inactive as a template; InstantiateRaceSkyBox clones it.
                    go.SetActive(false);
                }
            });

            // Steps the load one frame at a time, so skyboxes load one after another.
            while (req.MoveNext()) { yield return null; }
        }
    }

    public GameObject InstantiateRaceSkyBox(Transform parent_xform, int sky_idx)
    {
        m_skybox_idx = sky_idx;
        // sky_idx must be an index loaded by the current skybox set.
        var go = instantiate(m_loaded_skyboxes[sky_idx], parent_xform).gameObject;
        // Fuzzers rely on the sky box object name to determine successful transition to race scene
        go.name = RES_PATH_RACE_SKY_BOX;

        DORNEMEXProviderManager.GetGlobal().GetPhysXProvider().OverrideParticles();
        return go;
    }
    //
    //Returns the index of the most recently instantiated race sky box.
    //
    public int GetSkyboxIdx()
    {
        return m_skybox_idx;
    }

    public RaceCameraPackage InstantiateRaceCameraPackage()
    {
        // Loaded synchronously from Resources on each call, not kept in m_resources.
        var go = Instantiate(Resources.Load<GameObject>(PATH_PREFIX + "RaceCameraPackage")).gameObject;
        go.name = "RaceCameraPackage";
        return go.GetComponent<RaceCameraPackage>();
    }

    public static DORNEMEXPhysicsPrefabWarehouse GetGlobal()
    {
        // Asserts an instance exists but still returns null when none does.
        DORNEMEXDebug.Assert(g_global != null);
        return g_global;
    }

    bool IMGIRaceMessageRelayRestrictor.MessagesAreAllowed()
    {
        // Race messages are refused until load_resources finishes.
        return m_is_loaded;
    }

    private void Awake()
    {
        g_global = this;
        DORNEMEXRaceMessageRelayer.TryAddRestrictor(this);
        // The load runs as a coroutine on this object, so it spans frames and stops if the object
        // is destroyed.
        StartCoroutine(load_resources());
    }

    private void OnDestroy()
    {
        if (m_resources != null)
        {
            Destroy(m_resources);
        }

        // Clears the global so GetGlobal's assert catches use after destruction.
        g_global = null;
    }
}
