// Stand-in for the Steamworks entry point. There is no Steam client on this machine, so the API
// does not start; the calls it completes itself (remote storage) are delivered by RunCallbacks.
namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init()
        {
            return false;
        }

        public static void RunCallbacks()
        {
            SteamCallQueue.Dispatch();
        }
    }
}
