/*
 * Shows a welcome line built from the first player's name and the product name, then waits for the
 * accept button. The screen fills its text once in mach_init; the handler only polls input and
 * exits with HA_ACCEPT_NO_ANIM.
 */
using System.Collections;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using TMPro;
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.Screens.Intro_Welcome
{
    public class Intro_Welcome : AMachScreen
    {
        [SerializeField]
        private TextMeshProUGUI m_welcome_message;

        protected override void mach_init()
        {
            // Player index 0 is used, and the name is placed inside an "Accent" style tag.
            string user_name = GSProxy.GetPlayerName(0);
            m_welcome_message.text = $"Welcome <style=\"Accent\">{user_name}</style>!  To get started, let's set up your <style=\"Accent\">{Util.GetProductName()}</style> player profile.";
        }
    }

    public class Intro_WelcomeReturn : HandlerReturn
    {
        public Intro_WelcomeReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    public class Intro_WelcomeHandler : AMachScreenHandler<Intro_WelcomeReturn>
    {
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;

            while (!should_exit)
            {
                // A frame is yielded only when accept is not pressed. The pass that sees accept
                // ends the loop without waiting another frame.
                if (m_input_state.ACCEPT_BTN)
                {
                    SetReturnValue(new Intro_WelcomeReturn(HandlerAction.HA_ACCEPT_NO_ANIM));
                    should_exit = true;
                }
                else
                {
                    yield return null;
                }
            }
        }

        public override Intro_WelcomeReturn GetExitValue() { return new Intro_WelcomeReturn(HandlerAction.HA_EXIT); }

        public Intro_WelcomeHandler(HandlerAction action_to_enter) : base(typeof(Intro_Welcome).ToString(), action_to_enter)
        { }
    }
}
