// Stand-in for the Steam friends interface. No user is signed in: the persona name is empty and
// there is no overlay to open.
namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return "";
        }

        public static void ActivateGameOverlayToUser(string pchDialog, CSteamID steamID)
        {
        }
    }
}
