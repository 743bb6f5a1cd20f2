/*
 * A general dialog screen with a title, body text, loading icon and two button prompts, each set
 * through an immediate action registered in mach_init. Common_MachBasicScreenHandler uses it as an
 * accept/cancel prompt and returns accept true or false. Multiplayer_ConnectionHandler uses it to
 * test network authentication. It shows a spinner and no buttons, then either exits connected or
 * shows the first visible network error with an Exit button. ButtonParams hides a prompt when its
 * text is null. Common_MachBasicUtil looks up the persona of the first selected driver.
 */
using DORNEMEX.GameState;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using System.Collections;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Common_BasicScreen
{
    public class Common_BasicScreen : AMachScreen
    {
        [SerializeField] private TextMeshProUGUI m_title_bar_text;
        [SerializeField] private TextMeshProUGUI m_body_text;
        [SerializeField] private GameObject m_loading_icon;
        [SerializeField] private ButtonPrompt m_cancel_button;
        [SerializeField] private ButtonPrompt m_accept_button;

        void set_title(string title_text)
        {
            m_title_bar_text.text = title_text;
        }

        void set_body(string body_text)
        {
            m_body_text.text = body_text;
        }

        void set_cancel_button(ButtonParams button_params)
        {
            // The text is set even for a hidden button, where it is empty.
            m_cancel_button.SetButtonPromptText(button_params.text);
            m_cancel_button.gameObject.SetActive(button_params.is_visible);
        }

        void set_accept_button(ButtonParams button_params)
        {
            m_accept_button.SetButtonPromptText(button_params.text);
            m_accept_button.gameObject.SetActive(button_params.is_visible);
        }

        void show_loading_icon(bool show)
        {
            m_loading_icon.SetActive(show);
        }

        protected override void mach_init()
        {
            // Handlers can reach these setters only through the registered names, so registration
            // must happen before any handler message.
            m_msg_handler_registry.RegisterImmediateAction<string>("SetTitle", set_title);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetBody", set_body);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowLoadingIcon", show_loading_icon);
            m_msg_handler_registry.RegisterImmediateAction<ButtonParams>("SetCancel", set_cancel_button);
            m_msg_handler_registry.RegisterImmediateAction<ButtonParams>("SetAccept", set_accept_button);
        }
    }

    public class Common_MachBasicScreenReturn : HandlerReturn
    {
        public bool accept = false;

        public Common_MachBasicScreenReturn(HandlerAction action_to_exit) : base(action_to_exit)
        {
        }
    }

    public class Common_MachBasicScreenHandler : AMachScreenHandler<Common_MachBasicScreenReturn>
    {
        string m_title = "";
        string m_body = "";
        string m_cancel_text;
        string m_accept_text;
        bool m_should_exit = false;

        public Common_MachBasicScreenHandler(string title, string body, string back_text, string accept_text) : base(typeof(Common_BasicScreen).ToString(), HandlerAction.HA_PRESENT)
        {
            m_title = title;
            m_body = body;
            m_cancel_text = back_text;
            m_accept_text = accept_text;
        }

        override protected IEnumerator mach_transition_on()
        {
            // Content is set before the base transition, so the dialog appears already filled in.
            m_screen.DoImmediateAction("SetTitle", m_title);
            m_screen.DoImmediateAction("SetBody", m_body);
            m_screen.DoImmediateAction("SetCancel", new ButtonParams(m_cancel_text));
            m_screen.DoImmediateAction("SetAccept", new ButtonParams(m_accept_text));

            yield return base.mach_transition_on();
        }

        override protected IEnumerator mach_update()
        {
            while (!m_should_exit)
            {
                // Accept is checked first, so if both are pressed in the same frame, accept wins.
                // ClearInput stops the press from being read again.
                if (m_input_state.ACCEPT_BTN)
                {
                    ClearInput();
                    SetReturnValue(new Common_MachBasicScreenReturn(HandlerAction.HA_ACCEPT)
                    {
                        accept = true
                    });
                    m_should_exit = true;
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    ClearInput();
                    SetReturnValue(new Common_MachBasicScreenReturn(HandlerAction.HA_BACK)
                    {
                        accept = false
                    });
                    m_should_exit = true;
                }
                else
                {
                    // The loop waits a frame only when nothing was pressed. A press ends it at
                    // once on the next check.
                    yield return null;
                }
            }
        }

        override public Common_MachBasicScreenReturn GetExitValue()
        {
            return new Common_MachBasicScreenReturn(HandlerAction.HA_EXIT);
        }
    }

    /// <summary>
    /// Describes one button prompt. Null text gives a hidden button with empty text, and any other
    /// string, including "", gives a visible one.
    /// </summary>
    public struct ButtonParams
    {
        public string text;
        public bool is_visible;

        public ButtonParams(string _text)
        {
            if (_text != null)
            {
                text = _text;
                is_visible = true;
            }
            else
            {
                text = "";
                is_visible = false;
            }
        }
    }

    public static class Common_MachBasicUtil
    {
        public static IPersona GetDefaultDriver()
        {
            // Needs at least one selected driver. Only the first one's base persona is used.
            PersonaId persona_id = GSProxy.gameState.GetSelectedDrivers()[0].base_persona_id;
            return GameDataManager.GetLeagueData().personaList.GetById(persona_id);
        }
    }

    public class Multiplayer_ConnectionReturn : HandlerReturn
    {
        public bool connected = false;

        public Multiplayer_ConnectionReturn(HandlerAction action_to_exit) : base(action_to_exit)
        {
        }
    }

    public class Multiplayer_ConnectionHandler : AMachScreenHandler<Multiplayer_ConnectionReturn>
    {
        bool m_should_exit = false;
        INetGameModel ngm;
        INetError m_error;
        /// <summary>
        /// A single return object, first set with connected false and HA_UNPRESENT. It is changed
        /// in place on success.
        /// </summary>
        Multiplayer_ConnectionReturn retval = new Multiplayer_ConnectionReturn(HandlerAction.HA_UNPRESENT);

        public Multiplayer_ConnectionHandler() : base(typeof(Common_BasicScreen).ToString(), HandlerAction.HA_PRESENT)
        {
        }

        override protected void mach_init()
        {
            string title = "Connecting to Network";
            string body = "Attempting to connect to the network...";
            m_screen.DoImmediateAction("SetTitle", title);
            m_screen.DoImmediateAction("SetBody", body);
            // Both buttons are hidden and the spinner is shown, so the user cannot leave while the
            // test runs.
            m_screen.DoImmediateAction("ShowLoadingIcon", true);
            m_screen.DoImmediateAction("SetCancel", new ButtonParams(null));
            m_screen.DoImmediateAction("SetAccept", new ButtonParams(null));
        }

        override protected IEnumerator mach_transition_on()
        {
            // Setting the return value first means any early exit reports connected false.
            SetReturnValue(retval);
            yield return base.mach_transition_on();

            PlatformProxy.platformFeatures.GetNetworkConnectionManager().InstallDisconnectHandler(CommonPlatformUtils.NetworkConnectionDisconnected);
            ngm = GSProxy.gameState.GetNetGameModel();
            // With no net game model, the screen exits at once and reports not connected.
            if (ngm == null)
            {
                Exit();
                yield break;
            }

            yield return ngm.TestAuthentication();
            if (ngm.HasError())
            {
                yield return report_error(ngm);
            }
            else
            {
                // connected is set only when authentication finished with no error.
                retval.connected = true;
                SetReturnValue(retval);
                Exit();
            }
        }

        override protected IEnumerator mach_update()
        {
            while (!m_should_exit)
            {
                if (m_input_state.ACCEPT_BTN || m_input_state.CANCEL_BTN)
                {
                    // After an error dialog is dismissed, the stored error may send the app to the
                    // main menu or the title screen. Both checks run, then the next queued error
                    // is shown or the screen exits.
                    if (m_error.UserShouldGetBouncedToMainMenu())
                    {
                        ApplicationState.ReturnToScreen(ApplicationState.ScreenState.MAIN_MENU);
                    }
                    if (m_error.UserShouldTryLoggingInAgain())
                    {
                        ApplicationState.ReturnToScreen(ApplicationState.ScreenState.TITLE);
                    }

                    if (ngm.HasError())
                    {
                        yield return report_error(ngm);
                    }
                    else
                    {
                        Exit();
                    }
                }
                yield return null;
            }
        }

        override public Multiplayer_ConnectionReturn GetExitValue()
        {
            return new Multiplayer_ConnectionReturn(HandlerAction.HA_EXIT);
        }

        IEnumerator report_error(INetGameModel ngm)
        {
            // Invisible errors are consumed one by one and skipped. If the queue runs out, the
            // screen exits.
            while (true)
            {
                // The error is kept in m_error before it is consumed, so mach_update can still
                // check it after the dialog closes.
                m_error = ngm.PeekError();
                if (m_error == null)
                {
                    Exit();
                    yield break;
                }
                if (m_error.Type() != NetErrorType.Invisible)
                {
                    break;
                }
                ngm.ConsumeError();
            }

            string title = MultiplayerErrorHelper.GetDialogTitle(m_error);
            string body = m_error.Message();
            m_screen.DoImmediateAction("SetTitle", title);
            m_screen.DoImmediateAction("SetBody", body);
            // Only the accept prompt is shown, labelled Exit, and the cancel prompt stays hidden.
            m_screen.DoImmediateAction("SetAccept", new ButtonParams("Exit"));
            ngm.ConsumeError();
            ngm.NotifyErrorDialogHasBeenShown();
        }

        /// <summary>
        /// Only sets the flag, and mach_update's loop ends at its next check.
        /// </summary>
        void Exit()
        {
            m_should_exit = true;
        }
    }
}
