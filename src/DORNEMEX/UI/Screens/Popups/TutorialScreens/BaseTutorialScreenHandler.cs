/*
 * Drives a tutorial popup whose screen name is BaseTutorialScreen plus "_" plus a topic constant,
 * for example "_CarPurchase". It reads the page count on init, waits 0.3 seconds, plays the base
 * transition, then shows page 0. Each accept press moves forward one page. Past the last page it
 * hides the display and returns HA_ACCEPT_NO_ANIM.
 */
using DORNEMEX.UI.MachUI;
using System.Collections;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Popups.TutorialScreens
{
    public class BaseTutorialReturn : HandlerReturn
    {
        public bool accept;
        public BaseTutorialReturn(HandlerAction action_to_exit) : 
            base(action_to_exit)
        { }
    }

    public class BaseTutorialScreenHandler : AMachScreenHandler<BaseTutorialReturn>
    {
        /// <summary>
        /// These are appended to the screen name to choose the tutorial. CAR_PURCHASE gives
        /// "DORNEMEX.UI.Screens.Popups.TutorialScreens.BaseTutorialScreen_CarPurchase".
        /// </summary>
        public const string CAR_PURCHASE = "CarPurchase";
        public const string CAR_PARTS = "CarParts";
        public const string INCENTIVES = "Incentives";
        public const string AWARD_MOMENTUM = "Momentum";
        public const string MESSAGES = "Messages";
        public const string CAREER_EVENT = "Event";
        public const string MANAGERS = "Managers";

        /// <summary>
        /// m_screen_count is the page index now showing and starts at 0. MAX_SCREEN_COUNT is taken
        /// from the screen in mach_init.
        /// </summary>
        int m_screen_count;
        int MAX_SCREEN_COUNT;

        public BaseTutorialScreenHandler(string screen_name, HandlerAction action_to_enter)
            : base( typeof(BaseTutorialScreen).ToString() + "_" + screen_name, action_to_enter )
        {
        }
        protected override void mach_init()
        {
            base.mach_init();
            MAX_SCREEN_COUNT = m_screen.GetValue<int>("GetDisplayCount");
        }

        protected override IEnumerator mach_transition_on()
        {
            // Waits a fixed 0.3 seconds before the base transition, then shows the first page only
            // after that transition has finished.
            yield return new WaitForSeconds(0.3f);
            yield return base.mach_transition_on();
            yield return m_screen.DoAction("SetDisplay", m_screen_count);
        }

        /// <summary>
        /// Accept is the only input handled. With 3 pages, the first two presses show pages 1 and
        /// 2, and the third press reaches 3, which hides the page and exits. Cancel does not close
        /// the tutorial.
        /// </summary>
        protected override IEnumerator mach_update()
        {

            bool should_exit = false;
            while (!should_exit)
            {
                if (m_input_state.ACCEPT_BTN)
                {

                    m_screen_count++;

                    if (m_screen_count < MAX_SCREEN_COUNT)
                    {
                        play_sound(HandlerAction.HA_ACCEPT);
                        yield return m_screen.DoAction("SetDisplay", m_screen_count);
                    }
                    else
                    {
                        // Passing -1 plays the last page's off transition before the handler
                        // returns.
                        yield return m_screen.DoAction("SetDisplay", -1);
                        SetReturnValue(new BaseTutorialReturn(HandlerAction.HA_ACCEPT_NO_ANIM));
                        should_exit = true;
                    }
                }

                yield return null;
            }
        }

        public override BaseTutorialReturn GetExitValue()
        {
            return new BaseTutorialReturn(HandlerAction.HA_EXIT);
        }

    }
}
