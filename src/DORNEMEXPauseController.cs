using System.Collections.Generic;
using UnityEngine;

////<summary>
//// DORNEMEX PauseController
////
//// Singletonish pause/unpause controller.
//// 
//// (1) There should only be one PauseContoller
//// instantiated in the game, though not enforced by the code.
////
//// (2) Anything that wants to be notified of asynchronous
//// pause/unpause events, should register as an IPauseListener
////
//// (3) Using the Pause(), and Unpause() methods requests
//// a pause/unpause. It is possible that the request is refused.
////
//// (4) The client is responsible for calling UpdatePauseStatus
//// each frame. It will notify listeners if the pause status
//// has changed.
////</summary>

public class DORNEMEXPauseController
{
    static DORNEMEXPauseController g_global = null;

    List<IPauseListener> m_status_listeners = null;
    /// <summary>
    /// Changed only through UpdatePauseStatus, so it lags behind Pause and Unpause until that runs.
    /// </summary>
    bool m_is_paused;


    /// <summary>
    /// This only asks the physics side. Listeners hear of the change on a later UpdatePauseStatus.
    /// </summary>
    void request_pause(bool b)
    {
        if (b)
            PhysDLL.PhysicsPause();
        else
            PhysDLL.PhysicsUnpause();
    }


    void actually_set_pause(bool b)
    {
        if (b == m_is_paused)
            return;

        // Set before notifying, so listeners that call IsPaused see the new state.
        m_is_paused = b;

        // Listeners run in registration order. A listener registered twice is called twice.
        for (int i = 0; i < m_status_listeners.Count; ++i)
            m_status_listeners[i].NotifyPauseStatus(b);

        m_is_paused = b;
    }


    public DORNEMEXPauseController()
    {
        m_status_listeners = new List<IPauseListener>(256);
        m_is_paused = false;
        // The newest instance becomes the global one.
        g_global = this;
    }


    public void Destroy()
    {
        g_global = null;
    }


    public static DORNEMEXPauseController GetGlobal()
    {
        DORNEMEXDebug.Assert(g_global != null);
        return g_global;
    }


    public static DORNEMEXPauseController TryGlobal()
    {
        return g_global;
    }


    public bool IsPaused()
    {
        return m_is_paused;
    }


    public void Pause()
    {
        request_pause(true);
    }


    public void Unpause()
    {
        request_pause(false);
    }


    public void TogglePaused()
    {
        // Uses the cached state, so two toggles before an update request the same change.
        request_pause(!m_is_paused);
    }


    public void Register(IPauseListener p)
    {
        m_status_listeners.Add(p);
    }


    public void Unregister(IPauseListener p)
    {
        // Removes only one registration of p.
        m_status_listeners.Remove(p);
    }


    public void UpdatePauseStatus()
    {
        actually_set_pause(PhysDLL._PhysicsIsPaused());
    }
}
