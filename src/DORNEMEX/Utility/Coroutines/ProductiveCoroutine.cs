using System.Collections;

/* DESCRIPTION:
 * This class holds the "Current" value of an IEnumerator until it is MoveNext()'ed.  This
 * allows a coroutine method to become a data source which does not require Unity's engine's
 * StartCoroutine() to run the coroutine.
 */ 

namespace DORNEMEX.Utility.Coroutines
{
    /// <summary>
    /// An enumerator wrapper that will allow a consuming coroutine call to filter
    /// values passed out of an enumerator.
    /// </summary>
    public class ProductiveCoroutine<T> : IEnumerator
    {
        /// <summary>
        /// Latest value taken from the wrapped enumerator. m_t keeps the first T seen, and any
        /// later T overwrites it.
        /// </summary>
        private object m_current;
        private Optional<T> m_t;
        private System.Collections.IEnumerator m_enum;

        public ProductiveCoroutine(System.Collections.IEnumerator e)
        {
            m_enum = e;
            m_current = null;
            m_t = new Optional<T>();
        }

        public T Value() { return m_t.Value(); }
        public bool HasValue() { return m_t.HasValue(); }

        /// <summary>
        /// A T yield is stored, and MoveNext returns false, ending iteration for the consumer even
        /// if the wrapped enumerator has more. Other values pass through as Current.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (!m_enum.MoveNext())
            {
                return false;
            }

            m_current = m_enum.Current;
            // is T is false for null, so a null yield is passed through and never stored.
            if (m_current is T)
            {
                m_t.Set((T)m_current);
                // in the case of returning a T value, the calling iterator is
                // not informed that we've returned a T, as it should 'just get the
                // current value over and over'
                return false;
            }
            else
            {
                return true;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return m_current;
            }
        }

        /// <summary>
        /// Clears only Current. The wrapped enumerator and the stored value are kept.
        /// </summary>
        void IEnumerator.Reset()
        {
            m_current = null;
        }
    }
}
