using DORNEMEX.UI.MachUI;
using DORNEMEX.GameState;
namespace DORNEMEX.UI.Screens.Challenge_SourceSelection
{
    /// <summary>
    /// Reports whether to exit, open the store, or play from the chosen pack in scenario_selection.
    /// scenario_selection is set only for SELECT_CHALLENGE.
    /// </summary>
    public class Challenge_SourceSelectionReturn : HandlerReturn
    {
        public enum ReturnValue
        {
            EXIT,
            STORE,
            SELECT_CHALLENGE
        }
        public ReturnValue selection;
        public IScenarioPack scenario_selection;
        public Challenge_SourceSelectionReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }
}
