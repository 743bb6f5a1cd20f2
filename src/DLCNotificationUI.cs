/*
 * Shows a one-time popup announcing new downloadable content. The static flag blocks repeats until
 * ClearDisplayedFlag resets it.
 */
using DORNEMEX.UI;
using DORNEMEX.UI.MachUI;
using DORNEMEX;
using BasicPopup = DORNEMEX.UI.Screens.Popups.BasicPopup;
using System.Collections;

public static class DLCNotificationUI
{
    private static bool m_displayed;

    private static IEnumerator do_new_dlc_notification()
    {
        // The flag is set only when the enumerator first runs, not when MaybeDoNewDLCNotification
        // returns, so an enumerator that is never iterated leaves it unset.
        m_displayed = true;
        var handler = new BasicPopup.BasicPopupHandler(HandlerAction.HA_PRESENT, "New Content Available", "New content is available. Please return to the Main Menu to access this content.", "Ok", "", "");
        yield return MachUIWindowManager.DoScreen(handler);
    }

    public static IEnumerator MaybeDoNewDLCNotification()
    {
        if (!m_displayed && DLCManager.NewDLCIsAvailable())
        {
            return do_new_dlc_notification();
        }
        // Returns null rather than an empty enumerator when no popup is due, so callers must
        // handle null.
        return null;
    }

    public static void ClearDisplayedFlag()
    {
        m_displayed = false;
    }
}
