/*
 * Holds desired and recorded laps per fuel load and per tire set, all set to -1 until something
 * assigns them.
 */
namespace PhysicsConfig
{
    public class Wear
    {
        public float blackbox_desired_laps_per_fuel;
        public float blackbox_desired_laps_per_set_of_tires;
        public float blackbox_recorded_laps_per_fuel;
        public float blackbox_recorded_laps_per_set_of_tires;
        public Wear()
        {
            blackbox_desired_laps_per_fuel = -1f;
            blackbox_desired_laps_per_set_of_tires = -1f;
            blackbox_recorded_laps_per_fuel = -1f;
            blackbox_recorded_laps_per_set_of_tires = -1f;
        }
    }
}
