/*
 * Generic read-only wrapper over a ResourceList. Count, the indexer and enumeration all forward to
 * the wrapped list, with items typed as the exposed interface TExposed rather than the stored type
 * TBase.
 */
using System.Collections;

namespace DORNEMEX
{
    public class DataList <TResourceList, TBase, TExposed>
        : IEnumerable
        where TResourceList : ResourceList<TBase, TExposed>
        where TBase : TExposed
    {
        protected TResourceList m_rl;

        public virtual int Count { get { return m_rl.Count; }}
        public virtual TExposed this[int i] { get { return m_rl[i]; }}
        public DataList(TResourceList rl) { m_rl = rl; }
        public virtual IEnumerator GetEnumerator () { return m_rl.GetEnumerator(); }
    }
}
