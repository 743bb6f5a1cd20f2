/*
 * Runs the Career_Tutorial_Manager_Tab screen as a popup that can only be dismissed. The handler's
 * update coroutine polls input once per frame and leaves on the first accept or cancel press. Both
 * buttons produce the same accepted result. An exit forced from outside gets HA_EXIT through
 * GetExitValue.
 */
namespace DORNEMEX.UI.Screens.Popups.Career_Tutorial_Manager_Tab
{
    using DORNEMEX.UI.MachUI;
    using System.Collections;
    
    public class Career_Tutorial_Manager_TabReturn : HandlerReturn
    {
        public Career_Tutorial_Manager_TabReturn(HandlerAction action_on_exit) : base(action_on_exit) { }
    }

    public class Career_Tutorial_Manager_TabHandler : AMachScreenHandler<Career_Tutorial_Manager_TabReturn>
    {
        public Career_Tutorial_Manager_TabReturn retval;
        public Career_Tutorial_Manager_TabHandler(HandlerAction action_to_enter) :
            base(typeof(Career_Tutorial_Manager_Tab).ToString(), action_to_enter)
        {
        }

        protected override IEnumerator mach_update()
        {
            bool should_exit = false;
            while (!should_exit)
            {
                // Cancel is handled exactly like accept, so the caller cannot tell which button
                // closed the popup.
                if (this.m_input_state.ACCEPT_BTN || this.m_input_state.CANCEL_BTN)
                {
                    ClearInput();
                    this.retval = new Career_Tutorial_Manager_TabReturn(HandlerAction.HA_ACCEPT);
                    should_exit = true;
                    SetReturnValue(retval);
                }
                // Yielding null waits one frame between polls, even after the exit flag is set, so
                // the coroutine ends on the following frame.
                yield return null;
            }
        }

        public override Career_Tutorial_Manager_TabReturn GetExitValue()
        {
            return new Career_Tutorial_Manager_TabReturn(HandlerAction.HA_EXIT);
        }
    }
}
