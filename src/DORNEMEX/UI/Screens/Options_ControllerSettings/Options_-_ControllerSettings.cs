/*
 * Drives one player's controller settings screen. It snapshots the player's stored per-player
 * settings into a ControlSettings value and fills the screen with it. It then loops on input,
 * first in a wheel-or-gamepad selection mode when that screen is enabled, then in a configuration
 * mode. Values move between stored data and the screen only through
 * settings_data_to_control_settings, apply_settings and the screen's "GetSettings" value. On
 * cancel, the screen is compared with the snapshot from mach_init to decide whether to offer
 * saving, and the result goes back through an Options_ControllerSettingsReturn.
 */
using UnityEngine;
using System.Collections;

using DORNEMEX.UI.MachUI;
using DORNEMEX;

namespace DORNEMEX.UI.Screens.Options_ControllerSettings
{
  /// <summary>
  /// When built by GetExitValue, selection is never assigned and so keeps the enum default, EXIT,
  /// the first member; exit_screen is the path that sets it explicitly.
  /// </summary>
  public class Options_ControllerSettingsReturn : HandlerReturn
  {
    public enum ReturnValue
    {
      EXIT,
      NONE,
      DEVICE_FEATURES,
    }

    public ReturnValue selection;

    public Options_ControllerSettingsReturn(HandlerAction action_to_exit) : base(action_to_exit) { }

  }

  public class Options_ControllerSettingsHandler :
    AMachScreenHandler<Options_ControllerSettingsReturn>
  {
    /// <summary>
    /// mach_update switches on this. SELECT_CONTROLLER waits for the wheel-or-gamepad choice, and
    /// CONFIG edits individual values; the mode only moves from SELECT_CONTROLLER to CONFIG.
    /// </summary>
    private enum ScreenMode
    {
      SELECT_CONTROLLER,
      CONFIG,
    }

    /// <summary>
    /// player_num is zero-based: get_tab_name shows it plus one, and index 0 is treated specially
    /// by the policy checks below.
    /// </summary>
    public Options_ControllerSettingsHandler(int player_num) : base(typeof(Options_ControllerSettings).ToString(), HandlerAction.HA_PRESENT)
    {
      m_player_num = player_num;
    }

    public override Options_ControllerSettingsReturn GetExitValue()
    {
      return new Options_ControllerSettingsReturn(HandlerAction.HA_EXIT);
    }

    /// <summary>
    /// Always returns true so callers can assign the result straight to should_exit and end the
    /// update loop in the same statement.
    /// </summary>
    private bool exit_screen(HandlerAction action_to_exit, Options_ControllerSettingsReturn.ReturnValue return_value)
    {
      Options_ControllerSettingsReturn ret = new Options_ControllerSettingsReturn(action_to_exit);
      ret.selection = return_value;
      SetReturnValue(ret);
      return true;
    }

    /// <summary>
    /// True on PC or for any player after index 0; otherwise mach_init skips the choice and decides
    /// wheel versus gamepad from the connected controls.
    /// </summary>
    private bool should_show_input_selection_screen()
    {
      return (PlatformProxy.platformFeatures.GetPlatformType().isPC
              || m_player_num > 0);
    }

    /// <summary>
    /// False for player index 0 regardless of Policy; when false, mach_init hides the Transmission
    /// option and apply_settings leaves automaticTransmission untouched.
    /// </summary>
    private bool transmission_is_set_in_controller_settings()
    {
      return (m_player_num > 0 && Policy.IsTransmissionPresentedAsUserFacingOption());
    }
    /// <summary>
    /// Testing is offered on PC for every player, but elsewhere only for player index 0;
    /// mach_update checks this again before honouring START.
    /// </summary>
    private bool player_can_test_controller()
    {
      return (PlatformProxy.platformFeatures.GetPlatformType().isPC || m_player_num == 0);
    }

    protected override bool subscreen_popup_is_up()
    {
      return m_popup_is_up;
    }

    /// <summary>
    /// Screen-side view of the settings. ctl_brake_range and ctl_throttle_range hold one minus the
    /// stored sensitivities, and whl_rot_range_idx is an index into GetWheelRotationRangeList
    /// rather than a degree value.
    /// </summary>
    public struct ControlSettings
    {
      public bool is_wheel;

      public bool auto_transmission;

      public int ctl_config;
      public float ctl_steering_sens;
      public float ctl_brake_range;
      public float ctl_throttle_range;
      public float ctl_steering_dz;
      public float ctl_steering_speed;
      public float ctl_brake_rate;
      public float ctl_throttle_rate;

      public int whl_rot_range_idx;
      public float whl_steering_sens;
      public float whl_brake_sens;
      public float whl_throttle_sens;
      public float whl_steering_dz;
      public float whl_throttle_dz;
      public float whl_brake_dz;
      public float whl_clutch_dz;
      public float whl_steering_range;
      public GameState.Settings.ShiftType whl_shift_type;
      public bool whl_use_clutch;

      public bool vib_driving;
      public bool vib_draft;
      public bool vib_engine;
      public bool vib_skid;

      public bool ff_impact;
      public float ff_strength;
      public bool ff_center_spring;

      public Input.TelemetryData.NumericDisplayType num_type;
    }
    /// <summary>
    /// Compares every field of ControlSettings, floats through Mathf.Approximately so values that
    /// come back slightly off after passing through the screen do not count as edits; a changed
    /// wheel/gamepad choice counts as a change.
    /// </summary>
    private bool settings_are_equal(ControlSettings a, ControlSettings b)
    {
      return (
           a.is_wheel == b.is_wheel
        && a.auto_transmission == b.auto_transmission
        && a.ctl_config == b.ctl_config
        && Mathf.Approximately(a.ctl_steering_sens, b.ctl_steering_sens)
        && Mathf.Approximately(a.ctl_brake_range, b.ctl_brake_range)
        && Mathf.Approximately(a.ctl_throttle_range, b.ctl_throttle_range)
        && Mathf.Approximately(a.ctl_brake_rate, b.ctl_brake_rate)
        && Mathf.Approximately(a.ctl_throttle_rate, b.ctl_throttle_rate)
        && Mathf.Approximately(a.ctl_steering_dz, b.ctl_steering_dz)
        && Mathf.Approximately(a.ctl_steering_speed, b.ctl_steering_speed)
        && a.whl_rot_range_idx == b.whl_rot_range_idx
        && Mathf.Approximately(a.whl_steering_sens, b.whl_steering_sens)
        && Mathf.Approximately(a.whl_brake_sens, b.whl_brake_sens)
        && Mathf.Approximately(a.whl_throttle_sens, b.whl_throttle_sens)
        && Mathf.Approximately(a.whl_steering_dz, b.whl_steering_dz)
        && Mathf.Approximately(a.whl_throttle_dz, b.whl_throttle_dz)
        && Mathf.Approximately(a.whl_brake_dz, b.whl_brake_dz)
        && Mathf.Approximately(a.whl_clutch_dz, b.whl_clutch_dz)
        && Mathf.Approximately(a.whl_steering_range, b.whl_steering_range)
        && a.whl_shift_type == b.whl_shift_type
        && a.whl_use_clutch == b.whl_use_clutch
        && a.vib_driving == b.vib_driving
        && a.vib_draft == b.vib_draft
        && a.vib_engine == b.vib_engine
        && a.vib_skid == b.vib_skid
        && a.ff_impact == b.ff_impact
        && Mathf.Approximately(a.ff_strength, b.ff_strength)
        && a.ff_center_spring == b.ff_center_spring
        && a.num_type == b.num_type
      );
    }

    private ControlSettings get_settings_from_screen()
    {
      return m_screen.GetValue<ControlSettings>("GetSettings");
    }
    /// <summary>
    /// Static so the defaults path in mach_update can convert a settings object other than this
    /// player's stored one.
    /// </summary>
    private static ControlSettings settings_data_to_control_settings(GameState.Settings.PerPlayerSettings data)
    {
      ControlSettings ret = new ControlSettings();

      ret.is_wheel = data.wheelHint;

      ret.auto_transmission = data.automaticTransmission;

      ret.ctl_config = data.gamepadConfiguration;
      ret.ctl_steering_sens = data.steeringSensitivity;
      // Inverted on the way in and again in apply_settings: a brakeSensitivity of 0.25 shows as a
      // range of 0.75 and is written back as 1 - 0.75 = 0.25.
      ret.ctl_brake_range = 1 - data.brakeSensitivity;
      ret.ctl_throttle_range = 1 - data.throttleSensitivity;
      ret.ctl_brake_rate = data.brakeRate;
      ret.ctl_throttle_rate = data.throttleRate;
      ret.ctl_steering_dz = data.gamepadSteeringDeadzone;
      ret.ctl_steering_speed = data.gamepadSteeringSpeed;

      // A degree value not in the list maps to index 0, so a stored 1000 is shown, and later
      // saved, as 180.
      ret.whl_rot_range_idx = FindSteeringRangeIdx(data.steeringRange);
      ret.whl_steering_sens = data.wheelSteeringSensitivity;
      ret.whl_brake_sens = data.wheelBrakeSensitivity;
      ret.whl_throttle_sens = data.wheelThrottleSensitivity;
      ret.whl_steering_dz = data.deadzoneSteering;
      ret.whl_throttle_dz = data.deadzoneThrottle;
      ret.whl_brake_dz = data.deadzoneBrake;
      ret.whl_clutch_dz = data.deadzoneClutch;
      ret.whl_steering_range = data.wheelSteeringRange;
      ret.whl_shift_type = data.wheelShiftType;
      ret.whl_use_clutch = data.wheelClutchOn;

      // Rumble flags are stored as ints; any nonzero value reads as on, and apply_settings writes
      // them back as 1 or 0.
      bool rumbleEnabled = data.rumbleEnabled != 0;
      bool draftRumbleEnabled = data.draftRumbleEnabled != 0;
      ret.vib_driving = rumbleEnabled;
      ret.vib_draft = draftRumbleEnabled;
      ret.vib_engine = data.engineRumble;
      ret.vib_skid = data.skidRumble;

      ret.ff_impact = data.wheelForceEffectsOn;
      ret.ff_strength = data.wheelForceFeedbackStrength;
      ret.ff_center_spring = data.wheelCenterSpring;

      ret.num_type = data.numDisplayType;

      return ret;
    }
    private ControlSettings get_settings_from_settings_data()
    {
      return settings_data_to_control_settings(GameState.GSProxy.playerState.GetPerPlayerSettingsData(m_player_num));
    }

    /// <summary>
    /// Writes each ControlSettings field onto the per-player data object fetched for m_player_num,
    /// undoing the conversions made in settings_data_to_control_settings.
    /// </summary>
    private void apply_settings(ControlSettings c)
    {
      var data = GameState.GSProxy.playerState.GetPerPlayerSettingsData(m_player_num);

      if (transmission_is_set_in_controller_settings())
      {
        data.automaticTransmission = c.auto_transmission;
      }

      data.wheelHint = c.is_wheel;

      data.steeringSensitivity = c.ctl_steering_sens;
      data.brakeSensitivity = 1 - c.ctl_brake_range;
      data.throttleSensitivity = 1 - c.ctl_throttle_range;
      data.brakeRate = c.ctl_brake_rate;
      data.throttleRate = c.ctl_throttle_rate;
      data.gamepadConfiguration = c.ctl_config;
      data.gamepadSteeringDeadzone = c.ctl_steering_dz;
      data.gamepadSteeringSpeed = c.ctl_steering_speed;

      // whl_rot_range_idx must lie in 0..7 or this indexing throws; FindSteeringRangeIdx only ever
      // produces indexes in that range.
      data.steeringRange = GetWheelRotationRangeList()[c.whl_rot_range_idx];
      data.wheelSteeringSensitivity = c.whl_steering_sens;
      data.wheelBrakeSensitivity = c.whl_brake_sens;
      data.wheelThrottleSensitivity = c.whl_throttle_sens;
      data.deadzoneSteering = c.whl_steering_dz;
      data.deadzoneThrottle = c.whl_throttle_dz;
      data.deadzoneBrake = c.whl_brake_dz;
      data.deadzoneClutch = c.whl_clutch_dz;
      data.wheelShiftType = c.whl_shift_type;
      data.wheelClutchOn = c.whl_use_clutch;
      data.wheelSteeringRange = c.whl_steering_range;

      data.rumbleEnabled = c.vib_driving ? 1 : 0;
      data.draftRumbleEnabled = c.vib_draft ? 1 : 0;
      data.engineRumble = c.vib_engine;
      data.skidRumble = c.vib_skid;

      data.wheelForceEffectsOn = c.ff_impact;
      data.wheelForceFeedbackStrength = c.ff_strength;
      data.wheelCenterSpring = c.ff_center_spring;

      data.numDisplayType = c.num_type;
    }

    /// <summary>
    /// The screen's values are always copied into the settings data; the memory-card save only runs
    /// when save is true.
    /// </summary>
    protected override IEnumerator save_changes(bool save)
    {
      save_current_settings();

      if (save)
      {
        yield return Utility.MemCard.MemCardSystem.Save();
      }
    }

    /// <summary>
    /// Nothing is undone here, because the settings data is only changed by save_changes and by the
    /// test popup path, which restores its own writes.
    /// </summary>
    protected override IEnumerator cancel_changes(bool save)
    {
      yield break;
    }

    /// <summary>
    /// Measured against the snapshot taken in mach_init, not against the current stored data, so
    /// values the test popup wrote and then reverted are not considered.
    /// </summary>
    protected override bool changes_were_made()
    {
      ControlSettings c_screen = get_settings_from_screen();
      return (!settings_are_equal(m_orig_settings, c_screen));
    }

    protected override string get_tab_name()
    {
      return string.Format("Player {0} Controls", m_player_num + 1);
    }

    protected override void mach_init()
    {
      // Taken before FillInData so the screen starts out equal to the baseline that
      // changes_were_made compares against.
      m_orig_settings = get_settings_from_settings_data();

      m_screen.DoImmediateAction("SetPlayerIdx", m_player_num);

      // Cannot set this option for player 1.
      if (!transmission_is_set_in_controller_settings())
      {
        m_screen.DoImmediateAction("HideOption", "Transmission");
      }

      if (!player_can_test_controller())
      {
        m_screen.DoImmediateAction("HideTestButtonPrompt");
      }

      m_screen.DoImmediateAction("FillInData", m_orig_settings);

      if (should_show_input_selection_screen())
      {
        m_screen.DoImmediateAction("EnableInputSelectionScreen");
        m_screen_mode = ScreenMode.SELECT_CONTROLLER;
      }
      else
      {
        // Without the selection screen, wheel versus gamepad comes from whether this player's
        // controls report a wheel, and the screen goes straight to configuration.
        bool is_wheel = InputSys.Global().GetPlayerControls(m_player_num).HasWheel();
        m_screen.DoImmediateAction("SetInputSelectionScreenChoice", is_wheel);

        m_screen.DoImmediateAction("InitScreenForWheelOrController");
        m_screen_mode = ScreenMode.CONFIG;
      }

      base.mach_init();
    }

    private void save_current_settings()
    {
      ControlSettings c_screen = get_settings_from_screen();

      apply_settings(c_screen);
    }

    /// <summary>
    /// Snapshots the stored values into m_temp_settings before overwriting them with the screen's,
    /// so the test popup runs with the edited settings and revert_to_temp_values can write the
    /// snapshot back afterwards.
    /// </summary>
    private void apply_temp_settings()
    {
      m_temp_settings = get_settings_from_settings_data();
      ControlSettings c_screen = get_settings_from_screen();

      apply_settings(c_screen);
    }

    /// <summary>
    /// Restores through the same conversions, so a steering range missing from the list comes back
    /// as index 0, that is 180 degrees.
    /// </summary>
    private void revert_to_temp_values()
    {
      apply_settings(m_temp_settings);
    }

    /// <summary>
    /// Runs until a branch calls exit_screen. Each pass handles at most one input, and the branches
    /// that open popups wait for them to finish before continuing.
    /// </summary>
    protected override IEnumerator mach_update()
    {
      bool should_exit = false;
      while (!should_exit)
      {
        bool did_yield = false;

        switch (m_screen_mode)
        {
          case ScreenMode.SELECT_CONTROLLER:
            {
              if (m_input_state.ACCEPT_BTN)
              {
                AudioSystem.DORNEMEXAudio.PlayUISound(AudioSystem.UISound.Action);
                yield return m_screen.DoAction("OnInteract");

                bool move_to_config = true;
                bool can_be_wheel = m_screen.GetValue<bool>("GetIsWheel");
                // Only a wheel choice goes through the wheel setup popup; m_interruptible is
                // cleared while it is up, and declining it leaves the player on the selection
                // screen.
                if (can_be_wheel)
                {
                  m_popup_is_up = true;
                  Popups.Intro_WheelSetup.Intro_WheelSetupHandler wheel_setup_handler = new Popups.Intro_WheelSetup.Intro_WheelSetupHandler(HandlerAction.HA_ACCEPT);
                  m_interruptible = false;
                  yield return MachUIWindowManager.DoScreen(wheel_setup_handler);
                  m_interruptible = true;
                  m_popup_is_up = false;

                  if (!wheel_setup_handler.GetReturnValue().accept)
                  {
                    move_to_config = false;
                  }
                }

                if (move_to_config)
                {
                  AudioSystem.DORNEMEXAudio.PlayUISound(AudioSystem.UISound.PopupUnpresent);
                  // The screen receives the originally stored wheel flag, not the choice just
                  // made.
                  yield return m_screen.DoAction("SelectControllerSelect", m_orig_settings.is_wheel);
                  m_screen_mode = ScreenMode.CONFIG;
                }
              }
              else if (m_input_state.RIGHT)
              {
                m_screen.DoImmediateAction("SelectControllerWheelRight");
              }
              else if (m_input_state.LEFT)
              {
                m_screen.DoImmediateAction("SelectControllerWheelLeft");
              }
              break;
            }
          case ScreenMode.CONFIG:
            {
              if (m_input_state.CANCEL_BTN)
              {
                // With unsaved edits, a popup decides the outcome. Accepting saves and exits, and
                // cancelling stays on the screen. Any other answer exits with HA_CONFIRM without
                // saving. With no edits the screen exits with HA_BACK.
                if (changes_were_made())
                {
                  var popupHandler = new Popups.BasicPopup.BasicPopupHandler(HandlerAction.HA_ACCEPT);
                  yield return update_yield(MachUIWindowManager.DoScreen(popupHandler), ref did_yield);

                  if (popupHandler.GetReturnValue().Accepted())
                  {
                    yield return save_changes(true);
                    should_exit = exit_screen(HandlerAction.HA_CONFIRM, Options_ControllerSettingsReturn.ReturnValue.EXIT);
                  }
                  else if (popupHandler.GetReturnValue().Canceled())
                  {
                    should_exit = false;
                  }
                  else
                  {
                    should_exit = exit_screen(HandlerAction.HA_CONFIRM, Options_ControllerSettingsReturn.ReturnValue.EXIT);
                  }
                }
                else
                {
                  should_exit = exit_screen(HandlerAction.HA_BACK, Options_ControllerSettingsReturn.ReturnValue.EXIT);
                }
              }
              else if (player_can_test_controller() && m_input_state.START)
              {
                play_sound(HandlerAction.HA_OPTION);

                apply_temp_settings();

                Popups.TestInput_Popup.TestInput_PopupHandler test_input_handler = new Popups.TestInput_Popup.TestInput_PopupHandler(HandlerAction.HA_ACCEPT, m_player_num);
                yield return update_yield(MachUIWindowManager.DoScreen(test_input_handler), ref did_yield);

                revert_to_temp_values();
              }
              else if (m_input_state.ALT2_BTN)
              {
                play_sound(HandlerAction.HA_OPTION);

                // restore defaults
                var data = GameState.Settings.Defaults.MakeDefaults(GameState.GSProxy.playerState.GetSettingsData().experience);
                ControlSettings c_screen = get_settings_from_screen();

                ControlSettings c_defaults = settings_data_to_control_settings(data.perPlayerSettings[m_player_num]);
                // The wheel/gamepad choice and rotation range index are kept from the screen, so
                // restoring defaults does not switch input type or rotation range.
                c_defaults.is_wheel = c_screen.is_wheel;
                c_defaults.whl_rot_range_idx = c_screen.whl_rot_range_idx;

                m_screen.DoImmediateAction("FillInData", c_defaults);
              }
              else if (m_input_state.UP)
              {
                m_screen.DoImmediateAction("SelectUp");
              }
              else if (m_input_state.DOWN)
              {
                m_screen.DoImmediateAction("SelectDown");
              }
              else if (m_input_state.RIGHT)
              {
                // After the left or right action finishes, the configuration display is refreshed
                // so dependent values reflect the new selection.
                yield return update_yield(m_screen.DoAction("SelectRight"), ref did_yield);
                change_config();
              }
              else if (m_input_state.LEFT)
              {
                yield return update_yield(m_screen.DoAction("SelectLeft"), ref did_yield);
                change_config();
              }
              break;
            }
        }

        // If no branch yielded through update_yield in this pass, wait one frame so the loop does
        // not spin and reread the same input within a frame.
        if (!did_yield)
        {
          yield return null;
        }
      }
    }

    private void change_config()
    {
      m_screen.DoImmediateAction("UpdateConfigurationDisplay");
    }

    /// <summary>
    /// Allocates a new array on every call; values are rotation degrees, and their positions are
    /// the indexes held in whl_rot_range_idx.
    /// </summary>
    public static int[] GetWheelRotationRangeList()
    {
      return new int[8] { 180, 240, 270, 360, 540, 720, 900, 1080 };
    }

    /// <summary>
    /// Example: 900 is at position 6, so it returns 6; 1000 matches nothing, so FindIndex gives -1
    /// and the result falls back to 0.
    /// </summary>
    public static int FindSteeringRangeIdx(int range)
    {
      var ranges = GetWheelRotationRangeList();
      int idx = System.Array.FindIndex(ranges, x => x == range);

      // Default if there's no matching range defined.
      if (idx < 0) idx = 0;

      return idx;
    }

    private int m_player_num;
    /// <summary>
    /// Baseline for change detection, set once in mach_init and not updated by saves made while the
    /// screen stays open.
    /// </summary>
    private ControlSettings m_orig_settings;
    /// <summary>
    /// Holds the stored values captured just before a controller test so they can be written back
    /// when the test popup closes.
    /// </summary>
    private ControlSettings m_temp_settings;
    private ScreenMode m_screen_mode;
    /// <summary>
    /// Reported to the base class through subscreen_popup_is_up while the wheel setup popup is
    /// open.
    /// </summary>
    private bool m_popup_is_up;
  }
}
