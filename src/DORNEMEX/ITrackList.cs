namespace DORNEMEX
{
    /// <summary>
    /// Read-only track list, by position or by id.
    /// </summary>
    public interface ITrackList : IDataList<ITrackInfo, TrackId>
    {
    }
}
