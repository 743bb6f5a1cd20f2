/*
 * Describes a pit-stop request, covering fuel, tires, repair and chassis and pressure adjustments,
 * along with the provider that is notified as stops start, finish and repair damage.
 */
namespace NHostData
{
    /// <summary>
    /// Fuel choices run in declaration order from FILL at 0 down to NONE at 6.
    /// </summary>
    public enum PitFuel
    {
        PIT_FUEL_FILL,
        PIT_FUEL_SPLASH,
        PIT_FUEL_TWO_CANS,
        PIT_FUEL_ONE_AND_A_HALF_CANS,
        PIT_FUEL_ONE_CAN,
        PIT_FUEL_HALF_CAN,
        PIT_FUEL_NONE
    }

    public enum PitDamage
    {
        PIT_DAMAGE_REPAIR,
        PIT_DAMAGE_NOREPAIR
    }

    /// <summary>
    /// Values follow declaration order, so TWO_RIGHT is 1, NONE is 2 and TWO_LEFT is 3; any code
    /// that compares or stores these by number depends on that order.
    /// </summary>
    public enum PitTires
    {
        PIT_TIRES_FOUR,
        PIT_TIRES_TWO_RIGHT,
        PIT_TIRES_NONE,
        PIT_TIRES_TWO_LEFT
    }

    public struct PitTasks
    {
        public PitFuel fuel;
        public PitTires tires;
        public PitDamage damage;
        public float wedge;
        public float pressure_lf;
        public float pressure_rf;
        public float pressure_lr;
        public float pressure_rr;
        public float tape;
        public float debug_force_pit_task_duration;
    }

    public interface IPitTasksProvider
    {
        /// <summary>
        /// Most calls key on player_id, while NotifyDamageRepaired keys on car_idx.
        /// </summary>
        void NotifyInit(PitTasks p, int player_id);
        void NotifyFinished(int player_id);
        void NotifyDamageRepaired(int car_idx);
        void Get(out PitTasks p, int player_id);
    }
}
