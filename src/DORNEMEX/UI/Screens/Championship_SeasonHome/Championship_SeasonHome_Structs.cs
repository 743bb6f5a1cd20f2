/*
 * Holds the value type and id strings that the season home handler shares with its screen.
 */
using DORNEMEX.GameState;
namespace DORNEMEX.UI.Screens.Championship_SeasonHome
{
    /// <summary>
    /// Bundles the season progress, its two view models and the player persona, so SetSeasonDisplay
    /// receives them as one argument.
    /// </summary>
    public struct SeasonDisplayParams
    {
        public ISeasonProgress seasonProgress;
        public ISeasonProgressViewModel seasonProgressViewModel;
        public ISeasonProgressPlayerViewModel seasonProgressPlayerViewModel;
        public IPersona playerPersona;
        public SeasonDisplayParams(ISeasonProgress season_progress, ISeasonProgressViewModel season_progress_view_model
            , ISeasonProgressPlayerViewModel season_progress_player_view_model
            , IPersona player_persona) {
            seasonProgress = season_progress;
            seasonProgressPlayerViewModel = season_progress_player_view_model;
            seasonProgressViewModel = season_progress_view_model;
            playerPersona = player_persona;
        }
    }
    /// <summary>
    /// Menu item ids that the handler compares against the screen's GetSelectedId; each must match
    /// the id the screen gives that item.
    /// </summary>
    class CSH_Constants
    {
        public const string START_NEXT_EVENT = "Start Next Event";
        public const string CHAMPIONSHIP_SETTINGS = "Championship Options";
        public const string CHANGE_PAINT_JOB = "Change Paintjob";
        public const string RACE_IN_COMPETITION_MODE = "Race in Competition Mode";
    }
}
