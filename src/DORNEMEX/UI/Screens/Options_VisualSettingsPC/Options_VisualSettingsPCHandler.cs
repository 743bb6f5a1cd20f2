/*
 * Runs the input loop for the PC display settings screen, reading its rows back by the id strings
 * in Options_VisualSettingsPCConstants. The screen-adjustment slider reports an integer, which is
 * converted to a scale factor and written into the settings data after every left, right or reset.
 * Resolution, monitor, vsync and quality options are applied only in save_changes. Change
 * detection is left to the screen's HaveMadeChanges request, and cancelling restores only the
 * scale recorded at init.
 */
using UnityEngine;
using System.Collections;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Options_VisualSettingsPC
{
  public class Options_VisualSettingsPCHandler : AMachScreenHandler<Options_VisualSettingsPCReturn>
  {
    /// <summary>
    /// Scale factor read from settings at init, or 1.0 without settings data; cancel_changes
    /// restores it.
    /// </summary>
    float original_ui_screen_size = 1.0f;    // GUI variable
    float convert_screenScaleFactor_to_slider(int sliderValue)
    {
      // Passes the slider's integer value to DORNEMEXMath.Map with the bounds 0 and 60 and 0.85
      // and 1; the float result is what gets stored as screenScaleFactor.
      return DORNEMEXMath.Map(0f, 60f, 0.85f, 1f, sliderValue);
    }

    public Options_VisualSettingsPCHandler() : base(typeof(Options_VisualSettingsPC).ToString(), HandlerAction.HA_PRESENT)
    {
    }

    public override Options_VisualSettingsPCReturn GetExitValue()
    {
      return new Options_VisualSettingsPCReturn(HandlerAction.HA_EXIT);
    }

    protected override void mach_init()
    {
      base.mach_init();

      // Called at init and again after every up, down, left and right input, so the screen reruns
      // SetupDefaultOptions after each selection or value change.
      adjust_options();

      Data settingsData = GSProxy.playerState.GetSettingsData();
      if (settingsData != null)
      {
        original_ui_screen_size = settingsData.screenScaleFactor;
      }
    }

    protected override IEnumerator mach_transition_on()
    {
      yield return base.mach_transition_on();
    }

    //--------------------------------------------------------------------------------
    private void adjust_options()
    {
      m_screen.DoImmediateAction("SetupDefaultOptions");
    }

    //--------------------------------------------------------------------------------
    protected override IEnumerator mach_update()
    {
      bool should_exit = false;

      while (!should_exit)
      {
        // --- PC --- //
        // PC has a dedicated set default button.
        if (m_input_state.CANCEL_BTN)
        {
          ClearInput();
          // With no changes, cancel exits with HA_BACK; with changes the discard popup decides,
          // and declining it keeps the loop running.
          if (changes_were_made())
          {
            BasicPopupHandler popupHandler = new BasicPopupHandler(HandlerAction.HA_BACK, "Discard Changes", "Are you sure you would like to discard your changes?", "Discard", "Cancel",
              true); // PC only.        
            yield return MachUIWindowManager.DoScreen(popupHandler);

            if (popupHandler.GetReturnValue().Accepted())
            {
              // Restores the recorded scale and saves before exiting with HA_CONFIRM.
              yield return cancel_changes(true);
              should_exit = exit_screen(HandlerAction.HA_CONFIRM);
            }
          }
          else
          {
            should_exit = exit_screen(HandlerAction.HA_BACK);
          }
        }

        // PC only - Reset to default options.
        else if (m_input_state.ALT2_BTN)
        {
          ClearInput();
          play_sound(DORNEMEX.UI.MachUI.HandlerAction.HA_OPTION);
          // The screen resets its own values first; the slider integer is then read back and
          // converted, so the default scale takes effect without saving.
          yield return m_screen.DoAction("SetDefaults");

          float screenScaleFactor = convert_screenScaleFactor_to_slider(m_screen.GetValue<string, int>("GetPayloadById", Options_VisualSettingsPCConstants.SCREEN_ADJ));
          yield return set_changes(screenScaleFactor, false);
        }

        // Input.
        else if (m_input_state.UP)
        {
          ClearInput();
          m_screen.DoImmediateAction("SelectUp");
          adjust_options();
        }
        else if (m_input_state.DOWN)
        {
          ClearInput();
          m_screen.DoImmediateAction("SelectDown");
          adjust_options();
        }
        else if (m_input_state.RIGHT)
        {
          ClearInput();
          // After the move finishes, the slider value is read again and applied to settings
          // whichever row changed, so a screen-adjustment change shows immediately.
          yield return m_screen.DoAction("SelectRight");

          float screenScaleFactor = convert_screenScaleFactor_to_slider(m_screen.GetValue<string, int>("GetPayloadById", Options_VisualSettingsPCConstants.SCREEN_ADJ));
          yield return set_changes(screenScaleFactor, false);

          adjust_options();
        }
        else if (m_input_state.LEFT)
        {
          ClearInput();
          yield return m_screen.DoAction("SelectLeft");

          float screenScaleFactor = convert_screenScaleFactor_to_slider(m_screen.GetValue<string, int>("GetPayloadById", Options_VisualSettingsPCConstants.SCREEN_ADJ));
          yield return set_changes(screenScaleFactor, false);

          adjust_options();
        }

        // Unlike Options_VisualSettingsHandler, this loop waits one frame on every pass, even
        // after yielding on a sub-coroutine.
        yield return null;
      } // while
    }

    //--------------------------------------------------------------------------------
    protected override IEnumerator save_changes(bool save)
    {
      float screenScaleFactor = convert_screenScaleFactor_to_slider(m_screen.GetValue<string, int>("GetPayloadById", Options_VisualSettingsPCConstants.SCREEN_ADJ));
      // Resolution and fullscreen are taken from the screen's current rows and handed straight to
      // Unity's Screen.SetResolution.
      Screen.SetResolution(
        m_screen.GetValue<int>("GetResolutionX"),
        m_screen.GetValue<int>("GetResolutionY"),
        m_screen.GetValue<string, bool>("GetBoolPayloadById", Options_VisualSettingsPCConstants.FULLSCREEN)
        );

      // UnityEngine applies resolution on (next update), so have to check settings immediately to see change
      // We can't use PP.GetInt for UnitySelectMonitor because it messes up the PP value
      PlayerPrefs.SetInt("UnitySelectMonitor",
        m_screen.GetValue<string, int>("GetPayloadById", Options_VisualSettingsPCConstants.SCREEN_NUMBER)
        );

      // The remaining options are copied into settings data, with the two checkbox rows turned
      // into 0 or 1 by Convert.ToInt32; e.g. antialiasing switched on stores 1.
      Data settingsData = GSProxy.playerState.GetSettingsData();
      settingsData.VSync = m_screen.GetValue<string, int>("GetPayloadById", Options_VisualSettingsPCConstants.VSYNC);
      settingsData.graphicQuality = m_screen.GetValue<string, DORNEMEXQualityLevel>("GetQualityLevelPayloadById", Options_VisualSettingsPCConstants.QUALITY);

      settingsData.antialiasing = System.Convert.ToInt32(
        m_screen.GetValue<string, bool>("GetBoolPayloadById", Options_VisualSettingsPCConstants.ANTIALIASING)
      );

      settingsData.bloom = m_screen.GetValue<string, int>("GetPayloadById", Options_VisualSettingsPCConstants.BLOOM);

      settingsData.replayDepthOfFieldEnabled = System.Convert.ToInt32(
        m_screen.GetValue<string, bool>("GetBoolPayloadById", Options_VisualSettingsPCConstants.REPLAY_DEPTH_OF_FIELD)
      );

      settingsData.shadowQuality = m_screen.GetValue<string, DORNEMEXShadowQuality>("GetShadowQualityPayloadById", Options_VisualSettingsPCConstants.SHADOW_QUALITY);

      // The scale is written last, and set_changes does the memory card save when save is true, so
      // everything written above is included in that save.
      yield return set_changes(screenScaleFactor, save);
    }

    protected override IEnumerator cancel_changes(bool save)
    {
      // Only the scale is rolled back, because this handler writes the other display settings into
      // settings data only in save_changes.
      yield return set_changes(original_ui_screen_size, save);
    }

    protected override bool changes_were_made()
    {
      // Change tracking lives in the screen, so this handler keeps no originals apart from the
      // scale.
      return m_screen.GetValue<bool>("HaveMadeChanges");
    }

    private bool exit_screen(HandlerAction action_to_exit)
    {
      Options_VisualSettingsPCReturn rtn = new Options_VisualSettingsPCReturn(action_to_exit);
      rtn.selection = Options_VisualSettingsPCReturn.ReturnValue.EXIT;
      SetReturnValue(rtn);
      return true;
    }

    protected override string get_tab_name()
    {
      return "Display";
    }

    /// <summary>
    /// A coroutine so that a save can be waited on; with save false it writes the scale and ends
    /// without yielding.
    /// </summary>
    private IEnumerator set_changes(float screen_size, bool save)
    {
      Data settingsData = GSProxy.playerState.GetSettingsData();
      if (settingsData != null)
      {
        settingsData.screenScaleFactor = screen_size;
      }

      if (save)
      {
        yield return MemCardSystem.Save();
      }
    }
  } // Options_VisualSettingsPCHandler

  /// <summary>
  /// Row ids shared with the screen; the leading spaces on the last four are part of the ids passed
  /// to the lookups, so they must be kept exactly.
  /// </summary>
  internal class Options_VisualSettingsPCConstants
  {
    public const string RESOLUTION = "Resolution";
    public const string FULLSCREEN = "Fullscreen";
    public const string VSYNC = "VSync";
    public const string SCREEN_NUMBER = "Screen Number";
    public const string SCREEN_ADJ = "Screen Adjustment";
    public const string QUALITY = "Quality";
    public const string ANTIALIASING = "   Antialiasing";
    public const string BLOOM = "   Bloom";
    public const string REPLAY_DEPTH_OF_FIELD = "   Replay Depth of Field";
    public const string SHADOW_QUALITY = "   Shadow Quality";
  } // Options_VisualSettingsPCConstants
} // namespace
