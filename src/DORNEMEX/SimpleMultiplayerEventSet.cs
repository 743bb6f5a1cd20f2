/*
 * Multiplayer event set asset configured in the inspector with a name, a description and a choice
 * between one event and all events. It accepts every event and uses that choice only to decide
 * locking and to build its resource id.
 */
using UnityEngine;

namespace DORNEMEX
{
    [CreateAssetMenu(fileName = "New Simple Multiplayer Event Set.asset", menuName = "DORNEMEX/Events/Simple Multiplayer Event Set")]
    public class SimpleMultiplayerEventSet : MultiplayerEventSet
    {
        private enum SetType
        {
            SingleEvent,
            AllEvents
        }

        [SerializeField]
        private SetType m_type;

        [SerializeField]
        private string m_setName;

        [SerializeField]
        private string m_description;

        private IEventList m_event_list;

        public override string resourceId
        {
            get
            {
                // Enum names turn this into "Simple.SingleEvent" or "Simple.AllEvents".
                return "Simple." + m_type;
            }
        }

        public override string setName
        {
            get
            {
                return m_setName;
            }
        }

        public override string description
        {
            get
            {
                return m_description;
            }
        }

        public override bool ShouldLockToSingleEvent()
        {
            return m_type == SetType.SingleEvent;
        }

        /// <summary>
        /// Returns true for any event, including null, whichever set type is chosen.
        /// </summary>
        public override bool ContainsEvent(IEventInfo ei)
        {
            return true;
        }
    }
}
