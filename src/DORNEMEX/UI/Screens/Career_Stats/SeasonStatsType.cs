namespace DORNEMEX.UI.Screens.Career_Stats
{
    /// <summary>
    /// Whether the stats screen shows the season in progress or past seasons.
    /// </summary>
    public enum SeasonStatsType
    {
        CURRENT,
        HISTORIC,
    }
}
