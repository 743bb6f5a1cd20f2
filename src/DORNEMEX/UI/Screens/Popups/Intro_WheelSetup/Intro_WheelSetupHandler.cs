/*
 * Runs the wheel setup popup. Each frame it checks accept, cancel, left and right in that order,
 * so at most one of them acts per frame. Accept copies the screen's chosen rotation range into
 * player 0's settings and waits for the save to finish before returning an accepted result. Cancel
 * leaves with HA_BACK and changes nothing. Left and right are forwarded to the screen's Decrement
 * and Increment actions.
 */
namespace DORNEMEX.UI.Screens.Popups.Intro_WheelSetup
{
    using DORNEMEX.GameState;
    using DORNEMEX.UI.MachUI;
    using System.Collections;
    
    public class Intro_WheelSetupReturn : HandlerReturn
    {
        /// <summary>
        /// Set to true only on the accept path; the HA_BACK and HA_EXIT results leave it false.
        /// </summary>
        public bool accept;
        public Intro_WheelSetupReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    public class Intro_WheelSetupHandler : AMachScreenHandler<Intro_WheelSetupReturn>
    {
        public Intro_WheelSetupHandler(HandlerAction action_to_enter) :
            base(typeof(Intro_WheelSetup).ToString(), action_to_enter)
        {
        }

        protected override void mach_init()
        {
            base.mach_init();
        }

        protected override IEnumerator mach_update()
        {
            bool should_exit = false;
            while (!should_exit)
            {
                if (m_input_state.ACCEPT_BTN)
                {
                    GSProxy.playerState.GetPerPlayerSettingsData(0).steeringRange = m_screen.GetValue<int>("GetSteeringRange");
                    // The return value is set only after the save coroutine completes, so the
                    // caller gets the result once the save has run.
                    yield return DORNEMEX.Utility.MemCard.MemCardSystem.Save();
                    Intro_WheelSetupReturn retval = new Intro_WheelSetupReturn(HandlerAction.HA_ACCEPT);
                    retval.accept = true;
                    SetReturnValue(retval);
                    should_exit = true;
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    SetReturnValue(new Intro_WheelSetupReturn(HandlerAction.HA_BACK));
                    should_exit = true;
                }
                //left and right to change settings here
                else if (m_input_state.LEFT)
                {
                    // Waits for the screen's step to finish, so input is not polled again until it
                    // is done.
                    yield return m_screen.DoAction("Decrement");
                }
                else if (m_input_state.RIGHT)
                {
                    yield return m_screen.DoAction("Increment");
                }
                yield return null;
            }
        }

        public override Intro_WheelSetupReturn GetExitValue()
        {
            return new Intro_WheelSetupReturn(HandlerAction.HA_EXIT);
        }
    }
}
