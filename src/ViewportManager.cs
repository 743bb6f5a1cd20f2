/*
 * Keeps per-viewport camera state for a race: the camera type and focus car that were requested,
 * and what the physics side last reported. Requests go to the physics DLL through set_camera_type
 * and set_focus_car. Update then reads each viewport's camera flags, focus car and pose from the
 * physics packet, raises the change callbacks, and places the Unity camera. The camera types a
 * player may cycle through are fixed at construction from the player-car count and build flags,
 * with a separate list for replay playback. ForceCamera and UnforceCamera override a viewport's
 * camera for a while, then restore the preferred racing camera or the one in use before forcing.
 */
using System;
using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.CarManager;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using CalmeNo;
using PhysType;
using RaceCameras;
using UnityEngine;
using UnityEngine.Rendering;

public class ViewportManager
{
    List<CameraTypeEnum> m_legal_cameras;
    List<CameraTypeEnum> m_legal_replay_cameras;
    DORNEMEXBlimpCamera m_blimp_cam;
    JumpToCarKeyHandler m_jumpkey;
    Boolean m_is_spectator_mode;

    /// <summary>
    /// requested_* hold the last values sent to the physics DLL, while current_focus_car and
    /// camera_properties hold what the latest physics packet reported.
    /// </summary>
    class Viewport
    {
        public int requested_focus_car;
        public CameraTypeEnum requested_camera_type;
        public CamTypeProperties camera_properties;

        public int current_focus_car;
        public PhysType.LCarStats focus_car_lstats;

		/// <summary>
		/// Only set_camera writes this, and only for a live non-spectator player, so it survives
		/// forcing and replay.
		/// </summary>
		public CameraTypeEnum user_preferred_racing_camera_type;
		public CameraTypeEnum previous_camtype_before_forcing;
		public Boolean is_camera_forced;

        public ChaseCamOrbiter orbiter;
    }

    Viewport[] m_viewports;

    void set_camera_type(int viewport, CameraTypeEnum t)
    {
        // Only stores the request and tells the DLL; camera_properties changes later, when Update
        // sees new flags in a packet.
        m_viewports[viewport].requested_camera_type = t;
        PhysDLL.CameraSetType(t, viewport);
    }

    void set_focus_car(int viewport, int car)
    {
        m_viewports[viewport].requested_focus_car = car;
        PhysDLL.CameraSetFocusCar(car, viewport);
    }

    /// <summary>
    /// In spectator mode, or when the focus car's place lies outside 1..race_car_count, cars are
    /// stepped by index: with 10 cars, car 9 and dir +1 give (9 + 1 + 10) % 10 = 0, and car 0 with
    /// dir -1 gives 9. Otherwise the step is by race position.
    /// </summary>
    void advance_focus_car(int viewport, int dir)
    {
        var race_car_count = CarList.GetGlobal().GetRacingCarCount();
        var cur_focus_place = DORNEMEXPhysXProvider.GetGlobal().GetCarPlace(m_viewports[viewport].current_focus_car);
        if (m_is_spectator_mode || cur_focus_place <= 0 || cur_focus_place > race_car_count)
        {
            var new_focus_car = (m_viewports[viewport].current_focus_car + dir + race_car_count) % race_car_count;
            set_focus_car(viewport, new_focus_car);
            return;
        }

        // With 10 cars, place 10 and dir +1 give 1 + (20 % 10) = 1, and place 1 and dir -1 give 1
        // + (9 % 10) = 10, so positions wrap between first and last.
        var new_focus_place = 1 + ((cur_focus_place + dir + race_car_count - 1) % race_car_count);
        // If no car holds the target place, the focus stays where it was.
        for (int i = 0; i < race_car_count; i++)
        {
            if (DORNEMEXPhysXProvider.GetGlobal().GetCarPlace(i) == new_focus_place)
            {
                set_focus_car(viewport, i);
                return;
            }
        }
    }

    void reset_temporal_image_effects(int viewport)
    {
        MonoLazySingleton<AtTrackEffects>.Instance.ResetTemporalEffects(viewport);
    }

    /// <summary>
    /// These are the types set_camera records as the player's saved preference.
    /// </summary>
    public static bool is_legal_player_preferred_camera(CameraTypeEnum cam_type)
    {
        return cam_type == CameraTypeEnum.CAMERA_HOOD
                || cam_type == CameraTypeEnum.CAMERA_BUMPER
                || cam_type == CameraTypeEnum.CAMERA_NEAR_CHASE
                || cam_type == CameraTypeEnum.CAMERA_REAR_CHASE
                || cam_type == CameraTypeEnum.CAMERA_ALT_HOOD
                || cam_type == CameraTypeEnum.CAMERA_ALT_CHASE;
    }

    /// <summary>
    /// Precedence runs LAN kiosk client, then spectator mode, then the consistent-start policy, and
    /// only then the camera saved for this viewport's player.
    /// </summary>
    static CameraTypeEnum get_initial_camera_type_for_viewport(int vpidx, Boolean is_spectator_mode)
    {
        var pci = PlatformProxy.platformFeatures.GetCommandLineParams();
        if (pci.IsLANKioskClient())
            return CameraTypeEnum.CAMERA_NEAR_CHASE;
        if (is_spectator_mode)
            return CameraTypeEnum.CAMERA_TV;
        if (Policy.ForceConsistentStart())
            return CameraTypeEnum.CAMERA_NEAR_CHASE;

        return GSProxy.playerState.GetCameraForPlayer(vpidx);
    }

    List<CameraTypeEnum> get_legal_cameras(Boolean is_replay)
    {
        if (!is_replay)
            return m_legal_cameras;

        return m_legal_replay_cameras;
    }

    /// <summary>
    /// A type missing from the list falls back to its first entry, which is always
    /// CAMERA_NEAR_CHASE: it is added first and init_camera_lists never removes it.
    /// </summary>
    CameraTypeEnum enforce_legal_camera(CameraTypeEnum e, Boolean is_replay)
    {
        var shit = get_legal_cameras(is_replay);

        var f = shit.FindIndex((CameraTypeEnum t) => { return t == e; });
        if (f == -1)
        {
            e = shit[0];
        }

        return e;
    }

    /// <summary>
    /// Only live, non-spectator requests for one of the preferred types are saved, both here and in
    /// player state; replay and spectator choices switch the camera without touching the
    /// preference. The blimp camera is initialised before the DLL is told to use it.
    /// </summary>
    void set_camera(int viewport, CameraTypeEnum new_cam_type, Boolean is_replay)
    {
        if (!m_is_spectator_mode && !is_replay && is_legal_player_preferred_camera(new_cam_type))
        {
            m_viewports[viewport].user_preferred_racing_camera_type = new_cam_type;
            GSProxy.playerState.SetCameraForPlayer(viewport, new_cam_type);
        }

        if (new_cam_type == CameraTypeEnum.CAMERA_BLIMP)
            m_blimp_cam.Init();

        set_camera_type(viewport, new_cam_type);
    }

    /// <summary>
    /// Steps dir places through the legal list for the current mode, wrapping to the other end past
    /// either edge; a requested type not in the list selects the first entry. It starts from the
    /// requested type, so repeated calls before the next packet still advance.
    /// </summary>
    void next_camera(int viewport, int dir)
    {
        Boolean is_replay = DORNEMEXReplayController.GetGlobal().IsPlaybackMode();

        var legal_cameras = get_legal_cameras(is_replay);
        var engine_c = m_viewports[viewport].requested_camera_type;
        var idx = legal_cameras.FindIndex((CameraTypeEnum t) => { return t == engine_c; });
        if (idx != -1)
        {
            idx += dir;
            if (idx < 0)
                idx = legal_cameras.Count - 1;
            if (idx >= legal_cameras.Count)
                idx = 0;
        }
        else
        {
            idx = 0;
        }

        set_camera(viewport, legal_cameras[idx], is_replay);
    }

    static List<CameraTypeEnum> make_list_containing_all_cameras()
    {
        var cameras = new List<CameraTypeEnum>();
        cameras.Clear();
        cameras.Add(CameraTypeEnum.CAMERA_NEAR_CHASE);
        cameras.Add(CameraTypeEnum.CAMERA_HOOD);
        cameras.Add(CameraTypeEnum.CAMERA_ALT_HOOD);
        cameras.Add(CameraTypeEnum.CAMERA_BUMPER);
        cameras.Add(CameraTypeEnum.CAMERA_REAR_CHASE);
        cameras.Add(CameraTypeEnum.CAMERA_OVERHEAD);
        cameras.Add(CameraTypeEnum.CAMERA_TV);
        cameras.Add(CameraTypeEnum.CAMERA_BLIMP);

        return cameras;
    }

    void init_camera_lists(int player_car_count)
    {
        // More than one player car (one viewport each) counts as multiplayer here, and zero as
        // spectating.
        Boolean is_multiplayer = player_car_count > 1;
        Boolean is_spectator = player_car_count == 0;

        var extended_cameras = Policy.IsDebugBuild()
            || PlatformProxy.platformFeatures.GetCommandLineParams().IsLANKioskLobbyObserver()
            || Policy.IsMarketingBuild()
            || Policy.IsScreenshotBuild();

        var supports_blimp = extended_cameras;

        var supports_internal = !is_multiplayer;
        var supports_external = !is_multiplayer && !is_spectator;
        // Without extended cameras, one player keeps NEAR_CHASE, HOOD, ALT_HOOD and BUMPER. A
        // spectator keeps NEAR_CHASE, HOOD, ALT_HOOD, REAR_CHASE, OVERHEAD and TV. Two or more
        // players keep only NEAR_CHASE, so CanCycleView returns false.
        var supports_distant = is_spectator || extended_cameras;

        m_legal_cameras = make_list_containing_all_cameras();


        if (!supports_external)
        {
            m_legal_cameras.Remove(CameraTypeEnum.CAMERA_IN_CAR);
            m_legal_cameras.Remove(CameraTypeEnum.CAMERA_BUMPER);
        }

        if (!supports_internal)
        {
            m_legal_cameras.Remove(CameraTypeEnum.CAMERA_HOOD);
            m_legal_cameras.Remove(CameraTypeEnum.CAMERA_ALT_HOOD);
        }

        if (!supports_distant)
        {
            m_legal_cameras.Remove(CameraTypeEnum.CAMERA_REAR_CHASE);
            m_legal_cameras.Remove(CameraTypeEnum.CAMERA_OVERHEAD);
            m_legal_cameras.Remove(CameraTypeEnum.CAMERA_TV);
        }

        if (!supports_blimp)
        {
            m_legal_cameras.Remove(CameraTypeEnum.CAMERA_BLIMP);
        }

        // Replay offers every camera whatever the player count; only the blimp depends on the
        // build flags.
        m_legal_replay_cameras = make_list_containing_all_cameras();

        if (!supports_blimp)
        {
            m_legal_replay_cameras.Remove(CameraTypeEnum.CAMERA_BLIMP);
        }
    }

    /// <summary>
    /// Everything here acts on viewport 0 and passes is_replay true, so these keys never change the
    /// saved preference. They also bypass the legal list, which lets them pick types such as
    /// CAMERA_AERIAL that the list never holds.
    /// </summary>
    void handle_kiosk_observer_keys()
    {
        // A digit selects a blimp camera index only when the jump-to-car handler did not consume
        // the event; the key-code switch below runs either way.
        if (!m_jumpkey.NotifyKeyEvent(this))
        {
            var ch = JumpToCarKeyHandler.GetDigitKey();
            if (ch >= 0)
            {
                set_camera(0, CameraTypeEnum.CAMERA_BLIMP, true);
                PhysDLL.CameraSetBlimpCameraIndex(ch, 0);
            }
        }

        switch (Event.current.keyCode)
        {
            // When stepping by position, right bracket moves toward place 1 and left bracket away
            // from it.
            case KeyCode.RightBracket:
                advance_focus_car(0, -1);
                break;
            case KeyCode.LeftBracket:
                advance_focus_car(0, 1);
                break;
            case KeyCode.Q:
                set_camera(0, CameraTypeEnum.CAMERA_TV, true);
                break;
            case KeyCode.W:
                set_camera(0, CameraTypeEnum.CAMERA_AERIAL, true);
                break;
            case KeyCode.E:
                set_camera(0, CameraTypeEnum.CAMERA_OVERHEAD, true);
                break;
            case KeyCode.R:
                set_camera(0, CameraTypeEnum.CAMERA_REAR_CHASE, true);
                break;
            case KeyCode.T:
                set_camera(0, CameraTypeEnum.CAMERA_NEAR_CHASE, true);
                break;
            case KeyCode.Y:
                set_camera(0, CameraTypeEnum.CAMERA_HOOD, true);
                break;
            case KeyCode.F12:
                PhysDLL.CameraToggleBlimpCameraRelativeToCar(0);
                break;
        }
    }

    public ViewportManager(int player_car_count, Boolean is_spectator_mode, Func<int, int> get_default_focus_car)
    {
        m_blimp_cam = new DORNEMEXBlimpCamera();
        m_jumpkey = new JumpToCarKeyHandler();

        m_is_spectator_mode = is_spectator_mode;

        // Has to run before the loop, since enforce_legal_camera reads the lists built here.
        init_camera_lists(player_car_count);

        // Spectating with zero player cars still gets one viewport.
        m_viewports = new Viewport[DORNEMEXMath.iMax(1, player_car_count)];
        for (int i = 0; i < m_viewports.Length; i++)
        {
            var r = new Viewport();

            var cam_type = get_initial_camera_type_for_viewport(i, is_spectator_mode);

            r.requested_focus_car = get_default_focus_car(i);
            r.current_focus_car = r.requested_focus_car;
            // The initial type is checked against the non-replay list, and the result seeds both
            // the saved preference and the restore target.
            r.requested_camera_type = enforce_legal_camera(cam_type, false);
            r.camera_properties = new CamTypeProperties(0);
            r.user_preferred_racing_camera_type = r.requested_camera_type;
            r.previous_camtype_before_forcing = r.requested_camera_type;
            r.is_camera_forced = false;

            r.focus_car_lstats = new PhysType.LCarStats();

            r.orbiter = new ChaseCamOrbiter();

            m_viewports[i] = r;
        }
    }

    public void NotifyKeyEvent(int viewport_idx, int default_focus_car)
    {
        // Keys are handled only with deluxe spectator controls enabled on the command line or in a
        // screenshot build.
        var extended_commands = 
            PlatformProxy.platformFeatures.GetCommandLineParams().ShouldEnableDeluxeSpectatorControls()
            || Policy.IsScreenshotBuild();

        if (extended_commands)
        {
            handle_kiosk_observer_keys();
        }
    }

    public void Update(PhysType.LPhysicsPacket p, Action<int, CamTypeProperties> on_camtype_change, Action<int, int> on_focuscar_change)
    {
        RaceCameraPackage rcp = RaceCameraPackage.Instance;

        // Indexes m_viewports with the packet's viewport index, so the packet must not carry more
        // viewports than the constructor created.
        for (int i = 0; i < p.viewport.Length; i++)
        {
            LViewportInfo vp_info = p.viewport[i];
            Viewport lvp = m_viewports[i];

            // The focus car's stats are refreshed on every call, before the orbiter reads them
            // below.
            PhysDLL.LMPhysicsGetCarStats(lvp.focus_car_lstats, vp_info.focus_car);

            // A change of camera flags raises on_camtype_change with (viewport, properties) and
            // clears that viewport's temporal image effects.
            if (!lvp.camera_properties.IsEqual(vp_info.camera_flags))
            {
                lvp.camera_properties.Set(vp_info.camera_flags);
                on_camtype_change(i, lvp.camera_properties);
                reset_temporal_image_effects(i);
            }

            if (vp_info.focus_car != lvp.current_focus_car)
            {
                lvp.current_focus_car = vp_info.focus_car;
                // on_focuscar_change receives (car, viewport), the reverse order of
                // on_camtype_change.
                on_focuscar_change(lvp.current_focus_car, i);
            }

            if (lvp.camera_properties.ShouldEnableBlimpControls())
                m_blimp_cam.MoveBlimpCamera();

            // A viewport whose camera is overridden in the camera package, or that has no camera,
            // still gets the state updates above but is not positioned.
            if (rcp.IsUsingOverride(i))
                continue;

            var position_camera = rcp.GetCamera(i);

            if (position_camera == null)
                continue;

            var position_cam_trans = position_camera.transform;

            var page = vp_info.camera;

            // The packet gives fov in radians; in the editor, a provider-manager override above 10
            // degrees replaces it.
            position_camera.fieldOfView = DORNEMEXMath.RadToDegree(page.fov);
            if (Policy.IsEditor() && DORNEMEXProviderManager.GetGlobal().OverrideFOV > 10f)
                position_camera.fieldOfView = DORNEMEXProviderManager.GetGlobal().OverrideFOV;

            position_cam_trans.position = DORNEMEXUnityUtils.Convert(page.pos);

            var zlook_rot = Quaternion.identity;
            // Orientation is built from the packet's forward and up vectors. The camera object
            // must carry a Rigidbody, which gets the packet velocity and zero angular velocity.
            zlook_rot.SetLookRotation(DORNEMEXUnityUtils.Convert(page.forward), DORNEMEXUnityUtils.Convert(page.up));
            position_cam_trans.rotation = zlook_rot;

            var rb = position_camera.GetComponent<Rigidbody>();
            rb.velocity = DORNEMEXUnityUtils.Convert(page.v);
            rb.angularVelocity = Vector3.zero;

            // The orbiter adjusts the transform after the packet pose is applied; an instantaneous
            // reset also clears temporal effects, as a camera-type change does.
            if (lvp.orbiter.Update(position_cam_trans, lvp.current_focus_car, lvp.focus_car_lstats, lvp.camera_properties) == ChaseCamOrbiter.ResetType.INSTANTANEOUS)
                reset_temporal_image_effects(i);

            // The slam effect is applied last, on top of the orbited pose.
            if (lvp.camera_properties.UseCameraSlammerEffect())
            {
                rcp.ApplySlamEffectToTransform(i);
            }
        }
    }

    public Boolean CanCycleView()
    {
        var is_replay = DORNEMEXReplayController.GetGlobal().IsPlaybackMode();
        var legal_cams = get_legal_cameras(is_replay);
        // With a single legal camera, cycling would always land on the same type.
        return legal_cams.Count > 1;
    }

    public void SetFocusCar(int viewport, int car_idx)
    {
        set_focus_car(viewport, car_idx);
    }

    public void AdvanceCameraType(int viewport, int delta)
    {
        next_camera(viewport, delta);
    }

	/// <summary>
	/// Uses set_camera_type directly, so restoring does not rewrite the saved preference.
	/// ReturnToPlayerCamera does nothing during replay playback.
	/// </summary>
	public void UnforceCamera(int viewport, DORNEMEXGameMaster.UnforceType t)
	{
		// The forced flag is cleared for any UnforceType; a type matching neither branch changes
		// nothing else.
		var view = m_viewports[viewport];
		view.is_camera_forced = false;

		if (t == DORNEMEXGameMaster.UnforceType.ReturnToPlayerCamera)
		{
            if (!DORNEMEXReplayController.GetGlobal().IsPlaybackMode())
                set_camera_type(viewport, view.user_preferred_racing_camera_type);
        }

        if (t == DORNEMEXGameMaster.UnforceType.ReturnToPreviousCamera)
        {
			set_camera_type(viewport, view.previous_camtype_before_forcing);
        }
	}

    /// <summary>
    /// Saves the pre-force type unless the current request is CAMERA_OVERRIDE, so forcing an
    /// already forced viewport stores the earlier forced type as the one to return to.
    /// set_camera_type is used, so neither the preference nor the legal list is consulted.
    /// </summary>
    public void ForceCamera(int viewport, CameraTypeEnum c)
    {
        var view = m_viewports[viewport];
        view.is_camera_forced = true;

        if (view.requested_camera_type != CameraTypeEnum.CAMERA_OVERRIDE)
            view.previous_camtype_before_forcing = view.requested_camera_type;
        
		set_camera_type(viewport, c);
    }

	public void UnforceAllCameras(DORNEMEXGameMaster.UnforceType t)
	{
        for (int i = 0; i < m_viewports.Length; i++)
            UnforceCamera(i, t);
    }

    public void ForceAllCameras(CameraTypeEnum c)
    {
        for (int i = 0; i < m_viewports.Length; i++)
            ForceCamera(i, c);
    }

    /// <summary>
    /// Outside split mode only one viewport is reported, even when more were created.
    /// </summary>
    public int GetCurrentViewportCount()
    {
        var rcp = RaceCameraPackage.Instance;

        VIEW_MODE fvp = rcp.GetMode();

        if (fvp == VIEW_MODE.SPLIT)
            return m_viewports.Length;

        return 1;
    }

    /// <summary>
    /// Checks every viewport, including any not shown while the view is not split.
    /// </summary>
    public Boolean IsFocusCar(int car_idx)
    {
        for (int i = 0; i < m_viewports.Length; i++)
            if (m_viewports[i].current_focus_car == car_idx)
                return true;
        return false;
    }

    public PhysType.LCarStats GetFocusCarStats(int viewport)
    {
        return m_viewports[viewport].focus_car_lstats;
    }

    public int GetFocusCar(int viewport)
    {
        return m_viewports[viewport].current_focus_car;
    }

    public void AdvanceFocusCar(int viewport, int delta)
    {
        advance_focus_car(viewport, delta);
    }

    public CamTypeProperties GetCameraProperties(int viewport)
    {
        return m_viewports[viewport].camera_properties;
    }

    public int GetMaxViewports()
    {
        return m_viewports.Length;
    }

    public CameraTypeEnum GetUserPreferredCameraType(int viewport)
    {
        return m_viewports[viewport].user_preferred_racing_camera_type;
    }
}
