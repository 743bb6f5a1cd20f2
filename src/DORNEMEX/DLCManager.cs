using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DORNEMEX
{
public static class DLCManager
{
    #region Asset bundle struct
    public struct AssetBundleData
    {
        string m_bundle;
        string m_path;
        public string bundle { get { return m_bundle; } }
        public string path { get { return m_path; } }
        public AssetBundleData(string b, string p) { m_bundle = b; m_path = p; }
    }
    #endregion

    #region IDLCLoadable
    static List<DLCLoadableNode> m_dlc_loadables = new List<DLCLoadableNode>();
    #endregion

    #region DLCLoadableNode
    private class DLCLoadableNode
    {
        public readonly IDLCLoadable loadable;
        public DLCLoadableNode(IDLCLoadable _loadable)
        {
            loadable = _loadable;
        }
    }

    /// <summary>
    /// Find the index in the m_dlc_loadables list whose loadable has the same instance as the first parameter. 
    /// </summary>
    private static int find_loadable_idx(IDLCLoadable l)
    {
        // Matches by reference, so only the same instance counts as registered.
        return m_dlc_loadables.FindIndex(x => x.loadable == l);
    }
    #endregion

    #region private functions
    /// <summary>
    /// This will tell if first part of filename matches key
    /// 
    /// For example, if key=spotter_, and filename = SpOttER_63CLbAAA.png then this will return true. 
    /// Manifest files never match.
    /// </summary>
    private static bool file_matches(string filename, string key)
    {
        // Only the filename is lowercased, so keys must be given in lower case; .manifest files
        // never match, whatever their prefix.
        string lower_filename = filename.ToLower();
        string extension = Path.GetExtension(filename).ToLower();

        bool isManifest = (extension == ".manifest");

        return lower_filename.StartsWith(key) && !isManifest;
    }

    /// <summary>
    /// This will tell if the first part of a filename is a certain type of file
    /// 
    /// For example, files with a name that starts with "Challenge_" are considered challenges
    /// </summary>
    private static bool file_is_type(string filename, DLCType type)
    {
        switch (type)
        {
            case DLCType.CHALLENGES:
                return file_matches(filename, "challenge_");

            case DLCType.SPOTTERS:
                return file_matches(filename, "spotter_");

            case DLCType.UNLOCK:
                // Unlock bundles accept either of two prefixes.
                return (file_matches(filename, "unlock_") || file_matches(filename, "available_"));

            default:
                break;
        }
        return false;
    }
    #endregion

    #region public interface

    /// <summary>
    /// This function will give all the file paths of a certain type.
    /// 
    /// A type is based on the first few characters of their file name.
    /// 
    /// For example, files with a name that starts with "Challenge_" are considered challenges
    /// </summary>
    /// <returns>A array of AssetBundleData containing all files of that type</returns>
    public static AssetBundleData[] GetAllAssetBundleData(DLCType type)
    {
        List<AssetBundleData> paths = new List<AssetBundleData>();

        string[] files = DLCManager.GetAllFiles(type);

        for (int i = 0; i < files.Length; ++i)
        {
            // The path keeps a trailing '/' so the bundle name can be appended to it directly;
            // e.g. "dlc/spotter_a" gives bundle "spotter_a" and path "dlc/".
            paths.Add(new AssetBundleData(
                                          Path.GetFileName(files[i]),
                                          Path.GetDirectoryName(files[i]) + Path.AltDirectorySeparatorChar
                                         )
                     );
        }

        return paths.ToArray();
    }

    /// <summary>
    /// This function will give all the file paths of a certain type.
    /// 
    /// A type is based on the first few characters of their file name.
    /// 
    /// For example, files with a name that starts with "Challenge_" are considered challenges
    /// </summary>
    /// <returns>A array of paths</returns>
    public static string[] GetAllFiles(DLCType type)
    {
        List<string> filtered_paths = new List<string>();
        string[] selected_path = PlatformProxy.platformFeatures.GetDLCLoader().GetAllDLCPaths();

        for (int i = 0; i < selected_path.Length; ++i)
        {
            // Only the file name is tested, never the directories above it.
            if (file_is_type(Path.GetFileName(selected_path[i]), type))
            {
                filtered_paths.Add(selected_path[i]);
            }
        }
        return filtered_paths.ToArray();
    }

    /// <summary>
    /// This adds a instance of a canidate class (DLCLaunchSpotter, DLCChallenge) to be loaded when DLCManager is called to update. 
    /// </summary>
    /// <param name="dlc_loadable"> What you are trying to load</param>
    public static void AddDLCLoadable(IDLCLoadable dlc_loadable)
    {
        // Adding an instance that is already registered does nothing.
        if (find_loadable_idx(dlc_loadable) < 0)
        {
            m_dlc_loadables.Add(new DLCLoadableNode(dlc_loadable));
        }
    }

    /// <summary>
    /// This removes a instance of a canidate class (DLCLaunchSpotter, DLCChallenge) so that will not be called to be loaded when DLCManager is called to update.
    /// </summary>
    /// <param name="dlc_loadable">What you are trying to remove</param>
    public static void RemoveDLCLoadable(IDLCLoadable dlc_loadable)
    {
        int idx = find_loadable_idx(dlc_loadable);
        // Removing an unregistered instance does nothing.
        if (idx >= 0)
        {
            m_dlc_loadables.RemoveAt(idx);
        }
    }

    /// <summary>
    /// This will load any DLC if it detects that there is some.
    /// </summary>
    public static IEnumerator UpdateDLC()
    {
        // When disabled, nothing is mounted or loaded, even if new DLC is present.
        if (m_enable_update == false)
        {
            yield break;
        }
        IPlatformDLCLoader dlc_loader = PlatformProxy.platformFeatures.GetDLCLoader();

        if (dlc_loader.IsNewDLCAvailable())
        {
            // Everything is mounted before any loadable runs, and loadables then load in
            // registration order.
            yield return dlc_loader.MountAllDLC();

            for (int i = 0; i < m_dlc_loadables.Count; i++)
            {
                yield return m_dlc_loadables[i].loadable.LoadDLC();
            }
        }
    }

    /// <summary>
    /// This will force a mount of all DLC and then load
    /// </summary>
    public static IEnumerator ForceUpdateDLC()
    {
        // Ignores both the enable flag and whether new DLC is reported.
        IPlatformDLCLoader dlc_loader = PlatformProxy.platformFeatures.GetDLCLoader();

        yield return dlc_loader.MountAllDLC();

        for (int i = 0; i < m_dlc_loadables.Count; i++)
        {
            yield return m_dlc_loadables[i].loadable.LoadDLC();
        }
    }

    /// <summary>
    /// This function will let you know if there is new DLC to be loaded.
    /// 
    /// A return of true means there is and will and will let the DLCManager know to load and can be used for loading screens.
    /// </summary>
    public static bool NewDLCIsAvailable()
    {
        IPlatformDLCLoader dlc_loader = PlatformProxy.platformFeatures.GetDLCLoader();
        // Asks the loader directly; the enable flag is not consulted.
        return dlc_loader.IsNewDLCAvailable();
    }

    /// <summary>
    /// As stated, this will let you manually enable or disable the automatic loading of downloaded in DLC. 
    /// If disabled, the game will not count new DLC as available and perform any of the auto-loading routines.
    /// </summary>
    public static void EnableUpdatingDLC(bool enable)
    {
        m_enable_update = enable;
    }

    /// <summary>
    /// Starts enabled, so automatic loading runs until EnableUpdatingDLC(false) is called.
    /// </summary>
    static bool m_enable_update = true;
    #endregion

}
}
