/*
 * Multiplayer event set authored as an asset, with its resource id, name and description set in
 * the inspector. It never locks to a single event. Membership checks are handed to each event,
 * which decides through IsPresentInCustomMultiplayerEventSet.
 */
using UnityEngine;

namespace DORNEMEX
{
    [CreateAssetMenu(fileName = "Custom Multiplayer Event Set.asset", menuName = "DORNEMEX/Events/Custom Multiplayer Event Set")]
    public class CustomMultiplayerEventSet : MultiplayerEventSet
    {
        [SerializeField]
        private string m_resourceId;

        public override string resourceId
        {
            get
            {
                return m_resourceId;
            }
        }

        [SerializeField]
        private string m_setName;
        public override string setName
        {
            get
            {
                return m_setName;
            }
        }

        [SerializeField]
        private string m_description;
        public override string description
        {
            get
            {
                return m_description;
            }
        }

        public override bool ShouldLockToSingleEvent()
        {
            return false;
        }

        public override bool ContainsEvent(IEventInfo ei)
        {
            return ei.IsPresentInCustomMultiplayerEventSet(this);
        }

        /// <summary>
        /// Two sets count as equal when their resource ids match, whatever their names or
        /// descriptions; s must not be null.
        /// </summary>
        public bool IsEqual(CustomMultiplayerEventSet s) { return s.m_resourceId == m_resourceId; }
    }
}
