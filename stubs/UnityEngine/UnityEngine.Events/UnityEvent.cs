// Stand-in for the engine's UnityEvent: a list of listeners called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> m_listeners = new List<Delegate>();
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => m_listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => m_listeners.Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in m_listeners.ToArray())
                ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}
