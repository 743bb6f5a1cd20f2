/*
 * Serializable engine parameters: peak power and torque with the rpm of each, redline and idle
 * speeds, inertia and drag terms, fuel consumption, temperature, oil pressure and a UI damage
 * redline.
 */
namespace PhysicsObjects
{
    [System.Serializable]
    public class Engine
    {
        public float power_max;
        public float power_rpm;
        public float torque_max;
        public float torque_rpm;
        public float redline;
        public float idle_speed;
        public float inertia;
        public float drag;
        public float powercurve_drag;
        public float fuel_consumption;
        public float cold_idle_speed;
        public float engine_temp;
        public CalmeNo.Point3D oil_pressure;
        public float ui_damage_redline;
    }
}
