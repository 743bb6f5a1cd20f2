namespace Overlay
{
    /// <summary>
    /// HEAT_FIRST..HEAT_LAST and MAIN_FIRST..MAIN_LAST alias range ends for range checks, so new
    /// heats or mains must stay contiguous.
    /// </summary>
    public enum RacedayRaceModeType
    {
        PRACTICE,
        QUALIFY,
        RACE,

        HEAT_0,
        HEAT_1,
        HEAT_2,
        HEAT_3,
        HEAT_4,
        HEAT_5,

        QUALIFY_DASH,

        MAIN_0,
        MAIN_1,
        MAIN_2,
        MAIN_3,
        MAIN_4,
        MAIN_5,

        HEAT_FIRST = HEAT_0,
        HEAT_LAST = HEAT_5,

        MAIN_FIRST = MAIN_0,
        MAIN_LAST = MAIN_5,
    }
}
