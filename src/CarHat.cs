using System;

using Unity.Collections;

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

using TMPro;

using PhysType;

using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Types;

public class CarHat : MonoBehaviour {
    public enum MODE {
        FADE,
        ON_OFF
    }

    [Serializable]
    class Sprite {
        public Texture2D texture;
        public Rect innerBounds;
        public Rect outerBounds;
    }

    class LayoutItem {
        public Rect bounds;
    }

    class LayoutHelper {
        public float height;
        public float baseline;
        public float currentWidth;
        public System.Collections.Generic.List<LayoutItem> items;

        public LayoutHelper() {
            items = new System.Collections.Generic.List<LayoutItem>();
        }

        public void Reset() {
            currentWidth = 0.0f;
            items.Clear();
        }

        public void Space(float width) {
            currentWidth += width;
        }

        public void AddItem(LayoutItem item, float width) {
            Rect bounds = new Rect(currentWidth, baseline, width, height);
            item.bounds = bounds;
            items.Add(item);
            currentWidth += width;
        }

        public void Offset(Vector2 offset) {
            for (int i = 0; i < items.Count; ++i) {
                Rect rect = items[i].bounds;
                rect.x += offset.x;
                rect.y += offset.y;
                items[i].bounds = rect;
            }
        }
    }

    struct Vertex {
        Vector3 position;
        Vector2 texcoord;

        public Vertex(float x, float y, float u, float v) {
            position = new Vector3(x, y, 0.0f);
            texcoord = new Vector2(u, v);
        }
    }

    class MeshHelper {
        private const MeshUpdateFlags JUST_CHILL = MeshUpdateFlags.DontValidateIndices
                                                 | MeshUpdateFlags.DontResetBoneBounds
                                                 | MeshUpdateFlags.DontNotifyMeshUsers
                                                 | MeshUpdateFlags.DontRecalculateBounds;

        private const MeshUpdateFlags UPDATE = MeshUpdateFlags.DontValidateIndices
                                             | MeshUpdateFlags.DontResetBoneBounds
                                             | MeshUpdateFlags.DontRecalculateBounds;

        int m_texture_id;
        int m_color_id;
        Mesh m_mesh;
        NativeArray<Vertex> m_verts;
        Material m_mat;
        MaterialPropertyBlock[] m_mpbs;
        int m_current;

        //indices order
        // 0 1 2 3
        // 4 5 6 7
        // 8 9 a b
        static void set_square_indices(NativeArray<short> indices, int array_pos, int base_vertex) {
            indices[array_pos + 0] = (short)(base_vertex + 0);
            indices[array_pos + 1] = (short)(base_vertex + 1);
            indices[array_pos + 2] = (short)(base_vertex + (1<<2));

            indices[array_pos + 3] = (short)(base_vertex + (1<<2));
            indices[array_pos + 4] = (short)(base_vertex + 1);
            indices[array_pos + 5] = (short)(base_vertex + (1<<2) + 1);

        }

        public MeshHelper(Material mat, int max_submeshes) {
            const int quads_per_submesh = 3 * 3;
            const int verts_per_submesh = (1 << 2) * (1 << 2);
            const int indices_per_submesh = quads_per_submesh * (3 * 2);

            int vert_cnt = verts_per_submesh * max_submeshes;
            int index_cnt = indices_per_submesh * max_submeshes;

            //material
            m_mat = mat;
            m_texture_id = Shader.PropertyToID("_MainTex");
            m_color_id = Shader.PropertyToID("_Color");

            //mesh
            m_mesh = new Mesh();
            m_mesh.MarkDynamic();

            m_mesh.subMeshCount = max_submeshes;

            m_verts = new NativeArray<Vertex>(vert_cnt, Allocator.Persistent);
            m_mpbs = new MaterialPropertyBlock[max_submeshes];
            for (int i = 0; i < m_mpbs.Length; ++i) {
                m_mpbs[i] = new MaterialPropertyBlock();
            }

            var layout = new[] {
                new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3),
                new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 2),
            };

            m_mesh.SetVertexBufferParams(vert_cnt, layout);
            m_mesh.SetIndexBufferParams(index_cnt, IndexFormat.UInt16);

            //indices
            var indices = new NativeArray<short>(index_cnt, Allocator.Temp);
            for (int submesh_idx = 0; submesh_idx < max_submeshes; ++submesh_idx) {
                //local starting points for the submesh
                int submesh_base_index = indices_per_submesh * submesh_idx;
                int submesh_base_vertex = verts_per_submesh * submesh_idx;

                set_square_indices(indices, submesh_base_index, submesh_base_vertex);
                set_square_indices(indices, submesh_base_index + (3*2),     submesh_base_vertex + 1);
                set_square_indices(indices, submesh_base_index + (3*2 * 2), submesh_base_vertex + (1<<1));

                set_square_indices(indices, submesh_base_index + (3*2 * 3), submesh_base_vertex + (1<<2));
                set_square_indices(indices, submesh_base_index + (3*2 * 4), submesh_base_vertex + (1<<2) + 1);
                set_square_indices(indices, submesh_base_index + (3*2 * 5), submesh_base_vertex + (1<<2) + (1<<1));

                set_square_indices(indices, submesh_base_index + (3*2 * 6), submesh_base_vertex + (1<<2)*2);
                set_square_indices(indices, submesh_base_index + (3*2 * 7), submesh_base_vertex + (1<<2)*2 + 1);
                set_square_indices(indices, submesh_base_index + (3*2 * 8), submesh_base_vertex + (1<<2)*2 + (1<<1));

                var sub = new SubMeshDescriptor(submesh_base_index, indices_per_submesh);
                sub.firstVertex = submesh_base_vertex;
                sub.vertexCount = verts_per_submesh;
                m_mesh.SetSubMesh(submesh_idx, sub, JUST_CHILL);
            }
            m_mesh.SetIndexBufferData(indices, 0, 0, index_cnt, JUST_CHILL);
            indices.Dispose();
        }

        public void Reset() {
            m_current = 0;
        }

        public void AddSprite(Sprite sprite, Rect bounds) {
            float uv_u_step = 1.0f / sprite.texture.width;
            float uv_v_step = 1.0f / sprite.texture.height;

            float u0 = sprite.outerBounds.xMin;
            float u1 = sprite.innerBounds.xMin;
            float u2 = sprite.innerBounds.xMax;
            float u3 = sprite.outerBounds.xMax;

            float v0 = sprite.outerBounds.yMin;
            float v1 = sprite.innerBounds.yMin;
            float v2 = sprite.innerBounds.yMax;
            float v3 = sprite.outerBounds.yMax;

            u0 *= uv_u_step;
            u1 *= uv_u_step;
            u2 *= uv_u_step;
            u3 *= uv_u_step;

            v0 *= uv_v_step;
            v1 *= uv_v_step;
            v2 *= uv_v_step;
            v3 *= uv_v_step;

            float x0 = bounds.xMin;
            float x3 = bounds.xMax;
            float x1 = x0 + (sprite.innerBounds.xMin - sprite.outerBounds.xMin);
            float x2 = x3 - (sprite.outerBounds.xMax - sprite.innerBounds.xMax);

            float y0 = bounds.yMin;
            float y3 = bounds.yMax;
            float y1 = y0 + (sprite.innerBounds.yMin - sprite.outerBounds.yMin);
            float y2 = y3 - (sprite.outerBounds.yMax - sprite.innerBounds.yMax);

            int base_vert = this.m_current * (1 << 2) * (1 << 2);
            m_verts[base_vert + (0 | 0)] = new Vertex(x0, y0, u0, v0);
            m_verts[base_vert + (0 | 1)] = new Vertex(x0, y1, u0, v1);
            m_verts[base_vert + (0 | 2)] = new Vertex(x0, y2, u0, v2);
            m_verts[base_vert + (0 | 3)] = new Vertex(x0, y3, u0, v3);

            m_verts[base_vert + (1<<2 | 0)] = new Vertex(x1, y0, u1, v0);
            m_verts[base_vert + (1<<2 | 1)] = new Vertex(x1, y1, u1, v1);
            m_verts[base_vert + (1<<2 | 2)] = new Vertex(x1, y2, u1, v2);
            m_verts[base_vert + (1<<2 | 3)] = new Vertex(x1, y3, u1, v3);

            m_verts[base_vert + ((1<<2) * 2 | 0)] = new Vertex(x2, y0, u2, v0);
            m_verts[base_vert + ((1<<2) * 2 | 1)] = new Vertex(x2, y1, u2, v1);
            m_verts[base_vert + ((1<<2) * 2 | 2)] = new Vertex(x2, y2, u2, v2);
            m_verts[base_vert + ((1<<2) * 2 | 3)] = new Vertex(x2, y3, u2, v3);

            m_verts[base_vert + ((1<<2) * 3 | 0)] = new Vertex(x3, y0, u3, v0);
            m_verts[base_vert + ((1<<2) * 3 | 1)] = new Vertex(x3, y1, u3, v1);
            m_verts[base_vert + ((1<<2) * 3 | 2)] = new Vertex(x3, y2, u3, v2);
            m_verts[base_vert + ((1<<2) * 3 | 3)] = new Vertex(x3, y3, u3, v3);

            m_mpbs[m_current].SetTexture(m_texture_id, sprite.texture);
            ++m_current;
        }

        public void Flush() {
            //only update the changed region
            m_mesh.SetVertexBufferData(m_verts, 0, 0, (1<<2)*(1<<2)*m_current, 0, UPDATE);
        }

        public void Dispose() {
            m_verts.Dispose();
            Destroy(m_mesh);
        }

        public void Draw(CommandBuffer cmds, Matrix4x4 matrix, float alpha) {
            var color = new Color(1.0f, 1.0f, 1.0f, alpha);
            for (int i = 0; i < m_current; ++i) {
                var mpb = m_mpbs[i];
                //color needs to be set every frame (fade in and out)
                mpb.SetColor(m_color_id, color);
                cmds.DrawMesh(m_mesh, matrix, m_mat, i, 0, mpb);
            }
        }
    }

    private struct HatPos {
        public Vector3 screen_pos;
        public int race_pos;
        public float distance_alpha;

        public bool IsValid() {
            return race_pos > 0;
        }

        public static HatPos CreateInvalid() {
            return new HatPos { race_pos = -1 };
        }
    }

    [Serializable]
    private struct CarData {
        public int car_idx;
        public string driver_name;
        public bool is_rival;
        public bool is_friend;
        public bool is_hot;
        public bool is_cold;
    }

    private const bool ENABLE_CAR_HATS = true;

    // NOTE:
    // Car Hats only work on viewport 0 right now because ACautionController maintains a SERIAL (not PER VIEWPORT) pipeline
    private const int VIEWPORT_IDX = 0;
    private const float VISIBLE_DISTANCE_MAX = 50.0f;
    private const float FADE_DURATION = 0.5f;
    private const float FADE_ALPHA_PER_SECOND = 1.0f / FADE_DURATION;

    [SerializeField] private CarHat.MODE m_mode;

    [SerializeField] private Canvas m_canvas;
    [SerializeField] private InGameScreenScaler m_screen_scaler;
    [SerializeField] private Material m_hat_material;

    [SerializeField] private TextMeshProUGUI m_driver_name_text;
    [SerializeField] private TextMeshProUGUI m_driver_position_text;
    [SerializeField] private Sprite m_driver_name_background;
    [SerializeField] private Sprite m_driver_position_background;

    [SerializeField] private Sprite m_rival_sprite;
    [SerializeField] private Sprite m_friend_sprite;
    [SerializeField] private Sprite m_hot_sprite;
    [SerializeField] private Sprite m_cold_sprite;

    [SerializeField] private float m_world_space_y_offset;

    [SerializeField] private float m_box_height;
    [SerializeField] private float m_icon_spacing;

    [SerializeField] private float m_descender_height;
    [SerializeField] private float m_position_width;
    [SerializeField] private float m_name_margins;

    private Color m_driver_name_text_color;
    private Color m_driver_position_text_color;
    private RectTransform m_hat_xform;
    private RectTransform m_driver_position_text_xform;
    private RectTransform m_driver_name_text_xform;
    private LayoutItem m_driver_position_layout;
    private LayoutItem m_driver_name_layout;
    private LayoutItem m_rival_layout;
    private LayoutItem m_friend_layout;
    private LayoutItem m_hot_layout;
    private LayoutItem m_cold_layout;
    private Camera m_camera;
    private CommandBuffer m_cmds;

    MeshHelper m_mesh_helper;
    LayoutHelper m_layout_helper;

    private CarData m_car_data;
    private Vector2 m_screen_pos;
    private float m_alpha;
    private bool m_fading_in;
    private bool m_hide_spectator_ui;
    int m_prev_race_pos = -1;

    private static bool layout_every_frame() {
#if UNITY_EDITOR
        return true;
#else
        return false;
#endif
    }

    public CarHat.MODE GetMode() {
        return m_mode;
    }

    //we need to clear the model no matter what :D
    public void ResetHat() {
        m_car_data = calculate_car_data(-1, false);
        set_hat_alpha(0.0f);

        m_cmds.Clear();
    }

    public void DoHatForCar(int car_idx) {
        bool is_invalid = car_idx < 0 && m_car_data.car_idx < 0;
        bool is_off = GSProxy.playerState.GetSettingsData().carHats == Settings.CarHatSetting.OFF;
        if (is_invalid
        || is_off
        || m_hide_spectator_ui)
        {
            ResetHat();
            return;
        }
        update_hat(car_idx);
    }

    void on_camera_change(int viewport, Camera old_cam, Camera new_cam) {
        if (RaceCameras.RaceCameraPackage.Instance.GetMode() != RaceCameras.VIEW_MODE.SERIAL) {
            return;
        }

        if (viewport != VIEWPORT_IDX) {
            return;
        }

        if (old_cam && old_cam.TryGetComponent<DORNEMEXCamera>(out var old_dornemex_cam)) {
            old_dornemex_cam.RemoveCommandBuffer(DORNEMEXPipelineEvent.DuringAlpha, m_cmds);
        }
        if (new_cam && new_cam.TryGetComponent<DORNEMEXCamera>(out var new_dornemex_cam)) {
            new_dornemex_cam.AddCommandBuffer(DORNEMEXPipelineEvent.DuringAlpha, m_cmds);
        }
        m_camera = new_cam;
    }

    void Awake() {
        m_cmds = new CommandBuffer();
        m_cmds.name = "Draw CarHats";

        m_hat_xform = GetComponent<RectTransform>();

        m_driver_position_text_xform = m_driver_position_text.GetComponent<RectTransform>();
        m_driver_name_text_xform = m_driver_name_text.GetComponent<RectTransform>();
        m_driver_position_text_color = m_driver_position_text.color;
        m_driver_name_text_color = m_driver_name_text.color;

        RaceCameras.RaceCameraPackage.Instance.CameraObjectChangedEvent += on_camera_change;

    on_camera_change(VIEWPORT_IDX, null, RaceCameras.RaceCameraPackage.Instance.GetCamera(VIEWPORT_IDX));
        ResetHat();

        m_hide_spectator_ui = PlatformProxy.platformFeatures.GetCommandLineParams().ShouldHideSpectatorUI();

        //different item for every text thing so we have a different bounds rect for each
        m_driver_position_layout = new LayoutItem();
        m_driver_name_layout = new LayoutItem();
        m_rival_layout = new LayoutItem();
        m_friend_layout = new LayoutItem();
        m_hot_layout = new LayoutItem();
        m_cold_layout = new LayoutItem();

        m_layout_helper = new LayoutHelper();
        m_mesh_helper = new MeshHelper(m_hat_material, 6);
    }

    private void OnDisable() {
        ResetHat();
    }

    private void OnDestroy() {
        if (RaceCameras.RaceCameraPackage.isInstantiated) {
            RaceCameras.RaceCameraPackage.Instance.CameraObjectChangedEvent -= on_camera_change;
        }
        if (m_camera && m_camera.TryGetComponent<DORNEMEXCamera>(out var dornemex_cam)) {
            dornemex_cam.RemoveCommandBuffer(DORNEMEXPipelineEvent.DuringAlpha, m_cmds);
        }
        m_cmds.Release();
        m_mesh_helper.Dispose();
    }

    void set_hat_alpha(float alpha) {
        m_alpha = alpha;

        var pos_color = m_driver_position_text_color;
        var name_color = m_driver_name_text_color;
        pos_color.a *= alpha;
        name_color.a *= alpha;

        m_driver_position_text.color = pos_color;
        m_driver_name_text.color = name_color;
    }

    static CarData calculate_car_data(int car_idx, bool check_icons) {
        CarData result = new CarData();
        result.car_idx = car_idx;

        if (car_idx < 0) {
            return result;
        }

        //persona
        var gsi = GSProxy.gameState;
        PersonaId persona_id = CarList.GetGlobal()[car_idx].passport.persona_id;
        var persona = gsi.GetGameDataProvider().personaList.GetById(persona_id);
        result.driver_name = persona.lastName;

        //icons
        if (check_icons) {
            var career = gsi.GetCareerProgress();
            if (career != null) {
                result.is_rival = career.IsRival(persona_id);
                result.is_friend = career.IsFriend(persona_id);
            }
            var rsm = BaseSingleton<RaceStoryManager>.Instance;
            result.is_hot = rsm.CarHasEffect(car_idx, RaceStoryEffect.FAST_CAR);
            result.is_cold = rsm.CarHasEffect(car_idx, RaceStoryEffect.SLOW_CAR);
        }

        return result;
    }

    static bool is_valid_screen_point(Vector3 screen_point) {
        return !Single.IsNaN(screen_point.x) && !Single.IsNaN(screen_point.y) && !Single.IsNaN(screen_point.z);
    }

    HatPos calculate_hat_pos(Camera cam, int car_idx) {
        var physics = DORNEMEXPhysXProvider.GetGlobal();
        var car = physics.GetCarPacket(car_idx);

        Vector3 world_point = physics.GetCarTransform(car_idx).position + m_world_space_y_offset * Vector3.up;
        Vector3 screen_point = cam.WorldToScreenPoint(world_point);

        if (!is_valid_screen_point(screen_point)) {
            return HatPos.CreateInvalid();
        }

        float alpha_mult = Mathf.InverseLerp(VISIBLE_DISTANCE_MAX, 5.0f, screen_point.z);
        float distance_alpha = screen_point.z < 0.0f ? 0.0f
                                                     : Mathf.Clamp01(alpha_mult);
        return new HatPos {
            race_pos = car.place,
            distance_alpha = distance_alpha,
            screen_pos = screen_point
        };
    }

    void layout_hat() {
        var pos_size = m_driver_position_text.preferredWidth;
        var height = m_driver_position_text.preferredHeight;
        var name_width = m_driver_name_text.preferredWidth;
        var name_height = m_driver_name_text.preferredHeight;

        m_layout_helper.Reset();
        m_layout_helper.baseline = m_descender_height;
        m_layout_helper.height = m_box_height;

        m_layout_helper.AddItem(m_driver_position_layout, m_position_width);
        m_layout_helper.AddItem(m_driver_name_layout, name_width + 2*m_name_margins);

        if (m_car_data.is_friend) {
            m_layout_helper.Space(m_icon_spacing);
            m_layout_helper.AddItem(m_friend_layout, m_box_height);
        }
        if (m_car_data.is_rival) {
            m_layout_helper.Space(m_icon_spacing);
            m_layout_helper.AddItem(m_rival_layout, m_box_height);
        }

        if (m_car_data.is_hot) {
            m_layout_helper.Space(m_icon_spacing);
            m_layout_helper.AddItem(m_hot_layout, m_box_height);
        }
        if (m_car_data.is_cold) {
            m_layout_helper.Space(m_icon_spacing);
            m_layout_helper.AddItem(m_cold_layout, m_box_height);
        }

        float cx = m_driver_position_layout.bounds.center.x;

        m_layout_helper.Offset(new Vector2(-cx, 0.0f));

        Rect rect;
        rect = m_driver_position_layout.bounds;
        m_driver_position_text_xform.localPosition = rect.center;
        m_driver_name_text_xform.localPosition = m_driver_name_layout.bounds.center;

        //make hat background taller so we dont see it get cut off at the bottom
        rect.yMin = 0.0f;

        m_mesh_helper.Reset();
        m_mesh_helper.AddSprite(m_driver_position_background, rect);
        m_mesh_helper.AddSprite(m_driver_name_background, m_driver_name_layout.bounds);

        if (m_car_data.is_friend) {
            m_mesh_helper.AddSprite(m_friend_sprite, m_friend_layout.bounds);
        }
        if (m_car_data.is_rival) {
            m_mesh_helper.AddSprite(m_rival_sprite, m_rival_layout.bounds);
        }

        if (m_car_data.is_hot) {
            m_mesh_helper.AddSprite(m_hot_sprite, m_hot_layout.bounds);
        }
        if (m_car_data.is_cold) {
            m_mesh_helper.AddSprite(m_cold_sprite, m_cold_layout.bounds);
        }

        m_mesh_helper.Flush();
    }

    void update_hat(int car_idx) {
        m_cmds.Clear();

        //This is the logic for deciding when we update the contents of the hat
        bool needs_layout = false;

        //if we're fading, handle the case where we had a focus car that is no longer focus
        bool fade_out = m_mode == MODE.FADE && car_idx != m_car_data.car_idx;
        float alpha_delta = FADE_ALPHA_PER_SECOND * Time.deltaTime;

        float alpha = m_alpha;
        if (fade_out) {
            m_fading_in = false;
            float alpha_to_remove = Mathf.Min(alpha_delta, alpha);

            alpha -= alpha_to_remove;
            alpha_delta -= alpha_to_remove;

            //handle float imprecision
            if (alpha < Mathf.Epsilon) {
                alpha = 0.0f;
                fade_out = false;
            }
        }

        //update the car idx
        if (car_idx != m_car_data.car_idx && !fade_out) {
            //update when the car index changes
            Settings.CarHatSetting settings = GSProxy.playerState.GetSettingsData().carHats;
            m_car_data = calculate_car_data(car_idx, settings == Settings.CarHatSetting.FULL);
            if (m_car_data.car_idx < 0) {
                set_hat_alpha(0.0f);
                return;
            }
            m_driver_name_text.SetText(m_car_data.driver_name);
            needs_layout = true;

            if (m_mode == MODE.FADE) {
                m_fading_in = true;
            }
        }

        var pos = calculate_hat_pos(m_camera, m_car_data.car_idx);
        if (!pos.IsValid()) {
            set_hat_alpha(0.0f);
            return;
        }

        //update the race position
        if (pos.race_pos != m_prev_race_pos) {
            m_driver_position_text.SetText(VSUtil.FormatOrdinal(pos.race_pos));
            m_prev_race_pos = pos.race_pos;
            needs_layout = true;
        }

       //fade in hat if we're fading
        if (m_fading_in) {
            float target_alpha = pos.distance_alpha;
            float delta_alpha = target_alpha - alpha;
            float alpha_to_add = Mathf.Min(alpha_delta, delta_alpha);

            //go towards target
            alpha += alpha_to_add;

            if (Mathf.Approximately(alpha, target_alpha)) {
                m_fading_in = false;
            }
        } else if (m_mode == MODE.FADE && !fade_out) {
            alpha = pos.distance_alpha;
        } else if (m_mode != MODE.FADE) {
            alpha = 1.0f;
        }

        set_hat_alpha(alpha);

        m_screen_pos.x = pos.screen_pos.x;
        m_screen_pos.y = pos.screen_pos.y;
        m_hat_xform.position = pos.screen_pos;
        if (needs_layout || layout_every_frame()) {
            layout_hat();
        }

        if (pos.screen_pos.z < 0.0f) {
            m_driver_name_text.enabled = false;
            m_driver_position_text.enabled = false;
            return;
        } else {
            m_driver_name_text.enabled = true;
            m_driver_position_text.enabled = true;
        }

        if (m_alpha > 0.0f) {
            float scale_mult = m_canvas.scaleFactor * m_screen_scaler.GetScale();
            float sw = 2.0f / Screen.width;
            float sh = 2.0f / Screen.height;

            var trans = new Matrix4x4();
            trans[0, 0] = scale_mult * sw;
            trans[1, 1] = -scale_mult * sh;
            trans[0, 3] = sw * m_screen_pos.x - 1.0f;
            trans[1, 3] = 1.0f - sh * m_screen_pos.y;
            trans[3, 3] = 1.0f;

            m_mesh_helper.Draw(m_cmds, trans, m_alpha);
        }
    }
}
