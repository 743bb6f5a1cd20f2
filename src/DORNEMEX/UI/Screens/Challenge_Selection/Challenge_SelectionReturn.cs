/*
 * Tells the caller whether the player left the challenge list or chose a challenge to race.
 */
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Challenge_Selection
{
    public class Challenge_SelectionReturn : HandlerReturn
    {
        public enum STATE
        {
            NONE,
            RACE
        };

        public STATE next_state;
        public string rewardVideoName;

        public Challenge_SelectionReturn(HandlerAction action_to_exit) : base(action_to_exit){}
    }
}
