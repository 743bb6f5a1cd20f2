/*
 * Designer-created asset listing EventInfo entries keyed by EventId; all of its behaviour comes
 * from IdResourceList.
 */
using UnityEngine;

namespace DORNEMEX
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "New Event List.asset", menuName = "DORNEMEX/Events/Event List")]
    public class EventResourceList : IdResourceList<EventInfo, IEventInfo, EventId>{}
}
