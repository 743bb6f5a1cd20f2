// Stand-in for the engine's UnityEvent: it calls its listeners in order. Listeners are wired in scenes, which are
// not here, so the list stays empty.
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

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in m_listeners.ToArray())
                ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}
