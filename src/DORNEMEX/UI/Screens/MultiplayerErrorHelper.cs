/*
 * Drains the net game model's error queue as a coroutine. Each pending error goes to an optional
 * callback, is shown in a popup unless its type is Invisible, and is then consumed. Flags gathered
 * along the way decide whether the application returns to the main menu, the title screen or both,
 * after the model is told the dialog was shown.
 */
using System;
using System.Collections;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;

namespace DORNEMEX.UI.Screens
{
public static class MultiplayerErrorHelper
{
    /// <summary>
    /// Invisible and any unlisted type both give the generic title.
    /// </summary>
    public static string GetDialogTitle (INetError e) 
    {
        switch (e.Type()) 
        {
            case NetErrorType.SomeKindOfError :
                return "Multiplayer Error";
            case NetErrorType.UserGotBootedFromGameSession :
                return "Boot Notification";
            case NetErrorType.Invisible :
                return "Error";
            default :
                return "Error";
        }
    }

    public static IEnumerator ReportErrors( INetGameModel ngm,
                                            Action<INetError> notify_f)
    {
        if (ngm == null)
            yield break;

        bool go_back_to_title = false;
        bool go_back_to_mainmenu = false;
        INetError error = ngm.PeekError();
        while (error != null)
        {
            if (notify_f != null)
                notify_f(error);

            if (error.UserShouldGetBouncedToMainMenu()) 
            {
                go_back_to_mainmenu = true;
            }
            if (error.UserShouldTryLoggingInAgain())
            {
                go_back_to_title = true;
            }

            if (error.Type() != NetErrorType.Invisible)
            {
                string t = GetDialogTitle(error);
                string s = error.Message();
                var h = new BasicPopupHandler(HandlerAction.HA_ERROR, t, s, true);
                // Yielding waits for the popup to finish before the error is consumed, so errors
                // are shown one at a time.
                yield return MachUIWindowManager.DoScreen(h); 
            }
            ngm.ConsumeError();
            error = ngm.PeekError();
        }
        // Consumes whatever HasError still reports once PeekError gives null, so the queue is
        // empty before the model is notified.
        while (ngm.HasError())
        {
            ngm.ConsumeError();
        }
        ngm.NotifyErrorDialogHasBeenShown();

        if (go_back_to_mainmenu) 
        {
            ApplicationState.ReturnToScreen(ApplicationState.ScreenState.MAIN_MENU);
        }
        // Checked after the main menu flag, so when both are set the title return is requested
        // last.
        if (go_back_to_title) 
        {
            ApplicationState.ReturnToScreen(ApplicationState.ScreenState.TITLE);
        }
    }
}
}
