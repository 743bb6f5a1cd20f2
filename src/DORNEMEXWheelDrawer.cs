/*
 * Draws every car's wheels with GPU instancing, along with shadow imposter quads under enabled
 * wheels and motion vectors for each viewport. AddWheel fills fixed slots four per car; the pace
 * car's wheels are kept after the normal cars' wheels and are drawn one by one. The game code
 * updates each wheel's state through the returned IGfxWheel. On each relayer late update,
 * do_late_update swaps the current and previous matrix arrays, rebuilds matrices and instance
 * data, and uploads the global compute buffers. It then sorts wheels into groups by viewport,
 * wheel position and slow/fast graphics, uploads the shared index buffer and issues the draws.
 */
using DORNEMEX;
using DORNEMEX.CarManager;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;
using RaceCameras;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Rendering;

public class DORNEMEXWheelDrawer : MonoSingleton<DORNEMEXWheelDrawer> { // Singleton instead of LazySingleton because LazySingleton doesn't call OnDestroy

    static readonly int WHEEL_GROUP_ID = Shader.PropertyToID("wheelGroup");
    static readonly int TRANSPARENCY_ID = Shader.PropertyToID("_EnableClipTransparency");
    static readonly int PREVIOUS_M_ID = Shader.PropertyToID("_PreviousM");
    static readonly int NONJITTERED_VP_ID = Shader.PropertyToID("_NonJitteredVP");
    static readonly int PREVIOUS_VP_ID = Shader.PropertyToID("_PreviousVP");

    /// <summary>
    /// Sizes every fixed array and buffer. Wheel slots hold 61 × 4 = 244 wheels, and each of the 16
    /// groups holds up to 61 instances.
    /// </summary>
    const int MAX_CARS = 61;
    const int WHEELS_PER_CAR = 4;
    const int WHEEL_STATES = 2;
    const int VIEWPORT_COUNT = 2;
    /// <summary>
    /// 4 wheels × 2 graphics states × 2 viewports = 16 groups, indexed as 8 × viewport + 2 × wheel
    /// position + SLOW or FAST.
    /// </summary>
    const int CLASSIFICATIONS = WHEELS_PER_CAR * WHEEL_STATES * VIEWPORT_COUNT;
    const int SLOW = 0;
    const int FAST = 1;
    const int SUBMESH_0 = 0;
    const int SUBMESH_1 = 1;
    const int MOTION_VECTOR_PASS = 0;
    const int MAX_WHEELS = MAX_CARS * WHEELS_PER_CAR;

    [SerializeField]
    private Mesh m_shadow_imposter_mesh = null;
    [SerializeField]
    private Material m_shadow_imposter_mat = null;

    GfxWheel[] m_wheels = new GfxWheel[MAX_WHEELS];
    int m_wheel_count = 0;
    WheelGraphics[] m_wheel_gfx;
    WheelGraphics[] m_pacecar_wheel_gfx;
    /// <summary>
    /// Slot index just past the last wheel of a car that is not the pace car. The pace car's four
    /// wheels are read starting from this index.
    /// </summary>
    int m_normal_wheels_end = 0;
    bool m_contains_pacecar = false;
    FilthSettings m_filth_settings;

    Matrix4x4[] m_shadow_imposter_xforms;
    float[] m_shadow_opacities;
    int m_shadow_count;

    /// <summary>
    /// One matrix array per group, holding the drawn wheels' current transforms in the same order
    /// as their slots in m_indices.
    /// </summary>
    Matrix4x4[][] m_classified_xforms;
    int[] m_counts;
    
    Matrix4x4[] m_xforms;
    Matrix4x4[] m_prev_xforms;
    /// <summary>
    /// Flat table of global wheel indices: group g occupies entries 61 × g to 61 × g + 60, and the
    /// first m_counts[g] of them are valid.
    /// </summary>
    int[] m_indices;
    InstanceData[] m_instance_data;

    ComputeBuffer m_prev_xforms_buffer;
    ComputeBuffer m_index_buffer;
    ComputeBuffer m_instance_data_buffer;
    ComputeBuffer m_shadow_opacity_buffer;

    MaterialPropertyBlock m_mpb;
    int m_layer;
    CommandBuffer[] m_motion_vector_commands;

    /// <summary>
    /// Allocates every array and GPU buffer at its full size once and binds the buffers globally
    /// for shaders. The normal cars and the pace car are given separate copies of the current
    /// series' tire graphics.
    /// </summary>
    void Start() {
        m_layer = LayerMask.NameToLayer("CarGfxPrefab");
        m_wheel_gfx = new WheelGraphics[WHEELS_PER_CAR];
        m_pacecar_wheel_gfx = new WheelGraphics[WHEELS_PER_CAR];

        IChassisInfo chassis_info = LeagueManager.GetCurrentLeagueChassisInfo();

        TireLoader loader = CarManager.GetTireLoader(chassis_info.id);
        for (int i = 0; i < WHEELS_PER_CAR; ++i) {
            m_wheel_gfx[i] = loader.GetWheelGraphicsForInstancing(i);
            m_pacecar_wheel_gfx[i] = loader.GetWheelGraphicsForInstancing(i);
        }

        m_filth_settings = chassis_info.filthSettings;

        m_shadow_imposter_xforms = new Matrix4x4[MAX_WHEELS];
        m_classified_xforms = new Matrix4x4[CLASSIFICATIONS][];
        m_counts = new int[CLASSIFICATIONS];
        for (int i = 0; i < m_classified_xforms.Length; ++i) {
            m_classified_xforms[i] = new Matrix4x4[MAX_CARS];
        }
        m_indices = new int[CLASSIFICATIONS * MAX_CARS];
        m_index_buffer = new ComputeBuffer(CLASSIFICATIONS * MAX_CARS, sizeof(int));
        m_xforms = new Matrix4x4[MAX_WHEELS];
        m_instance_data = new InstanceData[MAX_WHEELS];
        m_prev_xforms = new Matrix4x4[MAX_WHEELS];
        m_shadow_opacities = new float[MAX_WHEELS];
        // Stride 64 bytes is one Matrix4x4 of 16 four-byte floats.
        m_prev_xforms_buffer = new ComputeBuffer(MAX_WHEELS, 64);
        m_instance_data_buffer = new ComputeBuffer(MAX_WHEELS, Marshal.SizeOf(typeof(InstanceData)));
        m_shadow_opacity_buffer = new ComputeBuffer(MAX_WHEELS, sizeof(float));
        m_mpb = new MaterialPropertyBlock();
        m_motion_vector_commands = new CommandBuffer[VIEWPORT_COUNT];
        for (int i = 0; i < m_motion_vector_commands.Length; ++i) {
            m_motion_vector_commands[i] = new CommandBuffer();
            m_motion_vector_commands[i].name = "Draw tire motion vectors";
        }
        m_mpb.SetColor("_DirtTint", CarBlender.GetFilthTint());
        // Tells shaders the group size, 61, which matches how m_indices is laid out.
        m_mpb.SetFloat("wheelGroupSize", MAX_CARS);
        Shader.SetGlobalBuffer("wheelPrevXforms", m_prev_xforms_buffer);
        Shader.SetGlobalBuffer("wheelInstanceIndices", m_index_buffer);
        Shader.SetGlobalBuffer("wheelInstanceData", m_instance_data_buffer);
        Shader.SetGlobalBuffer("Opacities", m_shadow_opacity_buffer);
        DORNEMEXRaceMessageRelayer.Instance.e_OnLateUpdate += do_late_update;
    }

    /// <summary>
    /// A disabled wheel is never drawn and a visible one is always drawn. A hidden wheel is left
    /// out in single view. In split view it is still drawn in a viewport focused on another car,
    /// and also in its own player's viewport while that player's pit tasks animation is playing.
    /// </summary>
    bool should_draw_wheel_in_viewport(GfxWheel wheel, int cam_idx) {
        // Drawer is disabled
        if (!wheel.m_enabled)
            return false;
        if (wheel.m_visible)
            return true;
        if (RaceCameraPackage.Instance.GetMode() == VIEW_MODE.SINGLE)
            return false;
        bool focus_car = false;
        if (DORNEMEXPitboxController.isInstantiated) {
            if (DORNEMEXPitboxController.IsPlayingTasksAnimation(wheel.m_player_idx))
                focus_car = true;
        }
        DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
        int car_idx = gm.GetPlayerCar(wheel.m_player_idx);
        return (gm.GetFocusCar(cam_idx) != car_idx && !focus_car);
    }

    /// <summary>
    /// Rebuilds this viewport's eight groups from scratch each frame. Only the normal cars' wheels
    /// are scanned, stepping one car (four slots) at a time at a fixed wheel position. Example:
    /// viewport 1, wheel 2, FAST gives group 8 + 4 + 1 = 13, whose indices start at entry 793.
    /// </summary>
    void update_xforms_and_indices_for_camera(int cam_idx) {
        for (int wheel_n = 0; wheel_n < WHEELS_PER_CAR; ++wheel_n) {
            int idx_slow = WHEELS_PER_CAR * WHEEL_STATES * cam_idx + 2 * wheel_n + SLOW;
            int idx_fast = WHEELS_PER_CAR * WHEEL_STATES * cam_idx + 2 * wheel_n + FAST;
            m_counts[idx_slow] = 0;
            m_counts[idx_fast] = 0;

            for (int wheel_idx = 0; wheel_idx < m_normal_wheels_end; wheel_idx += WHEELS_PER_CAR) {
                int wheel_idx_offset = wheel_idx + wheel_n;
                var wheel = m_wheels[wheel_idx_offset];
                if (should_draw_wheel_in_viewport(wheel, cam_idx)) {
                    if (wheel.m_fast_gfx) {
                        int fast_idx = m_counts[idx_fast];
                        m_indices[MAX_CARS * idx_fast + fast_idx] = wheel_idx_offset;
                        m_classified_xforms[idx_fast][fast_idx] = m_xforms[wheel_idx_offset];
                        m_counts[idx_fast] = fast_idx + 1;
                    } else {
                        int slow_idx = m_counts[idx_slow];
                        m_indices[MAX_CARS * idx_slow + slow_idx] = wheel_idx_offset;
                        m_classified_xforms[idx_slow][slow_idx] = m_xforms[wheel_idx_offset];
                        m_counts[idx_slow] = slow_idx + 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws both submeshes of one group, each with its own material, into the given camera (null
    /// means all cameras). It records the same draws, using pass 0, into the viewport's motion
    /// vector command buffer. wheelGroup tells shaders which slice of the index buffer to use.
    /// </summary>
    void draw_instanced_wheels(WheelGraphicsData gfx, int cam_idx, int wheel_n, int speed, Camera cam) {
        int idx = WHEELS_PER_CAR * WHEEL_STATES * cam_idx + 2 * wheel_n + speed;
        var xforms = m_classified_xforms[idx];
        int count = m_counts[idx];

        m_mpb.SetFloat(WHEEL_GROUP_ID, idx);
        Graphics.DrawMeshInstanced(gfx.mesh, SUBMESH_0, gfx.mats[0], xforms, count, m_mpb, UnityEngine.Rendering.ShadowCastingMode.On, true, m_layer, cam);
        Graphics.DrawMeshInstanced(gfx.mesh, SUBMESH_1, gfx.mats[1], xforms, count, m_mpb, UnityEngine.Rendering.ShadowCastingMode.On, true, m_layer, cam);
        m_motion_vector_commands[cam_idx].DrawMeshInstanced(gfx.mesh, SUBMESH_0, gfx.mats[0], MOTION_VECTOR_PASS, xforms, count, m_mpb);
        m_motion_vector_commands[cam_idx].DrawMeshInstanced(gfx.mesh, SUBMESH_1, gfx.mats[1], MOTION_VECTOR_PASS, xforms, count, m_mpb);
    }

    /// <summary>
    /// The pace car's wheels use their own copy of the series' tire graphics and get the previous
    /// matrix through the property block per draw, not through the instanced buffers.
    /// </summary>
    void draw_pacecar_wheel(int wheel_n, int cam_idx, Camera cam) {
        // The pace car's wheels follow straight after the normal wheels. Its slow or fast mesh is
        // chosen per wheel, just as the instanced groups are split.
        int wheel_idx = m_normal_wheels_end + wheel_n;
        var wheel = m_wheels[wheel_idx];
        var pacecar_gfx = m_pacecar_wheel_gfx[wheel_n];
        var gfx = wheel.m_fast_gfx ? pacecar_gfx.speed : pacecar_gfx.normal;
        var xform = m_xforms[wheel_idx];

        m_mpb.SetFloat(TRANSPARENCY_ID, wheel.m_clip_transparency);
        m_mpb.SetMatrix(PREVIOUS_M_ID, m_prev_xforms[wheel_idx]);
        Graphics.DrawMesh(gfx.mesh, xform, gfx.mats[0], m_layer, cam, 0, m_mpb, UnityEngine.Rendering.ShadowCastingMode.On, true, null, false);
        Graphics.DrawMesh(gfx.mesh, xform, gfx.mats[1], m_layer, cam, 1, m_mpb, UnityEngine.Rendering.ShadowCastingMode.On, true, null, false);
    }

    void draw_shadow_imposters(Camera cam) {
        // Draws only the compacted count of enabled wheels' imposters and casts no shadows itself.
        int shadow_count = m_shadow_count;
        int submesh = 0;
        var mesh = m_shadow_imposter_mesh;
        var mat = m_shadow_imposter_mat;
        var matricies = m_shadow_imposter_xforms;
        Graphics.DrawMeshInstanced(mesh, submesh, mat, matricies, shadow_count, null, UnityEngine.Rendering.ShadowCastingMode.Off, true, m_layer, cam);
    }

    /// <summary>
    /// Removes both viewports' command buffers from the camera so it carries only the one rebuilt
    /// here. It clears and re-records this viewport's buffer. In single view the draws target every
    /// camera instead of just cam.
    /// </summary>
    void draw_in_camera(int cam_idx, Camera cam) {
        // Clear previous command buffers
        for (int i = 0; i < m_motion_vector_commands.Length; ++i) {
            if (cam.TryGetComponent<DORNEMEXCamera>(out DORNEMEXCamera mc))
                mc.RemoveCommandBuffer(DORNEMEXPipelineEvent.CustomMotionVectors, m_motion_vector_commands[i]);
        }

        m_motion_vector_commands[cam_idx].Clear();
        Camera sc = RaceCameraPackage.Instance.GetMode() == VIEW_MODE.SINGLE ? null : cam;

        for (int wheel_n = 0; wheel_n < WHEELS_PER_CAR; ++wheel_n) {
            // Reset before each wheel position with the camera's unjittered GPU view-projection
            // and its previous view-projection, for the motion vector pass.
            m_mpb.SetMatrix(NONJITTERED_VP_ID, GL.GetGPUProjectionMatrix(cam.nonJitteredProjectionMatrix, true) * cam.worldToCameraMatrix);
            m_mpb.SetMatrix(PREVIOUS_VP_ID, cam.previousViewProjectionMatrix);
            var gfx = m_wheel_gfx[wheel_n];
            draw_instanced_wheels(gfx.normal, cam_idx, wheel_n, SLOW, sc);
            draw_instanced_wheels(gfx.speed, cam_idx, wheel_n, FAST, sc);
            if (m_contains_pacecar)
                draw_pacecar_wheel(wheel_n, cam_idx, sc);
        }
        draw_shadow_imposters(sc);

        // Use the command buffer used to render this in the future
        if (cam.depthTextureMode.HasFlag(DepthTextureMode.MotionVectors) &&
            (cam.cullingMask & 1 << m_layer) != 0 &&
            cam.TryGetComponent<DORNEMEXCamera>(out DORNEMEXCamera dornemexCam))
            dornemexCam.AddCommandBuffer(DORNEMEXPipelineEvent.CustomMotionVectors, m_motion_vector_commands[cam_idx]);
    }

    /// <summary>
    /// Does nothing in headless mode. Otherwise it rebuilds all per-wheel data, uploads it, then
    /// classifies and draws once per active viewport.
    /// </summary>
    void do_late_update() {
        if (Policy.IsHeadless())
            return;

        // Swap previous transforms and current transforms
        var temp = m_prev_xforms;
        m_prev_xforms = m_xforms;
        m_xforms = temp;
        m_shadow_count = 0;

        var scale = new Vector3(1f, 1f, 1f);
        // Covers the normal wheels plus four more when a pace car is present.
        int end = m_normal_wheels_end + (m_contains_pacecar ? WHEELS_PER_CAR : 0);
        for (int i = 0; i < end; i += WHEELS_PER_CAR) {
            for (int j = 0; j < WHEELS_PER_CAR; ++j) {
                int wheel_idx = i + j;
                var wheel = m_wheels[wheel_idx];
                // InstanceData is a struct, so it is copied out, changed and written back into the
                // array.
                var data = m_instance_data[wheel_idx];
                data.checkerboardTransparency = wheel.m_clip_transparency;
                data.dirtAccumulation = m_filth_settings.RemapFilth(wheel.m_filth);
                m_instance_data[wheel_idx] = data;
                m_xforms[wheel_idx] = Matrix4x4.TRS(wheel.m_pos, wheel.m_rot, scale);
                if (wheel.m_enabled) {
                    // Imposter matrices and opacities are packed together for enabled wheels only,
                    // so both arrays share the index m_shadow_count.
                    m_shadow_imposter_xforms[m_shadow_count] = wheel.m_shadow_imposter_matrix;
                    m_shadow_opacities[m_shadow_count] = wheel.m_shadow_opacity;
                    ++m_shadow_count;
                }
            }
        }
        m_prev_xforms_buffer.SetData(m_prev_xforms);
        m_instance_data_buffer.SetData(m_instance_data);
        m_shadow_opacity_buffer.SetData(m_shadow_opacities);

        var rcp = RaceCameraPackage.Instance;

        // Determine if the wheel should be drawn in the given camera's viewport
        if (rcp.GetMode() == VIEW_MODE.SINGLE) {
            update_xforms_and_indices_for_camera(0);
            m_index_buffer.SetData(m_indices);
            draw_in_camera(0, rcp.GetCamera(0));
            return;
        }

        // Both viewports are classified before the single shared index buffer is uploaded, because
        // both viewports' draws read from it.
        for (int i = 0; i < VIEWPORT_COUNT; ++i)
            update_xforms_and_indices_for_camera(i);
        m_index_buffer.SetData(m_indices);
        for (int i = 0; i < VIEWPORT_COUNT; ++i)
            draw_in_camera(i, rcp.GetCamera(i));
    }

    /// <summary>
    /// Fills the next free slot and returns the handle the caller updates each frame. The shadow
    /// scale is picked by slot modulo 4, so wheels must arrive four per car in a fixed position
    /// order. A wheel of a normal car moves m_normal_wheels_end, so normal cars must be added
    /// before the pace car.
    /// </summary>
    public IGfxWheel AddWheel(WheelInstanceData data, int car_idx) {
        int player_idx = DORNEMEXGameMaster.GetGlobal().GetPlayerIndex(car_idx);
        var gfxwheel = new GfxWheel(car_idx, player_idx);
        int n = m_wheel_count % 4;
        var shadow_scales = LeagueManager.GetCurrentLeagueChassisInfo().shadowImposterScales[n];
        gfxwheel.m_shadow_scale_x = shadow_scales.x;
        gfxwheel.m_shadow_scale_z = shadow_scales.z;
        m_instance_data[m_wheel_count] = new InstanceData {
            albedoIndex = data.main_index,
            packedMapIndex = data.combined_index,
            dirtGradientWeights = CarBlender.RandomFilthWeights()
        };
        m_wheels[m_wheel_count] = gfxwheel;
        ++m_wheel_count;

        if (CarList.GetGlobal()[car_idx].IsPaceCar()) {
            m_contains_pacecar = true;
        } else {
            m_normal_wheels_end = m_wheel_count;
        }

        return gfxwheel;
    }

    public static void SetWheelsVisible(bool visible, int car_idx) {
        // Assumes car idx's wheels sit in slots 4 × idx to 4 × idx + 3.
        int car_offset = WHEELS_PER_CAR * car_idx;
        for (int wheel_n = 0; wheel_n < WHEELS_PER_CAR; ++wheel_n)
            Instance.m_wheels[car_offset + wheel_n].SetVis(visible);
    }

    /// <summary>
    /// Unsubscribes only if the relayer still exists, then releases the four GPU buffers.
    /// </summary>
    protected override void OnDestroy() {
        if (DORNEMEXRaceMessageRelayer.isInstantiated)
            DORNEMEXRaceMessageRelayer.Instance.e_OnLateUpdate -= do_late_update;
        m_prev_xforms_buffer.Dispose();
        m_index_buffer.Dispose();
        m_instance_data_buffer.Dispose();
        m_shadow_opacity_buffer.Dispose();
        base.OnDestroy();
    }

    class GfxWheel : IGfxWheel {
        const float BLUR_SPEED = 30f;

        public Vector3 m_pos;
        public Quaternion m_rot;
        public int m_car_idx;
        public int m_player_idx;
        public bool m_fast_gfx;
        public float m_clip_transparency;
        public float m_filth;
        public Matrix4x4 m_shadow_imposter_matrix;
        public float m_shadow_opacity;
        public float m_shadow_scale_x;
        public float m_shadow_scale_z;
        public bool m_visible = true;
        public bool m_enabled = true;

        public GfxWheel(int car_idx, int player_idx) {
            m_rot = Quaternion.identity;
            m_car_idx = car_idx;
            m_player_idx = player_idx;
        }

        /// <summary>
        /// Flag bit 8 selects fast graphics. Bit 4 sets shadow opacity to full; otherwise it fades
        /// by 4 per second, so full opacity reaches zero after 0.25 s, about 15 frames at 60 fps.
        /// </summary>
        public void SetWheelPacket(PhysType.LWheelPacket wp, float filth) {
            m_pos = wp.f.pos.Convert();
            m_rot = wp.f.q.Convert();
            m_filth = filth;
            m_fast_gfx = (wp.wheel_flags & 8) != 0;
            if ((wp.wheel_flags & 4) != 0) {
                m_shadow_opacity = 1f;
            } else {
                float dt = Time.deltaTime;
                m_shadow_opacity = Mathf.Max(0f, m_shadow_opacity - 4f * dt);
            }
            var contact = wp.contact_point.Convert();
            var up = DORNEMEXPhysXProvider.GetGlobal().GetCarTransform(m_car_idx).up;
            var right = m_rot * Vector3.right;
            // The imposter's axes are the wheel's right axis scaled by the x shadow scale, the
            // car's up axis, and right × up scaled by the z shadow scale. The imposter is placed
            // at the contact point.
            var forward = Vector3.Cross(right, up);
            m_shadow_imposter_matrix.SetColumn(0, right * m_shadow_scale_x);
            m_shadow_imposter_matrix.SetColumn(1, up);
            m_shadow_imposter_matrix.SetColumn(2, forward * m_shadow_scale_z);
            m_shadow_imposter_matrix.SetColumn(3, new Vector4(contact.x, contact.y, contact.z, 1f));
        }

        public void SetTransparent(bool b) {
            // Spectator mode always forces the wheel opaque.
            if (DORNEMEXGameMaster.GetGlobal().IsSpectatorMode())
                b = false;
            m_clip_transparency = b ? 1f : 0f;
        }

        public void SetVis(bool b) {
            m_visible = b;
        }

        public void SetEnabled(bool b) {
            m_enabled = b;
        }
    }

    /// <summary>
    /// Its size, four floats plus a Vector4 or 32 bytes, sets the stride of the instance data
    /// buffer, so the field order matters to whatever reads that buffer.
    /// </summary>
    struct InstanceData {
        public float checkerboardTransparency;
        public float dirtAccumulation;
        public float albedoIndex;
        public float packedMapIndex;
        public Vector4 dirtGradientWeights;
    }
}
