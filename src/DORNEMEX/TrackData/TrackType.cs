namespace DORNEMEX.TrackData
{
    /// <summary>
    /// The kind of track. The dirt kinds are their paved kind with the dirt bit (DIRT_SHORT, as
    /// SHORT is zero) set, so TrackDataUtil can test and clear it.
    /// </summary>
    [System.Flags]
    public enum TrackType
    {
        SHORT = 0,
        SPEEDWAY = 1,
        SUPERSPEEDWAY = 2,
        ROAD = 3,
        DIRT_SHORT = 4,
        DIRT_LONG = DIRT_SHORT | SPEEDWAY,
        DIRT_ROAD = DIRT_SHORT | ROAD
    }

    public enum TrackBankingType
    {
        LOW,
        MID,
        HIGH,
        MULTIPLE
    }

    /// <summary>
    /// Which of an AI driver's high-line preferences counts at a track.
    /// </summary>
    public enum HighLineCategory
    {
        HLC_DISABLED,
        HLC_SHORT,
        HLC_SPEEDWAY,
        HLC_SUPERSPEEDWAY,
        HLC_DIRT,
        HLC_SPECIAL_A,
        HLC_SPECIAL_B
    }
}
