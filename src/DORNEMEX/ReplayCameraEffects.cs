/*
 * Drives a replay depth-of-field effect on the camera of viewport 0. Startup builds one
 * DepthOfFieldSettings object, subscribes to replay mode changes and enables at once. enable and
 * disable swap that object into or out of the camera's DORNEMEXCamera post-processing and hook
 * late update and camera changes; the m_enabled guard makes repeated calls do nothing. Each late
 * update refocuses on the followed car, and a camera change turns the effect on only for TV
 * cameras.
 */
using UnityEngine;

namespace DORNEMEX
{

public class ReplayCameraEffects
{
	public static ReplayCameraEffects GetGlobal()
	{
		if (g_global == null) {
			g_global = new ReplayCameraEffects();
		}
		return g_global;
	}

	public void Startup()
	{
		// When the setting is off, m_dof stays null and nothing is subscribed, so Shutdown only
		// removes a handler that was never added and disable returns at its m_enabled guard.
		if (GameState.GSProxy.playerState.GetSettingsData().replayDepthOfFieldEnabled == 0)
			return;

		m_dof = new DepthOfFieldSettings();
		// Starts disabled; cb_cam_change_event turns it on once a TV camera is active on this
		// viewport.
		m_dof.enabled = false;
		m_dof.focusDistance = DOF_UNFOCUSED_DISTANCE;
		m_dof.aperture = DOF_UNFOCUSED_APERTURE;
		m_dof.focalLength = DOF_UNFOCUSED_FOCAL_LENGTH;

		DORNEMEXReplayController.GetGlobal().StatusListener += cb_replay_status;

		enable();
	}

	public void Shutdown()
	{
		shutdown();
	}

	private void cb_replay_status(DORNEMEXReplayController.Mode mode)
	{
		if (mode == DORNEMEXReplayController.Mode.Playback) {
			enable();
		} else {
			disable();
		}
	}

	private void cb_cam_change_event(int viewport, CamTypeProperties props)
	{
		if (viewport != VIEWPORT_IDX)
			return;

		if (m_dof != null) {
			// A different camera may now serve this viewport; set_camera returns early when it is
			// the same one.
			set_camera(get_camera());
			m_dof.enabled = props.IsTVCamera();
		}
	}

	private void cb_update_camera_state()
	{
		if (m_dof == null)
			return;

		var mm = DORNEMEXGameMaster.GetGlobal();

		if (mm.GetCameraProperties(VIEWPORT_IDX).IsCamFocusedOnCar()) {
			var px = DORNEMEXPhysXProvider.GetGlobal();
			int car = mm.GetFocusCar(VIEWPORT_IDX);
			var car_x = px.GetCarTransform(car);

			// Focus sits at the camera-to-car distance: a camera at (0,0,0) and a car at (3,4,0)
			// give a focus distance of 5.
			m_dof.focusDistance = (m_camera_xform.position - car_x.position).magnitude;
			m_dof.aperture = DOF_FOCUSED_APERTURE;
			m_dof.focalLength = DOF_FOCUSED_FOCAL_LENGTH;
		} else {
			m_dof.focusDistance = DOF_UNFOCUSED_DISTANCE;
			m_dof.aperture = DOF_UNFOCUSED_APERTURE;
			m_dof.focalLength = DOF_UNFOCUSED_FOCAL_LENGTH;
		}
	}

	private void shutdown()
	{
		DORNEMEXReplayController.GetGlobal().StatusListener -= cb_replay_status;

		disable();
		m_dof = null;
	}

	private void enable()
	{
		if (m_enabled)
			return;

		set_camera(get_camera());
		TrackSupport.DORNEMEXRaceMessageRelayer.Instance.e_OnLateUpdate += cb_update_camera_state;
		DORNEMEXGameMaster.TryGlobal().CameraChangedEvent += cb_cam_change_event;
		m_enabled = true;
	}

	private void disable()
	{
		if (!m_enabled)
			return;

		// Passing null gives the current DORNEMEXCamera its saved depth-of-field back and forgets
		// both camera references.
		set_camera(null);
		TrackSupport.DORNEMEXRaceMessageRelayer.Instance.e_OnLateUpdate -= cb_update_camera_state;
		DORNEMEXGameMaster.TryGlobal().CameraChangedEvent -= cb_cam_change_event;
		m_enabled = false;
	}

	private void set_camera(Camera cam)
	{
		// With the same camera the settings are already installed, and going on would overwrite
		// m_old_dof with m_dof itself.
		if (cam == m_camera)
			return;

		if (m_dornemex_camera != null) {
			// Give the previous camera its saved depth-of-field back before m_dornemex_camera is
			// reassigned below.
			m_dornemex_camera.GetPostFXSettings().depthOfField = m_old_dof;
		}

		m_camera = cam;

		if (m_camera != null) {
			m_camera_xform = m_camera.transform;
			// A camera without a DORNEMEXCamera leaves m_dornemex_camera null, so nothing is
			// installed and nothing is restored later.
			if (m_camera.TryGetComponent<DORNEMEXCamera>(out m_dornemex_camera)) {
				m_dornemex_camera.EnsureInitialized();
				var fx_settings = m_dornemex_camera.GetPostFXSettings();
				// Kept so the next set_camera call, including set_camera(null) from disable, can
				// put it back.
				m_old_dof = fx_settings.depthOfField;
				fx_settings.depthOfField = m_dof;
			}
		} else {
			m_camera_xform = null;
			m_dornemex_camera = null;
		}
	}

	private Camera get_camera()
	{
		return RaceCameras.RaceCameraPackage.Instance.GetCamera(VIEWPORT_IDX);
	}

	private const int VIEWPORT_IDX = 0;
	private const float DOF_UNFOCUSED_DISTANCE = 30.0f;
	private const float DOF_UNFOCUSED_APERTURE = 6.0f;
	private const float DOF_UNFOCUSED_FOCAL_LENGTH = 165.0f;
	private const float DOF_FOCUSED_APERTURE = 6.0f;
	private const float DOF_FOCUSED_FOCAL_LENGTH = 275.0f;

	private static ReplayCameraEffects g_global;

	private Camera m_camera;
	private Transform m_camera_xform;
	private DORNEMEXCamera m_dornemex_camera;
	private DepthOfFieldSettings m_old_dof;
	private DepthOfFieldSettings m_dof;
	private bool m_enabled;
}

}
