/*
 * Steam player tools: opening a user's profile in the Steam overlay, and an invite dialog
 * coroutine that ends at once.
 */
using System.Collections;
using DORNEMEX.Platform.Null;
using Steamworks;

namespace DORNEMEX.Platform.Steam
{
    public class SteamPlatformPlayerTools : IPlatformPlayerTools
    {
        void IPlatformPlayerTools.ViewPlayerInfo(string platform_user_id)
        {
            // Does nothing when Steam is not initialised.
            if (SteamManager.Initialized)
            {
                // The id must be a decimal 64-bit Steam id. UInt64.Parse throws FormatException or
                // OverflowException otherwise.
                CSteamID id = new CSteamID(System.UInt64.Parse(platform_user_id));
                SteamFriends.ActivateGameOverlayToUser("steamid", id);
            }
        }

        /// <summary>
        /// Shows no dialog; the coroutine ends on its first step.
        /// </summary>
        IEnumerator IPlatformPlayerTools.ProduceInviteDialog(string platform_session_id)
        {
            yield break;
        }
    }
}
