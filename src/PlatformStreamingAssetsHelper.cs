using System.IO;
using UnityEngine;

public class PlatformStreamingAssetsHelper
{
    public enum Location
    {
        PlatformSpecific, //streaming assets
        Common, //_Common in the streaming assets directory
        Shared, //_Common Shared in the streaming assets directory
    }

    private static string bless_path_because_unity_sucks(string path)
    {
        // Only paths starting with "//" change, and then every "//" in them becomes "\\".
        if (!path.StartsWith("//")) return path;

        return path.Replace("//", "\\\\");
    }

    private static string get_platform_subdir()
    {
        return "PC";
    }

    static public string GetPath(Location l = Location.PlatformSpecific)
    {
        string path = Application.streamingAssetsPath;
        string subdir = "";

        // The platform-specific subdirectory is always "PC".
        switch (l)
        {
            case Location.Common: subdir = "_Common"; break;
            case Location.Shared: subdir = "_Common Shared"; break;
            default: subdir = get_platform_subdir(); break;
        }

        return bless_path_because_unity_sucks(Path.Combine(path, subdir));
    }
}
