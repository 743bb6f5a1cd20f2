using System;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX;
using UnityEngine;

namespace DORNEMEX.Input
{
	/// <summary>
	/// LENGTH is the count of buttons and must stay last; the combined D-pad axes are counted as
	/// buttons.
	/// </summary>
	public enum CONTROLLER_BUTTONS
	{
		ACCEPT,
		CANCEL,
		ALT1,
		ALT2,
		START,
		D_PAD_DOWN,
		D_PAD_LEFT,
		D_PAD_RIGHT,
		D_PAD_UP,
		R_SHOULDER,
		L_SHOULDER,
		R_STICK,
		L_STICK,
		D_PAD_UP_DOWN,
		D_PAD_RIGHT_LEFT,
		SELECT,
		LENGTH
	}

	/// <summary>
	/// Bits can be combined. UNFILTERED is the sign bit (1 &lt;&lt; 31), so a value holding it is
	/// negative as an int.
	/// </summary>
	[Flags]
	public enum DeviceCaps
	{
		NONE			= 0x00,
		RUMBLE			= 0x01,
		FORCE_FEEDBACK	= 0x02,
		RPM_LEDS		= 0x04,
		NUMERIC_LED		= 0x08,
		PEDAL_RUMBLE	= 0x10,
		FLAG_COLOR		= 0x20,
        CENTER_SPRING   = 0x40,
		UNFILTERED = (1 << 31),
	}

	/// <summary>
	/// MAX is the count, used to size per-control arrays; keep new controls above it.
	/// </summary>
	public enum GameAnalogControlType
	{
		STEER			= 0,
		STEER_LEFT		= 1,
		STEER_RIGHT		= 2,
		THROTTLE		= 3,
		BRAKE			= 4,
		CLUTCH			= 5,
		LOOK			= 6,
		LOOK_LEFT		= 7,
		LOOK_RIGHT		= 8,
		LOOK_FWD_BACK	= 9,
		BLIMP_R_TRIGGER	= 10,
		BLIMP_L_STICK_X	= 11,
		BLIMP_L_STICK_Y	= 12,
		BLIMP_R_STICK_X	= 13,
		BLIMP_R_STICK_Y = 14,
		REPLAY_SHUTTLE	= 15,
		UI_ROTATE_LEFT_RIGHT = 16,
		UI_ZOOM_IN_OUT	= 17,
		BLIMP_L_TRIGGER = 18,
		PITCH_FWD_BACK  = 19,
		MAX
	}

	/// <summary>
	/// Values from DISCRETE_SEMANTIC_CONTROLS_START (UI_LEFTRIGHT, 7) up to but not including END
	/// (PITCH_BACK + 1, 23) come from the xml mapping. The values after LOOK_FWD_BACK run on
	/// implicitly, so adding an entry in the middle shifts every later value.
	/// </summary>
	public enum ControllerAnalogControlType
	{
		L_STICK_X		= 0,
		L_STICK_Y		= 1,
		R_STICK_X		= 2,
		R_STICK_Y		= 3,
		L_TRIGGER		= 4,
		R_TRIGGER		= 5,
		CLUTCH_PEDAL	= 6,

		// semantics from start 1.0
		// 360: DPAD L/R
		UI_LEFTRIGHT	= 7,		
		// 360: DPAD U/D
		UI_UPDOWN		= 8,
		// 360: Right joystick Y
		UI_SCROLL		= 9,
		// Steering wheel input (different than the old UI_LEFTRIGHT, which mapped
		// both keyboard and controller.)
		STEERING		= 10,
		LOOK_LEFT_RIGHT	= 11,
		REPLAY_SHUTTLE	= 12,
		BLIMP_L_STICK_X = 13,
		BLIMP_L_STICK_Y = 14,
		BLIMP_R_STICK_X = 15,
		BLIMP_R_STICK_Y = 16,
		LOOK_FWD_BACK = 17,
		UI_ROTATE_LEFT_RIGHT,
		UI_ZOOM_IN_OUT,

		/// <summary>
		/// Implicit value 20. PITCH_FWD and PITCH_BACK are 21 and 22, so MAX is 23, the same as
		/// DISCRETE_SEMANTIC_CONTROLS_END.
		/// </summary>
		PITCH_FWD_BACK,

        PITCH_FWD,
        PITCH_BACK,

		/// <summary>
		/// INVALID is MAX + 1, so it falls outside every array sized by MAX.
		/// </summary>
		MAX,
		INVALID,

		DISCRETE_SEMANTIC_CONTROLS_START = UI_LEFTRIGHT,	// UI_LeftRight, and the following are semantic controls from xml
		DISCRETE_SEMANTIC_CONTROLS_END = PITCH_BACK + 1
	}

	/// <summary>
	/// Values are spelled out; MAX is 58 and must stay after the last control.
	/// </summary>
	public enum GameDigitalControlType
	{
		UI_UP						= 0,
		UI_DOWN						= 1,
		UI_LEFT						= 2,
		UI_RIGHT					= 3,
		UI_DIGITAL_UP				= 4,
		UI_DIGITAL_DOWN				= 5,
		UI_DIGITAL_LEFT				= 6,
		UI_DIGITAL_RIGHT			= 7,
		UI_ANALOG_UP				= 8,
		UI_ANALOG_DOWN				= 9,
		UI_ANALOG_LEFT				= 10,
		UI_ANALOG_RIGHT				= 11,
		UI_ACCEPT					= 12,
		UI_CANCEL					= 13,
		UI_ALT_1					= 14,
		UI_ALT_2					= 15,
		UI_START					= 16,
		UI_SELECT					= 17,

		// This is a macro-style control that, when pressed at the time of any menu/post-race/race-end
		// results/etc, will cause the current transition animation (if any) to end and go to the next
		// state instead.  UI_ACCEPT would also work for this, but here's a little separation.
		UI_SKIP_ANIMATION			= 18,	

		UI_NEXT_PAGE				= 19,
		UI_PREV_PAGE				= 20,
		UI_SCROLL_UP				= 21,
		UI_SCROLL_DOWN				= 22,


		PAUSE                       = 23,
		TOGGLE_MIRROR				= 24,
		RACE_INFO					= 25,
		CAR_INFO					= 26,
		CHANGE_VIEW					= 27,
		SHIFT_UP					= 28,
		SHIFT_DOWN					= 29,
		HELP						= 30,
		DIG_STEER_LEFT				= 31,
		DIG_STEER_RIGHT				= 32,
		DIG_THROTTLE				= 33,
		DIG_BRAKE					= 34,
		// Manual shifting when we don't have a clutch.
		FREE_SHIFT_R				= 35,
		FREE_SHIFT_1				= 36,
		FREE_SHIFT_2				= 37,
		FREE_SHIFT_3				= 38,
		FREE_SHIFT_4				= 39,
		FREE_SHIFT_5				= 40,
		FREE_SHIFT_6				= 41,
		BLIMP_R_BUMPER				= 42,
		BLIMP_DPAD_LEFT				= 43,
		BLIMP_DPAD_RIGHT			= 44,
		BLIMP_DPAD_UP				= 45,
		BLIMP_DPAD_DOWN				= 46,
		REPLAY_FF					= 47,
		REPLAY_REW					= 48,
		REPLAY_PAUSE				= 49,
		LOOK_LEFT					= 50,
		LOOK_RIGHT					= 51,
		LOOK_BACK					= 52,
		REPLAY_CHANGE_VIEW			= 53,
		BLIMP_L_BUMPER				= 54,
		REPLAY_TOGGLE_OVERLAYS		= 55,
		REPLAY_TOGGLE_MUSIC			= 56,
		EMERGENCY_BRAKE				= 57,
		MAX,
		INVALID,
	}

	/// <summary>
	/// The raw physical controls (0 to 19) come first; values from UI_ACCEPT (20) up to
	/// EMERGENCY_BRAKE + 1 (59) are semantic controls read from xml.
	/// </summary>
	public enum ControllerDigitalControlType
	{
		START               = 0,
		SELECT				= 1,
		DPAD_UP				= 2,
		DPAD_DOWN			= 3,
		DPAD_LEFT			= 4,
		DPAD_RIGHT			= 5,
		NORTH				= 6,
		SOUTH				= 7,
		EAST				= 8,
		WEST				= 9,
		L_BUMPER			= 10,
		R_BUMPER			= 11,
		L_STICK				= 12,
		R_STICK				= 13,

		// discrete controls on a shifter or sequential shift controls
		SHIFT_R				= 14,
		SHIFT_1				= 15,
		SHIFT_2				= 16,
		SHIFT_3				= 17,
		SHIFT_4				= 18,
		SHIFT_5				= 19,

		// Platform standard, which may or may not be the above
		PLATFORM_DEFAULT_SUBMIT_BUTTON = 7,
		PLATFORM_DEFAULT_CANCEL_BUTTON = 8,


		// semantics from start 1.0
		// 360: A
		UI_ACCEPT = 20,
		// 360: B
		UI_CANCEL = 21,
		// 360: X
		UI_ALT1 = 22,
		// 360: Y
		UI_ALT2 = 23,
		UI_START = 24,
		// 360: R-SHOULDER
		UI_NEXT_PAGE = 25,
		// 360: L-SHOULDER
		UI_PREV_PAGE = 26,
		// 360: R-STICK
		TOGGLE_MIRROR = 27,
		// 360: Y BUTTON
		CHANGE_VIEW = 28,
		// 360: L-TRIGGER
		RACE_INFO = 29,
		// 360: R-TRIGGER
		CAR_INFO = 30,
		// 360: Start Button
		PAUSE = 31,

		SHIFT_UP = 32,
		SHIFT_DOWN = 33,

		DIG_STEER_LEFT = 34,
		DIG_STEER_RIGHT = 35,
		DIG_LOOK_LEFT = 36,
		DIG_LOOK_RIGHT = 37,
		DIG_THROTTLE = 38,
		DIG_BRAKE = 39,
		DIG_CLUTCH = 40,

		DIG_REPLAY_SHUTTLE_LEFT = 41,
		DIG_REPLAY_SHUTTLE_RIGHT = 42,

		REPLAY_FF = 43,
		REPLAY_REW = 44,
		REPLAY_PAUSE = 45,
		BLIMP_R_BUMPER = 46,
		DIG_LOOK_FWD = 47,
		DIG_LOOK_BACK = 48,
		MACRO_RECORD = 49,
		MACRO_PLAY = 50,
		REPLAY_CHANGE_VIEW = 51,
		BLIMP_L_BUMPER = 52,
		REPLAY_TOGGLE_OVERLAYS = 53,
		REPLAY_TOGGLE_MUSIC = 54,
		HELP = 55,
        DIG_PITCH_FWD = 56,
        DIG_PITCH_BACK = 57,
        EMERGENCY_BRAKE = 58,

		/// <summary>
		/// MAX is 59, the same as DISCRETE_SEMANTIC_CONTROLS_END.
		/// </summary>
		MAX,
		INVALID,

		DISCRETE_SEMANTIC_CONTROLS_START = UI_ACCEPT,	// UI_ACCEPT, and the following are semantic controls from xml
		DISCRETE_SEMANTIC_CONTROLS_END = EMERGENCY_BRAKE + 1
	}

	/// <summary>
	/// One physical input device. Its name ties it to the xml mapping.
	/// </summary>
	public interface IMGIInputDevice
	{
		string	GetName();	// Must match the declaration in the xml file
		string	GetDisplayName();
		/// <summary>
		/// Fills the caller's state in place.
		/// </summary>
		void GetState(ref VirtualControllerState s);
		bool IsPrimaryDevice();
		void SetForceFeedback(float force);
		void SetRumble(float rumble1, float rumble2);
		/// <summary>
		/// True keeps the device paired with its player.
		/// </summary>
		bool DoesPersistAssociation();
		void OnAssociated(int player_idx);
		void OnUnassociated();
		void OnEnterTrack();
		void OnLeaveTrack();
		DeviceCaps GetCaps();
		bool IsWheel();
		/// <summary>
		/// Only meaningful when IsWheel is true.
		/// </summary>
		float GetWheelSteeringRange();
		void UpdateTelemetry(TelemetryData d);
		/// <summary>
		/// Gives the Xbox One controller view of this device.
		/// </summary>
		IMGIXboxOneController GetXboxOneController();
	}

	public interface IInputSystem
	{
		void ClearAllDeviceAssociations();
		void SetUIEnabled(bool enabled);
		bool IsUIEnabled();

		void SetUpdateMode(InputSystemUpdateModeType mode);
		void RegisterDevice( IMGIInputDevice d );
		void DeregisterDevice( IMGIInputDevice d );
		void DeregisterAllDevices();
		/// <summary>
		/// True when any player owns this device.
		/// </summary>
		bool AnyPlayerOwnsDevice(IMGIInputDevice d);
		void ClearDeviceAssociations(IMGIInputDevice d);

		// Public access used for Input Diagnostics: not usually called by the game.
		IList<IMGIInputDevice> GetRegisteredDevices();
		int GetNumberPrimaryDevicesRegistered();

		// Public access used to allow individual player control remapping.
		IMGIInputDevice FindDevicePressingButton(ControllerDigitalControlType b);
		IPlayerControls GetPlayerControls(int player_idx);

		// Consumed by the control editor
		string GetDigitalControlName(ControllerDigitalControlType c);
		string GetAnalogControlName(ControllerAnalogControlType c);
		/// <summary>
		/// Looks up the game control bound to a controller control for one player and one gamepad
		/// map.
		/// </summary>
		string GetGameControlNameForControllerControlType(int player_idx, int gamepad_map_idx, ControllerDigitalControlType ct); 

		// Keyboard
		IMGIKeyboard GetKeyboard();
		/// <summary>
		/// Debug key checks; gameplay reads through IGameControllerState.
		/// </summary>
		bool Debug_GetKeyDown(DORNEMEXKeyCode key);
		bool Debug_GetKeyHit(DORNEMEXKeyCode key);
	}

	/// <summary>
	/// Input already mapped to game controls, so callers never deal with device differences.
	/// </summary>
	public interface IGameControllerState
	{
		bool GetButton(GameDigitalControlType c);
		float GetAnalog(GameAnalogControlType c);
	}

	public interface IMGIKeyboard
	{
		/// <summary>
		/// While muted, the keyboard gives no key presses.
		/// </summary>
		void SetMuted(bool b);
		bool GetKeyDown(DORNEMEXKeyCode k);
		bool GetKeyHit(DORNEMEXKeyCode k);
	}

	public interface IMGIXboxOneController
	{
		ulong GetControllerId();
		uint GetUserId();
	}
}
