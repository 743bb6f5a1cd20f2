/*
 * Wraps a caller-supplied track list as an ITrackList, keeping the same list object rather than a
 * copy.
 */
using DORNEMEX;
using System.Collections.Generic;
using System.Collections;

namespace DORNEMEX
{
    public class SimpleTrackList : ITrackList
    {
        private List<ITrackInfo> m_l;

        public SimpleTrackList(List<ITrackInfo> l)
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

        public ITrackInfo this[int i]
        {
            get
            {
                return m_l[i];
            }
        }

        public ITrackInfo GetById(TrackId id)
        {
            // List.Find yields the first track whose id matches, or null when none does;
            // ContainsId depends on that null.
            return m_l.Find((ITrackInfo o) => { return o.id == id; });
        }

        public bool ContainsId(TrackId id)
        {
            return GetById(id) != null;
        }

        public IEnumerator GetEnumerator()
        {
            return m_l.GetEnumerator();
        }
    }
}
