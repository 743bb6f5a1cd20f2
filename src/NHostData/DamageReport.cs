/*
 * DamageReport holds separate damage values for aero, radiator, chassis and engine.
 */
namespace NHostData {
    public struct DamageReport
    {
        public float damage_aero;
        public float damage_radiator;
        public float damage_chassis;
        public float damage_engine;
    }
}
