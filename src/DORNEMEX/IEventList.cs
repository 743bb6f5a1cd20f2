namespace DORNEMEX
{
    /// <summary>
    /// Read-only event list, by position or by id.
    /// </summary>
    public interface IEventList : IDataList<IEventInfo, EventId>
    {
    }
}
