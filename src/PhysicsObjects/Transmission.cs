/*
 * Serializable drivetrain parameters: gear count, inertia and drag, torque balance, stiffness
 * values, clutch torque limits and smoothing, and rpm thresholds and biases for automatic
 * shifting. It has fields only, with no logic.
 */
using System;

namespace PhysicsObjects
{
    [Serializable]
    public class Transmission
    {
        public int num_gears;
        public float inertia;
        public float drag;
        public float torque_balance;
        public float fstiff;
        public float rstiff;
        public float cstiff;
        public float clutch_torque;
        public float clutch_rpm;
        public float clutch_max_torque;
        public float clutch_torque_smoothing;
        public float autotrans_max_shift_rpm;
        public float autotrans_downshift_bias_rpm;
        public float autotrans_downshift_bias_throttle_rpm;
        public float autotrans_tweak_rpm;
    }
}
