/*
 * Tabbed root screen that passes nearly all of its messages to a TabHorizontalMenuController.
 * mach_init maps each message name to a menu method, so a handler controls the tabs only through
 * these strings, and only after init has run. Transition-on runs the base transition first and
 * then awaits the TransitionOn animation. FadeScreenOut plays TransitionOff as a decoration and is
 * not awaited.
 */
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.MachUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Championship_TabRoot
{
    public class Championship_TabRoot : AMachScreen
    {
        [SerializeField] private Animator m_anim;

        const string ANIM_TRANSITION_ON = "TransitionOn";
        const string ANIM_TRANSITION_OFF = "TransitionOff";

        [SerializeField] private TabHorizontalMenuController m_tab_menu;

        protected override void mach_init()
        {
            // The menu gets the animation system before any message that calls into it is
            // registered.
            m_tab_menu.Initialize(m_anim_system);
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
            // Returns the payload of the selected tab as an int.
            m_msg_handler_registry.RegisterRequest<int>("GetSelectedTab", m_tab_menu.GetSelectedPayload<int>);
            m_msg_handler_registry.RegisterImmediateAction("ActivateCurrentSubscreen", m_tab_menu.ActivateCurrentSubScreen);

        }

        override protected IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();

            DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON, false);
            // The animation is awaited, so the screen does not count as on until it ends.
            yield return m_anim_system.PlayTransition(anim, false);
        }

        override protected IEnumerator mach_transition_off()
        {
            yield return base.mach_transition_off();
        }

        public void fade_screen_out()
        {
            // This runs as a decoration and is not awaited, so the handler can go straight on to
            // UnloadScreens while the fade plays.
            DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF, false);
            m_anim_system.PlayDecoration(anim);
        }
    }
}
