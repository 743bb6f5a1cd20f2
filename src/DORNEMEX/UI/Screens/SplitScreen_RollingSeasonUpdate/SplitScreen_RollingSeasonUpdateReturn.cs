/*
 * Carries the handler action that closed the rolling season update screen back to its caller.
 */
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.SplitScreen_RollingSeasonUpdate
{
    public class SplitScreen_RollingSeasonUpdateReturn : HandlerReturn
    {
        public SplitScreen_RollingSeasonUpdateReturn(HandlerAction action_to_exit) : base(action_to_exit)
        {
        }
    }
}
