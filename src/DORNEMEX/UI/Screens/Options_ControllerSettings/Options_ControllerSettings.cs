/*
 * Runs the options screen where one player picks gamepad or steering wheel and edits that device's
 * input settings. A two-card horizontal list chooses the device, and a vertical list holds every
 * setting row, each keyed by a string id. mach_init builds the slider definitions, then both
 * lists, then registers the named messages through which other code drives the screen. Settings
 * arrive through FillInData, which pushes each value into its row with sliders snapped to steps,
 * and leave through GetSettings, which reads every row back. Row visibility is rebuilt by
 * setup_screen_for_wheel_or_controller from the chosen device, the platform, the shift policy and
 * the capabilities of player 0's devices; m_is_in_wheel_mode remembers the mode of the previous
 * pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static DORNEMEX.GameState.Settings;
using DORNEMEX.Input;
using static DORNEMEX.Input.TelemetryData;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.Types;

namespace DORNEMEX.UI.Screens.Options_ControllerSettings
{
	/// <summary>
	/// Every handler registered in mach_init uses m_sh or the two lists, so mach_init must run
	/// before any message reaches this screen.
	/// </summary>
	public class Options_ControllerSettings : AMachScreen
	{
		/// <summary>
		/// Vertical list holding every setting row; rows are addressed by the id constants below
		/// and each row's payload holds its current value.
		/// </summary>
		[SerializeField] private MachBasicVerticalListController m_controller_settings_controller = null;
	
		/// <summary>
		/// Shown at alpha 1 by enable_input_selection_screen while the device cards are up.
		/// </summary>
		[SerializeField] private CanvasGroup m_popup_canvas_group = null;
		/// <summary>
		/// Dropped to alpha 0 while the card popup is open and raised back to 1 by
		/// select_controller_select.
		/// </summary>
		[SerializeField] private CanvasGroup m_settings_canvas_group = null;
		/// <summary>
		/// Two-card device list: the card with payload 0 is the gamepad and the card with payload 1
		/// is the wheel, which get_is_wheel and set_is_wheel depend on.
		/// </summary>
		[SerializeField] private InputHorizontalListController m_input_selection_list_controller = null;
		/// <summary>
		/// Animator for the card list; select_controller_select plays its "HorizontalMenuMoveOff"
		/// transition when the popup closes.
		/// </summary>
		[SerializeField] private Animator m_input_selection_list_anim = null;

		/// <summary>
		/// Card title used when the platform is neither XBOXONE nor PS4, for example on PC.
		/// </summary>
		private const string CONTROLLER_TITLE = "Gamepad";
		private const string XBOX_CONTROLLER_TITLE = "Controller";
		private const string PS4_CONTROLLER_TITLE = "Wireless Controller";
		/// <summary>
		/// fill_in_data passes this title, or get_controller_title's result, to SetSelectedById to
		/// choose the card.
		/// </summary>
		private const string WHEEL_TITLE = "Steering Wheel";

		/// <summary>
		/// Driven by set_config_button_prompts_active and switched off while the card popup is
		/// open; null entries are skipped.
		/// </summary>
		[SerializeField] private ButtonPrompt[] m_button_prompts_to_hide_while_in_popup_mode = null;
		/// <summary>
		/// Driven by set_popup_button_prompts_active and shown only while the card popup is open;
		/// null entries are skipped.
		/// </summary>
		[SerializeField] private ButtonPrompt[] m_button_prompts_to_hide_while_in_normal_mode = null;
		[SerializeField] private Sprite m_controller_xbox_logo = null;
		[SerializeField] private Sprite m_controller_ps4_logo = null;

		[SerializeField] private Sprite m_wheel_logo = null;

		/// <summary>
		/// After each layout pass one diagram is active: the wheel diagram in wheel mode, otherwise
		/// the PS4 one on PS4 and the Xbox one on every other platform.
		/// </summary>
		[SerializeField] private GameObject wheelController = null;
		[SerializeField] private GameObject ps4Controller = null;
		[SerializeField] private GameObject xboxController = null;

		/// <summary>
		/// Each of these four arrays is refreshed by set_configuration_display with the game
		/// control bound to one pad button: left bumper here, then right bumper, west and north.
		/// </summary>
		[SerializeField] private TextMeshProUGUI[] m_left_shoulder_text = null;
		[SerializeField] private TextMeshProUGUI[] m_right_shoulder_text = null;
		[SerializeField] private TextMeshProUGUI[] m_alt_1_text = null;
		[SerializeField] private TextMeshProUGUI[] m_alt_2_text = null;

		/// <summary>
		/// Activated only on PC platforms during each layout pass.
		/// </summary>
		[SerializeField] private GameObject m_pc_diagram_tip = null;

		/// <summary>
		/// May be null; hide_test_button_prompt checks before deactivating it.
		/// </summary>
		[SerializeField] private GameObject m_test_button = null;

		// ids and such
		private const string INPUT_CATEGORY_ID = "Settings";
		/// <summary>
		/// Configuration row: payload 0 is "Default" and 1 is "Alternate"; it is hidden in
		/// controller mode on PC.
		/// </summary>
		private const string CTL_CONFIGURATION_ID = "Configuration";
		/// <summary>
		/// Transmission row; its payload index follows TRANSMISSION_LABELS, so 0 means automatic.
		/// </summary>
		public const string CTL_TRANSMISSION_ID = "Transmission";

		/// <summary>
		/// Category and row ids double as the keys the list and m_sh use, and some double as slider
		/// labels where no separate label constant exists.
		/// </summary>
		private const string DEADZONES_CATEGORY_ID = "Deadzones";
		private const string CTL_STEERING_DZ_ID = "CTL Steering Deadzone";
		private const string CTL_STEERING_DZ_LABEL = "Steering";

		private const string SENSITIVITY_CATEGORY_ID = "Sensitivity";
		private const string CTL_STEERING_SENSITIVITY_ID = "CTL Steering Sensitivity";
		private const string CTL_STEERING_SENSITIVITY_LABEL = "Steering Sensitivity";
		/// <summary>
		/// This id also serves as the slider's display label in create_slider_helper.
		/// </summary>
		private const string CTL_STEERING_SPEED_ID = "Steering Rate";
		private const string CTL_BRAKE_RANGE_ID = "CTL Brake Sensitivity";
		private const string CTL_BRAKE_RANGE_LABEL = "Brake Range";
		private const string CTL_BRAKE_RATE_ID = "CTL Brake Rate";
		private const string CTL_BRAKE_RATE_LABEL = "Brake Rate";
		private const string CTL_THROTTLE_RANGE_ID = "CTL Throttle Sensitivity";
		private const string CTL_THROTTLE_RANGE_LABEL = "Throttle Range";
		private const string CTL_THROTTLE_RATE_ID = "CTL Throttle Rate";
		private const string CTL_THROTTLE_RATE_LABEL = "Throttle Rate";

		/// <summary>
		/// Rotation-range row whose entries come from the handler's list; its payload index travels
		/// as whl_rot_range_idx.
		/// </summary>
		private const string WHL_DEVICE_ROTATION_RANGE_ID = "Device Rotation Angle";
		private const string WHL_STEERING_SENSITIVITY_ID = "WHL Steering Sensitivity";
		private const string WHL_BRAKE_SENSITIVITY_ID = "WHL Brake Sensitivity";
		private const string WHL_BRAKE_SENSITIVITY_LABEL = "Brake Sensitivity";
		private const string WHL_THROTTLE_SENSITIVITY_ID = "WHL Throttle Sensitivity";
		private const string WHL_THROTTLE_SENSITIVITY_LABEL = "Throttle Sensitivity";
		private const string WHL_STEERING_DZ_ID = "WHL Steering Deadzone";
		private const string WHL_THROTTLE_DZ_ID = "WHL Throttle Deadzone";
		private const string WHL_THROTTLE_DZ_LABEL = "Throttle";
		private const string WHL_BRAKE_DZ_ID = "WHL Brake Deadzone";
		private const string WHL_BRAKE_DZ_LABEL = "Brake";
		private const string WHL_CLUTCH_DZ_ID = "WHL Clutch Deadzone";
		private const string WHL_CLUTCH_DZ_LABEL = "Clutch";
		/// <summary>
		/// Wheel steering-range slider; get_initial_selection starts on it in wheel mode.
		/// </summary>
		private const string WHL_STEERING_RANGE_ID = "Steering Range";

		/// <summary>
		/// The shift type and clutch-with-stick-shift rows are selectable only when
		/// is_shift_exposed_to_player holds.
		/// </summary>
		private const string WHL_SHIFT_TYPE_ID = "Shift Type";
		private const string WHL_CLUTCH_W_STICK_SHIFT_ID = "Clutch w/ Stick Shift";
		

		/// <summary>
		/// Category header ids; each header is shown, but never selectable, only when a device
		/// offers a matching capability.
		/// </summary>
		private const string VIB_LABEL_ID = "Vibration";
		private const string VIB_DRIVING_ID = "Driving Effects";
		private const string VIB_DRAFT_ID = "Draft Effect";
		private const string VIB_ENGINE_ID = "Engine (Gas Pedal)";
		private const string VIB_SKID_ID = "Skid (Brake Pedal)";

		private const string FF_LABEL_ID = "Force Feedback";
		private const string FF_STRENGTH_ID = "Effect Strength";
		private const string FF_IMPACT_ID = "Impact Effects";
		private const string FF_CENTER_SPRING_ID = "Centering Spring";

		private const string NUM_LABEL_ID = "Numeric Display";
		private const string NUM_TYPE_ID = "Display";

		/// <summary>
		/// Shared by the wheel throttle, brake and clutch deadzone sliders: a span of 0 to DZ_MAX
		/// in DZ_STEP increments, 0.6 / 0.02 = 30 increments.
		/// </summary>
		public const float DZ_STEP = 0.02f;
		public const float DZ_MIN = 0.0f;
		public const float DZ_MAX = 0.6f;

		/// <summary>
		/// Order matters: get_is_auto_transmission reads payload 0 as automatic, and fill_in_data
		/// writes "0" for automatic and "1" for manual.
		/// </summary>
		private readonly string[] TRANSMISSION_LABELS = new [] {"Automatic", "Manual"};

		/// <summary>
		/// Mode the previous layout pass was built for; setup compares against it to jump to the
		/// first row when the mode changes, and init_settings_controller sets it false.
		/// </summary>
		private bool m_is_in_wheel_mode = false;

		/// <summary>
		/// Returns false, so enable_appropriate_els_for_devices keeps the numeric display rows
		/// hidden even when NUMERIC_LED is reported.
		/// </summary>
		private static bool can_player_adjust_numeric_display_setting()
		{
			return false; // not exposed to user
		}

		/// <summary>
		/// Gates the shift type row, the clutch-with-stick-shift row and, on PC, the clutch
		/// deadzone row.
		/// </summary>
		private static bool is_shift_exposed_to_player()
		{
			return Policy.IsTransmissionPresentedAsUserFacingOption();
		}

		/// <summary>
		/// Returns false, so the device rotation row ends hidden in both modes and
		/// get_initial_selection picks WHL_STEERING_RANGE_ID for the wheel.
		/// </summary>
		private static bool should_show_steering_range()
		{
			return false;
		}

		/// <summary>
		/// Payload 0 means automatic; any other payload, such as 1 for manual, gives false.
		/// </summary>
		private bool get_is_auto_transmission()
		{
			int sel = m_controller_settings_controller.GetPayloadById<int>(CTL_TRANSMISSION_ID);
			if (sel == 0)
				return true;
			return false;
		}

		private bool get_is_wheel()
		{
			// True only when the selected card carries payload 1, the wheel card built in
			// init_controller_select_controller.
			return (m_input_selection_list_controller.GetSelectedPayload<int>() == 1);
		}

		private void set_is_wheel(bool is_wheel)
		{
			// Index 1 is the wheel card because init_controller_select_controller adds the
			// controller card first and the wheel card second.
			m_input_selection_list_controller.SetSelectedByIdx(is_wheel ? 1 : 0);
		}

		private void select_controller_wheel_left()
		{
			m_input_selection_list_controller.SelectLeft();
		}

		private void select_controller_wheel_right()
		{
			m_input_selection_list_controller.SelectRight();
		}

		/// <summary>
		/// Runs when the player confirms a card. was_originally_wheel is the mode before the popup
		/// opened: if the confirmed card differs, the layout pass gets true and selection returns
		/// to the first row; if it matches, the player's place is kept. It then shows the settings,
		/// waits for the card list to slide off, and swaps the prompts back to normal mode.
		/// </summary>
		private IEnumerator select_controller_select(bool was_originally_wheel)
		{
			setup_screen_for_wheel_or_controller(was_originally_wheel != get_is_wheel());

			// Settings are made visible before the slide-off transition, so they appear while the
			// card list moves away.
			m_settings_canvas_group.alpha = 1f;
			DORNEMEXAnimator stop_showing_list = new DORNEMEXAnimator(m_input_selection_list_anim, "HorizontalMenuMoveOff", false);
			yield return m_anim_system.PlayTransition(stop_showing_list, false);

			// Turns back on the prompts that enable_input_selection_screen switched off.
			for (int i = 0; i < m_button_prompts_to_hide_while_in_popup_mode.Length; i++)
			{
				if (m_button_prompts_to_hide_while_in_popup_mode[i] != null)
				{
					m_button_prompts_to_hide_while_in_popup_mode[i].gameObject.SetActive(true);
				}
			}

			set_popup_button_prompts_active(false);
		}

		/// <summary>
		/// Makes only the controller rows selectable; hiding the wheel rows and the PC and
		/// rotation-range overrides happen afterwards in setup_screen_for_wheel_or_controller.
		/// </summary>
		private void show_controller_options()
		{
			set_as_selectable(CTL_CONFIGURATION_ID);
			set_as_selectable(CTL_STEERING_SPEED_ID);
			set_as_selectable(CTL_STEERING_DZ_ID);
			set_as_selectable(CTL_STEERING_SENSITIVITY_ID);
			set_as_selectable(CTL_BRAKE_RANGE_ID);
			set_as_selectable(CTL_THROTTLE_RANGE_ID);
			set_as_selectable(CTL_BRAKE_RATE_ID);
			set_as_selectable(CTL_THROTTLE_RATE_ID);
		}

		/// <summary>
		/// Throttle, brake and clutch deadzones appear only on PC, and the clutch deadzone also
		/// needs the shift option exposed; on other platforms all three are hidden.
		/// </summary>
		private void show_wheel_options()
		{
			set_as_selectable(WHL_DEVICE_ROTATION_RANGE_ID);
			set_as_selectable(WHL_STEERING_SENSITIVITY_ID);
			set_as_selectable(WHL_BRAKE_SENSITIVITY_ID);
			set_as_selectable(WHL_THROTTLE_SENSITIVITY_ID);
			set_as_selectable(WHL_STEERING_DZ_ID);
			if (PlatformProxy.platformFeatures.GetPlatformType().isPC)
			{
				set_as_selectable(WHL_THROTTLE_DZ_ID);
				set_as_selectable(WHL_BRAKE_DZ_ID);
				set_as_selectable_if_shift_exposed(WHL_CLUTCH_DZ_ID);
			}
			else
			{
				set_as_hidden(WHL_THROTTLE_DZ_ID);
				set_as_hidden(WHL_BRAKE_DZ_ID);
				set_as_hidden(WHL_CLUTCH_DZ_ID);
			}
			set_as_selectable(WHL_STEERING_RANGE_ID);
			set_as_selectable_if_shift_exposed(WHL_SHIFT_TYPE_ID);
			set_as_selectable_if_shift_exposed(WHL_CLUTCH_W_STICK_SHIFT_ID);
		}

		/// <summary>
		/// Together with hide_wheel_options this covers every id the show methods touch, so a mode
		/// switch leaves no rows of the other device visible.
		/// </summary>
		private void hide_controller_options()
		{
			set_as_hidden(CTL_CONFIGURATION_ID);
			set_as_hidden(CTL_STEERING_SPEED_ID);
			set_as_hidden(CTL_STEERING_DZ_ID);
			set_as_hidden(CTL_STEERING_SENSITIVITY_ID);
			set_as_hidden(CTL_BRAKE_RANGE_ID);
			set_as_hidden(CTL_THROTTLE_RANGE_ID);
			set_as_hidden(CTL_BRAKE_RATE_ID);
			set_as_hidden(CTL_THROTTLE_RATE_ID);
		}

		private void hide_wheel_options()
		{
			set_as_hidden(WHL_DEVICE_ROTATION_RANGE_ID);
			set_as_hidden(WHL_STEERING_SENSITIVITY_ID);
			set_as_hidden(WHL_BRAKE_SENSITIVITY_ID);
			set_as_hidden(WHL_THROTTLE_SENSITIVITY_ID);
			set_as_hidden(WHL_STEERING_DZ_ID);
			set_as_hidden(WHL_THROTTLE_DZ_ID);
			set_as_hidden(WHL_BRAKE_DZ_ID);
			set_as_hidden(WHL_CLUTCH_DZ_ID);
			set_as_hidden(WHL_STEERING_RANGE_ID);
			set_as_hidden(WHL_SHIFT_TYPE_ID);
			set_as_hidden(WHL_CLUTCH_W_STICK_SHIFT_ID);
		}

		/// <summary>
		/// Handler for InitScreenForWheelOrController; always resets the selection to the first
		/// row.
		/// </summary>
		private void init_screen_for_wheel_or_controller()
		{
			setup_screen_for_wheel_or_controller(true);
		}

		/// <summary>
		/// Layout pass. It records the selected row, shows the active device's rows and hides the
		/// other's, sets the header, restores the old selection if it is still selectable, rebuilds
		/// the capability rows, records the mode, then may reset to index 0 and resets scrolling.
		/// </summary>
		private void setup_screen_for_wheel_or_controller(bool should_reset_selection)
		{
			if(PlatformProxy.platformFeatures.GetPlatformType().isPC)
			{
				m_pc_diagram_tip.SetActive(true);
			}
			else
			{
				m_pc_diagram_tip.SetActive(false);
			}
			// Captured before any row is hidden, so the player's place can be restored below.
			string old_sel = m_controller_settings_controller.GetCurrentSelectedID();

			if (get_is_wheel())
			{
				show_wheel_options();
				// Jumps to index 0 only on a controller-to-wheel switch; the matching check in the
				// else branch handles wheel-to-controller.
				if (!m_is_in_wheel_mode)
				{
					m_controller_settings_controller.SetSelectedByIdx(0);
				}
				hide_controller_options();
				wheelController.SetActive(true);
				ps4Controller.SetActive(false);
				xboxController.SetActive(false);
				// show_wheel_options made the rotation row selectable, but
				// should_show_steering_range returns false, so this hides it again.
				if (should_show_steering_range())
				{
					set_as_selectable(WHL_DEVICE_ROTATION_RANGE_ID);
				}
				else
				{
					set_as_hidden(WHL_DEVICE_ROTATION_RANGE_ID);
				}
			}
			else
			{
				show_controller_options();
				if (m_is_in_wheel_mode)
				{
					m_controller_settings_controller.SetSelectedByIdx(0);
				}
				hide_wheel_options();
				// On PC the configuration row is hidden even though show_controller_options just
				// made it selectable.
				if (PlatformProxy.platformFeatures.GetPlatformType().isPC)
				{
					set_as_hidden(CTL_CONFIGURATION_ID);
				}
				PlatformType.Platform platform = PlatformProxy.platformFeatures.GetPlatformType().platform;
				wheelController.SetActive(false);
				ps4Controller.SetActive(platform == PlatformType.Platform.PS4);
				// Every platform other than PS4, PC included, shows the Xbox diagram.
				xboxController.SetActive(platform != PlatformType.Platform.PS4);
				set_as_hidden(WHL_DEVICE_ROTATION_RANGE_ID);
			}

			// Depends on the visibility set above, so it must follow the show and hide calls.
			if (should_show_settings_label())
			{
				set_as_visible_but_not_selectable(INPUT_CATEGORY_ID);
			}
			else
			{
				set_as_hidden(INPUT_CATEGORY_ID);
			}

			// Restores the old row only when it is non-empty and still selectable; for example,
			// CTL_STEERING_DZ_ID is hidden after a switch to wheel, so the restore is skipped.
			if (old_sel != null && old_sel != "" && m_controller_settings_controller.GetIsSelectableById(old_sel))
			{
				m_controller_settings_controller.SetSelectedById(old_sel);
			}

			// Runs after the restore because it reads the current selection to avoid hiding the
			// selected row.
			setup_device_special_options();
			// Updated only after every check that compares against the previous mode.
			m_is_in_wheel_mode = get_is_wheel();
			// When true, this overrides the restored selection above.
			if(should_reset_selection)
			{
				m_controller_settings_controller.SetSelectedByIdx(0);
			}
			m_controller_settings_controller.ResetScrollWindow();
		}

		private void select_up()
		{
			m_controller_settings_controller.SelectUp();
		}

		private void select_down()
		{
			m_controller_settings_controller.SelectDown();
		}

		/// <summary>
		/// Yields the list's own SelectLeft so the registered action completes only after it does;
		/// select_right works the same way.
		/// </summary>
		private IEnumerator select_left()
		{
			yield return m_controller_settings_controller.SelectLeft();
		}

		private IEnumerator select_right()
		{
			yield return m_controller_settings_controller.SelectRight();
		}

		/// <summary>
		/// Interaction is forwarded to the device card list, not the settings list.
		/// </summary>
		private IEnumerator on_interact()
		{
			yield return m_input_selection_list_controller.Interact();
		}

		/// <summary>
		/// Builds a card whose int payload is what get_is_wheel and set_is_wheel read back.
		/// </summary>
		private BasicTitleImageDataElement make_input_card_data(string title, Sprite logo, int payload)
		{
			BasicTitleImageDataElement ret = new BasicTitleImageDataElement(title, logo);
			ret.SetPayload<int>(payload);
			return ret;
		}

		/// <summary>
		/// XBOXONE gives "Controller", PS4 gives "Wireless Controller", any other platform
		/// "Gamepad"; fill_in_data uses the same method, so both callers get the same string.
		/// </summary>
		private static string get_controller_title()
		{
			PlatformType.Platform platform = PlatformProxy.platformFeatures.GetPlatformType().platform;
			switch (platform)
			{
				case PlatformType.Platform.XBOXONE:
					return XBOX_CONTROLLER_TITLE;
				case PlatformType.Platform.PS4:
					return PS4_CONTROLLER_TITLE;
			}
			return CONTROLLER_TITLE;
		}

		/// <summary>
		/// Adds the controller card at index 0 and the wheel card at index 1, and starts on the
		/// controller card's id.
		/// </summary>
		private void init_controller_select_controller()
		{
			List<BasicTitleImageDataElement> select_controller_data = new List<BasicTitleImageDataElement>();

			bool isPS4 = PlatformProxy.platformFeatures.GetPlatformType().platform == PlatformType.Platform.PS4;
			Sprite controller_logo = isPS4 ? m_controller_ps4_logo : m_controller_xbox_logo;
			BasicTitleImageDataElement controller_card_data =
				make_input_card_data(get_controller_title(), controller_logo, 0);
			BasicTitleImageDataElement wheel_card_data = make_input_card_data(WHEEL_TITLE, m_wheel_logo, 1);

			select_controller_data.Add(controller_card_data);
			select_controller_data.Add(wheel_card_data);
		  
			string initial_id = select_controller_data[0].GetId();


			m_input_selection_list_controller.Initialize(select_controller_data, initial_id, m_anim_system);
		}

		/// <summary>
		/// Chooses the first row when the settings list is built: steering range for the wheel,
		/// steering rate on PC where the configuration row is hidden, and the configuration row on
		/// other platforms.
		/// </summary>
		private string get_initial_selection()
		{
			if (get_is_wheel())
			{
				if (should_show_steering_range())
				{
					return WHL_DEVICE_ROTATION_RANGE_ID;
				}
				else
				{
					return WHL_STEERING_RANGE_ID;
				}
			}
			else
			{
				if (PlatformProxy.platformFeatures.GetPlatformType().isPC)
				{
					return CTL_STEERING_SPEED_ID;
				}
				else
				{
					return CTL_CONFIGURATION_ID;
				}
			}
		}
		/// <summary>
		/// True only when every bit of flag is set in caps; for RUMBLE | FORCE_FEEDBACK it gives
		/// true for RUMBLE alone but false for RUMBLE | PEDAL_RUMBLE.
		/// </summary>
		private static bool is_flag_set(DeviceCaps caps, DeviceCaps flag)
		{
			return (caps & flag) == flag;
		}

		/// <summary>
		/// The "Settings" header stays visible while any row beneath it is visible.
		/// </summary>
		private bool should_show_settings_label()
		{
			return
				is_visible(CTL_TRANSMISSION_ID) ||
				is_visible(CTL_CONFIGURATION_ID) ||
				is_visible(WHL_DEVICE_ROTATION_RANGE_ID) ||
				is_visible(WHL_SHIFT_TYPE_ID) ||
				is_visible(WHL_CLUTCH_W_STICK_SHIFT_ID);
		}

		/// <summary>
		/// Only turns rows on; setup_device_special_options hides them first. Capabilities are
		/// combined across every device of player 0's controls.
		/// </summary>
		private void enable_appropriate_els_for_devices()
		{
			// show just the ones we can support
			DeviceCaps all_cap = InputSys.Global().GetPlayerControls(0).GetAllDeviceCaps();

			bool has_rumble_cap = is_flag_set(all_cap, DeviceCaps.RUMBLE);
			bool has_pedal_rumble = is_flag_set(all_cap, DeviceCaps.PEDAL_RUMBLE);

			// With bools, | evaluates both sides and gives the same result as ||: the header shows
			// if either rumble kind is present.
			if (has_rumble_cap | has_pedal_rumble)
			{
				set_as_visible_but_not_selectable(VIB_LABEL_ID);
			}

			if (has_rumble_cap)
			{
				set_as_selectable(VIB_DRIVING_ID);
				set_as_selectable(VIB_DRAFT_ID);
			}
			if (has_pedal_rumble)
			{
				set_as_selectable(VIB_ENGINE_ID);
				set_as_selectable(VIB_SKID_ID);
			}
			if (is_flag_set(all_cap, DeviceCaps.FORCE_FEEDBACK))
			{
				set_as_visible_but_not_selectable(FF_LABEL_ID);

				set_as_selectable(FF_STRENGTH_ID);
				set_as_selectable(FF_IMPACT_ID);
				// Nested, so the centering spring row needs force feedback as well as
				// CENTER_SPRING.
				if (is_flag_set(all_cap, DeviceCaps.CENTER_SPRING))
				{
					set_as_selectable(FF_CENTER_SPRING_ID);
				}
			}

			bool has_numeric_cap = is_flag_set(all_cap, DeviceCaps.NUMERIC_LED);

			// Both must hold, and can_player_adjust_numeric_display_setting returns false, so this
			// branch is never taken.
			if (can_player_adjust_numeric_display_setting() & has_numeric_cap)
			{
				set_as_visible_but_not_selectable(NUM_LABEL_ID);
				set_as_selectable(NUM_TYPE_ID);
			}
		}

		/// <summary>
		/// Hides every vibration, force-feedback and numeric row except the selected one, then
		/// re-enables the rows the devices support.
		/// </summary>
		private void setup_device_special_options()
		{
			string cur_sel = m_controller_settings_controller.GetCurrentSelectedID();

			optionally_set_as_hidden(VIB_LABEL_ID, cur_sel);
			optionally_set_as_hidden(VIB_DRIVING_ID, cur_sel);
			optionally_set_as_hidden(VIB_DRAFT_ID, cur_sel);
			optionally_set_as_hidden(VIB_ENGINE_ID, cur_sel);
			optionally_set_as_hidden(VIB_SKID_ID, cur_sel);

			optionally_set_as_hidden(FF_LABEL_ID, cur_sel);
			optionally_set_as_hidden(FF_STRENGTH_ID, cur_sel);
			optionally_set_as_hidden(FF_IMPACT_ID, cur_sel);
			optionally_set_as_hidden(FF_CENTER_SPRING_ID, cur_sel);
			
			optionally_set_as_hidden(NUM_LABEL_ID, cur_sel);
			optionally_set_as_hidden(NUM_TYPE_ID, cur_sel);

			enable_appropriate_els_for_devices();
		}

		/// <summary>
		/// Builds every row once, whatever the device, in fixed order: the Settings rows, then
		/// Vibration, Force Feedback, Numeric Display, Deadzones, Sensitivity, then blank rows.
		/// Which rows show is decided later by the layout pass.
		/// </summary>
		private void init_settings_controller()
		{
			string[] config_names = new[] {"Default", "Alternate"};

			List<string> wheel_rotation_name_list = new List<string>();
			string[] on_off = new[] { "Off", "On" };
			string[] shift_types = new[] { "Paddle", "Stick Shift" };
			string[] numeric_display_types = new[] { "Speed", "Fuel Remaining", "Laps Remaining" };
			List<MachVListSubDataElement> control_class_list = new List<MachVListSubDataElement>();

			// Each value becomes a label such as "540 degrees", in list order, so the chosen row
			// index maps back to the same list entry.
			int[] config_level_oldschool = Options_ControllerSettingsHandler.GetWheelRotationRangeList();
			foreach (int val in config_level_oldschool)
				wheel_rotation_name_list.Add(string.Format("{0} degrees", val));


			// load the control level to display the right text for the activate button
			set_configuration_display(m_player_idx, 0);

			control_class_list.Add(MachDataElementUtil.MakeVListCategory(INPUT_CATEGORY_ID));
			// Entries follow TRANSMISSION_LABELS order, so payload 0 is "Automatic".
			control_class_list.Add(MachDataElementUtil.MakeVListSubDataElement(CTL_TRANSMISSION_ID, MachDataElementUtil.CreateControlNodes(TRANSMISSION_LABELS), null));
			control_class_list.Add(MachDataElementUtil.MakeVListSubDataElement(CTL_CONFIGURATION_ID, MachDataElementUtil.CreateControlNodes(config_names), null));
			control_class_list.Add(MachDataElementUtil.MakeVListSubDataElement(WHL_DEVICE_ROTATION_RANGE_ID, MachDataElementUtil.CreateControlNodes(wheel_rotation_name_list.ToArray()), null));
			// fill_in_data selects this row with whl_shift_type.ToString(), and get_settings reads
			// the payload back as ShiftType.
			control_class_list.Add(MachDataElementUtil.MakeVListSubDataElement(WHL_SHIFT_TYPE_ID, MachDataElementUtil.CreateControlNodes(typeof(ShiftType), shift_types), null));
			control_class_list.Add(MachDataElementUtil.MakeVListSubDataElement(WHL_CLUTCH_W_STICK_SHIFT_ID, MachDataElementUtil.CreateBoolControlNodes(on_off, false), null));

			control_class_list.Add(MachDataElementUtil.MakeVListCategory(VIB_LABEL_ID));
			control_class_list.Add(MachDataElementUtil.MakeVListSubDataElement(VIB_DRIVING_ID, MachDataElementUtil.CreateBoolControlNodes(on_off, false), null));
			control_class_list.Add(MachDataElementUtil.MakeVListSubDataElement(VIB_DRAFT_ID, MachDataElementUtil.CreateBoolControlNodes(on_off, false), null));
			control_class_list.Add(MachDataElementUtil.MakeVListSubDataElement(VIB_ENGINE_ID, MachDataElementUtil.CreateBoolControlNodes(on_off, false), null));
			control_class_list.Add(MachDataElementUtil.MakeVListSubDataElement(VIB_SKID_ID, MachDataElementUtil.CreateBoolControlNodes(on_off, false), null));

			control_class_list.Add(MachDataElementUtil.MakeVListCategory(FF_LABEL_ID));
			// Slider rows come from m_sh, so each slider id added here needs a definition in
			// create_slider_helper.
			control_class_list.Add(m_sh.MakeSlider(FF_STRENGTH_ID));
			control_class_list.Add(MachDataElementUtil.MakeVListSubDataElement(FF_IMPACT_ID, MachDataElementUtil.CreateBoolControlNodes(on_off, false), null));
			control_class_list.Add(MachDataElementUtil.MakeVListSubDataElement(FF_CENTER_SPRING_ID, MachDataElementUtil.CreateBoolControlNodes(on_off, false), null));

			control_class_list.Add(MachDataElementUtil.MakeVListCategory(NUM_LABEL_ID));
			control_class_list.Add(MachDataElementUtil.MakeVListSubDataElement(NUM_TYPE_ID, MachDataElementUtil.CreateControlNodes(typeof(NumericDisplayType), numeric_display_types), null));

			control_class_list.Add(MachDataElementUtil.MakeVListCategory(DEADZONES_CATEGORY_ID));
			control_class_list.Add(m_sh.MakeSlider(CTL_STEERING_DZ_ID));
			control_class_list.Add(m_sh.MakeSlider(WHL_STEERING_DZ_ID));
			control_class_list.Add(m_sh.MakeSlider(WHL_THROTTLE_DZ_ID));
			control_class_list.Add(m_sh.MakeSlider(WHL_BRAKE_DZ_ID));
			control_class_list.Add(m_sh.MakeSlider(WHL_CLUTCH_DZ_ID));

			control_class_list.Add(MachDataElementUtil.MakeVListCategory(SENSITIVITY_CATEGORY_ID));
			control_class_list.Add(m_sh.MakeSlider(CTL_STEERING_SENSITIVITY_ID));
			control_class_list.Add(m_sh.MakeSlider(CTL_STEERING_SPEED_ID));
			control_class_list.Add(m_sh.MakeSlider(CTL_BRAKE_RANGE_ID));
			control_class_list.Add(m_sh.MakeSlider(CTL_BRAKE_RATE_ID));
			control_class_list.Add(m_sh.MakeSlider(CTL_THROTTLE_RANGE_ID));
			control_class_list.Add(m_sh.MakeSlider(CTL_THROTTLE_RATE_ID));
			control_class_list.Add(m_sh.MakeSlider(WHL_STEERING_RANGE_ID));
			control_class_list.Add(m_sh.MakeSlider(WHL_STEERING_SENSITIVITY_ID));
			control_class_list.Add(m_sh.MakeSlider(WHL_BRAKE_SENSITIVITY_ID));
			control_class_list.Add(m_sh.MakeSlider(WHL_THROTTLE_SENSITIVITY_ID));

			// blank lines
			const int num_blanks = 12;
			// Twelve blank rows are appended after the last slider.
			for (int i = 0; i < num_blanks; i++)
			{
				control_class_list.Add(MachDataElementUtil.MakeVListBlankLine());
			}

			// Starts in controller mode, so a later pass that finds the wheel selected resets the
			// selection to index 0.
			m_is_in_wheel_mode = false;
			// get_initial_selection reads the card list, so init_controller_select_controller must
			// run before this, as mach_init does.
			m_controller_settings_controller.Initialize(control_class_list, get_initial_selection(), m_anim_system);
		}

		/// <summary>
		/// Sets a slider row from a float by asking m_sh for the step id nearest to val.
		/// </summary>
		private void set_float_slider(string id, float val)
		{
			m_controller_settings_controller.SetSubControlSelectedById(id, m_sh.GetNearestStepId(id, val));
		}

		/// <summary>
		/// Pushes saved settings into the rows. The card is chosen before the layout pass at the
		/// end because that pass reads get_is_wheel; selection resets only when screen history has
		/// nothing stored.
		/// </summary>
		private void fill_in_data(Options_ControllerSettingsHandler.ControlSettings settings)
		{
			set_configuration_display(m_player_idx, settings.ctl_config);

			// Choice rows are selected by the string form of their index, bool or enum value.
			m_controller_settings_controller.SetSubControlSelectedById(CTL_CONFIGURATION_ID, settings.ctl_config.ToString());

			m_input_selection_list_controller.SetSelectedById(settings.is_wheel ? WHEEL_TITLE : get_controller_title());

			// Matches TRANSMISSION_LABELS: "0" is automatic, "1" is manual.
			m_controller_settings_controller.SetSubControlSelectedById(CTL_TRANSMISSION_ID, settings.auto_transmission ? "0" : "1");

			m_controller_settings_controller.SetSubControlSelectedById(WHL_DEVICE_ROTATION_RANGE_ID, settings.whl_rot_range_idx.ToString());

			set_float_slider(CTL_STEERING_SPEED_ID, settings.ctl_steering_speed);
			set_float_slider(CTL_STEERING_DZ_ID, settings.ctl_steering_dz);
			set_float_slider(CTL_STEERING_SENSITIVITY_ID, settings.ctl_steering_sens);

			set_float_slider(CTL_BRAKE_RANGE_ID, settings.ctl_brake_range);
			set_float_slider(CTL_THROTTLE_RANGE_ID, settings.ctl_throttle_range);
			set_float_slider(CTL_BRAKE_RATE_ID, settings.ctl_brake_rate);
			set_float_slider(CTL_THROTTLE_RATE_ID, settings.ctl_throttle_rate);

			set_float_slider(WHL_STEERING_DZ_ID, settings.whl_steering_dz);
			set_float_slider(WHL_STEERING_RANGE_ID, settings.whl_steering_range);
			set_float_slider(WHL_STEERING_SENSITIVITY_ID, settings.whl_steering_sens);
			set_float_slider(WHL_BRAKE_SENSITIVITY_ID, settings.whl_brake_sens);
			set_float_slider(WHL_THROTTLE_SENSITIVITY_ID, settings.whl_throttle_sens);

			m_controller_settings_controller.SetSubControlSelectedById(WHL_SHIFT_TYPE_ID, settings.whl_shift_type.ToString());
			m_controller_settings_controller.SetSubControlSelectedById(WHL_CLUTCH_W_STICK_SHIFT_ID, settings.whl_use_clutch.ToString());

			set_float_slider(FF_STRENGTH_ID, settings.ff_strength);
			m_controller_settings_controller.SetSubControlSelectedById(FF_IMPACT_ID, settings.ff_impact.ToString());
			m_controller_settings_controller.SetSubControlSelectedById(FF_CENTER_SPRING_ID, settings.ff_center_spring.ToString());

			set_float_slider(WHL_THROTTLE_DZ_ID, settings.whl_throttle_dz);
			set_float_slider(WHL_BRAKE_DZ_ID, settings.whl_brake_dz);
			set_float_slider(WHL_CLUTCH_DZ_ID, settings.whl_clutch_dz);

			m_controller_settings_controller.SetSubControlSelectedById(VIB_DRIVING_ID, settings.vib_driving.ToString());
			m_controller_settings_controller.SetSubControlSelectedById(VIB_DRAFT_ID, settings.vib_draft.ToString());
			m_controller_settings_controller.SetSubControlSelectedById(VIB_ENGINE_ID, settings.vib_engine.ToString());
			m_controller_settings_controller.SetSubControlSelectedById(VIB_SKID_ID, settings.vib_skid.ToString());

			m_controller_settings_controller.SetSubControlSelectedById(NUM_TYPE_ID, settings.num_type.ToString());

			bool should_reset_selections = false;
			// A stored selection, as when returning to this screen, keeps the player's place; null
			// or empty sends the selection to the first row.
			string selectionStorage = BaseSingleton<UIScreenHistory>.Instance.SelectionStorageGetSelected();
			if ((selectionStorage == null) || (selectionStorage == ""))
			{
				should_reset_selections = true;
			}
			setup_screen_for_wheel_or_controller(should_reset_selections);
		}

		private int get_ctl_configuration()
		{
			return m_controller_settings_controller.GetPayloadById<int>(CTL_CONFIGURATION_ID);
		}

		/// <summary>
		/// Handler for UpdateConfigurationDisplay: reads the configuration row's payload and
		/// refreshes the button labels for it.
		/// </summary>
		private void update_configuration_display()
		{
			int cur_ctl_cfg = get_ctl_configuration();
			set_configuration_display(m_player_idx, cur_ctl_cfg);
		}

		/// <summary>
		/// Writes, into each text of the four arrays, the game control that configuration cfg_idx
		/// binds to one button for this player; init_settings_controller calls it with
		/// configuration 0 before the rows exist.
		/// </summary>
		private void set_configuration_display(int player_idx, int cfg_idx)
		{
			IInputSystem ipts = InputSys.Global();
			foreach (TextMeshProUGUI text in m_left_shoulder_text)
			{
				text.text = ipts.GetGameControlNameForControllerControlType(player_idx, cfg_idx,
					ControllerDigitalControlType.L_BUMPER);
			}
			foreach (TextMeshProUGUI text in m_right_shoulder_text)
			{
				text.text = ipts.GetGameControlNameForControllerControlType(player_idx, cfg_idx,
					ControllerDigitalControlType.R_BUMPER);
			}
			foreach (TextMeshProUGUI text in m_alt_1_text)
			{
				text.text = ipts.GetGameControlNameForControllerControlType(player_idx, cfg_idx,
					ControllerDigitalControlType.WEST);
			}
			foreach (TextMeshProUGUI text in m_alt_2_text)
			{
				text.text = ipts.GetGameControlNameForControllerControlType(player_idx, cfg_idx,
					ControllerDigitalControlType.NORTH);
			}
		}

		/// <summary>
		/// Headers use this state: drawn and enabled but skipped when moving the selection.
		/// </summary>
		private void set_as_visible_but_not_selectable(string id)
		{
			m_controller_settings_controller.SetIsEnabledById(id, true);
			m_controller_settings_controller.SetIsSelectableById(id, false);
			m_controller_settings_controller.SetIsVisibleById(id, true);
		}

		/// <summary>
		/// Enabled, selectable and visible are always set together; set_as_hidden clears all three.
		/// </summary>
		private void set_as_selectable(string id)
		{
			m_controller_settings_controller.SetIsEnabledById(id, true);
			m_controller_settings_controller.SetIsSelectableById(id, true);
			m_controller_settings_controller.SetIsVisibleById(id, true);
		}

		private void optionally_set_as_hidden(string id, string cur_sel)
		{
			if (id != cur_sel)//Need to check this so players can manipulate the slider on PC
			{
				set_as_hidden(id);
			}
		}

		private void set_as_hidden(string id)
		{
			m_controller_settings_controller.SetIsEnabledById(id, false);
			m_controller_settings_controller.SetIsSelectableById(id, false);
			m_controller_settings_controller.SetIsVisibleById(id, false);
		}

		/// <summary>
		/// Shared gate for shift-related rows: selectable when the policy exposes transmission,
		/// otherwise fully hidden.
		/// </summary>
		private void set_as_selectable_if_shift_exposed(string id)
		{
			if (is_shift_exposed_to_player())
			{
				set_as_selectable(id);
			}
			else
			{
				set_as_hidden(id);
			}
		}

		private bool is_visible(string id)
		{
			return m_controller_settings_controller.GetIsVisibleById(id);
		}

		private void hide_test_button_prompt()
		{
			if (m_test_button != null)
			{
				m_test_button.SetActive(false);
			}
		}

		/// <summary>
		/// Null entries are skipped, but prompts itself must not be null.
		/// </summary>
		private static void set_buttonprompts_active(ButtonPrompt[] prompts, bool b)
		{
			for (int i = 0; i < prompts.Length; i++)
			{
				if (prompts[i] != null)
				{
					prompts[i].gameObject.SetActive(b);
				}
			}
		}

		/// <summary>
		/// Config prompts are the array hidden during popup mode; popup prompts below are the array
		/// hidden during normal mode.
		/// </summary>
		private void set_config_button_prompts_active(bool b)
		{
			set_buttonprompts_active(m_button_prompts_to_hide_while_in_popup_mode, b);
		}

		private void set_popup_button_prompts_active(bool b)
		{
			set_buttonprompts_active(m_button_prompts_to_hide_while_in_normal_mode, b);
		}
		
		/// <summary>
		/// Inverse of set_float_slider: turns the row's int payload back into a float through m_sh.
		/// </summary>
		private float get_float_slider(string id)
		{
			int payload = m_controller_settings_controller.GetPayloadById<int>(id);
			return m_sh.GetVal(id, payload);
		}

		/// <summary>
		/// Snapshot of every row, visible or not, so hidden rows still report their last values.
		/// </summary>
		private Options_ControllerSettingsHandler.ControlSettings get_settings()
		{
			var ccsc = m_controller_settings_controller;//less typing
			return new Options_ControllerSettingsHandler.ControlSettings(){
				is_wheel = get_is_wheel(),
				auto_transmission = get_is_auto_transmission(),
				ctl_config = ccsc.GetPayloadById<int>(CTL_CONFIGURATION_ID),
				ctl_steering_sens = get_float_slider(CTL_STEERING_SENSITIVITY_ID),
				ctl_brake_range = get_float_slider(CTL_BRAKE_RANGE_ID),
				ctl_throttle_range = get_float_slider(CTL_THROTTLE_RANGE_ID),
				ctl_brake_rate = get_float_slider(CTL_BRAKE_RATE_ID),
				ctl_throttle_rate = get_float_slider(CTL_THROTTLE_RATE_ID),
				ctl_steering_dz = get_float_slider(CTL_STEERING_DZ_ID),
				ctl_steering_speed = get_float_slider(CTL_STEERING_SPEED_ID),
				whl_rot_range_idx = ccsc.GetPayloadById<int>(WHL_DEVICE_ROTATION_RANGE_ID),
				whl_steering_sens = get_float_slider(WHL_STEERING_SENSITIVITY_ID),
				whl_brake_sens = get_float_slider(WHL_BRAKE_SENSITIVITY_ID),
				whl_throttle_sens = get_float_slider(WHL_THROTTLE_SENSITIVITY_ID),
				whl_steering_dz = get_float_slider(WHL_STEERING_DZ_ID),
				whl_throttle_dz = get_float_slider(WHL_THROTTLE_DZ_ID),
				whl_brake_dz = get_float_slider(WHL_BRAKE_DZ_ID),
				whl_clutch_dz = get_float_slider(WHL_CLUTCH_DZ_ID),
				whl_steering_range = get_float_slider(WHL_STEERING_RANGE_ID),
				whl_shift_type = ccsc.GetPayloadById<ShiftType>(WHL_SHIFT_TYPE_ID),
				whl_use_clutch = ccsc.GetPayloadById<bool>(WHL_CLUTCH_W_STICK_SHIFT_ID),
				vib_driving = ccsc.GetPayloadById<bool>(VIB_DRIVING_ID),
				vib_draft = ccsc.GetPayloadById<bool>(VIB_DRAFT_ID),
				vib_engine = ccsc.GetPayloadById<bool>(VIB_ENGINE_ID),
				vib_skid = ccsc.GetPayloadById<bool>(VIB_SKID_ID),
				ff_impact = ccsc.GetPayloadById<bool>(FF_IMPACT_ID),
				ff_strength = get_float_slider(FF_STRENGTH_ID),
				ff_center_spring = ccsc.GetPayloadById<bool>(FF_CENTER_SPRING_ID),
				num_type = ccsc.GetPayloadById<NumericDisplayType>(NUM_TYPE_ID),
			};
		}

		/// <summary>
		/// Each definition gives id, label, minimum, maximum and step. Ranges differ: wheel
		/// steering deadzone spans 0 to 0.05 in 0.005 steps (10 increments), brake and throttle
		/// rates span 0.5 to 1.5 in 0.1 steps (10 increments).
		/// </summary>
		private static SliderHelper create_slider_helper()
		{
			return new SliderHelper(new List<SliderHelper.SliderDef>(){
				new SliderHelper.SliderDef(CTL_STEERING_SPEED_ID, CTL_STEERING_SPEED_ID, 0f, 1f, 0.05f),
				new SliderHelper.SliderDef(WHL_STEERING_RANGE_ID, WHL_STEERING_RANGE_ID, 0f, 1f, 0.1f),
				new SliderHelper.SliderDef(FF_STRENGTH_ID, FF_STRENGTH_ID, 0f, 1f, 0.1f),
				new SliderHelper.SliderDef(CTL_STEERING_DZ_ID, CTL_STEERING_DZ_LABEL, 0f, 0.75f, 0.05f),
				new SliderHelper.SliderDef(WHL_STEERING_DZ_ID, CTL_STEERING_DZ_LABEL, 0f, 0.05f, 0.005f),
				new SliderHelper.SliderDef(WHL_THROTTLE_DZ_ID, WHL_THROTTLE_DZ_LABEL, 0f, DZ_MAX, DZ_STEP),
				new SliderHelper.SliderDef(WHL_BRAKE_DZ_ID, WHL_BRAKE_DZ_LABEL, 0f, DZ_MAX, DZ_STEP),
				new SliderHelper.SliderDef(WHL_CLUTCH_DZ_ID, WHL_CLUTCH_DZ_LABEL, 0f, DZ_MAX, DZ_STEP),
				new SliderHelper.SliderDef(CTL_STEERING_SENSITIVITY_ID, CTL_STEERING_SENSITIVITY_LABEL, 0f, 1f, 0.05f),
				new SliderHelper.SliderDef(CTL_BRAKE_RANGE_ID, CTL_BRAKE_RANGE_LABEL, 0f, 1f, 0.1f),
				new SliderHelper.SliderDef(CTL_THROTTLE_RANGE_ID, CTL_THROTTLE_RANGE_LABEL, 0f, 1f, 0.1f),
				new SliderHelper.SliderDef(CTL_BRAKE_RATE_ID, CTL_BRAKE_RATE_LABEL, 0.5f, 1.5f, 0.1f),
				new SliderHelper.SliderDef(CTL_THROTTLE_RATE_ID, CTL_THROTTLE_RATE_LABEL, 0.5f, 1.5f, 0.1f),
				new SliderHelper.SliderDef(WHL_STEERING_SENSITIVITY_ID, CTL_STEERING_SENSITIVITY_LABEL, 0f, 1f, 0.1f),
				new SliderHelper.SliderDef(WHL_BRAKE_SENSITIVITY_ID, WHL_BRAKE_SENSITIVITY_LABEL, 0f, 1f, 0.1f),
				new SliderHelper.SliderDef(WHL_THROTTLE_SENSITIVITY_ID, WHL_THROTTLE_SENSITIVITY_LABEL, 0f, 1f, 0.1f),
			});
		}

		/// <summary>
		/// Opens the card popup: normal-mode prompts off, popup prompts on, popup shown and
		/// settings hidden; select_controller_select undoes the prompt and settings parts.
		/// </summary>
		private void enable_input_selection_screen()
		{
			set_config_button_prompts_active(false);
			set_popup_button_prompts_active(true);
			m_popup_canvas_group.alpha = 1f;
			m_settings_canvas_group.alpha = 0f;
		}

		/// <summary>
		/// Created first in mach_init; every slider row is made, written and read through it.
		/// </summary>
		SliderHelper m_sh;

		/// <summary>
		/// Set through the SetPlayerIdx message and passed to set_configuration_display.
		/// </summary>
		private int m_player_idx = 0;//always default to primary, the shell can override via SetPlayerIdx

		private void set_player_idx(int idx)
		{
			m_player_idx = idx;
		}
		
		/// <summary>
		/// Order matters: m_sh before the settings list, whose sliders come from it, and the card
		/// list before the settings list, whose initial row reads it; handlers are registered last.
		/// </summary>
		protected override void mach_init()
		{
			m_sh = create_slider_helper();

			set_config_button_prompts_active(true);
			set_popup_button_prompts_active(false);

			init_controller_select_controller();
			init_settings_controller();

			// Handlers returning IEnumerator are registered with RegisterAction, plain methods
			// with RegisterImmediateAction, and value getters with RegisterRequest.
			m_msg_handler_registry.RegisterImmediateAction<int>("SetPlayerIdx", set_player_idx);

			m_msg_handler_registry.RegisterRequest<bool>("GetIsWheel", get_is_wheel);
			m_msg_handler_registry.RegisterImmediateAction("SelectControllerWheelLeft", select_controller_wheel_left);
			m_msg_handler_registry.RegisterImmediateAction("SelectControllerWheelRight", select_controller_wheel_right);
			m_msg_handler_registry.RegisterAction<bool>("SelectControllerSelect", select_controller_select);
			m_msg_handler_registry.RegisterImmediateAction("InitScreenForWheelOrController", init_screen_for_wheel_or_controller);
			m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
			m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
			m_msg_handler_registry.RegisterAction("SelectLeft", select_left);
			m_msg_handler_registry.RegisterAction("SelectRight", select_right);
			m_msg_handler_registry.RegisterImmediateAction<Options_ControllerSettingsHandler.ControlSettings>("FillInData", fill_in_data);
			m_msg_handler_registry.RegisterImmediateAction("UpdateConfigurationDisplay", update_configuration_display);
			m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
			// Lets other code hide any row by id; a later layout pass can show it again if a show
			// method covers that id.
			m_msg_handler_registry.RegisterImmediateAction<string>("HideOption", set_as_hidden);
			m_msg_handler_registry.RegisterImmediateAction("HideTestButtonPrompt", hide_test_button_prompt);

			m_msg_handler_registry.RegisterImmediateAction("EnableInputSelectionScreen", enable_input_selection_screen);
			m_msg_handler_registry.RegisterImmediateAction<bool>("SetInputSelectionScreenChoice", set_is_wheel);

			m_msg_handler_registry.RegisterRequest<Options_ControllerSettingsHandler.ControlSettings>("GetSettings", get_settings);
		}

	}
}
