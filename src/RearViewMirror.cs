using System.Collections;
using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using Overlay;
using RaceCameras;
using UnityEngine;

/// <summary>
/// Renders a rear-facing camera into an on-screen frame, for viewport 0 only. The last instance to
/// wake is reachable through TryGlobal.
/// </summary>
public class RearViewMirror : VisualComponent
{
    private static RearViewMirror g_global = null;

    private const int VIEWPORT_IDX = 0;
    private Vector3[] m_frame_corners = new Vector3[4];

    // the name of the layer toggled off while rendering the
    // rear view mirror and enabled when done
    private const string LAYER_NAME = "ExcludeFromRearViewMirror";

    [SerializeField]
    private GameObject mirror_frame;

    // this is the render camera
    [SerializeField]
    private Camera rear_view_mirror_prefab;

    // this is the instantiated render camera
    private Camera m_rear_cam_obj;

    // mirrors the postfx settings on the default cam, to recreate them on the
    // rear cam, whenever the user switches away and back to this camera type
    private PostFXSettings m_rear_cam_postfx;

    /// <summary>
    /// These arrays are index-matched. Each layer saved in on_pre_render is restored to the same
    /// object in on_post_render.
    /// </summary>
    private GameObject[] m_car_graphics;
    private int[] m_car_graphics_layers;

    // layer to disable gfx on
    private int m_no_rvm_layer;

    // frame rect
    private RectTransform m_frame_xform;

    // rendering the rear camera is expensive, we should
    // just turn it off when not using it
    private bool m_mirror_is_permitted;

    // user wants it to be rendered
    private bool m_user_wants_mirror;

    private static PerPlayerSettings get_player_settings(int player_idx) {
        return GSProxy.playerState.GetPerPlayerSettingsData(player_idx);
    }

    // return the per player settings that belongs to this vp
    private static PerPlayerSettings get_settings_for_vp(int vp) {
        return get_player_settings(OverlayHelper.GetDefaultPlayerForViewport(vp));
    }

    // finds all mesh components under the car graphics object
    // and puts their game objects in the list, these are the
    // bits of the car that we disable while rendering the
    // rear view mirror
    private static GameObject[] get_car_graphics(int car_idx) {
        var phys_xform = DORNEMEXPhysXProvider.GetGlobal();
        // Inactive children are included, so hidden parts are also moved off the mirror's layer.
        var meshes = phys_xform.GetCarGameObject(car_idx).GetComponentsInChildren<MeshRenderer>(true);
        var graphics = new List<GameObject>();

        for (int i = 0; i < meshes.Length; ++i) {
            var meshObj = meshes[i].gameObject;
            // Each object is listed once, so its layer is saved and restored exactly once.
            if (!graphics.Contains(meshObj)) {
                graphics.Add(meshObj);
            }
        }

        return graphics.ToArray();
    }

    public override IEnumerator StartTransition(Vis v, TransitionType tt) {
        // An inactive mirror ignores transitions and keeps its permitted flag.
        if (!gameObject.activeSelf) {
            yield break;
        }

        m_mirror_is_permitted = (v == Vis.On);
        update_vis();

        yield break;
    }

    public static RearViewMirror TryGlobal() {
        return g_global;
    }

    public Camera GetCamera() {
        return m_rear_cam_obj;
    }


    // called before start of the first frame to initialize
    // globals, which are used later on
    private void Awake() {
        g_global = this;
    }

    // called to initialize the RVM after everything else is done
    private void Start() {
        // cache vars for things that can't change
        int car_idx = DORNEMEXGameMaster.GetGlobal().GetFocusCar(VIEWPORT_IDX);
        m_car_graphics = get_car_graphics(car_idx);
        m_car_graphics_layers = new int[m_car_graphics.Length];

        m_rear_cam_obj = Instantiate(rear_view_mirror_prefab);
        // Without an DORNEMEXCamera there are no render callbacks and m_rear_cam_postfx stays null, so
        // cb_camera_obj_changed does nothing.
        if (m_rear_cam_obj.TryGetComponent<DORNEMEXCamera>(out var cam)) {
          cam.EnsureInitialized();
          m_rear_cam_postfx = cam.GetPostFXSettings();
          cam.AddCallback(DORNEMEXCameraEvent.PRE_RENDER, on_pre_render);
          cam.AddCallback(DORNEMEXCameraEvent.POST_RENDER, on_post_render);
        }
        // NameToLayer returns -1 when no layer of that name exists.
        m_no_rvm_layer = LayerMask.NameToLayer(LAYER_NAME);

        // make the camera a ponytail to the car
        m_rear_cam_obj.gameObject.transform.SetParent(DORNEMEXPhysXProvider.GetGlobal().GetCarGameObject(car_idx).transform);

        // configure the per-chassis parameters for the RVM rendering
        var chassis_info = LeagueManager.GetCurrentLeagueChassisInfo();
        chassis_info.chassis.ApplyRearViewMirrorCameraProperties(m_rear_cam_obj);

        // initially disable the frame
        mirror_frame.SetActive(false);

        // grab the transform
        m_frame_xform = mirror_frame.GetComponent<RectTransform>();

        // grab user preference
        var settings = get_settings_for_vp(VIEWPORT_IDX);
        m_user_wants_mirror = settings.mirrorEnabled;

        // setup initial vis state
        var cam_cache = RaceCameraPackage.Instance.GetCamera(VIEWPORT_IDX);
        // This is called once by hand, before subscribing, to copy the postfx from the current
        // camera, since the event only fires on a later change.
        cb_camera_obj_changed(VIEWPORT_IDX, null, cam_cache);
        DORNEMEXGameMaster.GetGlobal().CameraChangedEvent += cb_camera_changed;
        RaceCameraPackage.Instance.CameraObjectChangedEvent += cb_camera_obj_changed;
        update_vis();
    }

    private void update_vis()
    {
        // The mirror is hidden whenever the cockpit of the focus car is visible.
        bool show_overlay = !DORNEMEXGameMaster.GetGlobal().GetCameraProperties(VIEWPORT_IDX).IsFocusCarCockpitVisible();

        // show it iff the mirror is permitted and the user requested it
        bool is_visible = m_user_wants_mirror && m_mirror_is_permitted && show_overlay;

        // Disabling the camera stops its rendering, not just the frame.
        m_rear_cam_obj.enabled = is_visible;

        mirror_frame.SetActive(is_visible);
    }

    public void ToggleMirror()
    {
        // When inactive, the stored preference is left unchanged. Otherwise the toggled value is
        // written back to the player settings.
        if (!gameObject.activeSelf) {
            return;
        }

        // toggle request value
        m_user_wants_mirror = !m_user_wants_mirror;

        // save it for later
        var settings = get_settings_for_vp(VIEWPORT_IDX);
        settings.mirrorEnabled = m_user_wants_mirror;

        // apply it
        update_vis();
    }

    /// request the mirror vis to a new value, this request can be
    /// denied (e.g. if camera won't permit it right now)
    public void RequestMirror(bool vis)
    {
        if (!gameObject.activeSelf) {
            return;
        }

        // Unlike ToggleMirror, this is not saved to the player settings.
        m_user_wants_mirror = vis;

        update_vis();
    }

    private void OnDestroy()
    {
        if (m_rear_cam_obj != null) {
            if (m_rear_cam_obj.TryGetComponent<DORNEMEXCamera>(out var cam)) {
                // The callbacks are removed so the camera no longer calls into this destroyed
                // component.
                cam.RemoveCallback(DORNEMEXCameraEvent.PRE_RENDER, on_pre_render);
                cam.RemoveCallback(DORNEMEXCameraEvent.POST_RENDER, on_post_render);
            }
            if (m_rear_cam_obj.targetTexture != null) {
                m_rear_cam_obj.targetTexture.Release();
            }
        }

        var game_master = DORNEMEXGameMaster.TryGlobal();
        if (game_master != null) {
            game_master.CameraChangedEvent -= cb_camera_changed;
        }
        if (RaceCameraPackage.isInstantiated) {
            RaceCameraPackage.Instance.CameraObjectChangedEvent -= cb_camera_obj_changed;
        }

        g_global = null;
    }

    private void on_pre_render(Camera c, DORNEMEXCamera dornemex_c) {
        // The viewport rect comes from the frame's world corners, corner 0 being bottom-left and
        // corner 2 top-right, read as screen pixels. Example: a frame from (640,900) to
        // (1280,1080) on 1920x1080 gives (0.333, 0.833, 0.333, 0.167).
        m_frame_xform.GetWorldCorners(m_frame_corners);
        var min = m_frame_corners[0];
        var max = m_frame_corners[2];
        float width = max.x - min.x;
        float height = max.y - min.y;
        float screen_width = Screen.width;
        float screen_height = Screen.height;
        var rect = new Rect(min.x / screen_width,
                            min.y / screen_height,
                            width / screen_width,
                            height / screen_height);
        c.rect = rect;

        // Car meshes are moved onto the LAYER_NAME layer only while this camera renders, and
        // on_post_render puts them back.
        for (int i = 0; i < m_car_graphics.Length; ++i) {
            var graphic = m_car_graphics[i];
            if (graphic == null) continue;

            m_car_graphics_layers[i] = graphic.layer;
            graphic.layer = m_no_rvm_layer;
        }
    }

    private void on_post_render(Camera c, DORNEMEXCamera dornemex_c) {
        for (int i = 0; i < m_car_graphics.Length; ++i) {
            var graphic = m_car_graphics[i];
            if (graphic == null) continue;

            graphic.layer = m_car_graphics_layers[i];
        }
    }

    private void cb_camera_changed(int viewport_idx, CamTypeProperties props) {
        if (viewport_idx != VIEWPORT_IDX) return;

        update_vis();
    }

    // resyncs the postfx settings between certain camera objects
    // (this triggers a lot, so we only do it rarely)
    private void cb_camera_obj_changed(int viewport, Camera old_cam, Camera new_cam) {
        // This is null until Start has found an DORNEMEXCamera.
        if (m_rear_cam_postfx == null) {
            return;        // we haven't initialized yet
        }

        if ((new_cam != null) && new_cam.TryGetComponent<DORNEMEXCamera>(out var cam)) {
            cam.EnsureInitialized();
            var prefx = cam.GetPostFXSettings();
            // Only fog, color grading and lutify are copied, and the other rear-camera postfx stay
            // as they are.
            m_rear_cam_postfx.fog = prefx.fog;
            m_rear_cam_postfx.colorGrading = prefx.colorGrading;
            m_rear_cam_postfx.lutify = prefx.lutify;
        }
    }
}
