/*
 * A handler return payload that carries an action, a chosen ReturnValue and an extra integer.
 */
using DORNEMEX.UI.MachUI;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Career_TabRoot
{
    public class Career_TabRootReturn : HandlerReturn
    {
        public enum ReturnValue
        {
            EXIT,
            RACE,
            SIM_RACE,

            GARAGE,
            TEAM_PICKS,
            POST_SEASON,
            CHARACTER_CREATOR,
            PAINTKIT,
            OPTIONS,
            NONE
        }

        public ReturnValue selection;
        /// <summary>
        /// A plain integer set alongside selection; nothing here reads it.
        /// </summary>
        public int selection_value;

        public Career_TabRootReturn(HandlerAction action_to_exit)
            : base(action_to_exit)
        {
        }
    }
}
