/*
 * Polls XInput pads and DirectInput devices and feeds them into two virtual PC controllers. Each
 * device stores a baseline from its first successful read after connecting. It reports blank input
 * until an axis, trigger or button moves past a threshold from that baseline, so a resting or
 * off-centre device produces no input. Once a device is in use it stays in use until a read fails
 * or the pad disconnects. The manager's update hook is subscribed in the constructor and removed
 * by End. It runs only while the app has focus, updates every device, and has each virtual
 * controller reload its mappings when any device's connection state changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DORNEMEX.Globals;
using DORNEMEX.Input;

namespace DORNEMEX.Platform.PC {
	public class PCControllerManager {
		/// <summary>
		/// A raw axis value must differ from the baseline by more than this to mark a device in
		/// use, so a difference of exactly 16384 does not count.
		/// </summary>
		private const float ACTIVE_AXIS_THRESHOLD = 16384.0f;
		/// <summary>
		/// This is the same rule for XInput trigger bytes: a trigger must move more than 64 from
		/// its baseline.
		/// </summary>
		private const float ACTIVE_TRIGGER_THRESHOLD = 64.0f;

		/// <summary>
		/// Wraps one DirectInput device by its native index. When the native type is
		/// GENERIC_KEYBOARD, the same object serves as the IMGIKeyboard, and keys are read as
		/// buttons of the polled joy state.
		/// </summary>
		public class DirectInputController : IPCController, IMGIKeyboard {
		    private int m_dev_id;
		    private Guid m_guid;
		    private Guid m_product_guid;

		    private string m_name;
			private DirectInputControllerType m_type;

			/// <summary>
			/// A 256-entry table of key labels, filled once by the static constructor from
			/// get_key_name and indexed by key code.
			/// </summary>
			private static readonly string[] s_key_names;
			/// <summary>
			/// The state polled in the latest Update, or a blank state while the device is not yet
			/// in use.
			/// </summary>
			private DORNEMEXJoyState m_state;
			/// <summary>
			/// The state from the previous Update, kept only so key_is_hit can detect the frame a
			/// key goes down.
			/// </summary>
			private DORNEMEXJoyState m_last_state;
			/// <summary>
			/// The baseline captured on the first successful read after connecting; the in-use
			/// checks measure movement against it.
			/// </summary>
			private DORNEMEXJoyState m_orig_state;
			private bool m_has_orig_state;
		    private bool m_is_in_use;
		    private bool m_connected;
		    private bool m_muted;

		    /// <summary>
		    /// Codes below 256 come from the precomputed table, and anything larger is formatted
		    /// generically, e.g. 300 gives "Button 300".
		    /// </summary>
		    private string get_keyboard_button_name(int idx) {
		    	if (idx >= s_key_names.Length) {
		    		return string.Format("Button {0}", idx);
				}

				return s_key_names[idx];
			}

			/// <summary>
			/// Gives a readable label for each key code listed below, e.g. 57 gives "Space" and 203
			/// gives "Left". Codes with no case, such as 0 or 84, fall back to "Button n".
			/// </summary>
			private static string get_key_name(int idx) {
				switch(idx) {
					case 1: return "Esc";
					case 2: return "1";
					case 3: return "2";
					case 4: return "3";
					case 5: return "4";
					case 6: return "5";
					case 7: return "6";
					case 8: return "7";
					case 9: return "8";
					case 10: return "9";
					case 11: return "0";
					case 12: return "Minus";
					case 13: return "Equals";
					case 14: return "Backspace";
					case 15: return "Tab";
					case 16: return "Q";
					case 17: return "W";
					case 18: return "E";
					case 19: return "R";
					case 20: return "T";
					case 21: return "Y";
					case 22: return "U";
					case 23: return "I";
					case 24: return "O";
					case 25: return "P";
					case 26: return "[";
					case 27: return "]";
					case 28: return "Enter";
					case 29: return "L Ctrl";
					case 30: return "A";
					case 31: return "S";
					case 32: return "D";
					case 33: return "F";
					case 34: return "G";
					case 35: return "H";
					case 36: return "J";
					case 37: return "K";
					case 38: return "L";
					case 39: return ";";
					case 40: return "'";
					case 41: return "~";
					case 42: return "L Shift";
					case 43: return "\\";
					case 44: return "Z";
					case 45: return "X";
					case 46: return "C";
					case 47: return "V";
					case 48: return "B";
					case 49: return "N";
					case 50: return "M";
					case 51: return ",";
					case 52: return ".";
					case 53: return "/";
					case 54: return "R Shift";
					case 55: return "Numpad *";
					case 56: return "L Alt";
					case 57: return "Space";
					case 58: return "CapsLock";
					case 59: return "F1";
					case 60: return "F2";
					case 61: return "F3";
					case 62: return "F4";
					case 63: return "F5";
					case 64: return "F6";
					case 65: return "F7";
					case 66: return "F8";
					case 67: return "F9";
					case 68: return "F10";
					case 69: return "NumLock";
					case 70: return "ScrLock";
					case 71: return "Numpad 7";
					case 72: return "Numpad 8";
					case 73: return "Numpad 9";
					case 74: return "Numpad -";
					case 75: return "Numpad 4";
					case 76: return "Numpad 5";
					case 77: return "Numpad 6";
					case 78: return "Numpad +";
					case 79: return "Numpad 1";
					case 80: return "Numpad 2";
					case 81: return "Numpad 3";
					case 82: return "Numpad 0";
					case 83: return "Numpad .";
					case 87: return "F11";
					case 88: return "F12";
					case 156: return "Numpad Ent";
					case 157: return "R Ctrl";
					case 181: return "Numpad /";
					case 184: return "R Alt";
					case 199: return "Home";
					case 200: return "Up";
					case 201: return "PageUp";
					case 203: return "Left";
					case 205: return "Right";
					case 207: return "End";
					case 208: return "Down";
					case 209: return "PageDn";
					case 210: return "Ins";
					case 211: return "Del";
				}

				return string.Format("Button {0}", idx);
			}

			/// <summary>
			/// Reads the device identity and type from the native layer once, at construction. The
			/// same GUID struct is reused for both queries and converted to a System.Guid after
			/// each query.
			/// </summary>
			private void init() {
				m_state = new DORNEMEXJoyState();
				m_last_state = new DORNEMEXJoyState();

				{
					GUID g = new GUID();
					DirectInputFFImport.GetDeviceGUID(m_dev_id, ref g);
					m_guid = new Guid(g.Data1, g.Data2, g.Data3, g.Data4);

					DirectInputFFImport.GetProductGUID(m_dev_id, ref g);
					m_product_guid = new Guid(g.Data1, g.Data2, g.Data3, g.Data4);
				}

				m_name = DirectInputFFImport.GetDeviceName(m_dev_id);
				m_type = DirectInputFFImport.GetDeviceType(m_dev_id);
			}

			/// <summary>
			/// Builds the label table once for all instances, so the keyboard label lookup is an
			/// array index rather than a switch.
			/// </summary>
			static DirectInputController() {
				s_key_names = new string[0x100];
				for (int i = 0; i < 0x100; i++) {
					s_key_names[i] = get_key_name(i);
				}
			}

			public DirectInputController(int idx) {
				m_dev_id = idx;
				init();
			}

			public void ReleaseDevice() {
				DirectInputFFImport.ReleaseDevice(m_dev_id);
			}

			public DirectInputControllerType GetDIType() {
				return m_type;
			}

			/// <summary>
			/// Indices above 127 name point-of-view hat directions, four per hat in Up, Right,
			/// Down, Left order. For example, 133 becomes 5, which is hat 1, direction 1, giving
			/// "POV1 Right"; 127 stays "Button 127".
			/// </summary>
			private string get_joystick_button_name(int idx) {
				if (idx > 127) {
					idx -= 128;
					int pov_n = idx / 4;
					int pov_idx = idx % 4;

					string pov_name = null;
					switch(pov_idx) {
						case 0: pov_name = "Up"; break;
						case 1: pov_name = "Right"; break;
						case 2: pov_name = "Down"; break;
						case 3: pov_name = "Left"; break;
					}

					return string.Format("POV{0} {1}", pov_n, pov_name);
				}

				return string.Format("Button {0}", idx);
			}

			/// <summary>
			/// The device counts as in use if any of the eight axes has moved past the axis
			/// threshold from the baseline, or if any button word differs from the baseline at all.
			/// </summary>
			private bool check_is_in_use() {
				if (is_axis_in_use(m_state.axis0, m_orig_state.axis0) ||
					is_axis_in_use(m_state.axis1, m_orig_state.axis1) ||
					is_axis_in_use(m_state.axis2, m_orig_state.axis2) ||
					is_axis_in_use(m_state.axis3, m_orig_state.axis3) ||
					is_axis_in_use(m_state.axis4, m_orig_state.axis4) ||
					is_axis_in_use(m_state.axis5, m_orig_state.axis5) ||
					is_axis_in_use(m_state.axis6, m_orig_state.axis6) ||
					is_axis_in_use(m_state.axis7, m_orig_state.axis7) ||
					(m_state.buttons0 != m_orig_state.buttons0) ||
					(m_state.buttons1 != m_orig_state.buttons1) ||
					(m_state.buttons2 != m_orig_state.buttons2) ||
					(m_state.buttons3 != m_orig_state.buttons3) ||
					(m_state.buttons4 != m_orig_state.buttons4) ||
					(m_state.buttons5 != m_orig_state.buttons5) ||
					(m_state.buttons6 != m_orig_state.buttons6) ||
					(m_state.buttons7 != m_orig_state.buttons7)
				) {
					return true;
				}

				return false;
			}

			#region IPCController

			/// <summary>
			/// Must run once per frame before any state is read. A device of INVALID type is never
			/// polled and always reports disconnected and idle.
			/// </summary>
			void IPCController.Update() {
				if (m_type == DirectInputControllerType.INVALID) {
					m_connected = false;
					m_has_orig_state = false;
					m_is_in_use = false;
					return;
				}

				// Keeping the previous state before re-polling lets key_is_hit compare two
				// consecutive updates.
				m_last_state = m_state;
				m_state = new DORNEMEXJoyState();
				if (DirectInputFFImport.GetDeviceState(m_dev_id, ref m_state)) {
					m_connected = true;

					// The in-use check runs only until it first succeeds; after that, states pass
					// through unfiltered.
					if (!m_is_in_use) {
						if (!m_has_orig_state) {
							// The baseline is taken only once per connection, so later idle frames
							// compare against the first reading, not the previous one.
							m_orig_state = m_state;
							m_has_orig_state = true;
						}

						m_is_in_use = check_is_in_use();
						if (!m_is_in_use) {
							// While idle, the polled values are discarded so that neither GetState
							// nor the key queries see resting input.
							m_state = new DORNEMEXJoyState();
						}
					}
				} else {
					// A failed read drops the baseline and the in-use flag, so the next successful
					// read starts detection again.
					m_connected = false;

					m_has_orig_state = false;
					m_is_in_use = false;
				}
			}

			string IPCController.GetName() {
				return m_name;
			}

			string IPCController.GetId() {
				return m_guid.ToString();
			}

			/// <summary>
			/// Keyboards return the fixed text "Keyboard" instead of their product GUID.
			/// </summary>
			string IPCController.GetProductId() {
				if (m_type != DirectInputControllerType.GENERIC_KEYBOARD) {
					return m_product_guid.ToString();
				}

				return "Keyboard";
			}

			/// <summary>
			/// A keyboard-type device reports connected even when its reads fail. Because of this,
			/// it never triggers a mapping reload in update_pcc_fn.
			/// </summary>
			bool IPCController.IsConnected() {
				if (m_type == DirectInputControllerType.GENERIC_KEYBOARD) {
					return true;
				}

				return m_connected;
			}

			void IPCController.GetState(ref NormalizedPCControllerState state) {
				// Input is passed on only when the device is both unmuted and in use; in every
				// other case the caller's state is cleared.
				if (!m_muted && m_is_in_use) {
					state.SetFromDORNEMEXJoyState(m_state);
					return;
				}

				state.Clear();
			}

			string IPCController.GetButtonName(int idx) {
				if (m_type == DirectInputControllerType.GENERIC_KEYBOARD) {
					return this.get_keyboard_button_name(idx);
				}

				return get_joystick_button_name(idx);
			}

			DeviceCaps IPCController.GetCaps() {
				return DirectInputFFImport.GetCaps(m_dev_id);
			}

			void IPCController.SetRumble(float r1, float r2) {
			}

			/// <summary>
			/// Force feedback is sent only to a device that has been used, so idle devices receive
			/// no output.
			/// </summary>
			void IPCController.SetForceFeedback(float f) {
				if (m_is_in_use) {
					DirectInputFFImport.SetForce(m_dev_id, f);
				}
			}

			void IPCController.UpdateTelemetry(TelemetryData d) {
				if (m_is_in_use) {
					DirectInputFFImport.UpdateTelemetry(m_dev_id, ref d);
				}
			}

			/// <summary>
			/// Non-keyboard devices return null, which lets PCControllerManager.GetKeyboard search
			/// the list for the first keyboard.
			/// </summary>
			IMGIKeyboard IPCController.GetKeyboard() {
				if (m_type == DirectInputControllerType.GENERIC_KEYBOARD) {
					return this;
				}

				return null;
			}

			#endregion

			#region IMGIKeyboard

			void IMGIKeyboard.SetMuted(bool b) {
				m_muted = b;
			}

			bool IMGIKeyboard.GetKeyDown(DORNEMEXKeyCode k) {
				return this.key_is_down(k);
			}

			bool IMGIKeyboard.GetKeyHit(DORNEMEXKeyCode k) {
				return this.key_is_hit(k);
			}

			#endregion

			private bool key_is_down(DORNEMEXKeyCode k) {
				return m_state.button_is_down((int)k);
			}

			/// <summary>
			/// True only in the first update in which the key is down, because the previous state
			/// must show it up. A held key therefore reports a hit once.
			/// </summary>
			private bool key_is_hit(DORNEMEXKeyCode k) {
				int code = (int)k;
				return m_state.button_is_down(code) && !m_last_state.button_is_down(code);
			}
		}

		/// <summary>
		/// Wraps one XInput slot. It acts as an IPCController for the virtual controllers and as an
		/// IMGIInputDevice for InputSys in simple mode.
		/// </summary>
		public class XInputController : IPCController, IMGIInputDevice {

			private readonly int m_dev_id;
			private readonly string m_name;
			private bool m_connected;
			private XInputImport.XInputState m_state;
			private XInputImport.XInputState m_orig_state;
			private bool m_has_orig_state;
			private bool m_is_in_use;

			/// <summary>
			/// Runs when the pad goes from disconnected to connected. In simple mode the pad is
			/// registered with InputSys and tied to a player by slot parity.
			/// </summary>
			private void register_device() {
				if (should_use_simple_xinput_devices()) {
					InputSys.Global().RegisterDevice(this);

					// Slots 0 and 2 go to player 0, and slots 1 and 3 go to player 1.
					int player_idx = m_dev_id % 2;
					InputSys.Global().GetPlayerControls(player_idx).AssociateDevice(this);
				}
			}

			private void deregister_device() {
				if (should_use_simple_xinput_devices()) {
					InputSys.Global().DeregisterDevice(this);
				}
			}

			/// <summary>
			/// Requests are tripled and clamped to 0..1, then scaled to motor speed. For example,
			/// 0.2 becomes 0.6 and a speed of 39321, 0.5 saturates at 65535, and negative values
			/// give 0. Nothing is sent while the pad is idle.
			/// </summary>
			private void set_rumble(float r1, float r2) {
				if (m_is_in_use) {
					r1 = Mathf.Clamp(r1 * 3.0f, 0.0f, 1.0f);
					r2 = Mathf.Clamp(r2 * 3.0f, 0.0f, 1.0f);
					XInputImport.XInputVibration vib = new XInputImport.XInputVibration();
					vib.wLeftMotorSpeed = (ushort)(r1 * 65535.0f);
					vib.wRightMotorSpeed = (ushort)(r2 * 65535.0f);
					XInputImport.SetState(m_dev_id, ref vib);
				}
			}

			/// <summary>
			/// Converts a raw signed 16-bit thumbstick value into the -1..1 range used by
			/// VirtualControllerState.
			/// </summary>
			private float map_axis(float val) {
				return DORNEMEXMath.Map(-32768.0f, 32767.0f, -1.0f, 1.0f, val);
			}

			/// <summary>
			/// Converts a raw trigger byte into the 0..1 range.
			/// </summary>
			private float map_trigger(float val) {
				return DORNEMEXMath.Map(0.0f, 255.0f, 0.0f, 1.0f, val);
			}

			/// <summary>
			/// Sticks use the axis threshold and triggers use the smaller trigger threshold. Any
			/// change in the button bitmask counts immediately.
			/// </summary>
			private bool check_is_in_use() {
				if (is_axis_in_use(m_state.Gamepad.sThumbLX, m_orig_state.Gamepad.sThumbLX) ||
					is_axis_in_use(m_state.Gamepad.sThumbLY, m_orig_state.Gamepad.sThumbLY) ||
					is_axis_in_use(m_state.Gamepad.sThumbRX, m_orig_state.Gamepad.sThumbRX) ||
					is_axis_in_use(m_state.Gamepad.sThumbRY, m_orig_state.Gamepad.sThumbRY) ||
					is_trigger_in_use(m_state.Gamepad.bLeftTrigger, m_orig_state.Gamepad.bLeftTrigger) ||
					is_trigger_in_use(m_state.Gamepad.bRightTrigger, m_orig_state.Gamepad.bRightTrigger) ||
					(m_state.Gamepad.wButtons != m_orig_state.Gamepad.wButtons)
				) {
					return true;
				}

				return false;
			}

			/// <summary>
			/// Rumble is advertised only while the pad is connected.
			/// </summary>
			private DORNEMEX.Input.DeviceCaps get_caps() {
				DORNEMEX.Input.DeviceCaps caps = DORNEMEX.Input.DeviceCaps.NONE;

				if (m_connected) {
					caps |= DORNEMEX.Input.DeviceCaps.RUMBLE;
				}

				return caps;
			}

			/// <summary>
			/// The name doubles as the controller id, so identity depends on the slot, not on the
			/// physical pad. m_connected starts false, so the first connected Update registers the
			/// pad.
			/// </summary>
			public XInputController(int idx) {
				m_dev_id = idx;
				m_name = string.Format("XInput {0}", m_dev_id);
				m_state = new XInputImport.XInputState();
			}

			#region IMGIInputDevice
			string IMGIInputDevice.GetName() {
				return m_name;
			}

			string IMGIInputDevice.GetDisplayName() {
				return "XInput Controller";
			}

			/// <summary>
			/// Does not check m_is_in_use itself. However, Update zeroes m_state while the pad is
			/// idle, so an idle pad reports zeroed raw values here.
			/// </summary>
			void IMGIInputDevice.GetState(ref VirtualControllerState s) {
				XInputImport.XInputGamepad gamepad = m_state.Gamepad;

				s.SetAnalog(ControllerAnalogControlType.L_STICK_X, map_axis(gamepad.sThumbLX));
				s.SetAnalog(ControllerAnalogControlType.L_STICK_Y, map_axis(gamepad.sThumbLY));

				s.SetAnalog(ControllerAnalogControlType.R_STICK_X, map_axis(gamepad.sThumbRX));
				s.SetAnalog(ControllerAnalogControlType.R_STICK_Y, map_axis(gamepad.sThumbRY));

				s.SetAnalog(ControllerAnalogControlType.L_TRIGGER, map_trigger(gamepad.bLeftTrigger));
				s.SetAnalog(ControllerAnalogControlType.R_TRIGGER, map_trigger(gamepad.bRightTrigger));

				s.SetButton(ControllerDigitalControlType.START, gamepad.IsButtonPressed(XInputImport.ButtonMask.START));
				s.SetButton(ControllerDigitalControlType.SELECT, gamepad.IsButtonPressed(XInputImport.ButtonMask.BACK));

				s.SetButton(ControllerDigitalControlType.DPAD_UP, gamepad.IsButtonPressed(XInputImport.ButtonMask.DPAD_UP));
				s.SetButton(ControllerDigitalControlType.DPAD_DOWN, gamepad.IsButtonPressed(XInputImport.ButtonMask.DPAD_DOWN));
				s.SetButton(ControllerDigitalControlType.DPAD_LEFT, gamepad.IsButtonPressed(XInputImport.ButtonMask.DPAD_LEFT));
				s.SetButton(ControllerDigitalControlType.DPAD_RIGHT, gamepad.IsButtonPressed(XInputImport.ButtonMask.DPAD_RIGHT));

				s.SetButton(ControllerDigitalControlType.NORTH, gamepad.IsButtonPressed(XInputImport.ButtonMask.Y));
				s.SetButton(ControllerDigitalControlType.SOUTH, gamepad.IsButtonPressed(XInputImport.ButtonMask.A));
				s.SetButton(ControllerDigitalControlType.EAST, gamepad.IsButtonPressed(XInputImport.ButtonMask.B));
				s.SetButton(ControllerDigitalControlType.WEST, gamepad.IsButtonPressed(XInputImport.ButtonMask.X));

				s.SetButton(ControllerDigitalControlType.L_BUMPER, gamepad.IsButtonPressed(XInputImport.ButtonMask.LEFT_SHOULDER));
				s.SetButton(ControllerDigitalControlType.R_BUMPER, gamepad.IsButtonPressed(XInputImport.ButtonMask.RIGHT_SHOULDER));

				s.SetButton(ControllerDigitalControlType.L_STICK, gamepad.IsButtonPressed(XInputImport.ButtonMask.LEFT_THUMB));
				s.SetButton(ControllerDigitalControlType.R_STICK, gamepad.IsButtonPressed(XInputImport.ButtonMask.RIGHT_THUMB));
			}

			bool IMGIInputDevice.IsPrimaryDevice() {
				return true;
			}

			void IMGIInputDevice.SetForceFeedback(float force) {
			}

			void IMGIInputDevice.SetRumble(float r1, float r2) {
				this.set_rumble(r1, r2);
			}

			bool IMGIInputDevice.DoesPersistAssociation() {
				return false;
			}

			void IMGIInputDevice.OnAssociated(int player_idx) {
			}

			void IMGIInputDevice.OnUnassociated() {
			}

			void IMGIInputDevice.OnEnterTrack() {
			}

			void IMGIInputDevice.OnLeaveTrack() {
			}
			DORNEMEX.Input.DeviceCaps IMGIInputDevice.GetCaps() {
				return this.get_caps();
			}

			bool IMGIInputDevice.IsWheel() {
				return false;
			}

			float IMGIInputDevice.GetWheelSteeringRange() {
				return 0.0f;
			}

			void IMGIInputDevice.UpdateTelemetry(TelemetryData d) {
			}

			IMGIXboxOneController IMGIInputDevice.GetXboxOneController() {
				return null;
			}

			#endregion

			#region IPCController

			/// <summary>
			/// Polls the slot and reacts to connection edges before running the same baseline and
			/// in-use logic as the DirectInput wrapper.
			/// </summary>
			void IPCController.Update() {
				bool connected_last_update = m_connected;

				m_state = new XInputImport.XInputState();
				int s = XInputImport.GetState(m_dev_id, ref m_state);

				// The native call returns 0 on success, and any other result is treated as no pad
				// in the slot.
				m_connected = (s == 0);
				// Registration changes only on a transition, so an unchanged state never
				// re-registers or re-deregisters the pad.
				if (connected_last_update && !m_connected) {
					this.deregister_device();
				} else if (!connected_last_update && m_connected) {
					this.register_device();
				}

				if (m_connected) {
					if (!m_is_in_use) {
						if (!m_has_orig_state) {
							m_orig_state = m_state;
							m_has_orig_state = true;
						}

						m_is_in_use = check_is_in_use();

						if (!m_is_in_use) {
							m_state = new XInputImport.XInputState();
						}
					}
				} else {
					m_has_orig_state = false;
					m_is_in_use = false;
				}
			}

			string IPCController.GetName() {
				return m_name;
			}

			string IPCController.GetId() {
				return m_name;
			}

			string IPCController.GetProductId() {
				return "XInput";
			}

			bool IPCController.IsConnected() {
				return m_connected;
			}

			/// <summary>
			/// Unlike the DirectInput wrapper, there is no mute flag; only the in-use state decides
			/// whether input passes through.
			/// </summary>
			void IPCController.GetState(ref NormalizedPCControllerState state) {
				if (m_is_in_use) {
					state.SetFromXInputGamepad(m_state.Gamepad);
					return;
				}

				state.Clear();
			}

			/// <summary>
			/// Indices 0 to 13 name the standard pad buttons, and anything else is formatted
			/// generically as "Button n".
			/// </summary>
			string IPCController.GetButtonName(int idx) {
				switch(idx) {
					case 0: return "Up";
					case 1: return "Down";
					case 2: return "Left";
					case 3: return "Right";
					case 4: return "Start";
					case 5: return "Back";
					case 6: return "L Thumb";
					case 7: return "R Thumb";
					case 8: return "L Bumper";
					case 9: return "R Bumper";
					case 10: return "A";
					case 11: return "B";
					case 12: return "X";
					case 13: return "Y";
				}

				return string.Format("Button {0}", idx);
			}

			DORNEMEX.Input.DeviceCaps IPCController.GetCaps() {
				return get_caps();
			}

			void IPCController.SetRumble(float r1, float r2) {
				this.set_rumble(r1, r2);
			}

			void IPCController.SetForceFeedback(float f) {
			}

			void IPCController.UpdateTelemetry(TelemetryData t) {
			}

			IMGIKeyboard IPCController.GetKeyboard() {
				return null;
			}

			#endregion
		}

		/// <summary>
		/// Shared by both wrappers. The comparison is strict, so a difference equal to the
		/// threshold does not count.
		/// </summary>
		private static bool is_axis_in_use(float new_val, float old_val) {
			if (Mathf.Abs(new_val - old_val) > ACTIVE_AXIS_THRESHOLD) {
				return true;
			}

			return false;
		}

		private static bool is_trigger_in_use(float new_val, float old_val) {
			if (Mathf.Abs(new_val - old_val) > ACTIVE_TRIGGER_THRESHOLD) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Simple mode applies whenever the app is not running as a game project. In that mode
		/// XInput pads go to InputSys instead of the virtual controllers.
		/// </summary>
		private static bool should_use_simple_xinput_devices() {
			return !AppManager.AppRunModeIsGameProject();
		}

        /// <summary>
        /// The number of XInput slots polled; one wrapper is created per slot whether or not a pad
        /// is present.
        /// </summary>
        private const int MAX_XINPUT_DEVICES = 4;
        private List<XInputController> m_xinput_devs;

        private List<DirectInputController> m_di_devs;

        /// <summary>
        /// Two virtual controllers are created, and GetVirtualController accepts indices below this
        /// count.
        /// </summary>
        private const int VIRTUAL_CONTROLLER_COUNT = 2;
        private VirtualPCController[] m_vcs;

        private bool m_has_focus;

        private string[] m_unity_devices;

        /// <summary>
        /// Input is read only while the application has focus, as tracked by on_app_focus.
        /// </summary>
        private bool can_read_input() {
        	bool forfeited_focus_after_loader = false;
        	return m_has_focus || forfeited_focus_after_loader;
        }

        private void init_virtual_controllers() {
			int num_vcs = VIRTUAL_CONTROLLER_COUNT;

			m_vcs = new VirtualPCController[num_vcs];
			for (int i = 0; i < num_vcs; i++) {
				m_vcs[i] = new VirtualPCController(i);
			}
		}

		/// <summary>
		/// Depends on m_vcs, so init_virtual_controllers must run first. Each wrapper is updated at
		/// once to learn its connection state, which in simple mode may register it with InputSys
		/// during construction.
		/// </summary>
		private void init_xinput() {
			XInputImport.Init();

			m_xinput_devs = new List<XInputController>(MAX_XINPUT_DEVICES);
			for (int i = 0; i < MAX_XINPUT_DEVICES; i++) {
				m_xinput_devs.Add(new XInputController(i));
				((IPCController)m_xinput_devs[i]).Update();

				// Outside simple mode, every XInput slot is added to every virtual controller.
				if (!PCControllerManager.should_use_simple_xinput_devices()) {
					for (int j = 0; j < m_vcs.Length; j++) {
						m_vcs[j].AddController(m_xinput_devs[i]);
					}
				}
			}
		}

		/// <summary>
		/// If native initialisation fails, the device list stays empty. If it succeeds, native
		/// teardown is hooked to application quit and the first scan runs.
		/// </summary>
		private void init_directinput() {
			m_di_devs = new List<DirectInputController>();

			DirectInputFFImport.Init();
			if (DirectInputFFImport.Initialize()) {
				MessageRelay.Instance.e_OnTrueApplicationQuit += DirectInputFFImport.Destroy;
				this.RescanDirectInputDevices();
			}
		}

		/// <summary>
		/// Detaches each device from every virtual controller and releases it natively before the
		/// list is emptied.
		/// </summary>
		private void clear_directinput_devices() {
			for (int i = 0; i < m_di_devs.Count; i++) {
				for (int j = 0; j < m_vcs.Length; j++) {
					IPCController controller = m_di_devs[i];
					m_vcs[j].RemoveController(controller);

					m_di_devs[i].ReleaseDevice();
				}
			}

			m_di_devs.Clear();
		}

		/// <summary>
		/// Each native device is wrapped by index. INVALID ones are dropped, and each valid one is
		/// updated once so its baseline and connection state exist before it is added to every
		/// virtual controller.
		/// </summary>
		private void acquire_directinput_devices() {
			if (DirectInputFFImport.FindDevices()) {
				int num_devs = DirectInputFFImport.GetNumDevices();
				for (int i = 0; i < num_devs; i++) {
					DirectInputController controller = new DirectInputController(i);
					if (controller.GetDIType() != DirectInputControllerType.INVALID) {
						m_di_devs.Add(controller);
						((IPCController)controller).Update();

						for (int j = 0; j < m_vcs.Length; j++) {
							m_vcs[j].AddController(controller);
						}
					}
				}
			}
		}

		/// <summary>
		/// Updates every device in the list. need_resolve is set if any device's IsConnected result
		/// differs before and after its update, and the flag is only ever raised, never cleared.
		/// </summary>
		private void update_pcc_fn<T>(
			List<T> lst,
			ref bool need_resolve
		) where T : IPCController {
			for (int i = 0; i < lst.Count; i++) {
				IPCController controller = lst[i];
				bool pre_connected = controller.IsConnected();

				controller.Update();

				if (pre_connected != controller.IsConnected()) {
					need_resolve = true;
				}
			}
		}

		/// <summary>
		/// The per-frame hook. Without focus it returns at once, so device states, baselines and
		/// previous-key states stay frozen until focus returns.
		/// </summary>
		private void update() {
			if (!this.can_read_input()) {
				return;
			}

			bool need_resolve = false;
			// XInput slots are updated first, then DirectInput devices, and both are updated
			// before any virtual controller reads them.
			this.update_pcc_fn(m_xinput_devs, ref need_resolve);
			this.update_pcc_fn(m_di_devs, ref need_resolve);

			for (int i = 0; i < m_vcs.Length; i++) {
				// After a connect or disconnect, each virtual controller reloads its mappings
				// before its own update, so it reads the new device set in the same frame.
				if (need_resolve) {
					((IVirtualPCController)m_vcs[i]).LoadMappings();
				}

				m_vcs[i].Update();
			}
		}

		private void on_app_focus(bool has_focus) {
			m_has_focus = has_focus;
		}

		private void resolve_new_devices() {
			for (int i = 0; i < m_vcs.Length; i++) {
				((IVirtualPCController)m_vcs[i]).LoadMappings();
			}
		}

		/// <summary>
		/// Assumes focus at start. The order matters: virtual controllers must exist before the
		/// XInput and DirectInput setup adds devices to them.
		/// </summary>
		public PCControllerManager() {
			m_has_focus = true;

			init_virtual_controllers();
			init_xinput();
			init_directinput();

			MessageRelay.Instance.e_OnUpdate += update;
			MessageRelay.Instance.e_OnApplicationFocus += on_app_focus;
		}

		/// <summary>
		/// Loads mappings for the devices found during construction, then initialises each virtual
		/// controller; intended to be called after construction.
		/// </summary>
		public void Begin() {
			this.resolve_new_devices();

			for (int i = 0; i < m_vcs.Length; i++) {
				m_vcs[i].Init();
			}
		}

		/// <summary>
		/// Removes the update and focus hooks, after which devices are no longer polled.
		/// </summary>
		public void End() {
			MessageRelay.Instance.e_OnUpdate -= update;
			MessageRelay.Instance.e_OnApplicationFocus -= on_app_focus;
		}

		/// <summary>
		/// Returns null for indices of 2 or more.
		/// </summary>
		public IVirtualPCController GetVirtualController(int idx) {
			if (idx >= m_vcs.Length) {
				return null;
			}

			return m_vcs[idx];
		}

		/// <summary>
		/// Rebuilds the DirectInput device list from a fresh native scan, detaching and releasing
		/// the old wrappers first.
		/// </summary>
		public void RescanDirectInputDevices() {
			this.clear_directinput_devices();
			this.acquire_directinput_devices();
		}

		/// <summary>
		/// Returns the first DirectInput device whose type is a keyboard, or null when none was
		/// found.
		/// </summary>
		public IMGIKeyboard GetKeyboard() {
			int num_controllers = m_di_devs.Count;

			for (int i = 0; i < num_controllers; i++) {
				IMGIKeyboard keyboard = ((IPCController)m_di_devs[i]).GetKeyboard();
				if (keyboard != null) {
					return keyboard;
				}
			}

			return null;
		}
	}
}
