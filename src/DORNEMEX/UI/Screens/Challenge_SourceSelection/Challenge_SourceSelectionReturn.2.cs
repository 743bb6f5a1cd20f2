using UnityEngine;
using DORNEMEX.UI;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.Screens.Challenge_SourceSelection
{
    /// <summary>
    /// Result of source selection. scenario_selection is set only for SELECT_CHALLENGE.
    /// </summary>
    public class Challenge_SourceSelectionReturn : HandlerReturn
    {
        public enum ReturnValue
        {
            EXIT,
            SELECT_CHALLENGE,
            STORE
        }

        public ReturnValue selection;
        public IScenarioPack scenario_selection;

        public Challenge_SourceSelectionReturn(HandlerAction action_to_exit) : base(action_to_exit){}
    }
}
