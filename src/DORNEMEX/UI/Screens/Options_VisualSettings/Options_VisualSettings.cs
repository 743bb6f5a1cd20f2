/*
 * Builds and drives a vertical list of display options: a DISPLAY header, a screen-scale slider
 * made through SliderHelper, and a graphics-optimization choice made from GfxOptimizationSetting.
 * mach_init builds the list from the player's saved settings, picks the first selected row by
 * platform, and hides rows the platform does not offer. It then exposes selection moves and
 * get/set of both values as named messages. A handler drives the screen by sending those messages,
 * and entering and leaving are delegated wholly to the list controller's transitions.
 */
using System.Collections;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Options_VisualSettings
{
  public class Options_VisualSettings : AMachScreen
  {
    [SerializeField]
    private MachBasicVerticalListController m_visual_settings_controller;

    // -------------------------------------------------------------------------
    // Platform Capabilities
    // -------------------------------------------------------------------------

    // -------------------------------------------------------------------------
    public static bool platform_has_size_slider(PlatformType p)
    {
      PlatformType.Platform platform = p.platform;

      // PS4 is the only platform without the size slider; there the list starts on the
      // graphics-optimization row, and the slider row is hidden and unselectable.
      if (platform == PlatformType.Platform.PS4) return false;
      return true;
    }

    // -------------------------------------------------------------------------
    public static bool platform_has_optimize_gfx_option(PlatformType p)
    {
      // Returns false for every platform, so the graphics-optimization row is built when settings
      // exist but is then hidden and made unselectable in init_settings_controller.
      return false;
    }

    // -------------------------------------------------------------------------
    // Platform-specific Display settings
    // -------------------------------------------------------------------------

    // -------------------------------------------------------------------------
    public const string SCREEN_ADJ = "Screen Adjustment";
    public const string OPTIMIZE_GFX = "Optimize Visuals For";

    // -------------------------------------------------------------------------
    // define our settings helper
    private DORNEMEX.UI.Elements.MachElements.SliderHelper m_sh;

    // -------------------------------------------------------------------------
    private static DORNEMEX.UI.Elements.MachElements.SliderHelper create_sh()
    {
      // One slider definition; SCREEN_ADJ is passed as both of the first two arguments, and that
      // same id is what MakeSlider, SetValInController, GetValFromController and GetNearestStepId
      // are later called with.
      return new DORNEMEX.UI.Elements.MachElements.SliderHelper(new System.Collections.Generic.List<DORNEMEX.UI.Elements.MachElements.SliderHelper.SliderDef>()
        {
          new DORNEMEX.UI.Elements.MachElements.SliderHelper.SliderDef(
            SCREEN_ADJ                          
            ,SCREEN_ADJ
            ,0.85f
            ,1.15f
            ,0.005f
            )
        });
    }

    // -------------------------------------------------------------------------
    // settings controller interface
    private void select_up()
    {
      m_visual_settings_controller.SelectUp();
    }

    // -------------------------------------------------------------------------
    private void select_down()
    {
      m_visual_settings_controller.SelectDown();
    }

    // -------------------------------------------------------------------------
    private IEnumerator select_left()
    {
      yield return m_visual_settings_controller.SelectLeft();
    }

    // -------------------------------------------------------------------------
    private IEnumerator select_right()
    {
      yield return m_visual_settings_controller.SelectRight();
    }

    // -------------------------------------------------------------------------
    private void set_payload_by_id(string id, float val)
    {
      // Values pass through the SliderHelper, which holds the slider's definition for the id,
      // rather than being written to the list controller directly.
      m_sh.SetValInController(m_visual_settings_controller, id, val);
    }

    // -------------------------------------------------------------------------
    private void set_scale(float val)
    {
      set_payload_by_id(SCREEN_ADJ, val);
    }

    // -------------------------------------------------------------------------
    private float get_payload_by_id(string id)
    {
      return m_sh.GetValFromController(m_visual_settings_controller, id);
    }

    // -------------------------------------------------------------------------
    private float get_scale()
    {
      return get_payload_by_id(SCREEN_ADJ);
    }

    // -------------------------------------------------------------------------
    private void set_gfx_optimization(GfxOptimizationSetting gfx_opt)
    {
      // The enum value's ToString() name is used as the id of the sub-control to select; the
      // getter below reads the selected node's payload back as the enum.
      m_visual_settings_controller.SetSubControlSelectedById(OPTIMIZE_GFX, gfx_opt.ToString());
    }

    // -------------------------------------------------------------------------
    private GfxOptimizationSetting get_gfx_optimization()
    {
      return m_visual_settings_controller.GetPayloadById<GfxOptimizationSetting>(OPTIMIZE_GFX);
    }

    // -------------------------------------------------------------------------
    private void init_settings_controller()
    {
      // --- create the settings helper first ---
      m_sh = create_sh();

      // -------------------------------------------------------------------------
      // generate the list of ui elements
      string[] gfx_optimization_options = new string[] { "Quality", "Performance" };

      // Stays empty when there is no settings data; the controller is still initialized with it
      // below.
      System.Collections.Generic.List<DORNEMEX.UI.Elements.MachElements.MachVListSubDataElement> list_elements =
        new System.Collections.Generic.List<DORNEMEX.UI.Elements.MachElements.MachVListSubDataElement>();

      Data settingsData = GSProxy.playerState.GetSettingsData();
      if (settingsData != null)
      {
        // title bar item
        list_elements.Add((DORNEMEX.UI.Elements.MachElements.MachVListSubDataElement)DORNEMEX.UI.Elements.MachElements.MachDataElementUtil.MakeVListCategory("DISPLAY"));

        // -----------------------------
        // display settings
        // -----------------------------

        list_elements.Add(
          m_sh.MakeSlider(SCREEN_ADJ)
        );

        // Passing the enum type with the option labels is what lets get_gfx_optimization read the
        // selection back as a GfxOptimizationSetting payload.
        list_elements.Add(
          DORNEMEX.UI.Elements.MachElements.MachDataElementUtil.MakeVListSubDataElement(
            OPTIMIZE_GFX,
            DORNEMEX.UI.Elements.MachElements.MachDataElementUtil.CreateControlNodes(typeof(GfxOptimizationSetting), gfx_optimization_options), null
          )
        );
      }

      PlatformType platformType = PlatformProxy.platformFeatures.GetPlatformType();
      bool has_screen_slider = platform_has_size_slider(platformType);
      bool has_gfx_optimization_option = platform_has_optimize_gfx_option(platformType);

      // The slider row is the default; only a platform without the slider starts on the graphics
      // row, e.g. PS4 gives initial_selection OPTIMIZE_GFX.
      string initial_selection = SCREEN_ADJ;

      if (!has_screen_slider)
      {
        initial_selection = OPTIMIZE_GFX;
      }

      // --- now we setup our options_controller ---
      m_visual_settings_controller.Initialize(
        list_elements,
        initial_selection,
        m_anim_system
      );


      // Done after Initialize so that the slider element exists. The saved screenScaleFactor is
      // snapped to the nearest slider step id before it is selected, so a stored value between
      // steps shows as the closest step.
      if (settingsData != null)
      {
        m_visual_settings_controller.SetSubControlSelectedById(SCREEN_ADJ, m_sh.GetNearestStepId(SCREEN_ADJ, settingsData.screenScaleFactor));
      }

      // -------------------------------------------------------------------------
      // conditional options
      if (!has_screen_slider)
      {
        m_visual_settings_controller.SetIsVisibleById(SCREEN_ADJ, false);
        m_visual_settings_controller.SetIsSelectableById(SCREEN_ADJ, false);
      }

      if (!has_gfx_optimization_option)
      {
        m_visual_settings_controller.SetIsVisibleById(OPTIMIZE_GFX, false);
        m_visual_settings_controller.SetIsSelectableById(OPTIMIZE_GFX, false);
      }
    }

    // -------------------------------------------------------------------------
    protected override void mach_init()
    {
      // Builds the list and helper before any handler is registered, so messages sent right after
      // init find a ready controller.
      init_settings_controller();

      // Up and down are immediate, while left and right are registered as actions because they
      // return coroutines that the caller yields on.
      m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
      m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
      m_msg_handler_registry.RegisterAction("SelectLeft", select_left);
      m_msg_handler_registry.RegisterAction("SelectRight", select_right);

      // -------------------------------------------------------------------------
      // Set/Get Settings
      m_msg_handler_registry.RegisterImmediateAction<float>("SetScale", set_scale);
      // The scale crosses the message boundary as a float both ways. Options_VisualSettingsHandler
      // sends SetScale at init and on reset, and reads GetScale after each left or right.
      m_msg_handler_registry.RegisterRequest<float>("GetScale", get_scale);

      // -------------------------------------------------------------------------
      m_msg_handler_registry.RegisterImmediateAction<GfxOptimizationSetting>("SetGfxOptimization", set_gfx_optimization);
      m_msg_handler_registry.RegisterRequest<GfxOptimizationSetting>("GetGfxOptimization", get_gfx_optimization);
    }

    // -------------------------------------------------------------------------
    protected override IEnumerator mach_transition_on()
    {
      // The screen has no animation of its own, so entering and leaving wait on the list
      // controller's transitions.
      yield return m_visual_settings_controller.TransitionOn();
    }

    // -------------------------------------------------------------------------
    protected override IEnumerator mach_transition_off()
    {
      yield return m_visual_settings_controller.TransitionOff();
    }
  }
}
