using System.Runtime.InteropServices;
using UnityEngine;

namespace AIDebug
{
    /// <summary>
    /// One force acting on a wheel, in the car's space; kind picks the colour it is drawn in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForceDiag
    {
        public Vector3 pos;
        public Vector3 force;
        public int kind;
    }

    /// <summary>
    /// What the tire model reports about one wheel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WheelDiags
    {
        public const int MAX_FORCES = 8;

        public int force_cnt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_FORCES)]
        public ForceDiag[] forces;
        public float message_load;
        public CalmeNo.Point2D message_grip;
        public float inner_temp;
        public float middle_temp;
        public float outer_temp;
        public float tire_pressure;
        public float lat_speed;
        public float lon_speed;
        public float ta;
        public float terr_grip;
        public float terr_drag;
        public float terr_fluct;
        public float sin_gamma;
        public float camber;
        public float camber_grip_factor;
        public float current_drag;
        public float current_stiff;
        public float lat_force;
        public float lon_force;
        public float shock_force;
        public float wheel_force_limit;

        /// <summary>
        /// The combined lateral and longitudinal force.
        /// </summary>
        public float total_f()
        {
            return Mathf.Sqrt(lat_force * lat_force + lon_force * lon_force);
        }
    }

    /// <summary>
    /// What the AI driving a car thinks and does, filled by AIGetDiags; all zero for a car that
    /// does not exist.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Diags
    {
        public const int MAX_PROX = 8;

        public CalmeNo.Point2D p;
        public float car_width;
        public float car_length;
        public float cur_track_wid;
        public int prox_cnt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_PROX)]
        public ProxerInfo[] prox;
        public int contact_car;
        public int hate_car;
        public float speed;
        public float steer;
        public float lite_steer;
        public float brake;
        public float throttle;
        public float clutch;
        public float skill_factor;
        public float catchup_speed_factor;
        public TargetInfo targ_info;
        public PhysDiags phys_diags;
        /// <summary>
        /// One bit an AIDebugMessage.
        /// </summary>
        public long msg;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string pit_strat_message;

        public bool IsValid()
        {
            return car_length > 0.0f;
        }

        /// <summary>
        /// Only an AI driver has a skill.
        /// </summary>
        public bool IsApparentlyAI()
        {
            return skill_factor > 0.0f;
        }
    }
}
