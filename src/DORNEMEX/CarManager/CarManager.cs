using DORNEMEX.Types;
using DORNEMEX.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace DORNEMEX.CarManager {

    /// <summary>
    /// Persistent singleton that owns one car loader and one tire loader per league, plus the pace
    /// car loader, and builds sim and UI cars from them. Every static entry point goes through
    /// Instance.
    /// </summary>
    public class CarManager : MonoPersistentSingleton<CarManager> {

        public enum UICarConfig {
            PitStop,
            VictorySequence,
            UI,
            TrackGarage,
        }

        private static string get_game_year_string ( GameYearManager.GameYear y ) {
            switch (y) {
                case GameYearManager.GameYear.PRESENT:
                    return "2017";
                case GameYearManager.GameYear.FUTURE:
                    return "2018";
                default:
                    return "INVALID_YEAR";
            }
        }
        private static string get_current_game_year_string () {
            return get_game_year_string( LazySingleton<GameYearManager>.Instance.GetCurrentYear() );
        }

        /// <summary>
        /// True only once every league's car and tire loader and the pace car loader have loaded,
        /// including loaders for unavailable and invalid leagues. After UnloadUnusedChassisForRace
        /// this stays false until the other leagues are reloaded.
        /// </summary>
        public static bool IsReady () {
            for (int i = 0; i < Instance.m_car_loader.Length; i++) {
                if (!Instance.m_car_loader[i].IsLoaded()) {
                    return false;
                }
            }

            for (int i = 0; i < Instance.m_tire_loader.Length; i++) {
                if (!Instance.m_tire_loader[i].IsLoaded()) {
                    return false;
                }
            }

            if (!Instance.m_pacecar_loader.isDoneLoading()) {
                return false;
            }

            return true;
        }

        public static GameObject CreateSimCar ( CarAppearanceId id, int idx ) {
            return Instance.create_sim_car( id, idx );
        }

        public static CarInstanceUI CreateUICarForPitStop ( ManufacturerId manufacturer, ChassisId chassis ) {
            return Instance.create_ui_car( manufacturer, chassis, UICarConfig.PitStop );
        }

        public static CarInstanceUI CreateUICarForVictorySequence ( ManufacturerId manufacturer, ChassisId chassis ) {
            return Instance.create_ui_car( manufacturer, chassis, UICarConfig.VictorySequence );
        }

        public static CarInstanceUI CreateUICar ( ManufacturerId manufacturer, ChassisId chassis ) {
            return Instance.create_ui_car( manufacturer, chassis, UICarConfig.UI );
        }
        public static CarInstanceUI CreateUICarForTrackGarage ( ManufacturerId manufacturer, ChassisId chassis ) {
            return Instance.create_ui_car( manufacturer, chassis, UICarConfig.TrackGarage );
        }

        public static GameObject CreateTireUsingCarAppearance ( CarAppearanceId id, int tire_idx ) {
            ICarAppearance appearance = CarAppearanceManager.GetCarAppearance( id );
            return Instance.get_tire_loader( appearance.chassis ).MakeUITireUsingCarAppearance( appearance, tire_idx );
        }

        public static GameObject CreateCockpit ( ICarAppearance appearance ) {
            return GameObject.Instantiate( get_cockpit( appearance.chassis ) );
        }

        public static WheelInstanceData GetWheelInstanceDataUsingCarAppearance ( CarAppearanceId id, int wheel_idx ) {
            ICarAppearance appearance = CarAppearanceManager.GetCarAppearance( id );
            return Instance.get_tire_loader( appearance.chassis ).GetWheelInstanceData( appearance, wheel_idx );
        }

        public static TireLoader GetTireLoader ( ChassisId chassis ) {
            return Instance.get_tire_loader( chassis );
        }

        public static Material GetRimPaintjob ( ICarAppearance appearance ) {
            return Instance.get_tire_loader( appearance.chassis ).GetRimMatUsingCarAppearance( appearance );
        }

        /// <summary>
        /// Keeps only the current league's chassis in memory for a race. Every loader with that
        /// chassis id stays loaded.
        /// </summary>
        public static void UnloadUnusedChassisForRace () {
            ChassisId current_id = LeagueManager.GetCurrentLeagueChassisInfo().id;
            
            for(int i = 0; i < Instance.m_car_loader.Length; i++) {
                if (Instance.m_car_loader[i].GetChassis() != current_id) {
                    Instance.m_car_loader[i].UnloadAssets();
                }
            }

            for (int i = 0; i < Instance.m_tire_loader.Length; i++) {
                if (Instance.m_tire_loader[i].GetChassis() != current_id) {
                    Instance.m_tire_loader[i].UnloadAssets();
                }
            }
        }

        /// <summary>
        /// load_league_assets skips loaders that are still loaded, so this reloads only what
        /// UnloadUnusedChassisForRace dropped.
        /// </summary>
        public static IEnumerator ReloadAllLeaguesForFrontEnd () {
            yield return Instance.load_league_assets();
        }

        // This probably doesn't need to be a public facing method unless we start
        // dynamically adding/removing leagues.
        public static IEnumerator ResetLoaders () {
            // Order matters: the old loaders release their assets before the arrays are replaced.
            // The enumerator is returned unstarted, so nothing loads until the caller runs it.
            Instance.destroy_league_loaders();
            Instance.create_league_loaders();
            return Instance.load_league_assets();
        }

        protected void Start () {
        }

        protected override void Awake () {
            base.Awake();

            // The loader arrays must exist before load_league_assets runs, because it iterates
            // them.
            create_league_loaders();
            
            m_pacecar_loader = new PacecarLoader();

            // League loading and pace car loading run as separate coroutines at the same time.
            // IsReady is how callers wait for both.
            StartCoroutine( load_league_assets() );
            StartCoroutine( m_pacecar_loader.LoadAssets() );
        }

        protected override void OnDestroy () {
            // Disposes the car loaders' compute buffers before this object goes away.
            for(int i = 0; i < m_car_loader.Length; i++) {
                m_car_loader[i].UnloadAssets();
            }

            for (int i = 0; i < m_tire_loader.Length; i++) {
                m_tire_loader[i].UnloadAssets();
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Taken by ref so the array slot itself is set to null, not just a local copy of the
        /// reference.
        /// </summary>
        static void safe_destroy_loader (ref CarLoader c) {
            if (c != null) {
                if (c.IsLoaded()) {
                    c.UnloadAssets();
                }
                c = null;
            }
        }

        static void safe_destroy_loader ( ref TireLoader t ) {
            if (t != null) {
                if (t.IsLoaded()) {
                    t.UnloadAssets();
                }
                t = null;
            }
        }

        /// <summary>
        /// Leaves both arrays full of nulls, so create_league_loaders must follow before any
        /// lookup.
        /// </summary>
        void destroy_league_loaders () {
            for (int i = 0; i < m_car_loader.Length; i++) {
                safe_destroy_loader( ref m_car_loader[i] );
            }

            for (int i = 0; i < m_tire_loader.Length; i++) {
                safe_destroy_loader( ref m_tire_loader[i] );
            }
        }

        void create_league_loaders () {
            // For each league, create a car loader and tire loader.
            // The lists being separate makes it easier to use this later on, if the
            // number of cars ever gets more complicated than it already is.
            List<CarLoader> cl = new List<CarLoader>();
            List<TireLoader> tl = new List<TireLoader>();
            // Includes unavailable and invalid leagues, so every league's chassis gets a loader.
            // The two arrays share league order, but lookups go by chassis id and take the first
            // match.
            var all_leagues = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetAllLeagueInfosIncludingUnavailableAndInvalid();
            foreach (var league in all_leagues) {
                var c = league.chassisInfo;
                cl.Add( new CarLoader( c.id, c.carloaderResourceId ) );
                tl.Add( new TireLoader( c.id, c.tiresResourceId ) );
            }

            m_car_loader = cl.ToArray();
            m_tire_loader = tl.ToArray();
        }

        IEnumerator load_league_assets () {
            Globals.LoadingIndicator.PushLoad( "CarManager.load_league_assets" );

            // Loads one loader at a time, all car loaders before any tire loader. Loaders that are
            // already loaded are skipped, so repeated runs only fill gaps.
            for (int i = 0; i < m_car_loader.Length; i++) {
                if (!m_car_loader[i].IsLoaded()) {
                    yield return m_car_loader[i].LoadAssets();
                }
            }

            // This could be iterated separately to load in the right
            // order, but I feel like it shouldn't matter much.
            for (int i = 0; i < m_tire_loader.Length; i++) {
                if (!m_tire_loader[i].IsLoaded()) {
                    yield return m_tire_loader[i].LoadAssets();
                }
            }

            Globals.LoadingIndicator.PopLoad( "CarManager.load_league_assets" );
        }

        static bool always_create_custom_name ( UICarConfig cfg ) {
            return false;
        }

        static Vector3[] clone_v3d_array ( Vector3[] src ) {
            var tmp = new Vector3[src.Length];
            for (int i = 0; i < src.Length; i++) {
                tmp[i] = src[i];
            }
            return tmp;
        }

        static bool current_game_state_uses_custom_names () {
            return false;
        }

        // I'm reluctant to make this a higher-order function given
        // it's only called in a couple of places, so it does cost
        // some lines to assign these new variables.
        GameObject attach_custom_name ( GameObject body, ChassisId chassis, ManufacturerId manufacturer ) {
            return m_drivername_builder.CreateAndPositionCustomCarName( body.transform, chassis, manufacturer );
        }

        CarInstanceUI create_ui_car ( ManufacturerId manufacturer_id, ChassisId chassis_id, UICarConfig cfg ) {
            
            var car_loader = get_car_loader( chassis_id );
            var chassis_info = ChassisManager.GetChassisInfo( chassis_id );
            var tire_loader = get_tire_loader( chassis_id );

            var manufacturer_info = chassis_info.GetManufacturer( manufacturer_id );

            var chassis = chassis_info.chassis;
            var wheel_xfs = chassis.GetSuspension().GetRestingPoseWheelXF();
            var model_offset = chassis.GetCarBodyModelOffset();

            // We've already made sure the car can load if we're at this level.
            // It's safe to create and consume the car accordingly.
            var root = new GameObject( manufacturer_info.displayName );
            var root_car_ui = root.AddComponent<CarInstanceUI>();
            root_car_ui.SetManufacturerId( manufacturer_id );

            var shell = car_loader.MakeShell( manufacturer_info );
            shell.transform.SetParent( root.transform, false);

            // Shell's original xf is at the origin of the following objects.
            var bottom_pt = -chassis.GetSuspension().GetExampleContactPatch(wheel_xfs[0] );
            bottom_pt.x = 0; bottom_pt.z = 0;

            shell.transform.localPosition = bottom_pt;

            GameObject name = null;
            if (always_create_custom_name( cfg ) || CarManager.current_game_state_uses_custom_names()) {
                name = attach_custom_name( shell, chassis_id, manufacturer_id );
            }

            // The body offset goes on the LODGroup's node rather than the shell, so it stacks on
            // the ground offset above. The shell must contain a LODGroup.
            var model_holder = shell.GetComponentInChildren<LODGroup>().gameObject;
            model_holder.transform.localPosition = model_offset;

            if(name != null) {
                // The name gets the same offset as the body model so the two stay aligned.
                name.transform.localPosition = model_offset;
            }

            // Four tires, indexed to match the resting-pose wheel transforms. They are parented to
            // the shell so they share its ground offset.
            for (int i = 0; i < 4; i++) {
                root_car_ui.m_tires[i] = tire_loader.MakeUITire( i );
                root_car_ui.m_tires[i].transform.SetParent( shell.transform );
                wheel_xfs[i].ApplyToTransform( root_car_ui.m_tires[i].transform );

                // This might fail for using the alternate layer method discussed previously...
                root_car_ui.m_tires[i].gameObject.layer = LayerMask.NameToLayer( "WheelTireGfxPrefab" );
            }

            return root_car_ui;
        }

        GameObject create_sim_car ( CarAppearanceId id, int idx ) {
            // The pace car comes from its own loader and skips the appearance, manufacturer and
            // index setup below.
            if (id == CarAppearanceId.PACE_CAR_ID) {
                return m_pacecar_loader.MakeShell();
            }

            var appearance = CarAppearanceManager.GetCarAppearance(id);
            var chassis_id = appearance.chassis;
            var manufacturer_id = appearance.manufacturer;

            var manufacturer_info = ChassisManager.GetChassisInfo( chassis_id ).GetManufacturer( manufacturer_id );
            // mirrorPitBoxes picks the "_mirrored" model key in CarLoader.MakeShell.
            var go = get_car_loader( chassis_id ).MakeShell( manufacturer_info, DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.mirrorPitBoxes);

            var car_instance = go.AddComponent<CarInstance>();
            car_instance.SetPaintjob( appearance );
            car_instance.SetIndex( idx );

            // idx indexes the global car list, and only the player's car gets a custom name
            // renderer.
            if (CarList.GetGlobal()[idx].IsPlayerCar() && CarManager.current_game_state_uses_custom_names()) {
                var name_go = attach_custom_name(go, chassis_id, manufacturer_id);
                if(name_go != null) {
                    var name_mr = name_go.GetComponentInChildren<MeshRenderer>();
                    car_instance.SetCustomDriverNameRenderer( name_mr );
                }
            }

            return go;
        }



        /// <summary>
        /// Linear search that returns the first loader with this chassis, or null when no league
        /// uses it. Callers here use the result without a check.
        /// </summary>
        CarLoader get_car_loader (ChassisId chassis) {
            for (int i = 0; i < m_car_loader.Length; i++) {
                if(m_car_loader[i].GetChassis() == chassis) {
                    return m_car_loader[i];
                }
            }

            return null;
        }

        TireLoader get_tire_loader (ChassisId chassis) {
            for (int i = 0; i < m_tire_loader.Length; i++) {
                if (m_tire_loader[i].GetChassis() == chassis) {
                    return m_tire_loader[i];
                }
            }

            return null;
        }

        static GameObject get_cockpit (ChassisId chassis ) {
            return ChassisManager.GetChassisInfo( chassis ).GetMiscData().GetCockpit();
        }

        // Clunky inspector setup is awful to work around at this stage.
        [SerializeField] CustomDriverNameBuilder m_drivername_builder;

        private CarLoader[] m_car_loader;

        private TireLoader[] m_tire_loader;

        private PacecarLoader m_pacecar_loader;

    }

    public class PacecarLoader {

        const string PACECAR_BUNDLE = "pacecar.rab";
        const string PACECAR_PREFAB = "Pacecar_Prefab";



        GameObject m_shell;
        bool m_done_loading;

        /// <summary>
        /// m_done_loading only means the load finished, not that m_shell was found.
        /// </summary>
        public IEnumerator LoadAssets () {
            Globals.LoadingIndicator.PushLoad( "Pacecar Loader" );

            yield return Utility.AssetBundles.AssetBundleManager.LoadBundleAsync( PACECAR_BUNDLE );
            var req = Utility.AssetBundles.AssetBundleManager.GetAssetFromBundleAsync<GameObject>( PACECAR_BUNDLE, PACECAR_PREFAB );
            yield return req;


            m_shell = req.asset as GameObject;

            Utility.AssetBundles.AssetBundleManager.UnloadBundle( PACECAR_BUNDLE );
            m_done_loading = true;

            Globals.LoadingIndicator.PopLoad( "Pacecar Loader" );
        }

        public bool isDoneLoading () {
            return m_done_loading;
        }

        /// <summary>
        /// Only valid after LoadAssets has finished.
        /// </summary>
        public GameObject MakeShell () {
            var go = GameObject.Instantiate( m_shell );
            go.name = "Pacecar";

            return go;
        }
    }


    // Make sure there isn't a hidden memory cost to this AND
    // it doesn't get garbage collected once it's used.
    // I know you don't have to use instantiate for them, but it makes
    // the remainder of this code significantly easier.
    public class TireLoader {

        public const string MESH_NORMAL_NAME = "Tire_LOD0";
        public const string MESH_SPEED_NAME = "TireSpeed_LOD0";

        private const int TIRE_CNT = 4;
        private const string TIRE_LOW_SPEED  = "Tire_Normal";
        private const string TIRE_HIGH_SPEED = "Tire_Speed";
        /// <summary>
        /// Every tire material, low and high speed, is forced onto this one render queue.
        /// </summary>
        const int TIRE_RENDER_QUEUE = 2500;

        private class Tire {
            public readonly GameObject prefab;
            public readonly GameObject uiPrefab;
            public readonly Material lowSpeedMat;
            public readonly Material highSpeedMat;

            public Tire (GameObject _prefab, GameObject _uiPrefab, Material _lowSpeedMat, Material _highSpeedMat ) {
                prefab = _prefab;
                uiPrefab = _uiPrefab;
                lowSpeedMat = _lowSpeedMat;
                highSpeedMat = _highSpeedMat;
            }
        }

        ChassisId m_chassis;
        string m_resource_id;

        Tire[] m_tires;
        Material m_rim_mat;
        Material m_rim_mat_instanced;

        bool m_is_loaded = false;

        public TireLoader(ChassisId chassis, string resource_id ) {
            m_chassis = chassis;
            m_resource_id = resource_id;
        }

        public ChassisId GetChassis () {
            return m_chassis;
        }
        
        public IEnumerator LoadAssets() {
            Globals.LoadingIndicator.PushLoad( "Tire Loader" );

            string bundle_name = $"{m_resource_id}.rab";

            yield return Utility.AssetBundles.AssetBundleManager.LoadBundleAsync( bundle_name );
            var req = Utility.AssetBundles.AssetBundleManager.GetAssetFromBundleAsync<TiresData>( bundle_name, m_resource_id );
            yield return req;

            var data = req.asset as TiresData;

            // I don't think this should ever be null, but just in case.
            if (data == null) {
                // Each early exit leaves m_is_loaded false, so load_league_assets tries this
                // loader again on its next run.
                yield break;
            }

            // ...Or have the incorrect number of tires
            // (This can be adjusted to construct N tires if ever necessary)
            if(data.tires.Length != TIRE_CNT) {
                yield break;
            }

            // Neither should the materials be null.
            if (data.rimMaterial == null || data.instancedRimMaterial == null) {
                yield break;
            }

            // If this building process fails for whatever reason, it should
            // still retain the previously-loaded set.
            m_tires = new Tire[TIRE_CNT];
            for (int i = 0; i < TIRE_CNT; i++) {
                var t = data.tires[i];
                // renderQueue is set on the bundle's material objects themselves, so every
                // renderer sharing them sees the change.
                t.lowSpeedMaterial.renderQueue = TIRE_RENDER_QUEUE;
                t.highSpeedMaterial.renderQueue = TIRE_RENDER_QUEUE;
                m_tires[i] = new Tire( t.prefab, t.uiPrefab, t.lowSpeedMaterial, t.highSpeedMaterial );
            }

            m_rim_mat = data.rimMaterial;
            m_rim_mat_instanced = data.instancedRimMaterial;

            Utility.AssetBundles.AssetBundleManager.UnloadBundle( bundle_name );

            m_is_loaded = true;

            Globals.LoadingIndicator.PopLoad( "Tire Loader" );
        }

        public bool IsLoaded () {
            return m_is_loaded;
        }

        public void UnloadAssets() {
            // The AssetBundleManager class instantiates assets when they're requested,
            // so when we clear the references here the GameObjects are eventually
            // garbage-collected.
            m_tires = null;
            m_rim_mat = null;
            m_rim_mat_instanced = null;
            
            m_is_loaded = false;
        }

        // These two functions return the same thing right now, but plans are in place
        // to adjust the rim materials needed to represent the same car with different paintjobs.
        // The min/max ranges for RimEmissive exist for this reason.
        public GameObject MakeUITireUsingCarAppearance ( ICarAppearance appearance, int tire_idx ) {
            var go = instantiate_ui_tire( tire_idx );
            go.name = "UITire_" + appearance.id.ToString();

            var tswap = go.AddComponent<TextureSwapper>();
            tswap.SetMaterial( "Rim_", GetRimMatUsingCarAppearance( appearance ) );

            return go;
        }

        public GameObject MakeUITire (int tire_idx) {
            var go = instantiate_ui_tire( tire_idx );
            go.name = "UITire";
            return go;
        }

        /// <summary>
        /// wheel_idx must be 0 to 3 and the loader must be loaded. The normal and speed meshes both
        /// use the instanced rim material; only the tire material differs.
        /// </summary>
        public WheelGraphics GetWheelGraphicsForInstancing ( int wheel_idx ) {
            WheelGraphics wg = new WheelGraphics();

            SubMeshOrder order;

            wg.normal.mesh = get_wheel_mesh( m_tires[wheel_idx], MESH_NORMAL_NAME, out order );
            wg.normal.mats[order.tire] = m_tires[wheel_idx].lowSpeedMat;
            wg.normal.mats[order.rim] = m_rim_mat_instanced;

            wg.speed.mesh = get_wheel_mesh( m_tires[wheel_idx], MESH_SPEED_NAME, out order );
            wg.speed.mats[order.tire] = m_tires[wheel_idx].highSpeedMat;
            wg.speed.mats[order.rim] = m_rim_mat_instanced;

            return wg;
        }

        public WheelInstanceData GetWheelInstanceData( ICarAppearance appearance, int unused_wheel_idx ) {
            WheelInstanceData temp = new WheelInstanceData();
            
            return temp;
        }

        public Material GetRimMatUsingCarAppearance ( ICarAppearance appearance ) {
            return m_rim_mat;            
        }

        private GameObject instantiate_ui_tire (int tire_idx) {
            var go = GameObject.Instantiate(
                m_tires[tire_idx].uiPrefab,
                Vector3.zero,
                Quaternion.identity);

            // The speed mesh starts hidden so the UI tire shows only the normal mesh. The UI
            // prefab must have a direct child with this name.
            var speed = go.transform.Find(MESH_SPEED_NAME);
            speed.gameObject.SetActive( false );

            return go;
        }

        /// <summary>
        /// Returns the prefab's shared mesh, so every wheel built from it draws the same mesh
        /// object.
        /// </summary>
        private static Mesh get_wheel_mesh(Tire tire, string name, out SubMeshOrder order) {
            var go = tire.prefab.transform.Find(name).gameObject;

            order = find_submesh_order( go );

            // This is going to be a problem once the mesh build process is updated.
            // To avoid multiple meshes for the car damage anims, we need the GPU's
            // ComputerBuffer system, so we're moving right along with "real" instancing,
            // or at least closer to the way Entwined did it. Meshes can't be shared and the
            // lifetimes for them are going to have to be managed alongside the other resources
            // we've already dealt with here.
            return go.GetComponent<MeshFilter>().sharedMesh;
        }
        
        // Okay, so this is what DORNEMEX1 does, hopefully it works for all the meshes, don't know how else to handle it
        private static SubMeshOrder find_submesh_order (GameObject o) {
            var mats = o.GetComponent<MeshRenderer>().sharedMaterials;

            // The last material whose name contains "Tire" wins.
            int tire_idx = -1;
            for(int i = 0; i < mats.Length; i++) {
                if (mats[i].name.Contains("Tire")) {
                    tire_idx = i;
                }
            }

            // Only the low bit is kept. Tire at slot 1 gives tire 1, rim 0. Slot 0 gives tire 0,
            // rim 1. No match leaves -1, which also gives tire 1, rim 0.
            return new SubMeshOrder { tire = tire_idx & 1, rim = (tire_idx + 1) & 1 };
        }



        private struct SubMeshOrder {
            public int tire;
            public int rim;
        }
    }

    // Attachable class that lets us listen for collisions with
    // a car (as a rigidbody).
    // Usually this is handled through the ICarListeners, but
    // it's too tightly coupled for what I'd like to do at this level.
    public class CarCollisionNotifier : MonoBehaviour {
        int m_car_idx;
        Rigidbody m_rb;

        public int GetCarIndex () {
            return m_car_idx;
        }

        /// <summary>
        /// Until Init runs, notifications report index 0 and a null rigidbody.
        /// </summary>
        public void Init ( int car_idx, Rigidbody rb ) {
            m_car_idx = car_idx;
            m_rb = rb;
        }

        /// <summary>
        /// Duplicates are allowed: a listener added twice is called twice and needs two removals.
        /// </summary>
        public void AddListener (ICarCollisionListener l) {
            m_listeners.Add( l );
        }

        public void RemoveListener (ICarCollisionListener l) {
            m_listeners.Remove( l );
        }

        private void OnCollisionEnter ( Collision c ) {
            // Listeners are called in the order they were added, once for each collision that
            // begins.
            m_listeners.ForEach( l => { l.NotifyCollision( m_car_idx, m_rb, c ); } );
        }

        List<ICarCollisionListener> m_listeners = new List<ICarCollisionListener>();
    }
}
