/*
 * Typed read-only list of events built over an EventResourceList asset and exposed as IEventList.
 */
namespace DORNEMEX
{
    public class EventList : IdDataList
        <EventResourceList, EventInfo, IEventInfo, EventId>,
        IEventList
    {
        public EventList(EventResourceList erl) : base(erl) {}
    }
}
