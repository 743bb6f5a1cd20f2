namespace DORNEMEX.TrophyManager
{
    /// <summary>
    /// Which trophy a win earns: the event's own, or the season's.
    /// </summary>
    public enum TrophyType
    {
        TT_INVALID,
        TT_EVENT_TROPHY,
        TT_SEASON_TROPHY,
    }
}
