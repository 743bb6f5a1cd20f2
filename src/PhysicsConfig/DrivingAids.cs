/*
 * Builds the driving aid coefficients for a track from its asset data. Make copies the tuned
 * values from the DrivingAidsAsset and fixes the arcade terms that have no asset to constants. The
 * four midair pitch and yaw limits are constants too. The private constructor makes Make the only
 * way to get an instance.
 */
namespace PhysicsConfig
{
    public class DrivingAids
    {
        public bool antitorque_only_on_rear_half_of_car;
        public bool arcade_wheel_lock_enabled;
        public bool enable_global_braking_help;
        public float antitorque_f;
        public float arcade_antiwall_effect_f;
        public float arcade_antiwall_slowdown_f;
        public float arcade_brake_help_f;
        public float arcade_brake_oversteer;
        public float arcade_drag;
        public float arcade_grip;
        public float arcade_grip_min;
        public float arcade_line_help_f;
        public float arcade_off_sludge;
        public float arcade_off_throttle;
        public float arcade_on_throttle;
        public float arcade_oversteer_bias;
        public float arcade_power;
        public float arcade_sludge;
        public float arcade_super_brake;
        public float arcade_total_yaw_force;
        public float intermediate_yaw_control;
        public float intermediate_yaw_control_min;
        public float iyc_peak_drift_angle;
        public float iyc_slide_factor_min;
        public float iyc_slide_factor_max;
        public float max_total_yaw_force_apron;
        public float max_total_yaw_force_intercar;
        public float postcontact_stability_control_duration;
        public float midair_yawcontrol_accel;
        public float midair_yawcontrol_max;
        public float midair_pitchcontrol_accel;
        public float midair_pitchcontrol_max;
        
        private DrivingAids() {}

        /// <summary>
        /// The caller must pass data whose driving_aids asset is set, since its fields are read
        /// directly. Of the arcade terms, only brake help, grip, grip minimum, sludge, off sludge
        /// and total yaw force come from the asset. The apron yaw force is fixed at 1.0, wheel lock
        /// is on and global braking help is off.
        /// </summary>
        public static DrivingAids Make(RaceTrackData.DrivingAidsData _driving_aids)
        {
            DrivingAidsAsset das = _driving_aids.driving_aids;
            return new DrivingAids 
            {
                antitorque_f = das.antitorque_f,
                antitorque_only_on_rear_half_of_car = das.antitorque_only_on_rear_half_of_car,
                
                //Arcade coefs are specified here because we don't run arcade code 
                //and don't make an arcade assets. Don't bother making an asset for this.
                arcade_antiwall_effect_f = 1.00f,
                arcade_antiwall_slowdown_f = 1.90f,
                arcade_brake_help_f = das.arcade_brake_help_f,
                arcade_brake_oversteer = 0.00f,
                arcade_drag = 0.00f,
                arcade_grip = das.arcade_grip,
                arcade_grip_min = das.arcade_grip_min,
                arcade_line_help_f = 0.00f,
                arcade_off_sludge = das.arcade_off_sludge,
                arcade_off_throttle = 0.00f,
                arcade_on_throttle = 0.00f,
                arcade_oversteer_bias = 0.00f,
                arcade_power = 1.00f,
                arcade_sludge = das.arcade_sludge,
                arcade_super_brake = 0.00f,
                arcade_total_yaw_force = das.arcade_total_yaw_force,
                arcade_wheel_lock_enabled = true,
                enable_global_braking_help = false,
                intermediate_yaw_control = das.intermediate_yaw_control,
                intermediate_yaw_control_min = das.intermediate_yaw_control_min,
                iyc_peak_drift_angle = das.iyc_peak_drift_angle,
                iyc_slide_factor_max = das.iyc_slide_factor_max,
                iyc_slide_factor_min = das.iyc_slide_factor_min,
                max_total_yaw_force_apron = 1.00f,
                max_total_yaw_force_intercar = das.max_total_yaw_force_intercar,
                midair_pitchcontrol_accel = 30f, // These values are not derived from asset.
                midair_pitchcontrol_max = 15f, 
                midair_yawcontrol_accel = 120f,
                midair_yawcontrol_max = 90f,
                postcontact_stability_control_duration = das.postcontact_stability_control_duration,
            };
        }
    }
}
