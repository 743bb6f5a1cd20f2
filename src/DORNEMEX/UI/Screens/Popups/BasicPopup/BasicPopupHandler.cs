/*
 * Drives the BasicPopup screen and packages its result. BasicPopupHandler stores title, message
 * and three option texts at construction. An empty text hides that option. On init it sends them
 * to the screen as PopupDisplayParams through SetDisplay. Its update loop then polls input each
 * frame until accept or cancel produces a BasicPopupReturn. BasicPopup_ControllerAssignmentHandler
 * reuses the same screen with only an accept button and waits until the given player has a primary
 * input device.
 */
using System.Collections;
using UnityEngine;
namespace DORNEMEX.UI.Screens.Popups.BasicPopup
{
    /// <summary>
    /// Result of a BasicPopupHandler: the base handler action plus the option that was picked.
    /// </summary>
    public class BasicPopupReturn : MachUI.HandlerReturn
    {
        public OptionChosen option;

        /// <summary>
        /// OPTION1 counts as accepted and OPTION3 as canceled. OPTION2, the "Don't Save" slot in
        /// the default popup, is neither.
        /// </summary>
        public bool Accepted()
        {
            return option == OptionChosen.OPTION1;
        }

        public bool Canceled()
        {
            return option == OptionChosen.OPTION3;
        }

        public BasicPopupReturn(MachUI.HandlerAction action_on_exit) : base(action_on_exit) { }
    }

    public class BasicPopupHandler : MachUI.AMachScreenHandler<BasicPopupReturn>
    {
        /// <summary>
        /// Set when the popup exits through accept or cancel; it stays null until then.
        /// </summary>
        public BasicPopupReturn retval;

        string m_title;
        string m_message;
        PopupButtonState m_option1_state;
        PopupButtonState m_option2_state;
        PopupButtonState m_option3_state = PopupButtonState.HIDE;
        string m_option1_text;
        string m_option2_text;
        string m_option3_text;
        bool is_alert;
        bool is_question;
        /// <summary>
        /// Copied from is_last_popup; it decides whether the transition off blocks.
        /// </summary>
        bool m_close_darkener = true;

        /// <summary>
        /// Set by ForceCancel and checked on each pass of the update loop.
        /// </summary>
        bool m_auto_cancel = false;
        const string DEFAULT_TITLE = "Save Changes";
        const string DEFAULT_MESSAGE = "Would you like to save your changes?";
        const string DEFAULT_OPTION1 = "Save";
        const string DEFAULT_OPTION2 = "Don't Save";
        const string DEFAULT_OPTION3 = "Cancel";
		protected override bool m_uses_screen_history_system => false;


        /// <summary>
        /// Shared setup for the constructors.
        /// </summary>
        void constructor_helper(string title, string message, string accept_text,
            string alternate_accept_text, string cancel_text, bool _is_alert, bool _is_question, bool is_last_popup)
        {
            // A button is hidden only when its text is exactly "". A null text counts as shown.
            // For example, the (action, title, message) constructor passes "" as the alternate
            // text, so option 2 is hidden.
            m_title = title;
            m_message = message;
            m_option1_state = (accept_text == "")                     ? PopupButtonState.HIDE : PopupButtonState.SHOW;
            m_option1_text = accept_text;
            m_option2_state = (alternate_accept_text == "")           ? PopupButtonState.HIDE : PopupButtonState.SHOW;
            m_option2_text = alternate_accept_text;
            m_option3_state = (cancel_text == "")                     ? PopupButtonState.HIDE : PopupButtonState.SHOW;
            m_option3_text = cancel_text;
            is_alert = _is_alert;
            is_question = _is_question;
            m_close_darkener = is_last_popup;
        }

        //Constructing with only the action results in a Save, Don't Save, Cancel popup
         public BasicPopupHandler(MachUI.HandlerAction action_to_enter)
            : base(typeof(DORNEMEX.UI.Screens.Popups.BasicPopup.BasicPopup).ToString(), action_to_enter)
        {
            // Default three-button popup with the question flag set: Save, Don't Save and Cancel.
            constructor_helper(DEFAULT_TITLE, DEFAULT_MESSAGE, DEFAULT_OPTION1, DEFAULT_OPTION2, DEFAULT_OPTION3, false, true, true);
        }

        public BasicPopupHandler(MachUI.HandlerAction action_to_enter, string title, string message,
            string accept_text, string alternate_accept_text, string cancel_text)
            : base(typeof(DORNEMEX.UI.Screens.Popups.BasicPopup.BasicPopup).ToString(), action_to_enter)
        {
            // Title, message and all three button texts from the caller; passing "" hides a
            // button.
            constructor_helper(title, message, accept_text, alternate_accept_text, cancel_text, false, false, true);
        }

        public BasicPopupHandler(MachUI.HandlerAction action_to_enter, string title, string message, bool is_last_popup = true)
            : base(typeof(DORNEMEX.UI.Screens.Popups.BasicPopup.BasicPopup).ToString(), action_to_enter)
        {
            // Two buttons, "Accept" and "Cancel"; option 2 is hidden.
            constructor_helper(title, message, "Accept", "", DEFAULT_OPTION3, false, false, is_last_popup);
        }

        public BasicPopupHandler(MachUI.HandlerAction action_to_enter, string title, string message,
           string accept_text, bool is_last_popup = true)
            : base(typeof(DORNEMEX.UI.Screens.Popups.BasicPopup.BasicPopup).ToString(), action_to_enter)
        {
            // Custom accept text with the default "Cancel" as option 3.
            constructor_helper(title, message, accept_text, "", DEFAULT_OPTION3, false, false, is_last_popup);
        }

        public BasicPopupHandler(MachUI.HandlerAction action_to_enter, string title, string message,
            string accept_text, string cancel_text, bool is_last_popup = true)
            : base(typeof(DORNEMEX.UI.Screens.Popups.BasicPopup.BasicPopup).ToString(), action_to_enter)
        {
            // Custom accept and cancel texts, with option 2 hidden.
            constructor_helper(title, message, accept_text, "", cancel_text, false, false, is_last_popup);
        }

        public BasicPopupHandler(MachUI.HandlerAction action_to_enter, string title, string message,
            string accept_text, string alternate_accept_text, string cancel_text,
            bool _is_alert, bool _is_question = false, bool is_last_popup = true)
            : base(typeof(DORNEMEX.UI.Screens.Popups.BasicPopup.BasicPopup).ToString(), action_to_enter)
        {
            // Full form that also sets the alert and question flags forwarded to the screen.
            constructor_helper(title, message, accept_text, alternate_accept_text, cancel_text, _is_alert, _is_question, is_last_popup);
        }

		/// <summary>
		/// Makes the update loop take the cancel path on its next pass. This only works when option
		/// 3 is shown, because that branch requires it.
		/// </summary>
		public void ForceCancel()
		{
			m_auto_cancel = true;
		}

        /// <summary>
        /// Sends the stored setup to the screen; the buttons exist only after this SetDisplay call.
        /// </summary>
        protected override void mach_init()
        {
            var displayParam = new PopupDisplayParams(m_title, m_message, m_option1_state, m_option1_text,
                m_option2_state, m_option2_text, m_option3_state, m_option3_text, is_alert, is_question);
            m_screen.DoImmediateAction("SetDisplay", displayParam);

        }

        /// <summary>
        /// Handles one input per frame, waiting a frame after each highlight move. Accept requires
        /// option 1 to be shown, and cancel (or ForceCancel) requires option 3 to be shown. Any
        /// other input, or an input whose option is hidden, just waits another frame.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;
            while(!should_exit)
			{
				if (m_input_state.UP)
				{
					m_screen.DoImmediateAction("SelectUp");
					yield return null;
				}
				else if (m_input_state.DOWN)
				{
					m_screen.DoImmediateAction("SelectDown");
					yield return null;
				}
                else if (m_input_state.ACCEPT_BTN && m_option1_state == PopupButtonState.SHOW)
                {
					ClearInput();
                    retval = new BasicPopupReturn(MachUI.HandlerAction.HA_ACCEPT);
                    // The option comes from the highlighted row, not from the button pressed.
                    // Accepting while OPTION3 is highlighted gives HA_ACCEPT, yet Canceled()
                    // returns true.
                    retval.option = m_screen.GetValue<OptionChosen>("GetSelectedOption");
                    should_exit = true;
                    SetReturnValue(retval);
                    yield break;
                }
                else if ((m_auto_cancel || m_input_state.CANCEL_BTN) && m_option3_state == PopupButtonState.SHOW)
			    {
                    // Cancel always reports OPTION3 with HA_BACK, whichever row is highlighted.
                    // should_exit ends the loop without a further wait.
                    ClearInput();
                    retval = new BasicPopupReturn(MachUI.HandlerAction.HA_BACK);
                    retval.option = OptionChosen.OPTION3;
                    should_exit = true;
                    SetReturnValue(retval);
				}
				else yield return null;
			}
        }

        protected override IEnumerator mach_transition_off()
        {
            // Only the last popup in a chain blocks on its transition off.
            m_should_block_on_transtion_off = m_close_darkener ? true : false;
            yield return base.mach_transition_off ();
        }

        /// <summary>
        /// HA_EXIT result with no option set.
        /// </summary>
        public override BasicPopupReturn GetExitValue ()
        {
            return new BasicPopupReturn(MachUI.HandlerAction.HA_EXIT);
        }
    }

	/// <summary>
	/// Value carrier for the SetDisplay message. Each option has a state and a text. The
	/// constructor takes them interleaved per option, while the fields list the states first.
	/// </summary>
	public struct PopupDisplayParams
	{
		public string titleText;
		public string messageText;
		public PopupButtonState option1State;
		public PopupButtonState option2State;
		public PopupButtonState option3State;
		public string option1Text;
		public string option2Text;
		public string option3Text;
		public bool is_alert;
		public bool is_question;

		public PopupDisplayParams(string title_text, string message_text, PopupButtonState option1_state, string option1_text,
			PopupButtonState option2_state, string option2_text, PopupButtonState option3_state, string option3_text,
            bool _is_alert, bool _is_question)
		{
			titleText = title_text;
			messageText = message_text;
			option1State = option1_state;
			option2State = option2_state;
			option3State = option3_state;
			option1Text = option1_text;
			option2Text = option2_text;
			option3Text = option3_text;
			is_alert = _is_alert;
            is_question = _is_question;
		}
	}

    // =============
    // Static popups
    // =============

	public class BasicPopup_ControllerAssignmentReturn : MachUI.HandlerReturn
    {
        /// <summary>
        /// True when the player got a device and false when the wait was canceled.
        /// </summary>
        public bool accept;
        public BasicPopup_ControllerAssignmentReturn(MachUI.HandlerAction action_to_exit) : base(action_to_exit) { }
    }
    /// <summary>
    /// Shows a single-button popup asking one player to press the accept button. It returns once
    /// that player's controls report a primary device or the cancel button is pressed.
    /// </summary>
    public class BasicPopup_ControllerAssignmentHandler : MachUI.AMachScreenHandler<BasicPopup_ControllerAssignmentReturn>
	{
        /// <summary>
        /// Title and message are replaced in the constructor; the texts are built from the player
        /// index.
        /// </summary>
        string m_title               = "Save Changes";
        string m_message             = "Would you like to save your changes?";
        PopupButtonState m_accept_state;
        /// <summary>
        /// Cancel and option 3 stay hidden, so only the accept button appears.
        /// </summary>
        PopupButtonState m_cancel_state        = PopupButtonState.HIDE;
        PopupButtonState m_option3_state       = PopupButtonState.HIDE;
        string m_accept_text         = "Accept";
        string m_cancel_text         = "Cancel";
        string m_option3_text        = "Cancel";

        int m_player_idx;

        public BasicPopup_ControllerAssignmentHandler(MachUI.HandlerAction action_to_enter, int player_idx)
        : base(typeof(DORNEMEX.UI.Screens.Popups.BasicPopup.BasicPopup).ToString(), action_to_enter)
		{
            m_player_idx = player_idx;
            // m_player_idx is zero-based and the shown number is one-based: index 1 shows "PLAYER
            // 2".
            int player_service_id = player_idx + 1;
            m_title = string.Format("PLAYER {0}", player_service_id.ToString());
            m_message = string.Format("Player {0}: Please press {1} to continue.", player_service_id, MachStyleSupplier.GetButtonTag(Input.GameDigitalControlType.UI_ACCEPT));
		}

		protected override void mach_init()
        {
            refresh_screen(true);
        }

        /// <summary>
        /// Waits frame by frame for the player to get a primary device, then sets the tracked
        /// player count and reports accept or back.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            bool cancel_requested = false;
            Input.IPlayerControls player_controls = InputSys.Global().GetPlayerControls(m_player_idx);
            while (!player_controls.HasPrimaryDevice())
            {
				if (m_input_state.CANCEL_BTN)
				{
                    cancel_requested = true;
                    break;
				}

                // New devices are looked for only when the monitor reports no
                // disconnected-controller player (-1).
                if (PlatformProxy.platformUserFeatures.GetDisconnectedControllerMonitor().GetDisconnectedControllerPlayerIdx() == -1)
                {
                    // A device pressing the south face button is taken from any other associations
                    // and given to this player, provided is_device_available allows it.
                    Input.IMGIInputDevice join_device = InputSys.Global().FindDevicePressingButton(Input.ControllerDigitalControlType.SOUTH);
                    if (join_device != null && is_device_available(join_device))
                    {
                        InputSys.Global().ClearDeviceAssociations(join_device);
                        player_controls.AssociateDevice(join_device);
                    }
                }

                yield return null;
            }

            // Drops pending presses so the press that joined the device is not read as further
            // input.
            player_controls.ClearButtonHits();

            IDisconnectedControllerMonitor dc_monitor = PlatformProxy.platformUserFeatures.GetDisconnectedControllerMonitor();
            // Counts players up to and including this one.
            dc_monitor.SetNumberPlayers(m_player_idx + 1);
            var return_val = new BasicPopup_ControllerAssignmentReturn(cancel_requested ?
                                         MachUI.HandlerAction.HA_BACK : MachUI.HandlerAction.HA_ACCEPT);
            return_val.accept = !cancel_requested;
            // post-hotfix: need to leave one default player when we back out of the process
            if (cancel_requested)
            {
                // On cancel the count falls back to this player's index but not below one: index 2
                // gives 2 players and index 0 gives 1.
                dc_monitor.SetNumberPlayers(Mathf.Max(1, m_player_idx));

                // makes sure we aren't wiping a fresh default primary
                if (m_player_idx != 0)
                {
                    // Player 0's devices are kept, so a cancel never strips the first player's
                    // associations.
                    player_controls.ClearAssociatedDevices(ignore_persistence: true);
                }
            }

            SetReturnValue(return_val);
        }

        protected override IEnumerator mach_transition_off()
        {
            yield return base.mach_transition_off();
        }

		public override BasicPopup_ControllerAssignmentReturn GetExitValue()
		{
            return new BasicPopup_ControllerAssignmentReturn(MachUI.HandlerAction.HA_EXIT);
		}

        /// <summary>
        /// A device can join when no player owns it, or on PC platforms even if a player already
        /// owns it.
        /// </summary>
        bool is_device_available(Input.IMGIInputDevice d)
        {
            // if our platform supports shared KB/M, allow KB/M to go through
            return !(InputSys.Global().AnyPlayerOwnsDevice(d)) || PlatformProxy.platformFeatures.GetPlatformType().isPC;
        }

        /// <summary>
        /// Sets the accept button's state and sends the full display setup to the screen.
        /// </summary>
        void refresh_screen(bool show_accept)
        {
            m_accept_state = show_accept ? PopupButtonState.SHOW : PopupButtonState.HIDE;
            var displayParam = new PopupDisplayParams(m_title, m_message, m_accept_state, m_accept_text,
                                                               m_cancel_state, m_cancel_text,
                                                               m_option3_state, m_option3_text, false, false);
		    m_screen.DoImmediateAction("SetDisplay", displayParam);
        }
	}
}
