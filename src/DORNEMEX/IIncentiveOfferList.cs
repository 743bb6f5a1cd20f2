namespace DORNEMEX
{
    /// <summary>
    /// Read-only incentive offer list, by position or by id.
    /// </summary>
    public interface IIncentiveOfferList : IDataList<IIncentiveOfferInfo, IncentiveOfferId>
    {
    }
}
