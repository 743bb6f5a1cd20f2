/*
 * Declares the data exchanged with the career agent screen: display settings for each button, the
 * value returned when the screen exits, and the parameters used to open it.
 */
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Types;
using DORNEMEX.GameState;

using DORNEMEX.Platform;

namespace DORNEMEX.UI.Screens.Career_Agent
{
    public class ButtonDisplayParams
    {
        public string buttonTitle;
        public bool show;
        public Career_AgentReturn.ReturnValue returnValue;

        /// <summary>
        /// An entry built with this constructor is hidden, so set_buttons skips it unless show is
        /// later set.
        /// </summary>
        public ButtonDisplayParams()
        {
            buttonTitle = "";
            show = false;
            returnValue = Career_AgentReturn.ReturnValue.FORWARD;
        }

        /// <summary>
        /// This overload always marks the button as shown.
        /// </summary>
        public ButtonDisplayParams(string button_title,
            Career_AgentReturn.ReturnValue return_value)
        {
            buttonTitle = button_title;
            show = true;
            returnValue = return_value;
        }
    };

    /* Modal return value */
    public class Career_AgentReturn : HandlerReturn
    {
        /// <summary>
        /// Holds the choice the player made; whoever builds the return sets it.
        /// </summary>
        public ReturnValue returnValue;

        public Career_AgentReturn(HandlerAction action_to_exit) : base(action_to_exit)
        {

        }

        public enum ReturnValue
        {
            BACK,
            FORWARD,
            UNAFFORDABLE,
            TEAM_PICKS
        }
    }

    public class Career_AgentParams
    {
        public AgentDisplayInfo tweet;
        public Career_AgentHandler.AgentState agentState;
        public LeagueId league;
        public string team_name;
    }
}
