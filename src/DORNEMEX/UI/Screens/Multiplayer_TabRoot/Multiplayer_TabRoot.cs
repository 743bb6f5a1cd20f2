/*
 * Acts as the view side of a tabbed multiplayer root screen: it forwards almost every message it
 * receives to a tab menu controller and owns the enter and fade-out animations. A handler drives
 * it by message name, so each string registered in mach_init must match the string the handler
 * sends, such as "LoadSubScreens", "CreateTabs" or "UpdateSubScreen". Transition on plays the
 * on-animation after the base transition. The off-animation is not part of transition off; it is
 * started through "FadeScreenOut".
 */
using UnityEngine;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using System.Collections.Generic;
using DORNEMEX;

namespace DORNEMEX.UI.Screens.Multiplayer_TabRoot
{
    public class Multiplayer_TabRoot : MachUI.AMachScreen
    {
        [SerializeField] private Animator m_anim;
        const string ANIM_TRANSITION_ON = "TransitionOn";
        const string ANIM_TRANSITION_OFF = "TransitionOff";

        [SerializeField] private TabHorizontalMenuController m_tab_menu;

        /// <summary>
        /// Gives the tab menu the shared animation system before any message can reach it, then
        /// maps names to menu calls. The handler sends RegisterImmediateAction names through
        /// DoImmediateAction and RegisterAction names through DoAction, which it yields on. It
        /// reads RegisterRequest names with GetValue.
        /// </summary>
        protected override void mach_init()
        {
            m_tab_menu.Initialize(m_anim_system);
            m_msg_handler_registry.RegisterImmediateAction("FadeScreenOut", fade_screen_out);

            m_msg_handler_registry.RegisterAction<List<MachUI.IMachScreenHandler>>("LoadSubScreens", m_tab_menu.LoadSubScreens);
            m_msg_handler_registry.RegisterImmediateAction("CreateTabs", m_tab_menu.CreateTabs);
            m_msg_handler_registry.RegisterAction("UnloadScreens", m_tab_menu.UnloadScreens);
            m_msg_handler_registry.RegisterAction<bool>("SaveChanges", m_tab_menu.SaveChanges);
            m_msg_handler_registry.RegisterAction<bool>("CancelChanges", m_tab_menu.CancelChanges);
            m_msg_handler_registry.RegisterRequest<bool>("ChangesWereMade", m_tab_menu.ChangesWereMade);
            m_msg_handler_registry.RegisterRequest<bool>("SubscreenPopupIsUp", m_tab_menu.SubscreenPopupIsUp);
            m_msg_handler_registry.RegisterImmediateAction<MachUI.MachUIInputState>("UpdateSubScreen", m_tab_menu.UpdateSubScreen);
            m_msg_handler_registry.RegisterImmediateAction("RightBumper", m_tab_menu.TabRight);
            m_msg_handler_registry.RegisterImmediateAction("LeftBumper", m_tab_menu.TabLeft);
            m_msg_handler_registry.RegisterAction("OnInteract", m_tab_menu.OnInteract);
            m_msg_handler_registry.RegisterImmediateAction("UpdateButtonBar", m_tab_menu.UpdateButtonBar);
            m_msg_handler_registry.RegisterRequest<int>("GetSelectedTab", m_tab_menu.GetSelectedPayload<int>);
            m_msg_handler_registry.RegisterImmediateAction("ActivateCurrentSubscreen", m_tab_menu.ActivateCurrentSubScreen);
            m_msg_handler_registry.RegisterRequest<bool>("CurrentScreenCanQuit", m_tab_menu.CurrentScreenCanQuit);
            m_msg_handler_registry.RegisterRequest<bool>("ScreensDoingNetCommunications", m_tab_menu.ScreensAreBusy);
        }

        protected override System.Collections.IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
            DORNEMEXAnimator animator = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON, false);
            yield return m_anim_system.PlayTransition(animator, false);
        }

        protected override System.Collections.IEnumerator mach_transition_off()
        {
            yield return base.mach_transition_off();
        }

        public void fade_screen_out()
        {
            DORNEMEXAnimator animator = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF, false);
            // Started without being yielded on, so the handler's transition off carries on with
            // unloading the sub-screens while the fade plays.
            m_anim_system.PlayDecoration(animator);
        }
    }
}
