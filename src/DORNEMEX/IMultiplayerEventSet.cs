/*
 * Named multiplayer event set that tests event membership and locking to a single event.
 */
namespace DORNEMEX
{
    public interface IMultiplayerEventSet
    {
        string resourceId { get; }
        string setName { get; }
        string description { get; }

        bool ShouldLockToSingleEvent();
        bool ContainsEvent(IEventInfo ei);
    }
}
