/*
 * Forwards global and per-viewport notifications, received through the IEventProvider interface,
 * to public events that outside code can subscribe to.
 */
using NHostData;
using UnityEngine;

public class CEventProvider : IEventProvider
{

    /// <summary>
    /// 给外部的事件监听
    /// </summary>
    public event System.Action<NHostData.GlobalEvent> GlobalEvent;
    public event System.Action<int, NHostData.ViewportEvent> ViewportEvent;

    /// <summary>
    /// Being implemented explicitly, these notify methods are callable only through an
    /// IEventProvider reference, not through a CEventProvider one.
    /// </summary>
    void IEventProvider.NotifyGlobalEvent(NHostData.GlobalEvent g)
    {
       
        // With no subscribers the event is null, so nothing is raised.
        GlobalEvent?.Invoke(g);
    }

    void IEventProvider.NotifyViewportEvent(int viewport, NHostData.ViewportEvent e)
    {
        ViewportEvent?.Invoke(viewport, e);
    }
}
