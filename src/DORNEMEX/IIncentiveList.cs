namespace DORNEMEX
{
    /// <summary>
    /// Read-only incentive list, by position or by id.
    /// </summary>
    public interface IIncentiveList : IDataList<IIncentiveInfo, IncentiveId>
    {
    }
}
