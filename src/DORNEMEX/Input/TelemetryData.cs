using System.Runtime.InteropServices;

namespace DORNEMEX.Input
{
    /// <summary>
    /// Live car data sent to a player's devices (rumble, wheel LEDs and the numeric display).
    /// Passed by reference to the force-feedback import, so it stays a plain sequential struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TelemetryData
    {
        public enum FlagType
        {
            NONE,
            GREEN,
            YELLOW,
            MINOR_YELLOW,
        }

        public enum NumericDisplayType
        {
            SPEED,
            FUEL_REMAINING,
            LAPS_REMAINING,
        }

        public int speed;
        public float rpm;
        public float throttle_rumble;
        public float brake_rumble;
        public int gear;
        public FlagType flag;
        public float last_lap_t;
        public float best_lap_t;
        public int fuel_laps_remaining;
        public int laps_remaining;
        public NumericDisplayType num_disp_type;
        public int num_display;
    }
}
