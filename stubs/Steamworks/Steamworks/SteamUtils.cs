// Stand-in for the Steam utilities interface. With no client the running app has no id.
namespace Steamworks
{
    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return AppId_t.Invalid;
        }
    }
}
