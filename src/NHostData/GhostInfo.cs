using System.Runtime.InteropServices;

namespace NHostData
{
    /// <summary>
    /// The stretches of track where the AI may hang out from the racing line.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HangoutZoneInfo
    {
        public const int MAX_ZONES = 16;

        public int cnt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ZONES)]
        public HangoutZone[] tab;

        /// <summary>
        /// No zones, with room for MAX_ZONES.
        /// </summary>
        public static HangoutZoneInfo Construct()
        {
            var z = new HangoutZoneInfo();
            z.cnt = 0;
            z.tab = new HangoutZone[MAX_ZONES];
            return z;
        }
    }

    /// <summary>
    /// What comes with a track's ghost line.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GhostInfo
    {
        public HangoutZoneInfo hangout_zones;
    }
}
