/*
 * Runs the input loop for the rolling season update screen. Each frame it checks the accept
 * button, and on the first press it stores an accept return value and ends the update coroutine.
 * An exit request gives an HA_EXIT return instead. The base constructor receives the screen
 * class's type name, which ties this handler to that screen.
 */
using System.Collections;
using System.Collections.Generic;

namespace DORNEMEX.UI.Screens.SplitScreen_RollingSeasonUpdate
{
    using DORNEMEX.UI.MachUI;

    public class SplitScreen_RollingSeasonUpdateHandler : AMachScreenHandler<SplitScreen_RollingSeasonUpdateReturn>
    {


        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
            yield break;
        }

        protected override IEnumerator mach_update()
        {
            bool should_exit = false;

            while (!should_exit)
            {
                if (m_input_state.ACCEPT_BTN)
                {
                    SetReturnValue(new SplitScreen_RollingSeasonUpdateReturn(HandlerAction.HA_ACCEPT));
                    should_exit = true;
                }

                yield return null;
            }
            yield break;
        }

        public override SplitScreen_RollingSeasonUpdateReturn GetExitValue()
        {
            return new SplitScreen_RollingSeasonUpdateReturn(HandlerAction.HA_EXIT);
        }

        public SplitScreen_RollingSeasonUpdateHandler()
            : base((typeof(SplitScreen_RollingSeasonUpdate)).ToString(), HandlerAction.HA_PRESENT)
        {
        }
    }
}
