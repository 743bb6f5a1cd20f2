/*
 * Shows a PC text-entry popup and returns either the typed text or a cancellation. mach_init sends
 * the stored title, message and maximum length to the screen's SetDisplay action as one
 * PCTextInputDisplayParams. The mach_update coroutine mutes the keyboard on virtual controller 0
 * and then polls every frame. It accepts on Enter, Numpad Enter or the accept button, reading the
 * text through GetText. It cancels on Esc, the cancel button or a CancelKeyboard request. After
 * storing a PCTextInputReturn it unmutes the keyboard. mach_transition_off decides whether the
 * transition off blocks.
 */
using System.Collections;
using DORNEMEX.Platform.PC;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Popups.PCTextInputPopup
{
    /// <summary>
    /// Bundles the three display settings so that SetDisplay receives them as a single payload.
    /// </summary>
    public struct PCTextInputDisplayParams
    {
        public readonly string titleText;
        public readonly string messageText;

        public readonly int maxLength;

        public PCTextInputDisplayParams(string title_text, string message_text, int max_length)
        {
            titleText = title_text;
            messageText = message_text;
            maxLength = max_length;
        }
    }

    public class PCTextInputReturn : HandlerReturn
    {
        public readonly string text;
        /// <summary>
        /// True with empty text on cancel and on exit, and false on accept.
        /// </summary>
        public readonly bool canceled;

        public PCTextInputReturn(string _text, bool _canceled, HandlerAction action_on_exit) : base(action_on_exit)
        {
            text = _text;
            canceled = _canceled;
        }
    }

    public class PCTextInputPopupHandler : AMachScreenHandler<PCTextInputReturn>
    {
        /// <summary>
        /// Holds the last return built in mach_update and stays null until accept or cancel is
        /// detected.
        /// </summary>
        public PCTextInputReturn retval;

        private readonly string m_title;
        private readonly string m_message;
        private readonly int    m_max_length;
        /// <summary>
        /// Set by CancelKeyboard from outside the coroutine and treated the same as an Esc or
        /// cancel-button press.
        /// </summary>
        private bool            m_cancel_requested = false;
        /// <summary>
        /// Nothing in this class changes it from true, so mach_transition_off always asks the base
        /// to block.
        /// </summary>
        private bool            m_close_darkener = true;

        public PCTextInputPopupHandler(HandlerAction action_to_enter, string title, string message, int max_length)
            : base(typeof(PCTextInputPopup).ToString(), action_to_enter)
        {
            m_title = title;
            m_message = message;
            m_max_length = max_length;
        }

        protected override void mach_init()
        {
            var displayParams = new PCTextInputDisplayParams(m_title, m_message, m_max_length);
            m_screen.DoImmediateAction("SetDisplay", displayParams);
        }

        protected override IEnumerator mach_update()
        {
            // Each null check leaves vpc null when it fails, so a missing platform or manager
            // simply skips both the muting and the unmuting.
            IPCPlatformFeatures pc_plats = PlatformProxy.platformFeatures as IPCPlatformFeatures;
            
            PCControllerManager cont_man = null;
            IVirtualPCController vpc = null;
            if(pc_plats != null)
            {
                cont_man = pc_plats.GetPCControllerManager();
                if(cont_man != null)
                {
                    // Get the keyboard device out of the manager.
                    vpc = cont_man.GetVirtualController(0);
                }
            }

            if(vpc != null)
            {
                // Tell our virtual keyboard to ignore key input so our
                // Popup input handling doesn't conflict with virtual stick input.
                vpc.SetKeyboardMuted(true);
            }

            // Keys that will fulfill the req for accept button
            DORNEMEX.Input.DORNEMEXKeyCode[] ACCEPT_KEYS = new DORNEMEX.Input.DORNEMEXKeyCode[] { DORNEMEX.Input.DORNEMEXKeyCode.ENTER, DORNEMEX.Input.DORNEMEXKeyCode.NUMPAD_ENTER };

            // Keys that will fulfill the req for back button
            DORNEMEX.Input.DORNEMEXKeyCode[] CANCEL_KEYS = new DORNEMEX.Input.DORNEMEXKeyCode[] { DORNEMEX.Input.DORNEMEXKeyCode.ESC };

            bool should_exit = false;
            while(!should_exit)
            {
                // Fetched on every pass, so a keyboard that appears or disappears while the popup
                // is open is handled on the next frame.
                DORNEMEX.Input.IMGIKeyboard keyboard = InputSys.Global().GetKeyboard();

                // Keys are read only when a keyboard is present; controller buttons are always read.
                bool accept_pressed = false;
                for(int ix = 0; keyboard != null && ix < ACCEPT_KEYS.Length; ++ix)
                {
                    if(keyboard.GetKeyDown(ACCEPT_KEYS[ix]))
                    {
                        accept_pressed = true;
                        break;
                    }
                }

                bool cancel_pressed = false;
                for(int ix = 0; keyboard != null && ix < CANCEL_KEYS.Length; ++ix)
                {
                    if(keyboard.GetKeyDown(CANCEL_KEYS[ix]))
                    {
                        cancel_pressed = true;
                        break;
                    }
                }

                // Accept is tested before cancel, so when both arrive in the same frame the text
                // is submitted.
                if(accept_pressed || m_input_state.ACCEPT_BTN)
                {
                    // The text is read at the moment of accept. m_max_length is only passed to the
                    // screen and is not checked here.
                    string text = m_screen.GetValue<string>("GetText");
                    retval = new PCTextInputReturn(text, false, HandlerAction.HA_ACCEPT_NO_ANIM);

                    should_exit = true;
                    SetReturnValue(retval);
                }
                else if(cancel_pressed || m_input_state.CANCEL_BTN || m_cancel_requested)
                {
                    // ClearInput runs only on this path, before the cancel result is built.
                    ClearInput();

                    // All three cancel sources give the same result: empty text, canceled true and
                    // HA_BACK.
                    retval = new PCTextInputReturn("", true, HandlerAction.HA_BACK);

                    should_exit = true;
                    SetReturnValue(retval);
                }

                // This frame is still yielded after should_exit is set, so the keyboard is unmuted
                // one frame after the decision.
                yield return null;
            }
            
            if(vpc != null)
            {
                // Make sure we restore keyboard input when we're done.
                vpc.SetKeyboardMuted(false);
            }
        }

        protected override IEnumerator mach_transition_off()
        {
            // Assigned before calling the base, so the base transition reads the current value.
            m_should_block_on_transtion_off = m_close_darkener;
            yield return base.mach_transition_off();
        }

        public override PCTextInputReturn GetExitValue()
        {
            // Looks like a cancel, with empty text and canceled true, but carries HA_EXIT instead
            // of HA_BACK.
            return new PCTextInputReturn("", true, HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// Lets other code end the popup as a cancel without any key press.
        /// </summary>
        public void CancelKeyboard()
        {
            // The flag is picked up on the next loop pass.
            m_cancel_requested = true;
        }
    }
}
