namespace DORNEMEX.TrophyData
{
    /// <summary>
    /// How large a trophy model is shown, smallest first.
    /// </summary>
    public enum TrophySize
    {
        TS_X_SMALL,
        TS_SMALL,
        TS_MEDIUM,
        TS_LARGE,
    }
}
