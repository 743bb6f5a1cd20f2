/*
 * Hosts the career tab root's tab menu, status bar and animator. All three are set in the
 * inspector. mach_init maps each string message the handler sends onto a tab-menu method, the
 * status display, or a local helper. Messages registered as actions are yielded on by the handler.
 * Immediate actions and requests run synchronously. Transition on awaits the base class first and
 * then the TransitionOn animation. fade_screen_out starts TransitionOff without waiting for it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;

// Suppress warnings about unused members
#pragma warning disable CS0169, CS0414, CS0649, IDE0044, IDE0051, IDE0052

namespace DORNEMEX.UI.Screens.Career_TabRoot
{
    public class Career_TabRoot : AMachScreen
    {
        [SerializeField]
        private TabHorizontalMenuController m_tab_menu;
        [SerializeField]
        private Mach_CareerStatusDisplay m_career_status;
        [SerializeField]
        private Animator m_anim;

        //--------------------
        private const string ANIM_TRANSITION_ON = "TransitionOn";
        private const string ANIM_TRANSITION_OFF = "TransitionOff";
        //--------------------
        protected override void mach_init()
        {
            // The tab menu receives the animation system before any message can reach it.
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

            // The selected tab's payload is returned as an int; the handler treats a value above 0
            // as away from home.
            m_msg_handler_registry.RegisterRequest<int>("GetSelectedTab", m_tab_menu.GetSelectedPayload<int>);
            m_msg_handler_registry.RegisterImmediateAction("ActivateCurrentSubscreen", m_tab_menu.ActivateCurrentSubScreen);
            m_msg_handler_registry.RegisterImmediateAction<string>("SelectSubScreen", m_tab_menu.SelectSubScreenById);
            m_msg_handler_registry.RegisterImmediateAction<Mach_CareerStatusDisplay.StatusBarDisplayInfo>("InitializeCareerStatusBar", m_career_status.SetData);

            m_msg_handler_registry.RegisterImmediateAction<SubscreenBasicInfo>("EnableSubScreen", enable_sub_screen);
            // The handler polls this to hold off input and tab changes while sub-screens animate.
            m_msg_handler_registry.RegisterRequest<bool>("ScreensDoingAnimations", m_tab_menu.ScreensAreBusy);
            
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();

            var dornemexAnimator = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON, false);
            // Awaited, so the transition finishes only after TransitionOn has played.
            yield return m_anim_system.PlayTransition(dornemexAnimator, false);
        }

        protected override IEnumerator mach_transition_off()
        {
            yield return base.mach_transition_off();
        }

        public void fade_screen_out()
        {
            DORNEMEXAnimator dornemexAnimator = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF, false);
            // PlayDecoration is not yielded, so this returns at once and the handler goes straight
            // on to awaiting UnloadScreens.
            m_anim_system.PlayDecoration(dornemexAnimator);
        }

        public Mach_CareerStatusDisplay GetCareerStatusDisplay()
        {
            return m_career_status;
        }

        private void enable_sub_screen(SubscreenBasicInfo screen_info)
        {
            // One flag drives both visibility and selectability, so a hidden tab also cannot be
            // chosen.
            m_tab_menu.SetIsVisibleById(screen_info.screenId, screen_info.enable);
            m_tab_menu.SetIsSelectableById(screen_info.screenId, screen_info.enable);
        }
    }

    /// <summary>
    /// The payload for EnableSubScreen: a tab's screen id and whether to show and allow it.
    /// </summary>
    public struct SubscreenBasicInfo
    {
        public string screenId;
        public bool enable;

        public SubscreenBasicInfo(string screen_id, bool _enable)
        {
            screenId = screen_id;
            enable = _enable;
        }
    }
}
