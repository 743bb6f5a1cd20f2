/*
 * Runs a two-stage popup that records which physical axis drives one analog game control for one
 * player. The constructor picks the instruction text for the control. mach_init then shows a rest
 * prompt with only the accept button visible. The mach_update coroutine waits for UI_ACCEPT, swaps
 * in the instruction text and the cancel button, and then yields the virtual controller's
 * AddAnalogMapping result. It ends early on non-PC platforms or when the player index has no
 * virtual controller. The outcome is HA_ACCEPT by default and HA_EXIT through GetExitValue.
 */
using System.Collections;
using DORNEMEX.Input;
using DORNEMEX.Platform.PC;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Popups.Options_MapAxis_Popup
{
    /// <summary>
    /// Carries the popup's exit action back to the caller through the HandlerReturn base.
    /// </summary>
    public class Options_MapAxis_PopupReturn : HandlerReturn
    {
        public bool accept;

        public Options_MapAxis_PopupReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    public class Options_MapAxis_PopupHandler : AMachScreenHandler<Options_MapAxis_PopupReturn>
    {
        /// <summary>
        /// Fixed at construction and read by both mach_init and mach_update, so one handler
        /// instance maps exactly one control.
        /// </summary>
        private readonly ControllerAnalogControlType m_control;
        /// <summary>
        /// The 0 initializer is always replaced by the constructor argument. The index picks whose
        /// UI_ACCEPT press is awaited and which virtual controller receives the mapping.
        /// </summary>
        private readonly int m_player_idx = 0;
        private readonly string m_body_text;

        /// <summary>
        /// Each helper wraps a verb or input name in a fixed sentence. For example, "Steer" yields
        /// "Steer all the way left, and then all the way right. Then return to center." followed by
        /// the Escape hint.
        /// </summary>
        private static string get_std_bidir_instr(string action)
        {
            return string.Format("{0} all the way left, and then all the way right. Then return to center.\n\nPress Escape to cancel.", action);
        }

        private static string get_std_updown_bidir_instr(string action)
        {
            return string.Format("{0} all the way down, and then all the way up. Then return to center.\n\nPress Escape to cancel.", action);
        }

        private static string get_std_fwdback_bidir_instr(string action)
        {
            return string.Format("{0} all the way back, and then all the way forward. Then return to center.\n\nPress Escape to cancel.", action);
        }

        private static string get_std_unidir_instr(string input)
        {
            return string.Format("Depress the {0} completely, then release.\n\nPress Escape to cancel.", input);
        }

        /// <summary>
        /// Maps each listed control to its instruction. For example, R_TRIGGER goes to
        /// get_std_unidir_instr("Throttle"), which gives "Depress the Throttle completely, then
        /// release."
        /// </summary>
        private static string get_instruction_text(ControllerAnalogControlType c)
        {
            switch(c)
            {
                case ControllerAnalogControlType.STEERING:              return get_std_bidir_instr("Steer");
                case ControllerAnalogControlType.LOOK_LEFT_RIGHT:       return get_std_bidir_instr("Look");
                case ControllerAnalogControlType.LOOK_FWD_BACK:         return ("Look all the way back, and then all the way forward. Then return to center.\n\nPress Escape to cancel.");
                case ControllerAnalogControlType.REPLAY_SHUTTLE:        return get_std_bidir_instr("Shuttle");
                case ControllerAnalogControlType.UI_LEFTRIGHT:          return get_std_bidir_instr("Move");
                case ControllerAnalogControlType.UI_UPDOWN:             return get_std_updown_bidir_instr("Move");
                case ControllerAnalogControlType.UI_SCROLL:             return get_std_updown_bidir_instr("Scroll");
                case ControllerAnalogControlType.R_TRIGGER:             return get_std_unidir_instr("Throttle");
                case ControllerAnalogControlType.L_TRIGGER:             return get_std_unidir_instr("Brake");
                case ControllerAnalogControlType.CLUTCH_PEDAL:          return get_std_unidir_instr("Clutch");
                case ControllerAnalogControlType.UI_ROTATE_LEFT_RIGHT:  return get_std_bidir_instr("Rotate");
                case ControllerAnalogControlType.UI_ZOOM_IN_OUT:        return get_std_updown_bidir_instr("Move");
                case ControllerAnalogControlType.PITCH_FWD_BACK:        return get_std_fwdback_bidir_instr("Pitch");
                case ControllerAnalogControlType.PITCH_FWD:             return get_std_unidir_instr("Pitch Forward control");
                case ControllerAnalogControlType.PITCH_BACK:            return get_std_unidir_instr("Pitch Back control");
            }

            // Any value not listed above gets this generic text, which has no Escape hint.
            return "Move the control.";
        }

        /// <summary>
        /// Sorts two-way axes and one-way inputs into two rest prompts. Both prompts mention
        /// Accept, which is the press mach_update waits for.
        /// </summary>
        private static string get_center_text(ControllerAnalogControlType c)
        {
            switch(c)
            {
                case ControllerAnalogControlType.STEERING:
                case ControllerAnalogControlType.LOOK_LEFT_RIGHT:
                case ControllerAnalogControlType.LOOK_FWD_BACK:
                case ControllerAnalogControlType.REPLAY_SHUTTLE:
                case ControllerAnalogControlType.UI_LEFTRIGHT:
                case ControllerAnalogControlType.UI_UPDOWN:
                case ControllerAnalogControlType.UI_SCROLL:
                case ControllerAnalogControlType.UI_ROTATE_LEFT_RIGHT:
                case ControllerAnalogControlType.UI_ZOOM_IN_OUT:
                case ControllerAnalogControlType.PITCH_FWD_BACK:
                    return "Center your control.\n\nPress Accept to continue.";

                case ControllerAnalogControlType.R_TRIGGER:
                case ControllerAnalogControlType.L_TRIGGER:
                case ControllerAnalogControlType.CLUTCH_PEDAL:
                case ControllerAnalogControlType.PITCH_FWD:
                case ControllerAnalogControlType.PITCH_BACK:
                    return "Start without pressing the control.\n\nPress Accept to continue.";
            }

            // Unlisted controls get this shorter prompt without the Accept hint. mach_update still
            // waits for UI_ACCEPT in either case.
            return "Start at rest.";
        }

        /// <summary>
        /// True only for L_TRIGGER, R_TRIGGER and CLUTCH_PEDAL. Every other value gives false,
        /// including PITCH_FWD and PITCH_BACK.
        /// </summary>
        private static bool is_unidir_control(ControllerAnalogControlType c)
        {
            switch(c)
            {
                case ControllerAnalogControlType.L_TRIGGER:
                case ControllerAnalogControlType.R_TRIGGER:
                case ControllerAnalogControlType.CLUTCH_PEDAL:
                    return true;
            }

            return false;
        }

        public Options_MapAxis_PopupHandler(HandlerAction action_to_enter, ControllerAnalogControlType c, int player_idx) : 
            base(typeof(Options_MapAxis_Popup).ToString(), action_to_enter)
        {
            m_control = c;
            m_player_idx = player_idx;
            m_body_text = get_instruction_text(c);
        }

        protected override void mach_init()
        {
            // The default is set before anything else, so the early exits in mach_update still
            // leave HA_ACCEPT as the result.
            Options_MapAxis_PopupReturn default_return = new Options_MapAxis_PopupReturn(HandlerAction.HA_ACCEPT);
            SetReturnValue(default_return);

            base.mach_init();

            // First stage: the rest prompt is shown with Accept visible and Cancel hidden.
            m_screen.DoImmediateAction("SetBodyText", get_center_text(m_control));
            m_screen.DoImmediateAction("DisplayAcceptButton", true);
            m_screen.DoImmediateAction("DisplayCancelButton", false);
        }

        protected override IEnumerator mach_update()
        {
            // Control mapping is only available on the PC platform.
            IPCPlatformFeatures ipc = (PlatformProxy.platformFeatures as IPCPlatformFeatures);
            // On a non-PC platform the coroutine ends before the Accept wait, leaving the rest
            // prompt on screen.
            if(ipc == null)
            {
                yield break;
            }

            // Wait for input before starting control mapping.
            while(!InputSys.Global().GetPlayerControls(m_player_idx).ButtonHit(GameDigitalControlType.UI_ACCEPT))
            {
                // Waits one frame per pass, polling the chosen player's ButtonHit until it reports
                // a press.
                yield return null;
            }
            // Second stage: the instruction text replaces the rest prompt, and the button swap
            // shows that Escape now cancels.
            m_screen.DoImmediateAction("SetBodyText", m_body_text);
            m_screen.DoImmediateAction("DisplayAcceptButton", false);
            m_screen.DoImmediateAction("DisplayCancelButton", true);

            // Get the player controller and give it a room to run our control-mapping routine.
            IVirtualPCController player_controller = ipc.GetPCControllerManager().GetVirtualController(m_player_idx);
            // This check runs after the Accept wait, so a controller that is lost while the prompt
            // is up also ends the coroutine here.
            if(player_controller == null)
            {
                // This might happen on a hot-plug situation. Probably a rare error condition.
                yield break;
            }
            // Yields the value returned by AddAnalogMapping as the coroutine's final step.
            yield return player_controller.AddAnalogMapping(m_control);
        }

        public override Options_MapAxis_PopupReturn GetExitValue()
        {
            // Reports HA_EXIT with accept left false, unlike the HA_ACCEPT default set in
            // mach_init.
            return new Options_MapAxis_PopupReturn(HandlerAction.HA_EXIT);
        }
    }
}
