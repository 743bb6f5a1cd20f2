/*
 * Tire parameters for each corner (compound, grip, heat and stiffness for lf, lr, rf and rr), plus
 * dirt, grass and racetrack factors, camber, pressure and wear settings. Unlike the other physics
 * objects here, it is not marked serializable.
 */
namespace PhysicsObjects
{
    public class Wheel
    {
        public float compound_lf;
        public float compound_lr;
        public float compound_rf;
        public float compound_rr;
        public float dirt_drag_factor;
        public float dirt_fluct_factor;
        public float dirt_grip_factor;
        public float force_limit;
        public float grass_drag_factor;
        public float grass_fluct_factor;
        public float grass_grip_factor;
        public float grip_factor;
        public float grip_lf;
        public float grip_lr;
        public float grip_rf;
        public float grip_rr;
        public float heat_lf;
        public float heat_lr;
        public float heat_rf;
        public float heat_rr;
        public float lcamber;
        public float max_tirewear_drag;
        public float min_wear_grip;
        public float normal_tire_pressure_l;
        public float normal_tire_pressure_r;
        public float racetrack_fluct_factor;
        public float rcamber;
        public float static_camber_grip_falloff_f;
        public float static_camber_grip_falloff_start;
        public float static_camber_grip_falloff_stop;
        public float stiff_lf;
        public float stiff_lr;
        public float stiff_rf;
        public float stiff_rr;
        public float tire_stretch_factor;
        public float tirewear_average_blend_f;
        public int tirewear_curve;
        public float wear_factor;

        /// <summary>
        /// MemberwiseClone copies each field. Every field is a float or an int, so the copy shares
        /// nothing with the original and changing it leaves the source intact.
        /// </summary>
        public Wheel Clone()
        {
            return (Wheel)MemberwiseClone();
        }
    }
}
