/*
 * Groups league awards by kind; SEASON_FINISH is zero, so it is the default value.
 */
namespace DORNEMEX
{
    public enum LeagueAwardCategory
    {
        SEASON_FINISH,
        SEASON_WIN,
        CAREER_SIGN,
        CAREER_FIVE_STARS,
        CAREER_MAX_CHASSIS,
        SEASON_WIN_CHAMPIONSHIP,
        CAREER_PLAYOFFS,
        BEST_LAP_TIME_CAR_PERF_FRONT_ENGINE_FRONT_WHEEL_DRIVE
    }
}
