/*
 * Race story enums: the effect a story applies, category requirement flags combined bitwise
 * (REQ_RIVAL | EXCLUSIVE is 5), and whether it applies before practice or before the race.
 */
using PhysType;

namespace DORNEMEX
{
    public enum RaceStoryEffect
    {
        NONE,
        FAST_CAR,
        SLOW_CAR,
        POLE_POSITION,
        START_AT_BACK,
        RIVAL,
        FRIEND
    };

    [System.Flags]
    public enum RaceStoryCategoryFlags
    {
        NONE = 0,
        REQ_RIVAL = 1,
        REQ_OFFICIAL_LEAGUE = 2,
        EXCLUSIVE = 4,
        REQ_FRIEND = 8
    }

    public enum RaceStoryApplyTime
    {
        BEFORE_PRACTICE,
        BEFORE_RACE
    };
}
