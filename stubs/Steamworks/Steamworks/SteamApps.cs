// Stand-in for the Steam apps interface. No client means no app or DLC is owned or installed and
// no install folder is known.
namespace Steamworks
{
    public static class SteamApps
    {
        public static int GetDLCCount()
        {
            return 0;
        }

        public static bool BGetDLCDataByIndex(int iDLC, out AppId_t pAppID, out bool pbAvailable, out string pchName, int cchNameBufferSize)
        {
            pAppID = AppId_t.Invalid;
            pbAvailable = false;
            pchName = "";
            return false;
        }

        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return false;
        }

        public static uint GetAppInstallDir(AppId_t appID, out string pchFolder, uint cchFolderBufferSize)
        {
            pchFolder = "";
            return 0;
        }
    }
}
