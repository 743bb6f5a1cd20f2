/*
 * Static helpers shared across platforms, each reaching the platform through PlatformProxy's
 * feature objects. A lost network connection records a NETWORK error state and then returns the
 * app to the main menu. Invitation handling first asks CanAcceptInvitation, which refuses while a
 * streaming install is incomplete. DisplayInvitationAcceptanceError then turns that result into a
 * message dialog.
 */
using UnityEngine;
using System.Collections;

namespace DORNEMEX
{
  public static class CommonPlatformUtils
  {
    public static void NetworkConnectionDisconnected( )
    {
      ApplicationState.SetErrorState( ApplicationState.ErrorState.NETWORK );
      ApplicationState.ReturnToScreen( ApplicationState.ScreenState.MAIN_MENU );
    }

    public enum InvitationAcceptanceErrorType
    {
      NONE,
      INSTALL_IN_PROGRESS
    }

    public static InvitationAcceptanceErrorType CanAcceptInvitation( )
    {
      if (!PlatformProxy.platformFeatures.GetStreamingInstall( ).IsInstallComplete( ) )
      {
        return InvitationAcceptanceErrorType.INSTALL_IN_PROGRESS;
      }

      return InvitationAcceptanceErrorType.NONE;
    }

    public static IEnumerator DisplayInvitationAcceptanceError( InvitationAcceptanceErrorType t )
    {
      IPlatformMessageDialog d = PlatformProxy.platformFeatures.GetMessageDialog();
      string msg = "";
      switch ( t )
      {
        case InvitationAcceptanceErrorType.INSTALL_IN_PROGRESS:
          msg = string.Format( "{0} is still installing. Please try again when the game is fully installed.", Util.GetProductName() );
          break;
      }

      // Yielding the dialog's result means a caller that yields on this coroutine resumes only
      // after it.
      yield return d.DisplayMessage( msg );
    }

    public static bool PlatformHasMarketplace( )
    {
      IPlatformMarketplace platformMarketplace = PlatformProxy.platformUserFeatures.GetMarketplace( );
      // A platform with no marketplace object is treated the same as one whose marketplace is
      // disabled.
      return platformMarketplace != null && platformMarketplace.MarketplaceIsEnabled( );
    }
  }
}
