using System.Collections;
using System.Collections.Generic;

namespace DORNEMEX
{
    /// <summary>
    /// Persona list over a plain list. It holds the given list itself, not a copy.
    /// </summary>
    public class SimplePersonaList : IPersonaList
    {
        private List<IPersona> m_l;

        public SimplePersonaList(List<IPersona> l)
        {
            m_l = l;
        }

        protected void SetList(List<IPersona> l)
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

        public IPersona this[int i]
        {
            get
            {
                return m_l[i];
            }
        }

        /// <summary>
        /// The first persona with that id, or null.
        /// </summary>
        public IPersona GetById(PersonaId id)
        {
            return m_l.Find((IPersona p) => { return p.id == id; });
        }

        public bool ContainsId(PersonaId id)
        {
            return GetById(id) != null;
        }

        public IEnumerator GetEnumerator()
        {
            return m_l.GetEnumerator();
        }
    }
}
