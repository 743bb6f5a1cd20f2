namespace Overlay
{
    /// <summary>
    /// FIRST_HEAT..LAST_HEAT and FIRST_MAIN..LAST_MAIN alias range ends for range checks, and
    /// BASE__HEAT/BASE__MAIN the first of each, so new heats or mains must stay contiguous.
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

        FIRST_HEAT = HEAT_0,
        LAST_HEAT = HEAT_5,
        BASE__HEAT = HEAT_0,

        FIRST_MAIN = MAIN_0,
        LAST_MAIN = MAIN_5,
        BASE__MAIN = MAIN_0,
    }
}
