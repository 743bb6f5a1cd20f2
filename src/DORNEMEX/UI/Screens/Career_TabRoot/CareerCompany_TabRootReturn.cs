/*
 * Carries the result of a career tab-root screen back to its caller: which entry was chosen and,
 * where relevant, which league.
 */
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Career_TabRoot
{
    public class CareerCompany_TabRootReturn : HandlerReturn
    {
        public enum ReturnValue
        {
            EXIT,
            LEAGUE_CAREER,
            OPTIONS,
            START_POST_SEASON,
            CHANGE_TEAM_NAME,
            NONE
        }

        public ReturnValue selection;
        /// <summary>
        /// Defaults to LeagueId.Invalid, so a return that picks no league still carries a defined
        /// value.
        /// </summary>
        public LeagueId selected_league = LeagueId.Invalid;
        public CareerCompany_TabRootReturn(HandlerAction action_to_exit) : base(action_to_exit){}
    }
}
