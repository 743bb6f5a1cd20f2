/*
 * Keeps the registered devices and two players' PlayerControls, and refreshes each player's state
 * on a fixed-step tick. Which tick drives it depends on the update mode: the MessageRelay fixed
 * update for UI, or the race relayer's early fixed update at a track. Previous states are saved on
 * MessageRelay's late update, so the refresh and the save happen at separate points in each frame.
 * Device removal first breaks every player association, then drops the device from the list. Debug
 * key queries and the keyboard come from the PC platform features when present.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.Globals;
using DORNEMEX.Platform.PC;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;

namespace DORNEMEX.Input
{
public class DORNEMEXInput2 : IInputSystem
{
	List<IMGIInputDevice> m_devices = new List<IMGIInputDevice>();
	/// <summary>
	/// Fixed at two players; every per-player loop and GetPlayerControls index into this array.
	/// </summary>
	PlayerControls[] m_player_controls = new PlayerControls[2];
	bool m_enabled = true;
	InputSystemUpdateModeType m_update_mode;

	/// <summary>
	/// Debug keys work in any non-release build, and in release only for screenshot builds.
	/// </summary>
	static bool allow_debug_keys()
	{
		return !Policy.IsReleaseBuild() || Policy.IsScreenshotBuild();
	}

	public DORNEMEXInput2()
	{
		for (int i = 0; i < m_player_controls.Length; i++) {
			m_player_controls[i] = new PlayerControls(i);
		}

		// This subscription is never removed in the code shown, so the previous-state save runs
		// every late update whatever the mode.
		MessageRelay.Instance.e_OnLateUpdate += store_prev_states;

		IInputSystem isys = this;

		// Sets the starting tick from the app's run mode: UI for the game project, at-track
		// otherwise.
		if (AppManager.AppRunModeIsGameProject()) {
			isys.SetUpdateMode(InputSystemUpdateModeType.UI);
		} else {
			isys.SetUpdateMode(InputSystemUpdateModeType.AT_TRACK);
		}
	}

	void update_states()
	{
		for (int i = 0; i < m_player_controls.Length; i++) {
			if (m_player_controls[i] != null) {
				m_player_controls[i].UpdateState();
			}
		}
	}

	void store_prev_states()
	{
		for (int i = 0; i < m_player_controls.Length; i++) {
			if (m_player_controls[i] != null) {
				m_player_controls[i].StorePrevState();
			}
		}
	}

	// IInputSystem methods
	void IInputSystem.ClearAllDeviceAssociations()
	{
		for (int player_idx = 0; player_idx < m_player_controls.Length; player_idx++) {
			((IPlayerControls)m_player_controls[player_idx]).ClearAssociatedDevices(false);
		}
	}

	void IInputSystem.SetUIEnabled(bool enabled)
	{
		m_enabled = enabled;
	}

	bool IInputSystem.IsUIEnabled()
	{
		return m_enabled;
	}

	void IInputSystem.SetUpdateMode(InputSystemUpdateModeType mode)
	{
		m_update_mode = mode;

		// In at-track mode the MessageRelay handler is dropped only for the game project, since in
		// the track project it was never added.
		if (m_update_mode == InputSystemUpdateModeType.AT_TRACK) {
			if (AppManager.AppRunModeIsGameProject()) {
				MessageRelay.Instance.e_OnFixedUpdate -= update_states;
			}

			// If the race relayer does not exist yet when this runs, nothing drives update_states
			// until the mode is set again.
			if (DORNEMEXRaceMessageRelayer.IsInstantiated) {
				DORNEMEXRaceMessageRelayer.Instance.e_OnEarlyFixedUpdate += update_states;
			}
		} else {
			if (DORNEMEXRaceMessageRelayer.IsInstantiated) {
				DORNEMEXRaceMessageRelayer.Instance.e_OnEarlyFixedUpdate -= update_states;
			}

			// Removing before adding keeps exactly one MessageRelay subscription, however often UI
			// mode is set, because removing a handler that is absent does nothing.
			MessageRelay.Instance.e_OnFixedUpdate -= update_states;
			MessageRelay.Instance.e_OnFixedUpdate += update_states;
		}
	}

	void IInputSystem.RegisterDevice(IMGIInputDevice d)
	{
		m_devices.Add(d);
	}

	/// <summary>
	/// Breaks the device's link with every player that holds it before dropping it from the list.
	/// Other devices keep their positions.
	/// </summary>
	void deregister_device(IMGIInputDevice d)
	{
		for (int i = 0; i < m_player_controls.Length; i++) {
			if (((IPlayerControls)m_player_controls[i]).HasAssociatedDevice(d)) {
				m_player_controls[i].DeassociateDevice(d);
			}
		}

		m_devices.Remove(d);
	}

	void IInputSystem.DeregisterDevice(IMGIInputDevice d)
	{
		deregister_device(d);
	}

	void IInputSystem.DeregisterAllDevices()
	{
		((IInputSystem)this).ClearAllDeviceAssociations();

		// Walks backwards because each call removes an entry. With three devices it removes index
		// 2, then 1, then 0, and no index slides under the loop.
		for (int i = m_devices.Count-1; i >= 0; i--) {
			deregister_device(m_devices[i]);
		}
	}

	bool IInputSystem.AnyPlayerOwnsDevice(IMGIInputDevice d)
	{
		for (int i = 0; i < m_player_controls.Length; i++) {
			if (((IPlayerControls)m_player_controls[i]).HasAssociatedDevice(d)) {
				return true;
			}
		}

		return false;
	}

	void IInputSystem.ClearDeviceAssociations(IMGIInputDevice d)
	{
		for (int i = 0; i < m_player_controls.Length; i++) {
			if (((IPlayerControls)m_player_controls[i]).HasAssociatedDevice(d)) {
				m_player_controls[i].DeassociateDevice(d);
			}
		}
	}

	IList<IMGIInputDevice> IInputSystem.GetRegisteredDevices()
	{
		// The read-only wrapper is a view over the live list, so devices registered or removed
		// later show through it.
		return m_devices.AsReadOnly();
	}

	/// <summary>
	/// Counts only devices that report themselves primary. Each button masher reports true, so
	/// maskers add to this count.
	/// </summary>
	int IInputSystem.GetNumberPrimaryDevicesRegistered()
	{
		int count = 0;

		for (int i = 0; i < m_devices.Count; i++) {
			if (m_devices[i].IsPrimaryDevice()) {
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Polls devices in registration order and returns the first one reporting the button, or null
	/// if none does. Polling calls GetState, which for a button masher also advances its press
	/// countdown.
	/// </summary>
	IMGIInputDevice IInputSystem.FindDevicePressingButton(ControllerDigitalControlType b)
	{
		VirtualControllerState vcs = new VirtualControllerState();

		for (int i = 0; i < m_devices.Count; i++) {
			m_devices[i].GetState(ref vcs);

			if (vcs.GetButton(b)) {
				return m_devices[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Valid indices are 0 and 1; any other index throws.
	/// </summary>
	IPlayerControls IInputSystem.GetPlayerControls(int player_idx)
	{
		return m_player_controls[player_idx];
	}

	/// <summary>
	/// Fixed labels for known controls. Any control without a case falls back to its enum name.
	/// </summary>
	string IInputSystem.GetDigitalControlName(ControllerDigitalControlType c)
	{
		switch (c) {
			case ControllerDigitalControlType.UI_ACCEPT:
				return "Accept (A)";
			
			case ControllerDigitalControlType.UI_CANCEL:
				return "Cancel (B)";

			case ControllerDigitalControlType.UI_ALT1:
				return "Alt 1 (X)";
			
			case ControllerDigitalControlType.UI_ALT2:
				return "Alt 2 (Y)";

			case ControllerDigitalControlType.UI_START:
				return "Start";
			
			case ControllerDigitalControlType.UI_NEXT_PAGE:
				return "Next Page (RB)";
			
			case ControllerDigitalControlType.UI_PREV_PAGE:
				return "Prev Page (LB)";
			
			case ControllerDigitalControlType.DPAD_UP:
				return "Up";

			case ControllerDigitalControlType.DPAD_DOWN:
				return "Down";

			case ControllerDigitalControlType.DPAD_LEFT:
				return "Left";

			case ControllerDigitalControlType.DPAD_RIGHT:
				return "Right";

			case ControllerDigitalControlType.DIG_STEER_LEFT:
				return "Digital Steer Left";

			case ControllerDigitalControlType.DIG_STEER_RIGHT:
				return "Digital Steer Right";

			case ControllerDigitalControlType.DIG_THROTTLE:
				return "Digital Throttle";

			case ControllerDigitalControlType.DIG_BRAKE:
				return "Digital Brake";

			case ControllerDigitalControlType.DIG_CLUTCH:
				return "Digital Clutch";

			case ControllerDigitalControlType.DIG_LOOK_LEFT:
				return "Digital Look Left";

			case ControllerDigitalControlType.DIG_LOOK_RIGHT:
				return "Digital Look Right";

			case ControllerDigitalControlType.DIG_LOOK_FWD:
				return "Digital Look Forward";

			case ControllerDigitalControlType.DIG_LOOK_BACK:
				return "Digital Look Back";

			case ControllerDigitalControlType.SHIFT_UP:
				return "Shift Up";

			case ControllerDigitalControlType.SHIFT_DOWN:
				return "Shift Down";

			case ControllerDigitalControlType.SHIFT_R:
				return "Shift R";

			case ControllerDigitalControlType.SHIFT_1:
				return "Shift 1";

			case ControllerDigitalControlType.SHIFT_2:
				return "Shift 2";

			case ControllerDigitalControlType.SHIFT_3:
				return "Shift 3";

			case ControllerDigitalControlType.SHIFT_4:
				return "Shift 4";

			case ControllerDigitalControlType.TOGGLE_MIRROR:
				return "Toggle Mirror";

			case ControllerDigitalControlType.CHANGE_VIEW:
				return "Change View";

			case ControllerDigitalControlType.RACE_INFO:
				return "Race Info";

			case ControllerDigitalControlType.CAR_INFO:
				return "Car Info";

			case ControllerDigitalControlType.PAUSE:
				return "Pause";

			case ControllerDigitalControlType.DIG_REPLAY_SHUTTLE_LEFT:
				return "Digital Shuttle Back";

			case ControllerDigitalControlType.DIG_REPLAY_SHUTTLE_RIGHT:
				return "Digital Shuttle Fwd";

			case ControllerDigitalControlType.REPLAY_PAUSE:
				return "Pause/Play";

			case ControllerDigitalControlType.REPLAY_FF:
				return "Skip to End";

			case ControllerDigitalControlType.REPLAY_REW:
				return "Skip to Start";

			case ControllerDigitalControlType.REPLAY_CHANGE_VIEW:
				return "Change Camera";

			case ControllerDigitalControlType.REPLAY_TOGGLE_MUSIC:
				return "Toggle Music";

			case ControllerDigitalControlType.REPLAY_TOGGLE_OVERLAYS:
				return "Toggle Overlays";

			case ControllerDigitalControlType.HELP:
				return "Reset Car";

			case ControllerDigitalControlType.DIG_PITCH_BACK:
				return "Digital Pitch Back";

			case ControllerDigitalControlType.DIG_PITCH_FWD:
				return "Digital Pitch Forward";

			case ControllerDigitalControlType.EMERGENCY_BRAKE:
				return "Emergency Brake";

			default:
				return c.ToString();
		}
	}

	string IInputSystem.GetAnalogControlName(ControllerAnalogControlType c)
	{
		switch (c) {
			case ControllerAnalogControlType.UI_UPDOWN:
				return "Analog Up/Down";

			case ControllerAnalogControlType.UI_LEFTRIGHT:
				return "Analog Left/Right";

			case ControllerAnalogControlType.UI_SCROLL:
				return "Scroll Text (L Stick)";

			case ControllerAnalogControlType.STEERING:
				return "Steering";

			case ControllerAnalogControlType.R_TRIGGER:
				return "Throttle";

			case ControllerAnalogControlType.L_TRIGGER:
				return "Brake";

			case ControllerAnalogControlType.CLUTCH_PEDAL:
				return "Clutch";

			case ControllerAnalogControlType.LOOK_LEFT_RIGHT:
				return "Look Left/Right";

			case ControllerAnalogControlType.LOOK_FWD_BACK:
				return "Look Fwd/Back";

			case ControllerAnalogControlType.REPLAY_SHUTTLE:
				return "Shuttle";

			case ControllerAnalogControlType.UI_ROTATE_LEFT_RIGHT:
				return "Rotate Left/Right";

			case ControllerAnalogControlType.UI_ZOOM_IN_OUT:
				return "Zoom In/Out";

			case ControllerAnalogControlType.PITCH_FWD:
				return "Pitch Forward";

			case ControllerAnalogControlType.PITCH_BACK:
				return "Pitch Back";

			case ControllerAnalogControlType.PITCH_FWD_BACK:
				return "Pitch Forward/Back";

			default:
				return c.ToString();
		}
	}

	string IInputSystem.GetGameControlNameForControllerControlType(int player_idx, int gamepad_map_idx, ControllerDigitalControlType ct)
	{
		return m_player_controls[player_idx].GetGameControlNameAccordingToMap(gamepad_map_idx, ct);
	}

	IMGIKeyboard IInputSystem.GetKeyboard()
	{
		return get_keyboard();
	}

	/// <summary>
	/// The &amp;&amp; short-circuits, so the keyboard is not even looked up when debug keys are
	/// disallowed. The same holds for Debug_GetKeyHit below.
	/// </summary>
	bool IInputSystem.Debug_GetKeyDown(DORNEMEXKeyCode key)
	{
		return allow_debug_keys() && get_keyboard().GetKeyDown(key);
	}

	bool IInputSystem.Debug_GetKeyHit(DORNEMEXKeyCode key)
	{
		return allow_debug_keys() && get_keyboard().GetKeyHit(key);
	}

	/// <summary>
	/// Uses the PC controller manager's keyboard when both the PC features and the manager exist.
	/// Otherwise it returns the NullDORNEMEXKeyboard singleton, whose keys never read as down or
	/// hit.
	/// </summary>
	IMGIKeyboard get_keyboard()
	{
		var pc_features = PlatformProxy.platformFeatures as IPCPlatformFeatures;

		if(pc_features != null) {
			var pc_controller_manager = pc_features.GetPCControllerManager();
			if(pc_controller_manager != null) {
				return pc_controller_manager.GetKeyboard();
			}
		}

		return LazySingleton<NullDORNEMEXKeyboard>.Instance;
	}
}
}
