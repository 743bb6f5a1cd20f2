/*
 * Enums and sequential-layout types for surfaces, qualifying, heats, caution periods, pit intent,
 * draft partners, network sync, driving aids, car construction and terrain. Arrays reuse limits
 * declared in LogicPackets: LPlaceList.MAX_CARS for the caution leaderboard and
 * LCarPacket.MAX_WHEELS for tire wear. TerrainProperties.Default and
 * TrackTerrainProperties.Construct build instances whose fields or arrays a bare new would leave
 * at zero or null.
 */
using System.Runtime.InteropServices;

namespace PhysType
{
    public enum SurfaceType
    {
        /// <summary>
        /// Because ST_INVALID is -1, _TERRAIN_MIN is 0, TERRAIN_TRACK_DIRT is 1 and ST_OBJECT is 7.
        /// A default SurfaceType is therefore _TERRAIN_MIN, not ST_INVALID.
        /// </summary>
        ST_INVALID = -1,
        _TERRAIN_MIN,
        TERRAIN_TRACK_DIRT,
        TERRAIN_APRON,
        TERRAIN_PENALTY_GRASS,
        TERRAIN_PENALTY_BERM,
        TERRAIN_PENALTY_SAND,
        ST_WALL,
        ST_OBJECT
    }

    public enum QMState
    {
        /// <summary>
        /// Uninitialized is 0, so a default QualifyStatus reads as Uninitialized.
        /// </summary>
        Uninitialized,
        InProgress
    }

    public enum QMAdvanceResult
    {
        IS_COMPLETE
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct QualifyStatus
    {
        public QMState state;
        public int current_round;
        public int round_cnt;
        public int place_required_to_advance;
        public float time_required_to_advance;
        public bool is_time_limited;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class QualifyRoundDef
    {
        public int top_n;
        public int lap_count;
        public int timelimit_minutes;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DetailedQualifyResult
    {
        public bool is_valid;
        public int car;
        public int round;
        public int place;
        public float lap_time;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class HeatStageDef
    {
        public int stage_type;
    }

    /// <summary>
    /// What a car did under the last caution.
    /// </summary>
    public enum YellowFlagCarActionSummary
    {
        Invalid,
        DidNotPit,
        Pitted,
        FreePass,
        WaveAround
    }

    public enum YFPitIntent
    {
        UNSTATED,
        NOT_PITTING,
        PITTING,
        READY_TO_SKIP,
        NOT_READY_TO_SKIP
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct YFLeaderboardElement
    {
        public int car;
        public int place;
        public int laps_down;
        public bool intends_to_pit;
        public YellowFlagCarActionSummary action_summary;
        public int place_change_during_this_yellow;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct YFLeaderboard
    {
        /// <summary>
        /// Counts the entries of e in use, up to LPlaceList.MAX_CARS (64).
        /// </summary>
        public int cnt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = LPlaceList.MAX_CARS)]
        public YFLeaderboardElement[] e;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct YFCarStatus
    {
        public int laps_remaining;
        public int fuel_laps_remaining;
        public float estimated_repair_time;
        /// <summary>
        /// One value per wheel, MAX_WHEELS (4).
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = LCarPacket.MAX_WHEELS)]
        public float[] tire_wear;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class DeityYellowFlagMayhemReport
    {
    }

    public enum PitStopType
    {
        BLOOD
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DraftBuddyInfo
    {
        public const int MAX_BUDDIES = 2;

        /// <summary>
        /// Two partner slots, fixed by MAX_BUDDIES.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_BUDDIES)]
        public int[] buddies;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SyncPointPair
    {
        public int sync_id;
        /// <summary>
        /// The time is unsigned, unlike sync_id.
        /// </summary>
        public uint global_time;
    }

    public enum MultiReceivePacketResult
    {
        /// <summary>
        /// OK is 0; every other value is a failure of some kind.
        /// </summary>
        OK,
        BAD_FORMAT,
        RELIABLE_PROTOCOL_FAILURE,
        TOTAL_DLL_FAILURE
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TVCamInfo
    {
        public int active_camera_index;
    }

    /// <summary>
    /// Driving-aid strengths handed to the car, 0 for none.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class InGameDrivingAidFactors
    {
        /// <summary>
        /// A plain new leaves all seven factors at 0.0.
        /// </summary>
        public float da_steering_help_f;
        public float da_stability_help_f;
        public float bump_force_f;
        public float da_off_throttle_oversteer_f;
        public float da_brake_oversteer_f;
        public float da_driving_assist_f;
        public float da_wall_avoidance_f;
    }

    /// <summary>
    /// One car of the field as the simulation is to build it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class CarPhobConstructionData
    {
        public int car_idx;
        public CarType car_type;
        public bool is_player;
        public int player_idx;
    }

    /// <summary>
    /// Grip, drag and unevenness of a piece of ground, as factors of the track's own.
    /// </summary>
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct TerrainProperties
    {
        public float grip;
        public float drag;
        public float fluct;

        /// <summary>
        /// Ground like the racing surface: every factor 1.
        /// </summary>
        public static TerrainProperties Default()
        {
            // A plain new would leave every factor at 0. Each factor scales the track's own value,
            // so 0 grip would scale to none, while 1.0 leaves it unchanged.
            var t = new TerrainProperties();
            t.grip = 1.0f;
            t.drag = 1.0f;
            t.fluct = 1.0f;
            return t;
        }
    }

    /// <summary>
    /// A band of track surface: its terrain, and the latitude curve sampled across the track
    /// from the outside (index 0) in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class TrackTerrainProperties
    {
        public const int NUM_LATITUDE_SAMPLES = 16;

        public TerrainProperties prop;
        /// <summary>
        /// SizeConst fixes the marshalled length at 16 samples.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NUM_LATITUDE_SAMPLES)]
        public float[] normalized_latitude;

        public static TrackTerrainProperties Construct()
        {
            // A plain new leaves normalized_latitude null, so Construct allocates it with
            // NUM_LATITUDE_SAMPLES entries. Construct does not call TerrainProperties.Default, so
            // prop keeps all three factors at 0.
            var t = new TrackTerrainProperties();
            t.normalized_latitude = new float[NUM_LATITUDE_SAMPLES];
            return t;
        }
    }
}
