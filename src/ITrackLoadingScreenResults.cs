using UnityEngine;
using DORNEMEX;

/// <summary>
/// Data the loading screen shows about the race that just ended.
/// </summary>
public interface ITrackLoadingScreenResults
{
    // The image to use as a carousel image on the screen, if one exists
    Sprite screenshot { get; }

    // The type of the race that just ended
    IEventInfo cur_event { get; }

    // The league in which the race took place
    ILeagueInfo league { get; }
}
