/*
 * Enums, bit constants and sequential-layout packets carry car, wheel, race-standing, pit and
 * camera state. Fixed-size arrays are marked ByValArray with a SizeConst taken from constants
 * declared beside them, such as NUM_DAMAGE, MAX_WHEELS, MAX_VIEWPORTS, MAX_CARS and MAX_ELEMS.
 * LCarPacket embeds four LWheelPacket fields in WheelType order, and LCarPacket.MAX_WHEELS also
 * sizes the tire arrays here and in RaceControl.
 */
using System.Runtime.InteropServices;

namespace PhysType
{
    /// <summary>
    /// Wheel order of the car packets, tire arrays and wheel locators.
    /// </summary>
    public enum WheelType
    {
        /// <summary>
        /// The order matters: LCarPacket's WHEEL_* constants cast these values to indices 0 to 3.
        /// </summary>
        WHEEL_LF,
        WHEEL_RF,
        WHEEL_LR,
        WHEEL_RR
    }

    /// <summary>
    /// Declared in the same order as WheelType, so LF and WHEEL_LF are both 0, and RR and WHEEL_RR
    /// are both 3.
    /// </summary>
    public enum eTireIndex
    {
        LF,
        RF,
        LR,
        RR
    }

    /// <summary>
    /// Index of a component in the damage arrays.
    /// </summary>
    public enum TDamageIndex
    {
        /// <summary>
        /// Only the engine is named. It addresses damage_amount[1] of LCarComponentStatus, whose
        /// array holds NUM_DAMAGE (10) entries.
        /// </summary>
        DAMAGE_ENGINE = 1
    }

    /// <summary>
    /// Bits of LWheelPacket.wheel_flags.
    /// </summary>
    [System.Flags]
    public enum LWheelFlags
    {
        /// <summary>
        /// Each value is a single bit, so they combine: CONTACT | ON_GROUND is 1 + 4 = 5.
        /// </summary>
        CONTACT = 1 << 0,
        DRIVEN = 1 << 1,
        ON_GROUND = 1 << 2
    }

    [System.Flags]
    public enum WheelFlags : uint
    {
        /// <summary>
        /// These bits start at bit 2, with values 4 and 8, and this enum is backed by uint where
        /// LWheelFlags uses int.
        /// </summary>
        WF_GROUND_CONTACT = 1 << 2,
        WF_SKIDDING = 1 << 3
    }

    /// <summary>
    /// Bits of LCarPacket.status_flags that the packet itself reports.
    /// </summary>
    [System.Flags]
    public enum LPSF : uint
    {
        /// <summary>
        /// Bit 8 lies above bits 0 to 6, which CarStatusFlags and LCarStatusFlags use, so all three
        /// can share one status_flags word.
        /// </summary>
        LPSF_TELEPORTED = 1u << 8
    }

    /// <summary>
    /// Bits of LCarPacket.status_flags.
    /// </summary>
    public static class CarStatusFlags
    {
        /// <summary>
        /// Test a bit with (status_flags &amp; CarStatusFlags.ENGINE_BROKEN) != 0; these constants
        /// occupy bits 0 to 5.
        /// </summary>
        public const uint PARTICIPATING = 1u << 0;
        public const uint ENGINE_FC_0 = 1u << 1;
        public const uint ENGINE_FC_1 = 1u << 2;
        public const uint ENGINE_BROKEN = 1u << 3;
        public const uint TRANNY_BROKEN = 1u << 4;
        public const uint DRIVING_BACKWARD = 1u << 5;
    }

    public static class LCarStatusFlags
    {
        /// <summary>
        /// Bit 6 follows DRIVING_BACKWARD. A participating car at the redline has status_flags of 1
        /// + 64 = 65.
        /// </summary>
        public const uint REDLINE = 1u << 6;
    }

    /// <summary>
    /// Position and rotation of a body in world space.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LFrame
    {
        public CalmeNo.Point3D pos;
        public CalmeNo.Quat q;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LWheelPacket
    {
        public LFrame f;
        public CalmeNo.Point3D contact_point;
        public CalmeNo.Point3D contact_normal;
        public SurfaceType surface;
        public uint wheel_flags;
        public float speed;
        public float skid_amount;
        public float lat_terrain_speed;
        public float wheel_slip;
        public float wheel_speed_diff;
        public float wheel_vert_pressure;
        public float brake_pressure;
    }

    /// <summary>
    /// One car's state for drawing and sound, filled by LMPhysicsGetCarPacket.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class LCarPacket
    {
        /// <summary>
        /// Casting WheelType gives the ints 0 to 3, so code can loop over the wheels by index;
        /// MAX_WHEELS (4) is the loop bound.
        /// </summary>
        public const int WHEEL_LF = (int)WheelType.WHEEL_LF;
        public const int WHEEL_RF = (int)WheelType.WHEEL_RF;
        public const int WHEEL_LR = (int)WheelType.WHEEL_LR;
        public const int WHEEL_RR = (int)WheelType.WHEEL_RR;
        public const int MAX_WHEELS = 4;

        public LFrame model_f;
        public LFrame rigidbody_f;
        public CalmeNo.Point3D velocity;
        /// <summary>
        /// The four wheels are separate inline fields rather than an array, in the same order as
        /// the WHEEL_* constants.
        /// </summary>
        public LWheelPacket wheel_lf;
        public LWheelPacket wheel_rf;
        public LWheelPacket wheel_lr;
        public LWheelPacket wheel_rr;
        /// <summary>
        /// Holds bits from CarStatusFlags, LCarStatusFlags and LPSF together.
        /// </summary>
        public uint status_flags;
        public int place;
        public int cur_lap;
        public int gear;
        public float speed;
        public float longitude;
        public float steering;
        public float throttle;
        public float engine_load;
        public float ui_damage_redline_adjusted_rpm;
        public float transwhine_load;
        public float transwhine_in_RPM;
        public float transwhine_out_RPM;
        public float draft_gauge;
        public float draft_ahead_pct;
        public float alpha;
        public float filth;
    }

    /// <summary>
    /// One car's race standing, filled by LMPhysicsGetCarStats.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class LCarStats
    {
        public DriverStatus driver_status;
        public int place;
        public int cur_lap;
        public float elapsed_lap_time;
        public float last_laptime;
        public float fastest_lap;
        /// <summary>
        /// Seconds behind the leader; a negative value counts laps down.
        /// </summary>
        public float time_from_leader;
        public bool has_finished_stage;
        public float questionable_stage_finish_time;
        public bool is_pit_open;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LTireStatus
    {
        public float wear;
        public float inner_temp;
        public float middle_temp;
        public float outer_temp;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LCarComponentStatus
    {
        public const int NUM_DAMAGE = 10;

        /// <summary>
        /// SizeConst fixes the marshalled length at 10 floats; TDamageIndex values index into it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NUM_DAMAGE)]
        public float[] damage_amount;
        /// <summary>
        /// One tire entry per wheel, 4 in all.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = LCarPacket.MAX_WHEELS)]
        public LTireStatus[] tire_status;
        public float fuel;
        public float est_fuel_per_lap;
        public float oil_temp;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LGameInfo
    {
        public int tick;
        public float approximate_time_to_green;
        public float time_to_syf;
    }

    /// <summary>
    /// Where a viewport's camera is: position, look and up directions, velocity and field of
    /// view in radians.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LCameraPage
    {
        public CalmeNo.Point3D pos;
        public CalmeNo.Point3D forward;
        public CalmeNo.Point3D up;
        public CalmeNo.Point3D v;
        public float fov;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LViewportInfo
    {
        public int focus_car;
        public uint camera_flags;
        public LCameraPage camera;
        public int ahead_car0;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class LPhysicsPacket
    {
        public const int MAX_VIEWPORTS = 4;

        public LGameInfo gameinfo;
        /// <summary>
        /// The field initializer makes the managed array the same length as SizeConst, so a new
        /// packet already has its four viewport slots.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_VIEWPORTS)]
        public LViewportInfo[] viewport = new LViewportInfo[MAX_VIEWPORTS];
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LPlaceList
    {
        /// <summary>
        /// 64 also sizes YFLeaderboard.e in RaceControl.
        /// </summary>
        public const int MAX_CARS = 64;

        /// <summary>
        /// Counts the entries of car_by_place in use, out of MAX_CARS.
        /// </summary>
        public int cnt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_CARS)]
        public int[] car_by_place;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LAheadBehindElement
    {
        /// <summary>
        /// Negative when the slot is empty.
        /// </summary>
        public int car_idx;
        public int place;
        public float time_from_focus_car;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LAheadBehindList
    {
        /// <summary>
        /// Five slots; a slot whose car_idx is negative holds no car.
        /// </summary>
        public const int MAX_ELEMS = 5;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ELEMS)]
        public LAheadBehindElement[] elem;
    }

    public enum PitStopStatus
    {
        /// <summary>
        /// Inactive is 0, so a default LCarPitStopStatus reads as Inactive.
        /// </summary>
        Inactive,
        PitTasks,
        DamageRepair,
        Penalty
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LCarPitStopStatus
    {
        public PitStopStatus status;
        public float elapsed_time;
        public float total_pit_time;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class LRaceSummary
    {
    }

    /// <summary>
    /// What race control announces: the flag, laps and time left.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class LDeityMessage
    {
        public RaceFlag race_flag;
        public int num_laps;
        public float time_remaining;
        public float hard_time_remaining;
        public bool is_restart_gwc;
    }
}
