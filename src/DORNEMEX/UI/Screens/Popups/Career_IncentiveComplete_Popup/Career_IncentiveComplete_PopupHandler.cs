/*
 * Drives the sponsor goal result popup. It reads the incentive result from career progress, sends
 * it with the result's own success flag to the screen, and waits for accept or cancel. Either
 * button returns HA_ACCEPT, and the block flag is cleared before transition off.
 */
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Popups.Career_IncentiveComplete_Popup
{
    /// <summary>
    /// Pairs the result with the flag the screen uses to choose success or failure text.
    /// </summary>
    public struct IncentiveCompleteDisplayParams
    {
        public IncentiveResultDisplay incentiveResultDisplay;
        public bool wasSuccessful;

        public IncentiveCompleteDisplayParams(IncentiveResultDisplay incentive_result_display, bool success)
        {
            incentiveResultDisplay = incentive_result_display;
            wasSuccessful = success;
        }
    }

    public class Career_IncentiveComplete_PopupReturn : HandlerReturn
    {
        public Career_IncentiveComplete_PopupReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    public class Career_IncentiveComplete_PopupHandler : AMachScreenHandler<Career_IncentiveComplete_PopupReturn>
    {
        /// <summary>
        /// The entry action comes from the caller rather than being fixed.
        /// </summary>
        public Career_IncentiveComplete_PopupHandler(HandlerAction action_to_enter) : base(typeof(Career_IncentiveComplete_Popup).ToString(), action_to_enter) { }

        protected override void mach_init()
        {
            IncentiveResultDisplay incentive_result_display = get_career_progress().GetIncentiveResult();
            // Success is read from the result itself, so the flag and the data cannot disagree.
            m_screen.DoImmediateAction("SetDisplay", new IncentiveCompleteDisplayParams(incentive_result_display, incentive_result_display.success));
        }

        protected override System.Collections.IEnumerator mach_update()
        {
            bool exit = false;
            while (!exit)
            {
                // Cancel is handled the same as accept, so there is no separate back path.
                if (m_input_state.ACCEPT_BTN || m_input_state.CANCEL_BTN)
                {
                    SetReturnValue(new Career_IncentiveComplete_PopupReturn(HandlerAction.HA_ACCEPT));
                    exit = true;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Sets the block flag to false before delegating to the base transition off.
        /// </summary>
        protected override System.Collections.IEnumerator mach_transition_off()
        {
            m_should_block_on_transtion_off = false;
            yield return base.mach_transition_off();
        }

        /// <summary>
        /// HA_EXIT, as opposed to the HA_ACCEPT that the input loop sets.
        /// </summary>
        public override Career_IncentiveComplete_PopupReturn GetExitValue()
        {
            return new Career_IncentiveComplete_PopupReturn(HandlerAction.HA_EXIT);
        }

        private ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }
    }
}
