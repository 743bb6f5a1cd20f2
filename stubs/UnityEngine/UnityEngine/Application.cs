// Stand-in for the engine's Application: the running player's facts and folders. The host sets
// persistentDataPath; Quit asks the stand-in's loop to end.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer = 13
    }

    public enum ThreadPriority
    {
        Normal = 2,
        High = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string s_persistentDataPath;

        public static event LogCallback logMessageReceivedThreaded;

        public static string persistentDataPath
        {
            get
            {
                // Falls back to a folder in the system temp directory when the host sets none;
                // Unity's property has no setter.
                if (s_persistentDataPath == null)
                    s_persistentDataPath = Path.Combine(Path.GetTempPath(), "persistent-data");
                Directory.CreateDirectory(s_persistentDataPath);
                return s_persistentDataPath;
            }
            set { s_persistentDataPath = value; }
        }

        /// <summary>
        /// Unity puts streaming assets in the player's data folder, not under the persistent one.
        /// </summary>
        public static string streamingAssetsPath => Path.Combine(persistentDataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), "cache");

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static string unityVersion => "stand-in";
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        public static void Quit()
        {
            StandInPlayer.QuitRequested = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }
}
