/*
 * Runs the input test popup for one player. It passes the player index to the screen on init and
 * then waits each frame for cancel, which returns HA_BACK with accept set to false. No other input
 * ends the popup.
 */
using DORNEMEX.UI.MachUI;
using System.Collections;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Popups.TestInput_Popup
{
    public class TestInput_PopupReturn : HandlerReturn
    {
        public bool accept;
        public TestInput_PopupReturn(HandlerAction action_to_exit) :
            base(action_to_exit)
        { }
    }

    public class TestInput_PopupHandler : AMachScreenHandler<TestInput_PopupReturn>
    {
        int m_player_idx;
        public TestInput_PopupHandler(HandlerAction action_to_enter, int player_idx)
            : base(typeof(TestInput_Popup).ToString(), action_to_enter)
        {
            // The state starts at UPDATE, so mach_update enters its loop at once.
            m_update_state = UpdateState.UPDATE;
            m_player_idx = player_idx;
        }

        protected override void mach_init()
        {
            m_screen.DoImmediateAction("SetPlayerIdx", m_player_idx);
            base.mach_init();
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
        }

        private enum UpdateState
        {
            UPDATE,
            EXIT
        }
        private UpdateState m_update_state;

        /// <summary>
        /// In UPDATE the loop yields a frame unless cancel is pressed. On cancel it sets EXIT and
        /// the return value without yielding, so the while test ends the coroutine in the same
        /// frame.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            while (m_update_state != UpdateState.EXIT)
            {
                switch (m_update_state)
                {
                    case UpdateState.UPDATE:
                        if (m_input_state.CANCEL_BTN)
                        {
                            TestInput_PopupReturn m_return = new TestInput_PopupReturn(HandlerAction.HA_BACK);
                            m_return.accept = false;
                            m_update_state = UpdateState.EXIT;
                            SetReturnValue(m_return);
                        }
                        else
                        {
                            yield return null;
                        }
                        break;
                    // Only UPDATE and EXIT exist, and EXIT stops the loop before the switch, so
                    // this branch is never reached.
                    default:
                        break;
                }
            }
        }

        protected override IEnumerator mach_transition_off()
        {
            yield return base.mach_transition_off();
        }
        public override TestInput_PopupReturn GetExitValue()
        {
            return new TestInput_PopupReturn(HandlerAction.HA_EXIT);
        }
    }
}
