/*
 * Per-axle suspension, geometry, tire and brake parameters. They are held as public fields on a
 * System.Serializable class, so field names tie into any stored data. Several settings are
 * CalmeNo.Point2D pairs rather than scalars.
 */
namespace PhysicsObjects
{
    using System;

    [Serializable]
    public class Axle
    {
        public CalmeNo.Point2D camber;
        public CalmeNo.Point2D toe;
        public CalmeNo.Point2D ride;
        public float caster;
        public float anti_pitch;
        public float rc_height;
        public float trackbar_split;
        public float bump_camber;
        public float bump_toe;
        public float compliance_steer;
        public float compliance_camber;
        public float torque_steer;
        /// <summary>
        /// The class only stores values; it applies no logic to any field.
        /// </summary>
        public bool solid_axle;
        public float damage_impulse;
        public float removal_impulse;
        public CalmeNo.Point2D rate;
        public CalmeNo.Point2D sway;
        public CalmeNo.Point2D bump;
        public CalmeNo.Point2D rebound;
        public float rubber_rate;
        public float rubber_height;
        public float resistance;
        public float friction;
        public float tire_diameter;
        /// <summary>
        /// ltire_diameter and rtire_diameter sit beside the axle-wide tire_diameter, and nothing in
        /// this class relates them.
        /// </summary>
        public float ltire_diameter;
        public float rtire_diameter;
        public float extra_rightside_ride_height;
        public float aspect;
        public float width;
        public float mass;
        public float moment;
        public float ref_width;
        public float grip_fade_start;
        public float grip_fade_stop;
        public float grip_fade;
        public float magic_b;
        public float magic_c;
        public float magic_d;
        public float magic_e;
        /// <summary>
        /// Friction and stiffness each come as two numbered pairs of a load and a coefficient.
        /// </summary>
        public float frict_load1;
        public float frict_k1;
        public float frict_load2;
        public float frict_k2;
        public float stiff_load1;
        public float stiff_c1;
        public float stiff_load2;
        public float stiff_c2;
        public float camber_stiff;
        public float camber_grip;
        public float camber_peak;
        public float long_stiff;
        public float long_frict;
        public CalmeNo.Point2D brake_force;
        public CalmeNo.Point2D stagger;
        public float asymmetric_temp_wear_min_temp_diff;
        public float asymmetric_temp_wear_max_temp_diff;
        public float asymmetric_temp_wear_f;
    }
}
