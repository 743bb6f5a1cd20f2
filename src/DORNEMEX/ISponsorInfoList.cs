namespace DORNEMEX
{
    /// <summary>
    /// Read-only sponsor list, by position or by id.
    /// </summary>
    public interface ISponsorInfoList : IDataList<ISponsorInfo, SponsorId>
    {
    }
}
