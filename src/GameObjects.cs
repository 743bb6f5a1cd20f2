using NHostData;
using DORNEMEX.TrackData;

/// <summary>
/// The league value file handed to the physics library: the track's driver ranking and high-line
/// categories, by name.
/// </summary>
public static class GameObjects
{
    public static IValueFileObjectCollection MakeLeagueVAL(DriverRankingCategory ranking, HighLineCategory high_line)
    {
        var result = new CValueFileObjectCollection("league.val");
        result.AddObject("DriverRankingCategory", ranking);
        result.AddObject("HighLineCategory", high_line);
        return result;
    }
}
