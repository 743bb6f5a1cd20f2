/*
 * Runs an age-verification screen as coroutines: on entry the screen builds its day list, then
 * input is polled once per frame until accept or cancel. Accept reads year, month and day from the
 * screen and stores them, with an ACCEPT selection, as the return value; cancel stores CANCEL with
 * zeros. Each left or right move rebuilds the day list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DORNEMEX.UI.Screens.Options_AgeVerification
{
    public class Options_AgeVerificationHandler : MachUI.AMachScreenHandler<Options_AgeVerificationReturn>
    {
        protected override IEnumerator mach_transition_on()
        {
            // Builds the day list before the base transition runs, so it is in place when the
            // screen appears.
            yield return m_screen.DoAction("SetDayList");
            yield return base.mach_transition_on();
        }

        protected override IEnumerator mach_update()
        {
            var should_exit = false;
            // Loops until exit_screen reports true, which happens only on accept or cancel.
            while (!should_exit)
            {
                if (m_input_state.ACCEPT_BTN)
                {
                    ClearInput();
                    should_exit = exit_screen(MachUI.HandlerAction.HA_CONFIRM, Options_AgeVerificationReturn.ReturnValue.ACCEPT, m_screen.GetValue<int>("GetYear"), m_screen.GetValue<int>("GetMonth"), m_screen.GetValue<int>("GetDay"));
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    ClearInput();
                    // Cancel also exits with HA_CONFIRM; callers tell it from accept by the CANCEL
                    // selection, and the date fields are zero.
                    should_exit = exit_screen(MachUI.HandlerAction.HA_CONFIRM, Options_AgeVerificationReturn.ReturnValue.CANCEL, 0, 0, 0);
                }
                // Not the best way to do this, but up and down is hard to track if it's set or held.
                else if (m_input_state.UP)
                {
                    // Not yielded, unlike left and right, so the move is applied without waiting
                    // on the screen.
                    m_screen.DoImmediateAction("SelectUp");
                }
                else if (m_input_state.DOWN)
                {
                    m_screen.DoImmediateAction("SelectDown");
                }
                else if (m_input_state.RIGHT)
                {
                    yield return m_screen.DoAction("SelectRight");
                    // Rebuilds the day list after each left move.
                    yield return m_screen.DoAction("SetDayList");
                }
                else if (m_input_state.LEFT)
                {
                    yield return m_screen.DoAction("SelectLeft");
                    // Rebuilds the day list after each right move.
                    yield return m_screen.DoAction("SetDayList");
                }
                // Yields every pass, so at most one input branch is handled per frame.
                yield return null;
            }
        }
        //--------------------------------------------------------------------------------

        public Options_AgeVerificationHandler() :
        base(typeof(Options_AgeVerification).ToString(),
            MachUI.HandlerAction.HA_PRESENT)
        {
        }
        public override Options_AgeVerificationReturn GetExitValue()
        {
            // Carries HA_EXIT only; selection and date fields are not set here.
            return new Options_AgeVerificationReturn(MachUI.HandlerAction.HA_EXIT);
        }

        //--------------------------------------------------------------------------------------
        private bool exit_screen(MachUI.HandlerAction action_to_exit, Options_AgeVerificationReturn.ReturnValue return_value, int year, int month, int day)
        {
            var ret_val = new Options_AgeVerificationReturn(action_to_exit);
            ret_val.selection = return_value;
            ret_val.year = year;
            ret_val.month = month;
            ret_val.day = day;
            // Stores the result before returning true, which ends the update loop.
            SetReturnValue(ret_val);

            return true;
        }
        //--------------------------------------------------------------------------------------
    }
}
