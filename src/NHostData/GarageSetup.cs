/*
 * Sequential-layout structs that hold a car's setup as plain floats. GarageSetup keeps the
 * whole-car values, then a front and rear AxleSetup, then four WheelSetup blocks in left front,
 * right front, left rear, right rear order. Because the nested structs sit inline, the whole setup
 * is one flat run of floats in declaration order. AreEqual is the only behaviour.
 */
using System;
using System.Runtime.InteropServices;

namespace NHostData
{
    /// <summary>
    /// One wheel's adjustments.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WheelSetup
    {
        public float tire_pressure;
        public float camber;
        public float spring;
        public float upper_spring;
        public float crossover_t;
        public float preload;
        public float bump;
        public float rebound;
        public float offset_x;
    }

    /// <summary>
    /// One end's adjustments.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct AxleSetup
    {
        public float height;
        public float spoiler;
        public float spoiler_z;
        public float swaybar;
        public float stagger;
    }

    /// <summary>
    /// A car's garage setup as the simulation reads it.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct GarageSetup
    {
        public float brake_bias;
        public float nose_weight;
        public float left_weight;
        public float wedge;
        public float trim;
        public float trackbar_l;
        public float trackbar_r;
        public float rear_end_ratio;
        /// <summary>
        /// The gear values are seven separate fields, gearbox_0 to gearbox_6, rather than an array,
        /// so they stay inline in the flat layout.
        /// </summary>
        public float gearbox_0;
        public float gearbox_1;
        public float gearbox_2;
        public float gearbox_3;
        public float gearbox_4;
        public float gearbox_5;
        public float gearbox_6;
        public float iyc_factor;
        public float wheel_lock;
        public AxleSetup front;
        public AxleSetup rear;
        /// <summary>
        /// The wheels follow the same corner order as WheelType in PhysType, LF, RF, LR, RR.
        /// </summary>
        public WheelSetup wheel_lf;
        public WheelSetup wheel_rf;
        public WheelSetup wheel_lr;
        public WheelSetup wheel_rr;

        /// <summary>
        /// Every value the same.
        /// </summary>
        public static bool AreEqual(GarageSetup a, GarageSetup b)
        {
            // ValueType.Equals compares every field, nested structs included, with no tolerance,
            // so two setups that differ only by float rounding compare unequal.
            return a.Equals(b);
        }
    }
}
