namespace DORNEMEX
{
    /// <summary>
    /// Read-only hot seat list, by position or by id.
    /// </summary>
    public interface IHotSeatList : IDataList<IHotSeat, HotSeatId>
    {
    }
}
