/*
 * Carries the championship slot screen's outcome: which slot was chosen, the season id involved,
 * and whether to continue, create a season or exit.
 */
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Championship_ChampionshipSelection
{
    public class Championship_ChampionshipSelectionReturn : HandlerReturn {
        public enum NEXT_SCREEN {
            CONTINUE,
            CREATE,
            EXIT
        }
        public NEXT_SCREEN nextScreen;
        public int selection;
        public SeasonId selectedSeasonId;
        public Championship_ChampionshipSelectionReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }
}
