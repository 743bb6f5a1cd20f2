/*
 * Merges lite-mode tuning from a track's hangout and physics assets with an optional per-chassis
 * asset. Make copies the hangout values unchanged and then the track physics values. If chassis
 * data is given, it adds the chassis magic_grip_height and multiplies the five grip and factor
 * values by the chassis ones.
 */
namespace PhysicsConfig
{
    //This class represents the entirety of "lite mode only" data.
    public class LitePhysics
    {
        public bool lite_hangout_effect_enabled;
        public float hangout_base_angle;
        public float hangout_force_factor;
        public float hangout_gain;
        public float hangout_lookahead_t;
        public float hangout_max_grip;
        public float hangout_min_grip;
        public float hangout_min_speed_mph;
        public float lite_hangout_disable_t;
        public float lite_hangout_enable_t;
        public float magic_grip_height;
        public float sim_lite_fuel_factor;
        public float sim_lite_grip;
        public float sim_lite_lateral_grip;
        public float sim_lite_longitudinal_grip;
        public float sim_lite_power_factor;

        private LitePhysics() { }

        public static LitePhysics Make(RaceTrackData.LitePhysics _ltp, LitePhysicsAsset chassis_lite_physics)
        {
            // The inner braces only scope the local asset variables.
            LitePhysics out_data = new LitePhysics();
            {
                LitePhysicsHangoutAsset hangout = _ltp.hangout;

                out_data.lite_hangout_effect_enabled = hangout.lite_hangout_effect_enabled;
                out_data.hangout_base_angle = hangout.hangout_base_angle;
                out_data.hangout_force_factor = hangout.hangout_force_factor;
                out_data.hangout_gain = hangout.hangout_gain;
                out_data.hangout_lookahead_t = hangout.hangout_lookahead_t;
                out_data.hangout_max_grip = hangout.hangout_max_grip;
                out_data.hangout_min_grip = hangout.hangout_min_grip;
                out_data.hangout_min_speed_mph = hangout.hangout_min_speed_mph;
                out_data.lite_hangout_disable_t = hangout.lite_hangout_disable_t;
                out_data.lite_hangout_enable_t = hangout.lite_hangout_enable_t;
            }

            {
                LitePhysicsAsset lp = _ltp.physics;

                out_data.magic_grip_height = lp.magic_grip_height;
                out_data.sim_lite_fuel_factor = lp.sim_lite_fuel_factor;
                out_data.sim_lite_grip = lp.sim_lite_grip;
                out_data.sim_lite_lateral_grip = lp.sim_lite_lateral_grip;
                out_data.sim_lite_longitudinal_grip = lp.sim_lite_longitudinal_grip;
                out_data.sim_lite_power_factor = lp.sim_lite_power_factor;
            }

            // Chassis values combine in two ways. Height is an offset, so a chassis 0.1 on a track
            // 0.5 gives 0.6. Grips and factors scale, so a chassis grip of 0.9 on a track grip of
            // 1.2 gives 1.08. A null chassis leaves the track values unchanged.
            if (chassis_lite_physics != null)
            {
                out_data.magic_grip_height += chassis_lite_physics.magic_grip_height;
                out_data.sim_lite_fuel_factor *= chassis_lite_physics.sim_lite_fuel_factor;
                out_data.sim_lite_grip *= chassis_lite_physics.sim_lite_grip;
                out_data.sim_lite_lateral_grip *= chassis_lite_physics.sim_lite_lateral_grip;
                out_data.sim_lite_longitudinal_grip *= chassis_lite_physics.sim_lite_longitudinal_grip;
                out_data.sim_lite_power_factor *= chassis_lite_physics.sim_lite_power_factor;
            }

            return out_data;
        }
    }
}
