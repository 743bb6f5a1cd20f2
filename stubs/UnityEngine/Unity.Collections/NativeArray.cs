// Stand-in for the engine's NativeArray: a fixed-length array of structs, held in managed memory.
using System;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid,
        None,
        Temp,
        TempJob,
        Persistent
    }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        T[] m_items;

        public NativeArray(int length, Allocator allocator)
        {
            m_items = new T[length];
        }

        public T this[int index]
        {
            get { return m_items[index]; }
            set { m_items[index] = value; }
        }

        public void Dispose()
        {
            m_items = null;
        }
    }
}
