namespace DORNEMEX
{
    /// <summary>
    /// Read-only season list, by position or by id.
    /// </summary>
    public interface ISeasonList : IDataList<ISeasonInfo, SeasonId>
    {
    }
}
