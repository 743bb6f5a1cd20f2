// Stand-in for the Steam user interface. No user is signed in, so no auth ticket is issued.
namespace Steamworks
{
    public static class SteamUser
    {
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            pcbTicket = 0;
            return HAuthTicket.Invalid;
        }

        public static void CancelAuthTicket(HAuthTicket hAuthTicket)
        {
        }
    }
}
