/*
 * Drives the garage scene's camera rig, its light sets and the objects for each mode (career, car
 * chooser, paint kit and character creator), and takes snapshot photos. Start records the pivot,
 * zoom and attach-point poses, and the attach methods restore them whenever a camera is
 * reparented. Each Switch method first turns every light group off, then enables one set and
 * toggles the blur and the darkening panel. The blacked-out flag stops fades from repeating.
 * TakeSnapshot renders through a temporary camera and sends the image to paint kit or character
 * storage.
 */
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using RaceCameras;
using System.Collections;
using UnityEngine;

public class UIGarageScene : MonoBehaviour
{
    public enum SNAPSHOT_STYLE
    {
        CHARACTER,
        PAINTKIT,
    }

    [SerializeField] private Camera m_main_camera;
    [SerializeField] private Transform m_camera_pivot;
    [SerializeField] private Transform m_camera_zoom;
    [SerializeField] private Transform m_paint_kit_camera_attach_point;
    [SerializeField] private GameObject[] m_garage_parts_to_toggle;
    [SerializeField] private Animator m_camera_animator;
    [SerializeField] private UIBlurSource m_garage_blur_effect;
    [SerializeField] private GameObject m_career_lights;
    [SerializeField] private GameObject m_paintkit_lights;
    [SerializeField] private GameObject[] m_charactercreator_lights;
    [SerializeField] private GameObject m_ryans_camera_darkner_panel;
    [SerializeField] private GameObject[] m_charactercreator_objects;
    [SerializeField] private GameObject[] m_paintkit_objects;

    [SerializeField] private GameObject[] m_paintkit_photobooth_placements;
    [SerializeField] private GameObject m_character_creator_photobooth_placement;
    [SerializeField] private GameObject m_character_creator_camera_placement;
    [SerializeField] private GameObject m_character_creator_rotater_placement;
    [SerializeField] private Animator m_character_creator_camera_animator;
    [SerializeField] private GameObject m_paintkit_snapshot_cam_prefab;
    [SerializeField] private GameObject m_charactercreator_snapshot_cam_prefab;

    private Vector3 m_original_pivot;
    private Vector3 m_original_zoom;

    private Vector3 m_paintkit_camera_attach_original_pos;
    private Vector3 m_paintkit_camera_attach_original_rot;

    private Vector3 m_character_creator_camera_attach_original_pos;
    private Vector3 m_character_creator_camera_attach_original_rot;

    /// <summary>
    /// True after a fade-out finishes. FadeGarageCamera and SwitchToChampionshipAnim clear it when
    /// the Start animation plays again.
    /// </summary>
    private bool m_career_garage_camera_blacked_out;

    /// <summary>
    /// These poses are what the attach methods restore; a call before Start has run would restore
    /// zero vectors instead.
    /// </summary>
    void Start()
    {
        m_original_pivot = m_camera_pivot.localEulerAngles;
        m_original_zoom = m_camera_zoom.localPosition;

        m_paintkit_camera_attach_original_pos = m_paint_kit_camera_attach_point.localPosition;
        m_paintkit_camera_attach_original_rot = m_paint_kit_camera_attach_point.localEulerAngles;

        m_character_creator_camera_attach_original_pos = m_character_creator_camera_placement.transform.localPosition;
        m_character_creator_camera_attach_original_rot = m_character_creator_camera_placement.transform.localEulerAngles;
    }

    public Camera GetMainCamera()
    {
        return m_main_camera;
    }

    public void ToggleGarage(bool show_garage_parts)
    {
        for (int i = 0; i < m_garage_parts_to_toggle.Length; ++i)
        {                        
            m_garage_parts_to_toggle[i].SetActive( show_garage_parts );           
        }

        // Hiding also switches every light group off, but showing turns no lights back on, so a
        // Switch method has to pick the set.
        if(!show_garage_parts)
            turn_off_all_lights();
    }

    private void turn_off_all_lights()
    {
        m_career_lights.SetActive(false);
        m_paintkit_lights.SetActive(false);

        for (int i = 0; i < m_charactercreator_lights.Length; ++i)
        {
            m_charactercreator_lights[i].SetActive(false);
        }
    }

    public void EnableGarageCameraAnimator(bool enable)
    {
        m_camera_animator.enabled = enable;
        // Turning the garage animator on forces the character creator animator off; turning it off
        // leaves the other animator as it was.
        if (enable)
            m_character_creator_camera_animator.enabled = false;
    }

    public IEnumerator FadeGarageCamera(bool fade_out)
    {
        // League change weirdness adding extra dependecy here... to be sure.
        var current_league_chassis_info = LeagueManager.GetCurrentLeagueChassisInfo();
        // Exits without fading unless the animator holds the current league's championship
        // controller, so no fade plays on the car chooser controller.
        if (m_camera_animator.runtimeAnimatorController != current_league_chassis_info.GetMiscData().GetChampionshipAnim())
            yield break;

        var anim_sys = new DORNEMEXAnimationSystem();

        // Fading out waits for the transition to end before marking the camera blacked out, while
        // fading in plays Start without waiting. A request that matches the current state does
        // nothing.
        if (fade_out && !m_career_garage_camera_blacked_out)
        {
            var fade_anim = new DORNEMEXAnimator(m_camera_animator, "ForceFadeOut");
            yield return anim_sys.PlayTransition(fade_anim);
            m_career_garage_camera_blacked_out = true;
        }
        else
        if (!fade_out & m_career_garage_camera_blacked_out)
        {
            var fade_anim = new DORNEMEXAnimator(m_camera_animator, "Start");
            anim_sys.PlayDecoration(fade_anim);
            m_career_garage_camera_blacked_out = false;
        }

        yield return null;
    }

    public void SwitchToCarChooserAnim()
    {
        var current_league_chassis_info = LeagueManager.GetCurrentLeagueChassisInfo();
        turn_off_all_lights();
        m_paintkit_lights.SetActive(true);
        m_garage_blur_effect.enabled = false;
        m_ryans_camera_darkner_panel.SetActive(true);
        m_camera_animator.runtimeAnimatorController = current_league_chassis_info.GetMiscData().GetDriverChooserAnim();
        // Normalized time 0 restarts the new controller's Start state from its first frame.
        m_camera_animator.Play("Start", 0, 0);
    }

    public void SwitchToChampionshipAnim()
    {
        var current_league_chassis_info = LeagueManager.GetCurrentLeagueChassisInfo();
        turn_off_all_lights();
        m_garage_blur_effect.enabled = true;
        m_ryans_camera_darkner_panel.SetActive(true);
        m_camera_animator.runtimeAnimatorController = current_league_chassis_info.GetMiscData().GetChampionshipAnim();
        // Replaying Start undoes any fade, so the flag is reset to match.
        m_career_garage_camera_blacked_out = false;
        m_camera_animator.Play("Start", 0, 0);
    }

    public void SwitchToPaintKitLightingAndEffects()
    {
        turn_off_all_lights();
        m_paintkit_lights.SetActive(true);
        m_ryans_camera_darkner_panel.SetActive(false);
        m_garage_blur_effect.enabled = true;

        // Null entries in these object arrays are skipped.
        for(int i=0; i < m_charactercreator_objects.Length; ++i)
        {
            if (m_charactercreator_objects[i] != null)
                m_charactercreator_objects[i].SetActive(false);
        }
        for (int i = 0; i < m_paintkit_objects.Length; ++i)
        {
            if (m_paintkit_objects[i] != null)
                m_paintkit_objects[i].SetActive(true);
        }
    }

    public void SwitchToCharacterCreatorLightingAndEffects()
    {
        turn_off_all_lights();

        for (int i = 0; i < m_charactercreator_lights.Length; ++i)
        {
            m_charactercreator_lights[i].SetActive(true);
        }
        m_ryans_camera_darkner_panel.SetActive(false);
        m_garage_blur_effect.enabled = true;
        for (int i = 0; i < m_charactercreator_objects.Length; ++i)
        {
            if (m_charactercreator_objects[i] != null)
                m_charactercreator_objects[i].SetActive(true);
        }
        for (int i = 0; i < m_paintkit_objects.Length; ++i)
        {
            if (m_paintkit_objects[i] != null)
                m_paintkit_objects[i].SetActive(false);
        }
    }

    public void PaintKitAttachCamera(Transform camera_trans)
    {
        // With worldPositionStays false the camera keeps its local pose and follows the attach
        // point. The pivot, zoom and attach point are then reset to the poses taken in Start.
        camera_trans.SetParent(m_paint_kit_camera_attach_point, false);
        m_camera_zoom.localPosition = m_original_zoom;
        m_camera_pivot.localEulerAngles = m_original_pivot;
        m_paint_kit_camera_attach_point.localPosition = m_paintkit_camera_attach_original_pos;
        m_paint_kit_camera_attach_point.localEulerAngles = m_paintkit_camera_attach_original_rot;
    }

    public void CharacterCreatorAttachCamera(Transform camera_trans)
    {
        // Turns on the character creator animator, which EnableGarageCameraAnimator(true) turns
        // off again.
        m_character_creator_camera_animator.enabled = true;
        camera_trans.SetParent(m_character_creator_camera_placement.transform, false);        
        m_camera_zoom.localPosition = m_original_zoom;
        m_camera_pivot.localEulerAngles = m_original_pivot;
        m_character_creator_camera_placement.transform.localPosition = m_character_creator_camera_attach_original_pos;
        m_character_creator_camera_placement.transform.localEulerAngles = m_character_creator_camera_attach_original_rot;
    }

    public void CharacterCreatorPhotoBoothAttachCamera(Transform camera_trans)
    {        
        // Parenting without keeping the world position and then zeroing the local pose puts the
        // camera exactly on the placement.
        camera_trans.SetParent(m_character_creator_photobooth_placement.transform, false);
        camera_trans.localPosition = Vector3.zero;
        camera_trans.localEulerAngles = Vector3.zero;
    }

    public void PaintKitPhotoBoothAttachCamera(Transform camera_trans)
    {
        // The int version of Random.Range excludes its upper bound, so any placement can be
        // chosen. The array must hold at least one entry.
        camera_trans.SetParent(m_paintkit_photobooth_placements[Random.Range(0, m_paintkit_photobooth_placements.Length)].transform, false);
        camera_trans.localPosition = Vector3.zero;
        camera_trans.localEulerAngles = Vector3.zero;
    }

    public Vector3 GetWorldRelativeRotation()
    {
        return m_camera_pivot.localEulerAngles;
    }

    public void SetWorldRelativeRotation(Vector3 rotation)
    {
        m_camera_pivot.localEulerAngles = rotation;
    }

    public void SetSeriesSpecificCameraOffset(Vector3 pos)
    {
        m_camera_pivot.localPosition = pos;
    }

    public Vector3 GetZoomPosition()
    {
        return m_camera_zoom.localPosition;
    }

    public void SetZoomPosition(Vector3 zoom_pos)
    {
        // zoom_pos is an offset from the zoom captured in Start: original (0,0,-5) plus (0,0,1)
        // gives (0,0,-4). GetZoomPosition returns the absolute result, so passing its value back
        // in adds the original a second time.
        m_camera_zoom.localPosition = zoom_pos + m_original_zoom;
    }

    public Transform GetZoomTransform()
    {
        return m_camera_zoom;
    }

    public Vector3 GetCameraLocalRotation()
    {
        // All four camera-local accessors act on the paint kit attach point, not on the character
        // creator placement.
        return m_paint_kit_camera_attach_point.localEulerAngles;
    }

    public void SetCameraLocalRotation(Vector3 rotation)
    {
        m_paint_kit_camera_attach_point.localEulerAngles = rotation;
    }

    public Vector3 GetCameraLocalPosition()
    {
        return m_paint_kit_camera_attach_point.localPosition;
    }

    public void SetCameraLocalPosition(Vector3 pos)
    {
        m_paint_kit_camera_attach_point.localPosition = pos;
    }

    public GameObject GetCharacterCreatorCameraPlacement()
    {
        return m_character_creator_camera_placement;
    }

    public GameObject GetCharacterCreatorRotaterPlacement()
    {
        return m_character_creator_rotater_placement;
    }

    public void ResetHistory()
    {
        // Does nothing when the main camera has no DORNEMEXCamera. Initialisation is ensured
        // before the temporal effects are reset.
        if (m_main_camera.TryGetComponent(out DORNEMEXCamera dornemex_camera))
        {
            dornemex_camera.EnsureInitialized();
            dornemex_camera.ResetTemporalEffects();
        }
    }

    public void SetupReflectionCamera(Camera main_cam)
    {
    }

    private Camera instantiate_character_creator_snapshot_cam_prefab()
    {        
        // Each call makes a new camera instance, and TakeSnapshot destroys it when it is done.
        var snapshot_cam = Instantiate(m_charactercreator_snapshot_cam_prefab).GetComponent<Camera>();
        CharacterCreatorPhotoBoothAttachCamera(snapshot_cam.transform);
        return snapshot_cam;
    }

    private Camera instantiate_paintkit_snapshot_cam_prefab()
    {
        var snapshot_cam = Instantiate(m_paintkit_snapshot_cam_prefab).GetComponent<Camera>();
        PaintKitPhotoBoothAttachCamera(snapshot_cam.transform);
        return snapshot_cam;
    }

    private static bool is_in_career()
    {
        return GSProxy.gameState.GetCareerProgress() != null;
    }

    private void cache_snapshot_texture(Texture2D snapshot)
    {
        var career_teamid     = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo();
        var chassis_info      = GSProxy.playerState.GetPaintKitDefinition(career_teamid.chassisInfo.id);
        var league_id         = career_teamid.id;
        var file_path         = SnapshotHelper.GetCareerCarSnapshotPath();

        // Compresses in place, then takes the raw bytes of the compressed texture rather than an
        // encoded image file. These bytes are written asynchronously to persistent storage at the
        // career car snapshot path.
        snapshot.Compress(false);
        var png_data = snapshot.GetRawTextureData();

        //save the raw texture data to storage
        var async_io = new LocalStorageHelper.AsyncIO();
        async_io.Write(file_path, png_data, (bool success) => 
        {
        },
        LocalStorageType.PERSISTENT);
    }

    /// <summary>
    /// Meant to run as a coroutine. It ends by yielding the finished texture, so a caller stepping
    /// through it gets the snapshot as the last Current value.
    /// </summary>
    public IEnumerator TakeSnapshot(SNAPSHOT_STYLE style)
    {
        var cam         = style == SNAPSHOT_STYLE.PAINTKIT ?
                          instantiate_paintkit_snapshot_cam_prefab()    :
                          instantiate_character_creator_snapshot_cam_prefab();

        var snapshot    = SnapshotHelper.CreateSnapshotTexture(SnapshotHelper.TextureUsage.SAVE);
        var rt          = SnapshotHelper.CreateSnapshotRenderTexture(snapshot.width, snapshot.height);

        cam.targetTexture = rt;
        // Waits until the frame has rendered, so the new camera has drawn into rt before its
        // pixels are read.
        yield return new WaitForEndOfFrame();

        // ReadPixels copies from RenderTexture.active, so rt is made active for the copy and
        // cleared afterwards.
        RenderTexture.active = cam.targetTexture;
        snapshot.ReadPixels(new Rect(0, 0, snapshot.width, snapshot.height), 0, 0);
        // Apply uploads the pixels that were read so the texture can be used on the GPU.
        snapshot.Apply();
        RenderTexture.active = null;

        if (style == SNAPSHOT_STYLE.PAINTKIT)
            cache_snapshot_texture(snapshot);
        else
            CareerCharacterState.SetCharacterSnapshot(snapshot); 

        // The camera's target is detached before the render texture is destroyed.
        if (rt.IsCreated())
        {
            cam.targetTexture = null;
            SnapshotHelper.DestroySnapshotRenderTexture(ref rt);
        }

        // Destroying the GameObject removes the temporary camera created at the start.
        Destroy(cam.gameObject);

        yield return snapshot;
    }
}
