/*
 * Reads one dashboard value for the car that a given viewport follows and shows it as text or as a
 * needle angle. CreateDashGauge picks a private subclass by gauge type. Each subclass supplies
 * get_value from either the physics car packet (rpm, speed, gear) or the component status (fuel,
 * temperature). The focus car is looked up again on every read, so a gauge follows camera changes
 * without being rebuilt.
 */
using UnityEngine;

namespace DORNEMEX.Dash
{
    /// <summary>
    /// One dashboard reading of the car a viewport follows. Readings the physics does not report
    /// (pressures, volts) have no gauge.
    /// </summary>
    public abstract class ADashGauge
    {
        /// <summary>
        /// Speed is divided by this to turn metres per second into miles per hour: 44.704 m/s gives
        /// 100.
        /// </summary>
        private const float MPS_PER_MPH = 0.44704f;

        /// <summary>
        /// Which viewport's focus car is read; fixed for the gauge's life.
        /// </summary>
        protected readonly int m_viewport_idx;

        protected ADashGauge(int viewport_idx)
        {
            m_viewport_idx = viewport_idx;
        }

        protected abstract float get_value();

        public virtual string GetValueString()
        {
            // Rounds to the nearest whole number, so 3.6 shows as "4".
            return Mathf.RoundToInt(get_value()).ToString();
        }

        /// <summary>
        /// The reading placed between min_out (at min_val) and max_out (at max_val), held inside
        /// that range.
        /// </summary>
        public float GetRotation(float min_out, float max_out, float min_val, float max_val)
        {
            // Equal bounds would divide by zero, so the needle rests at min_out.
            if (max_val == min_val) return min_out;
            // Example: min_val 0, max_val 8000, value 6000 gives t 0.75. With outputs -90 to 90
            // the result is 45. A value of 9000 clamps to t 1, so 90.
            float t = Mathf.Clamp01((get_value() - min_val) / (max_val - min_val));
            return min_out + (max_out - min_out) * t;
        }

        protected PhysType.LCarPacket get_packet()
        {
            // The focus car is fetched on each call, so a change of followed car shows at once.
            int car = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);
            return DORNEMEXProviderManager.GetGlobal().GetPhysXProvider().GetCarPacket(car);
        }

        protected PhysType.LCarComponentStatus get_status()
        {
            PhysType.LCarComponentStatus cs;
            PhysDLL.LMPhysicsGetCarComponentStatus(out cs, DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx));
            return cs;
        }

        public static ADashGauge CreateDashGauge(GaugeType t, int viewport_idx)
        {
            switch (t) {
            case GaugeType.TACH: return new Tach(viewport_idx);
            case GaugeType.SPEED: return new Speed(viewport_idx);
            case GaugeType.GEAR: return new Gear(viewport_idx);
            case GaugeType.FUEL: return new Fuel(viewport_idx);
            case GaugeType.OIL_TEMP:
            case GaugeType.WATER_TEMP: return new Temp(viewport_idx);
            // A gauge type with no case here gets null, and callers must allow for it.
            default: return null;
            }
        }

        private class Tach : ADashGauge
        {
            public Tach(int v) : base(v) { }
            protected override float get_value() { return get_packet().ui_damage_redline_adjusted_rpm; }
        }

        private class Speed : ADashGauge
        {
            public Speed(int v) : base(v) { }
            /// <summary>
            /// Abs makes a car moving backwards read a positive speed.
            /// </summary>
            protected override float get_value() { return Mathf.Abs(get_packet().speed) / MPS_PER_MPH; }
        }

        /// <summary>
        /// Gear 0 is neutral and a negative gear reverse.
        /// </summary>
        private class Gear : ADashGauge
        {
            public Gear(int v) : base(v) { }
            /// <summary>
            /// Feeds GetRotation; the text form is in GetValueString below.
            /// </summary>
            protected override float get_value() { return get_packet().gear; }
            public override string GetValueString()
            {
                int g = get_packet().gear;
                // Examples: gear 0 shows "N", -1 shows "R" and 3 shows "3".
                return g == 0 ? "N" : (g < 0 ? "R" : g.ToString());
            }
        }

        private class Fuel : ADashGauge
        {
            public Fuel(int v) : base(v) { }
            protected override float get_value() { return get_status().fuel; }
        }

        private class Temp : ADashGauge
        {
            public Temp(int v) : base(v) { }
            protected override float get_value() { return get_status().oil_temp; }
        }
    }
}
