/*
 * Runs the new manager popup as a fixed sequence. It fills the screen with the lead's hireable
 * manager and hides the accept prompt, waits, plays the reveal, waits again, then shows the prompt
 * and waits for input. Accept and cancel both close the popup with HA_UNPRESENT.
 */
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using System.Collections;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Popups.CareerCompany_NewManager
{
    public class CareerCompany_NewManagerReturn : HandlerReturn
    {
        public CareerCompany_NewManagerReturn(HandlerAction action_on_exit) : base(action_on_exit) { }
    }

    public class CareerCompany_NewManagerHandler : AMachScreenHandler<CareerCompany_NewManagerReturn>
    {
        /// <summary>
        /// Seconds before the reveal starts, and then seconds between the reveal ending and the
        /// prompt appearing.
        /// </summary>
        private const float STARTING_DELAY = 0.4f;
        private const float BUTTON_DELAY = 1.0f;

        /// <summary>
        /// Opts this popup out of the screen history system.
        /// </summary>
        protected override bool m_uses_screen_history_system => false;

        public CareerCompany_NewManagerHandler() : base(typeof(CareerCompany_NewManager).ToString(), HandlerAction.HA_PRESENT) { }

        protected override void mach_init()
        {
            ICompanyManagerLead manger_lead = get_career_company().GetCompanyManagerLead();
            m_screen.DoImmediateAction("SetManagerForHire", manger_lead.GetHireableCompanyManager());
            // The prompt starts hidden and stays hidden until the delays and the reveal are over.
            m_screen.DoImmediateAction("ShowAcceptButton", false);
            base.mach_init();
        }

        protected override IEnumerator mach_update()
        {
            // Input is not read during these delays or the animation, so presses made before the
            // prompt appears do not close the popup.
            yield return new WaitForSeconds(STARTING_DELAY);
            yield return m_screen.DoAction("PresentManager");

            yield return new WaitForSeconds(BUTTON_DELAY);
            m_screen.DoImmediateAction("ShowAcceptButton", true);

            // Set before the loop, so the return is the same whichever button ends it.
            SetReturnValue(new CareerCompany_NewManagerReturn(HandlerAction.HA_UNPRESENT));
            bool should_exit = false;
            while(!should_exit)
            {
                if(m_input_state.ACCEPT_BTN || m_input_state.CANCEL_BTN)
                {
                    should_exit = true;
                }
                yield return null;
            }
        }

        public override CareerCompany_NewManagerReturn GetExitValue()
        {
            return new CareerCompany_NewManagerReturn(HandlerAction.HA_EXIT);
        }

        private ICareerCompany get_career_company()
        {
            return GSProxy.gameState.GetCareerCompany();
        }
    }
}
