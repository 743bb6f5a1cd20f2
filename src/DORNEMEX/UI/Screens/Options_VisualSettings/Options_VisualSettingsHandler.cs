/*
 * Runs the input loop for the display settings screen and decides which changes to keep. On init
 * it copies the saved screen scale and graphics optimization into the screen and remembers them as
 * the originals. Scale changes are written into the settings data as soon as left, right or reset
 * is handled, but the graphics choice reaches the settings data only in save_changes.
 * changes_were_made compares the screen's current values with the originals, and cancelling writes
 * the original scale back.
 */
using UnityEngine;
using System.Collections;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.GameState;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.UI.MachUI;
using static DORNEMEX.GameState.Settings;

namespace DORNEMEX.UI.Screens.Options_VisualSettings
{
  public class Options_VisualSettingsHandler : AMachScreenHandler<Options_VisualSettingsReturn>
  {
    private const string SCREEN_ADJ = "Screen Adjustment";
    /// <summary>
    /// Scale applied by the reset button, alongside the experience-based default for graphics
    /// optimization.
    /// </summary>
    private const float DEFAULT_SCALE = 1.0f;

    /// <summary>
    /// Scale read from settings at init; it stays 1.0 when there is no settings data, and it is
    /// what cancel_changes restores.
    /// </summary>
    private float m_original_ui_screen_size = 1.0f;    // GUI variable
    /// <summary>
    /// Holds the enum default unless settings data exists at init, in which case mach_init copies
    /// the saved value in.
    /// </summary>
    private GfxOptimizationSetting m_original_gfx_optimization;

	public Options_VisualSettingsHandler() : base (typeof(Options_VisualSettings).ToString(), HandlerAction.HA_PRESENT)
	{
	}

    public override Options_VisualSettingsReturn GetExitValue()
    {
      return new Options_VisualSettingsReturn(HandlerAction.HA_EXIT);
    }

    // -------------------------------------------------------------------------
    private float get_scale_from_screen()
    {
      return m_screen.GetValue<float>("GetScale");
    }

    // -------------------------------------------------------------------------
    private GfxOptimizationSetting get_default_gfx_optimization()
    {
      // Defaults depend on the player's experience setting, so the reset value comes from
      // Defaults.MakeDefaults for that experience rather than from a constant.
      Experience experience = GSProxy.playerState.GetSettingsData().experience;
      Data defaults = Defaults.MakeDefaults(experience);

      return defaults.gfxOptimization;
    }

    // -------------------------------------------------------------------------
    private GfxOptimizationSetting get_optimization_from_screen()
    {
      return m_screen.GetValue<GfxOptimizationSetting>("GetGfxOptimization");
    }

    // -------------------------------------------------------------------------
    protected override void mach_init()
    {
      base.mach_init();

      Data settingsData = GSProxy.playerState.GetSettingsData();
      if (settingsData != null)
      {
        m_original_ui_screen_size = settingsData.screenScaleFactor;
      }

      m_screen.DoImmediateAction("SetScale", m_original_ui_screen_size);
      // Without settings data the field's own value is used, so the screen shows the enum default
      // and the original matches it.
      GfxOptimizationSetting gfx_opt = (settingsData != null) ? settingsData.gfxOptimization : m_original_gfx_optimization;
      m_original_gfx_optimization = gfx_opt;
      m_screen.DoImmediateAction("SetGfxOptimization", gfx_opt);
    }

    protected override IEnumerator mach_transition_on()
    {
      yield return base.mach_transition_on();
    }

    // -------------------------------------------------------------------------
    protected override IEnumerator mach_update()
    {
      bool should_exit = false;

      while (!should_exit)
      {
        // update_yield sets this when a sub-coroutine was yielded on this pass, so the loop adds
        // its own one-frame wait only when nothing else waited.
        bool did_yield = false;

        // --- PC --- //
        // PC has a dedicated set default button.
        if (m_input_state.CANCEL_BTN)
        {
          // With no changes, cancel exits at once with HA_BACK; with changes a discard popup is
          // shown, and if it is declined the loop keeps running.
          if (changes_were_made())
          {
            BasicPopupHandler popupHandler = new BasicPopupHandler(HandlerAction.HA_BACK, "Discard Changes", "Are you sure you would like to discard your changes?", "Discard", "Cancel",
              true); // PC only.        
            yield return update_yield(MachUIWindowManager.DoScreen(popupHandler), ref did_yield);

            if (popupHandler.GetReturnValue().Accepted())
            {
              // Restores the original scale and saves before exiting with HA_CONFIRM.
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
          play_sound(DORNEMEX.UI.MachUI.HandlerAction.HA_OPTION);

          // Reset writes both defaults into the screen, then copies the screen's scale into
          // settings so the default scale takes effect at once; the graphics default stays only on
          // screen until saved.
          GfxOptimizationSetting default_gfx_optimization = get_default_gfx_optimization();

          m_screen.DoImmediateAction("SetGfxOptimization", default_gfx_optimization);
          m_screen.DoImmediateAction("SetScale", DEFAULT_SCALE);
          set_scale_from_screen();
        }

        // Input.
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
          // Once the value change finishes, the screen's current scale is copied into settings
          // whichever row changed, so a new size shows immediately.
          yield return update_yield(m_screen.DoAction("SelectRight"), ref did_yield);
          set_scale_from_screen();
        }
        else if (m_input_state.LEFT)
        {
          yield return update_yield(m_screen.DoAction("SelectLeft"), ref did_yield);
          set_scale_from_screen();
        }

        if (!did_yield)
        {
          yield return null;
        }
      } // while
    }

    // -------------------------------------------------------------------------
    protected override IEnumerator save_changes(bool save)
    {
      // Only the graphics choice is copied here, because the scale is already in settings from the
      // live updates; the memory card save is skipped when save is false.
      GSProxy.playerState.GetSettingsData().gfxOptimization = get_optimization_from_screen();    

     if (save)
      {
        yield return MemCardSystem.Save();
      }
    }

    protected override IEnumerator cancel_changes(bool save)
    {
      // Only the scale needs restoring, because this handler writes gfxOptimization to settings
      // only in save_changes.
      set_changes(m_original_ui_screen_size);

      if (save)
      {
		  yield return MemCardSystem.Save();
      }
    }

    // -------------------------------------------------------------------------
    protected override bool changes_were_made()
    {
      // we check the screen size scale, so we can immediately apply the change to the screen,
      // and then detect that the user wants to keep the change for option's screen

      float curr_scale = get_scale_from_screen();
      GfxOptimizationSetting curr_gfx_optimization = get_optimization_from_screen();

      // Uses an exact float comparison; e.g. an original of 1.0 with the screen back at 1.0 and
      // the same graphics choice reports no changes.
      return (curr_scale != m_original_ui_screen_size || curr_gfx_optimization != m_original_gfx_optimization);
    }

    private bool exit_screen(HandlerAction action_to_exit)
    {
      // Returns true so callers can assign the result straight to should_exit.
      Options_VisualSettingsReturn rtn = new Options_VisualSettingsReturn(action_to_exit);
      rtn.selection = Options_VisualSettingsReturn.ReturnValue.EXIT;
      SetReturnValue(rtn);
      return true;
    }

    // -------------------------------------------------------------------------
    protected override string get_tab_name()
    {
      return "Display";
    }

    // -------------------------------------------------------------------------
    private void set_scale_from_screen()
    {
      float curr_scale = get_scale_from_screen();

      set_changes(curr_scale);
    }

    // -------------------------------------------------------------------------
    private void set_changes(float screen_size)
    {
      Data settingsData = GSProxy.playerState.GetSettingsData();
      if (settingsData != null)
      {
        settingsData.screenScaleFactor = screen_size;
      }
    }
  } // Options_VisualSettingsHandler
} // namespace
