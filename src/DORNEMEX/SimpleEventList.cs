/*
 * Exposes a caller-supplied list of events through IEventList, keeping the same list object, so
 * later changes to that list show through.
 */
using DORNEMEX;
using System.Collections.Generic;
using System.Collections;

namespace DORNEMEX
{
    public class SimpleEventList : IEventList
    {
        private List<IEventInfo> m_l;

        public SimpleEventList(List<IEventInfo> l)
        {
            m_l = l;
        }

        public int Count
        {
            get
            {
                return m_l.Count;
            }
        }

        public IEventInfo this[int i]
        {
            get
            {
                return m_l[i];
            }
        }

        /// <summary>
        /// Linear scan that returns the first event whose id matches, or null when none does;
        /// ContainsId relies on that null.
        /// </summary>
        public IEventInfo GetById(EventId id)
        {
            for (int i = 0; i < m_l.Count; i++)
            {
                if (m_l[i].id == id)
                {
                    return m_l[i];
                }
            }
            return null;
        }

        public bool ContainsId(EventId id)
        {
            return GetById(id) != null;
        }

        /// <summary>
        /// Hands out the wrapped list's own enumerator, so changing the list during enumeration
        /// makes List throw.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_l.GetEnumerator();
        }
    }
}
