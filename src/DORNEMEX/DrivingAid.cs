/*
 * Lists individual driving aids and aid presets. Each enum ends in MAX, equal to its member count:
 * six and five.
 */
namespace DORNEMEX
{
    public enum DrivingAid
    {
        DrivingAssist,
        StabilityHelp,
        SteeringHelp,
        OffThrottleOversteer,
        BrakeOversteer,
        WallAvoidance,
        MAX
    }

    public enum DrivingAidPreset
    {
        EASY,
        NORMAL,
        HARD,
        EXPERT,
        CUSTOM,
        MAX
    }
}
