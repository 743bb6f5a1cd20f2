/*
 * Drives per-viewport effects for a race: it feeds the previously rendered frame onto trackside TV
 * screens and records a hood-reflection draw for each viewport's focused car. Awake builds two
 * viewport records, each with its own command buffer, starts loading three materials from
 * Resources, and hooks do_start and do_update to the race message relayer. As a restrictor it
 * reports messages as not allowed until that loading has finished. do_start subscribes to
 * focus-car, camera and time-of-day events, attaches the command buffers to the current cameras,
 * and collects every TrackMain renderer material that uses the TV shader. Each late update then
 * walks the viewports: screens are refreshed from viewport 0, hood reflections are recorded, and
 * the camera matrices are saved for the next frame.
 */
using UnityEngine;
using UnityEngine.Rendering;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;
using DORNEMEX.Utility.AssetBundles;
using System.Collections;
using System.Collections.Generic;
using Overlay;
using RaceCameras;

namespace DORNEMEX
{
    // Special track effects that happen from the background (at side of the track)
    // rather than up close (like broken glass, which would happen on a glass entity that occupies a real 3D spot).
    
    public class AtTrackEffects: MonoLazySingleton<AtTrackEffects>, IMGIRaceMessageRelayRestrictor
    {
        /// <summary>
        /// Paths loaded by load_resources; the day or night display material, chosen by time of
        /// day, supplies the property values pushed onto TV screens.
        /// </summary>
        private const string HOOD_REFLECTION_MAT_PATH = "HoodReflectionMaterial";
        private const string TV_SCREEN_DAY_MAT_PATH = "N19_DAY_HD_Display";
        private const string TV_SCREEN_NIGHT_MAT_PATH = "N19_NIGHT_HD_Display";

        /// <summary>
        /// do_start treats a material as a TV screen only when its shader has exactly this name.
        /// </summary>
        private const string TV_SHADER_NAME = "DORNEMEX/TVCrossfader";
        /// <summary>
        /// Shader pass index handed to DrawMesh for the hood reflection material.
        /// </summary>
        private const int HOOD_REFLECTIONS_PASS = 0;
        

        /// <summary>
        /// When true, ShowCameraFeedOnJumbotron returns false; do_start forces it back to false.
        /// </summary>
        [SerializeField] private bool m_debug_show_logos; // normally off

        /// <summary>
        /// Returned by MessagesAreAllowed; load_resources sets it only after all three materials
        /// have been requested and assigned.
        /// </summary>
        private bool           m_allow_messages;
        private Material       m_hood_reflection_mat;
        
        private Material       m_tv_screen_day_mat;
        private Material       m_tv_screen_night_mat;

        /// <summary>
        /// Filled from the day or night material on each time-of-day change and applied to every
        /// screen each frame.
        /// </summary>
        private TVCrossfader.Overrides m_tv_screen_overrides;

        /// <summary>
        /// Per-viewport state; its index in m_effect_data is the viewport number.
        /// </summary>
        class ViewportEffectData
        {
            public Camera                  m_camera;
            public DORNEMEXCamera               m_dornemex_camera;
            /// <summary>
            /// This and the projection below are saved at the end of update_viewport, so the next
            /// frame's hood reflection can reproject the previous image.
            /// </summary>
            public Matrix4x4               m_previous_camera_xform;
            public Matrix4x4               m_previous_camera_projection;
            public CarManager.CarInstance  m_focus_car_instance;
            public Transform               m_focus_car_xform;
            /// <summary>
            /// Cleared at the start of every update_viewport and attached to the camera's
            /// BEFORE_IMAGE_EFFECTS event in on_camera_change.
            /// </summary>
            public CommandBuffer           m_hood_reflections;
            /// <summary>
            /// While true, get_prev_frame returns null, so no screen or reflection samples a stale
            /// frame; it starts true and is cleared by the next update_viewport.
            /// </summary>
            public bool                    m_reset_history = true;
        }

        /// <summary>
        /// Created in Awake with two entries; do_update indexes it with every viewport below
        /// GetMaxViewports, so that count has to fit the array.
        /// </summary>
        private             ViewportEffectData[] m_effect_data;

        /// <summary>
        /// One TV screen renderer plus the property block that is rewritten onto it each frame.
        /// </summary>
        class TVCrossfader 
        {
            /// <summary>
            /// Property that receives the camera feed texture.
            /// </summary>
            static readonly int   TEXTURE3_ID = Shader.PropertyToID("_MainTex3");

            public MeshRenderer        m_renderer;
            public MaterialPropertyBlock m_pblock;
            /// <summary>
            /// Set in do_start from the material's _AllowOverride value; when false, the screen
            /// gets only the feed texture and no day/night values.
            /// </summary>
            public bool                allow_override = true;
            public class Overrides
            {
                /// <summary>
                /// Parallel id arrays: TEXTURE_IDS[i] pairs with TEXTURE_ST_IDS[i], and the
                /// constructor sizes the value arrays to match.
                /// </summary>
                static readonly int[] TEXTURE_IDS = { Shader.PropertyToID("_MainTex") };
                static readonly int[] TEXTURE_ST_IDS = { Shader.PropertyToID("_MainTex_ST") };
                static readonly int[] COLOR_IDS = { Shader.PropertyToID("_Color0"), Shader.PropertyToID("_Color1"), Shader.PropertyToID("_Color2"), Shader.PropertyToID("_Color3") };
                static readonly int[] FLOAT_IDS = { Shader.PropertyToID("_Emissive"), Shader.PropertyToID("_Smoothness") };

                Texture[] textures;
                Vector4[] texture_scale_offsets;
                Color[] colors;
                float[] floats;

                public Overrides()
                {
                    textures = new Texture[TEXTURE_IDS.Length];
                    texture_scale_offsets = new Vector4[TEXTURE_ST_IDS.Length];
                    colors = new Color[COLOR_IDS.Length];
                    floats = new float[FLOAT_IDS.Length];
                }

                /// <summary>
                /// Takes a snapshot of the material's texture, its scale and offset packed as
                /// (scale.x, scale.y, offset.x, offset.y) in Unity's _ST layout, four colors and
                /// two floats.
                /// </summary>
                public void SetFromMaterial(Material mat)
                {
                    for (int i = 0; i < TEXTURE_IDS.Length; i++)
                    {
                        textures[i] = mat.GetTexture(TEXTURE_IDS[i]);
                        Vector2 scale = mat.GetTextureScale(TEXTURE_IDS[i]);
                        Vector2 offset = mat.GetTextureOffset(TEXTURE_IDS[i]);
                        Vector4 texture_scale_offset = new Vector4(scale.x, scale.y, offset.x, offset.y);
                        texture_scale_offsets[i] = texture_scale_offset;
                    }
                    for (int i = 0; i < COLOR_IDS.Length; i++)
                    {
                        colors[i] = mat.GetColor(COLOR_IDS[i]);
                    }
                    for (int i = 0; i < FLOAT_IDS.Length; i++)
                    {
                        floats[i] = mat.GetFloat(FLOAT_IDS[i]);
                    }
                }

                /// <summary>
                /// Writes the snapshot into the block under the same ids, on top of whatever the
                /// block already holds.
                /// </summary>
                public void GetIntoPropertyBlock(MaterialPropertyBlock pblock)
                {
                    for (int i = 0; i < TEXTURE_IDS.Length; i++)
                    {
                        pblock.SetTexture(TEXTURE_IDS[i], textures[i]);
                        pblock.SetVector(TEXTURE_ST_IDS[i], texture_scale_offsets[i]);
                    }
                    for (int i = 0; i < COLOR_IDS.Length; i++)
                    {
                        pblock.SetColor(COLOR_IDS[i], colors[i]);
                    }
                    for (int i = 0; i < FLOAT_IDS.Length; i++)
                    {
                        pblock.SetFloat(FLOAT_IDS[i], floats[i]);
                    }
                }
            } // Overrides

            public void OverrideTV(Texture cam_feed, TVCrossfader.Overrides overrides) {
                // Clearing first drops last frame's feed, so a null feed leaves the screen with no
                // _MainTex3 override.
                m_pblock.Clear();

                if (cam_feed != null)
                {
                    m_pblock.SetTexture(TEXTURE3_ID, cam_feed);
                }

                if (allow_override) {
                    overrides.GetIntoPropertyBlock(m_pblock);
                }

                // Changes to the block take effect only once it is set on the renderer again.
                m_renderer.SetPropertyBlock(m_pblock);
            }
        } // TVCrossfader

        private List<TVCrossfader> m_tv_screens;


        /// <summary>
        /// Finds the car object for the index, searching inactive children too, and caches its
        /// CarInstance and transform; if none is found, both are null and update_viewport tries
        /// again next frame.
        /// </summary>
        private void update_focus_car(int viewport, int focus_car_idx) {
            var car_go = DORNEMEXPhysXProvider.GetGlobal().GetCarGameObject(focus_car_idx);

            var edata = m_effect_data[viewport];
            var carinst = car_go.GetComponentInChildren<CarManager.CarInstance>(true);

            edata.m_focus_car_instance = carinst;
            if (carinst != null) 
            {
                edata.m_focus_car_xform = carinst.transform;
            } else {
                edata.m_focus_car_xform = null;
            }
        }

        /// <summary>
        /// Returns the viewport camera's last rendered frame, or null after a history reset or when
        /// the camera has no DORNEMEXCamera.
        /// </summary>
        private RenderTexture get_prev_frame(int viewport) {
            var edata = m_effect_data[viewport];
            if (edata.m_reset_history) {
                return null;
            }

            DORNEMEXCamera dornemex_cam;
            if (edata.m_camera.TryGetComponent<DORNEMEXCamera>(out dornemex_cam)) {
                dornemex_cam.EnsureInitialized();
                return dornemex_cam.GetPreviousFrame();
            }
            return null;
        }

        /// <summary>
        /// Uses the night material for SUNSET or NIGHT and the day material for any other time,
        /// then takes a snapshot of its values; it is also the handler for time-of-day events.
        /// </summary>
        private void get_jumbotron_overrides(EventData.TimeOfDay tod) {

            Material mat = m_tv_screen_day_mat;
            
            if (tod == EventData.TimeOfDay.SUNSET || tod == EventData.TimeOfDay.NIGHT) {
                mat = m_tv_screen_night_mat;
            }

            m_tv_screen_overrides.SetFromMaterial(mat);
        }

        /// <summary>
        /// Every collected screen gets the same feed and the same overrides.
        /// </summary>
        private void update_jumbotron(RenderTexture prev_frame) {
            for (int i = 0; i < m_tv_screens.Count; i++) {
                m_tv_screens[i].OverrideTV(prev_frame, m_tv_screen_overrides);
            }
        }

        /// <summary>
        /// Records a draw of the focused car's hood submesh with the reflection material, sampling
        /// the previous frame; it returns early when there is no previous frame, no car or no hood
        /// mesh.
        /// </summary>
        private void update_hood_reflections(Camera cam, RenderTexture prev_frame, int viewport) {
            if (prev_frame == null) {
                return;
            }

            var edata = m_effect_data[viewport];
            var carinst = edata.m_focus_car_instance;
            if (carinst == null) {
                return;
            }

            int submesh;
            Material mat;
            Mesh hood = carinst.GetHoodSubmesh(out submesh, out mat);
            if (hood == null) {
                return;
            }

            var cmd_buff = edata.m_hood_reflections;

            // Borrows the car's LOD0 property block so the draw carries the car's own properties
            // plus the reflection inputs.
            var carblender = carinst.GetCarBlender();
            var phandler = carblender.GetCarPropertyBlockHandler(CarManager.CarLOD.LOD0);
            var pblock = phandler.pblock;
            
            var local_to_world = edata.m_focus_car_xform.localToWorldMatrix;
            var view = cam.worldToCameraMatrix;
            var proj = GL.GetGPUProjectionMatrix(cam.projectionMatrix, true);

            var prev_camera_xform = edata.m_previous_camera_xform;

            // Intentionally not jittered, since we want jitter to accumulate
            var prev_proj = GL.GetGPUProjectionMatrix(edata.m_previous_camera_projection, true);

            pblock.SetTexture("_MainTex", prev_frame);
            // The shader receives last frame's view matrix as its inverse transpose.
            pblock.SetMatrix("_PreviousWorldToCameraIT", prev_camera_xform.inverse.transpose);
            pblock.SetMatrix("_PreviousProjection", prev_proj);

            cmd_buff.DrawMesh(hood, local_to_world, m_hood_reflection_mat, submesh, HOOD_REFLECTIONS_PASS, pblock);

            // After recording, the block is cleared and the blender writes the car properties back
            // into it.
            pblock.Clear();
            carblender.SetCarProperties(phandler);
        }

        /// <summary>
        /// Per-frame work for one viewport, in this order: clear last frame's hood commands, make
        /// sure there is a focus car, fetch the previous frame, refresh screens, record the hood
        /// reflection, then save this frame's camera state.
        /// </summary>
        private void update_viewport(int viewport) {

            var game_master = DORNEMEXGameMaster.GetGlobal();

            var edata = m_effect_data[viewport];

            edata.m_hood_reflections.Clear();

            if (edata.m_focus_car_instance == null) {
                int focus_car = game_master.GetFocusCar(viewport);
                update_focus_car(viewport, focus_car);
            }

            var cam = edata.m_camera;
            var prev_frame = get_prev_frame(viewport);

            // All viewports share the screens, so only viewport 0 drives them; during a MID
            // cutscene they get no feed.
            if (viewport == 0) {
                if (ShowCameraFeedOnJumbotron()) 
                {
                    update_jumbotron(prev_frame);
                } else {
                    update_jumbotron(null);
                }
            }

            var cam_props = game_master.GetCameraProperties(viewport);

            // The hood reflection is recorded only when this viewport's camera properties request
            // it.
            if (cam_props.UseDeluxeHoodReflections()) {
                update_hood_reflections(cam, prev_frame, viewport);
            }

            // Clearing the flag here means a reset lasts exactly one frame: the next call sees the
            // matrices saved below.
            edata.m_reset_history = false;
            edata.m_previous_camera_xform = cam.worldToCameraMatrix;
            edata.m_previous_camera_projection = cam.nonJitteredProjectionMatrix;
        }

        /// <summary>
        /// Moves the viewport's hood command buffer from the old camera to the new one, then resets
        /// temporal history because the saved matrices and previous frame belong to the old camera.
        /// </summary>
        private void on_camera_change(int viewport, Camera old_cam, Camera new_cam) {
            var edata = m_effect_data[viewport];
            DORNEMEXCamera dornemex_cam;
            if (old_cam != null && old_cam.TryGetComponent<DORNEMEXCamera>(out dornemex_cam)) {
                dornemex_cam.RemoveCommandBuffer(DORNEMEXPipelineEvent.BEFORE_IMAGE_EFFECTS, edata.m_hood_reflections);
            }

            edata.m_camera = new_cam;

            if (new_cam != null && new_cam.TryGetComponent<DORNEMEXCamera>(out dornemex_cam)) {
                dornemex_cam.EnsureInitialized();
                dornemex_cam.AddCommandBuffer(DORNEMEXPipelineEvent.BEFORE_IMAGE_EFFECTS, edata.m_hood_reflections);
                edata.m_dornemex_camera = dornemex_cam;
            } else {
                edata.m_dornemex_camera = null;
            }

            ResetTemporalEffects(viewport);
        }

        /// <summary>
        /// Event handler; the event passes the focus car first and the viewport second, which is
        /// the reverse of update_focus_car.
        /// </summary>
        private void on_focus_car_changed(int focus_car, int viewport) {
            update_focus_car(viewport, focus_car);
        }

        /// <summary>
        /// Runs on each late-update message and does nothing while no game master exists.
        /// </summary>
        private void do_update()
        {
            var game_master = DORNEMEXGameMaster.TryGlobal();
            if (game_master != null)
            {
                var nviewports = game_master.GetMaxViewports();

                for (int viewport = 0; viewport < nviewports; viewport++)
                {
                    update_viewport(viewport);
                }
            }
        }

        private void do_start()
        {
            var game_master = DORNEMEXGameMaster.GetGlobal();
            game_master.FocusCarChangedEvent += on_focus_car_changed;

            var cam_mgr = RaceCameraPackage.Instance;
            cam_mgr.CameraObjectChangedEvent += on_camera_change;

            // Binds both viewport slots to their current cameras as if each had changed from none.
            for (int viewport = 0; viewport < 2; viewport++)
            {
                on_camera_change(viewport, null, cam_mgr.GetCamera(viewport));
            }

            // Outside game-project run mode, the exported asset bundle objects are found before
            // TrackMain is fetched.
            if (!Globals.AppManager.AppRunModeIsGameProject())
            {
                AssetBundleObjectImporter obj_importer = new AssetBundleObjectImporter();
                obj_importer.FindExportedObjs();
            }

            var track_main = AssetBundleObjectImporter.GetObject<GameObject>("TrackMain");

            // A renderer with several TV-shader materials yields one TVCrossfader per material,
            // all on the same renderer.
            foreach (var meshes in track_main.GetComponentsInChildren<MeshRenderer>(true))
            {
                foreach (var mat in meshes.sharedMaterials)
                {
                    if (mat != null && mat.shader.name == TV_SHADER_NAME)
                    {
                        // A render queue of -1 makes the material use its shader's queue.
                        mat.renderQueue = -1;

                        // Starts from the renderer's current block; OverrideTV clears it on every
                        // update.
                        var pblock = new MaterialPropertyBlock();
                        meshes.GetPropertyBlock(pblock);

                        var tv_screen = new TVCrossfader();
                        tv_screen.m_renderer = meshes;
                        tv_screen.m_pblock = pblock;
                        // Override is allowed when the material lacks _AllowOverride or its value
                        // is about 1; for example, 0 disables it.
                        tv_screen.allow_override = !mat.HasProperty("_AllowOverride") || Mathf.Approximately(mat.GetFloat("_AllowOverride"), 1.0f);

                        m_tv_screens.Add(tv_screen);
                    }
                }
            }

            m_debug_show_logos = false;
            // Takes the time of day now and again on every change, so the snapshot matches the
            // current lighting.
            m_tv_screen_overrides = new TVCrossfader.Overrides();
            var tod_toggle = TimeOfDayToggle.GetGlobal();
            get_jumbotron_overrides(tod_toggle.GetCurrentTimeOfDay());
            tod_toggle.TimeOfDayUpdateEvent += get_jumbotron_overrides;
        }
        
        /// <summary>
        /// Loads the three materials in turn across frames; a missing asset leaves its field null,
        /// and messages are allowed only after the third request completes.
        /// </summary>
        private IEnumerator load_resources()
        {
            var req = Resources.LoadAsync<Material>(HOOD_REFLECTION_MAT_PATH);
            yield return req;
            m_hood_reflection_mat = req.asset as Material;

            req = Resources.LoadAsync<Material>(TV_SCREEN_DAY_MAT_PATH);
            yield return req;
            m_tv_screen_day_mat = req.asset as Material;

            req = Resources.LoadAsync<Material>(TV_SCREEN_NIGHT_MAT_PATH);
            yield return req;
            m_tv_screen_night_mat = req.asset as Material;

            m_allow_messages = true;
        }

        /// <summary>
        /// Creates two viewport records, each with its own named command buffer, starts the loading
        /// coroutine, and wires start and late-update to the relayer.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            gameObject.name = "AtTrackEffects";

            DORNEMEXRaceMessageRelayer.TryAddRestrictor(this);

            m_effect_data = new ViewportEffectData[2];
            m_tv_screens = new List<TVCrossfader>();

            for (int i = 0; i < m_effect_data.Length; i++)
            {
                var edata = new ViewportEffectData();

                var hood_buffer = new CommandBuffer();
                hood_buffer.name = "Hood Reflections";
                edata.m_hood_reflections = hood_buffer;

                m_effect_data[i] = edata;
            }

            StartCoroutine(load_resources());

            DORNEMEXRaceMessageRelayer.Instance.e_OnStart += do_start;
            DORNEMEXRaceMessageRelayer.Instance.e_OnLateUpdate += do_update;
        }

        /// <summary>
        /// True unless logo debugging is on or a MID cutscene is active; with no cutscene manager,
        /// no active cutscene or no overlay, it returns true.
        /// </summary>
        public bool ShowCameraFeedOnJumbotron()
        {

            if (m_debug_show_logos) {
                return false;
            }

            if (!CutSceneManager.isInstantiated) {
                return true;
            }
            if (!CutSceneManager.Instance.CutSceneIsActive()) {
                return true;
            }

            var csoverlay = CutSceneOverlay.TryGlobal();
            return csoverlay == null || csoverlay.GetCutSceneType() != CutSceneOverlay.CutSceneType.MID;
        }

        /// <summary>
        /// Makes the next update_viewport behave as if there were no previous frame, and resets the
        /// camera's own temporal effects when it has a DORNEMEXCamera.
        /// </summary>
        public void ResetTemporalEffects(int viewport) {
            var edata = m_effect_data[viewport];

            if (edata.m_dornemex_camera != null) {
                edata.m_dornemex_camera.ResetTemporalEffects();
            }
            edata.m_reset_history = true;
        }

        /// <summary>
        /// Stays false until load_resources finishes.
        /// </summary>
        bool IMGIRaceMessageRelayRestrictor.MessagesAreAllowed()
        {
            return m_allow_messages;
        }
    }
}
