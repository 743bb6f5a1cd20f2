/*
 * Chooses whether a track image is for day, night or both.
 */
namespace DORNEMEX.UI.Screens.Common_TrackSelection {
    public enum TrackImageTimeOfDay
    {
        DAY,
        NIGHT,
        BOTH
    };
}
