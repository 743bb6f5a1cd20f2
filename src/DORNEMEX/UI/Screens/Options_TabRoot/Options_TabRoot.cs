/*
 * Hosts a tabbed options menu. Most messages this screen accepts are forwarded to a
 * TabHorizontalMenuController, which loads sub-screens, switches tabs on the bumpers, and tracks,
 * saves or cancels their changes. All registration happens once in mach_init, after the menu has
 * been given the screen's animation system. Entering plays the TransitionOn animation after the
 * base transition; TransitionOff plays only when a FadeScreenOut message arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Options_TabRoot
{
  public class Options_TabRoot : AMachScreen
  {
    [SerializeField]
    private Animator m_anim;
    const string ANIM_TRANSITION_ON = "TransitionOn";
    const string ANIM_TRANSITION_OFF = "TransitionOff";
    [SerializeField]
    private TabHorizontalMenuController m_tab_menu;
    [SerializeField]
    private GameObject m_corners;

    // -----------------------------------------------------
    protected override void mach_init()
    {
      m_tab_menu.Initialize(m_anim_system);
      // Immediate actions bind plain methods that run on the spot, actions bind methods returning
      // a coroutine the caller yields on, and requests bind methods whose result the caller reads;
      // the handlers in this document use them through DoImmediateAction, DoAction and GetValue.
      m_msg_handler_registry.RegisterImmediateAction("FadeScreenOut", fade_screen_out);
      m_msg_handler_registry.RegisterAction<List<IMachScreenHandler>>("LoadSubScreens", m_tab_menu.LoadSubScreens);
      m_msg_handler_registry.RegisterImmediateAction("CreateTabs", m_tab_menu.CreateTabs);
      m_msg_handler_registry.RegisterAction("UnloadScreens", m_tab_menu.UnloadScreens);
      m_msg_handler_registry.RegisterAction<bool>("SaveChanges", m_tab_menu.SaveChanges);
      m_msg_handler_registry.RegisterAction<bool>("CancelChanges", m_tab_menu.CancelChanges);
      m_msg_handler_registry.RegisterRequest<bool>("ChangesWereMade", m_tab_menu.ChangesWereMade);
      m_msg_handler_registry.RegisterRequest<bool>("SubscreenPopupIsUp", m_tab_menu.SubscreenPopupIsUp);
      m_msg_handler_registry.RegisterImmediateAction<MachUIInputState>("UpdateSubScreen", m_tab_menu.UpdateSubScreen);
      m_msg_handler_registry.RegisterImmediateAction("RightBumper", m_tab_menu.TabRight);
      m_msg_handler_registry.RegisterImmediateAction("LeftBumper", m_tab_menu.TabLeft);
      m_msg_handler_registry.RegisterAction("OnInteract", m_tab_menu.OnInteract);
      m_msg_handler_registry.RegisterImmediateAction("UpdateButtonBar", m_tab_menu.UpdateButtonBar);
      // The selected tab index is read through the menu's generic payload getter, instantiated for
      // int.
      m_msg_handler_registry.RegisterRequest<int>("GetSelectedTab", m_tab_menu.GetSelectedPayload<int>);
      m_msg_handler_registry.RegisterImmediateAction("ActivateCurrentSubscreen", m_tab_menu.ActivateCurrentSubScreen);

      // Registered here rather than on the tab menu because the corner object belongs to this
      // screen; the bool turns it on or off.
      m_msg_handler_registry.RegisterImmediateAction<bool>("TurnOnCorners", turn_on_corners);
    }

    // -----------------------------------------------------

    public void turn_on_corners(bool enable)
    {
      m_corners.SetActive(enable);
    }
    
    protected override IEnumerator mach_transition_on()
    {
      yield return base.mach_transition_on();
      DORNEMEXAnimator animator = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON, false);
      // Runs only after the base transition has finished, so this screen's own animation plays
      // last and the transition completes when it does.
      yield return m_anim_system.PlayTransition(animator, false); // play screen animations.
    }

    protected override IEnumerator mach_transition_off()
    {
      yield return base.mach_transition_off();
      // screen animations will only get played when user initiates transition.
      // this is since subscreens push/pull off ui screen(like bubblers) when selecting between them.
    }
    // -----------------------------------------------------
    public void fade_screen_out()
    {
      // Played as a decoration instead of a transition and not yielded on, so the caller carries
      // on while the fade runs.
      DORNEMEXAnimator animator = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF, false);
      m_anim_system.PlayDecoration(animator);
    }
  } // Options_TabRoot
}
