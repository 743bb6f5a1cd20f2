using System.Collections;
using DORNEMEX.Input;
using DORNEMEX.UI.MachUI;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Common_Title
{
    /// <summary>
    /// The title screen: a "press start" prompt over the title art.
    /// </summary>
    public class Common_Title : AMachScreen
    {
        [SerializeField] private Animator m_anim;
        [SerializeField] private TextMeshProUGUI m_prompt_text;

        private const string ANIM_TRANSITION_ON = "TransitionOn";
        private const string ANIM_TRANSITION_OFF = "TransitionOff";

        private void set_prompt_text(string text)
        {
            if (m_prompt_text != null)
            {
                m_prompt_text.text = text;
            }
        }

        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<string>("SetPromptText", set_prompt_text);
        }

        protected override IEnumerator mach_transition_on()
        {
            DORNEMEXAnimator transitionOnAnimation = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON, false);
            yield return m_anim_system.PlayTransition(transitionOnAnimation, false);
        }

        protected override IEnumerator mach_transition_off()
        {
            DORNEMEXAnimator transitionOffAnimation = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF, false);
            yield return m_anim_system.PlayTransition(transitionOffAnimation, false);
        }
    }

    public class Common_TitleReturn : HandlerReturn
    {
        public Common_TitleReturn(HandlerAction action_to_exit) : base(action_to_exit) { }

        public bool please_quit;
    }

    /// <summary>
    /// Waits for the player to press accept or start. Until player 0 has a controller, the first
    /// device pressing its south button or start joins as player 0. Cancel on PC asks to quit. While
    /// a return to another screen is pending, the title is left at once (see GetExitValue).
    /// </summary>
    public class Common_TitleHandler : AMachScreenHandler<Common_TitleReturn>
    {
        private const string PROMPT_FORMAT = "PRESS {0}";

        public Common_TitleHandler() : base(typeof(Common_Title).ToString(), HandlerAction.HA_PRESENT) { }

        protected override bool m_uses_screen_history_system { get { return false; } }

        protected override void mach_init()
        {
            m_screen.DoImmediateAction<string>("SetPromptText",
                string.Format(PROMPT_FORMAT, MachStyleSupplier.GetButtonTag(GameDigitalControlType.UI_ACCEPT)));
        }

        private static void join_player_0()
        {
            IPlayerControls player_controls = InputSys.Global().GetPlayerControls(0);
            if (player_controls.HasPrimaryDevice())
            {
                return;
            }

            IMGIInputDevice join_device = InputSys.Global().FindDevicePressingButton(ControllerDigitalControlType.SOUTH);
            if (join_device == null)
            {
                join_device = InputSys.Global().FindDevicePressingButton(ControllerDigitalControlType.START);
            }
            if (join_device != null)
            {
                InputSys.Global().ClearDeviceAssociations(join_device);
                player_controls.AssociateDevice(join_device);
            }
        }

        protected override IEnumerator mach_update()
        {
            // Reaching the title ends a pending return to it.
            ApplicationState.EnterScreen(ApplicationState.ScreenState.TITLE);

            while (true)
            {
                join_player_0();

                if (m_input_state.ACCEPT_BTN || m_input_state.START)
                {
                    ClearInput();
                    Common_TitleReturn ret = new Common_TitleReturn(HandlerAction.HA_ACCEPT);
                    ret.please_quit = false;
                    SetReturnValue(ret);
                    yield break;
                }

                if (m_input_state.CANCEL_BTN && PlatformProxy.platformFeatures.GetPlatformType().isPC)
                {
                    ClearInput();
                    Common_TitleReturn ret = new Common_TitleReturn(HandlerAction.HA_BACK);
                    ret.please_quit = true;
                    SetReturnValue(ret);
                    yield break;
                }

                yield return null;
            }
        }

        public override Common_TitleReturn GetExitValue()
        {
            // please_quit stays false, so an interrupted title moves on rather than quitting.
            return new Common_TitleReturn(HandlerAction.HA_EXIT);
        }
    }
}
