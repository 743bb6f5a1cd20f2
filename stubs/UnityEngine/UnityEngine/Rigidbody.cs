// Stand-in for the engine's Rigidbody: no physics runs here. It keeps the mass, velocities and
// settings the game gives it; its position and rotation are its transform's.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1
    }

    public class Rigidbody : Component
    {
        const float SleepThreshold = 0.005f;

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 inertiaTensor { get; set; } = new Vector3(1f, 1f, 1f);
        public float maxDepenetrationVelocity { get; set; } = 1e32f;
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        // A body rests once its motion falls below the sleep threshold.
        public bool IsSleeping()
        {
            float energy = 0.5f * mass * (velocity.sqrMagnitude + angularVelocity.sqrMagnitude);
            return energy < SleepThreshold * mass;
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            Vector3 center = transform.TransformPoint(centerOfMass);
            return velocity + Vector3.Cross(angularVelocity, worldPoint - center);
        }

        // Forces act when the simulation steps, and none steps here.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
        }

        public void AddTorque(Vector3 torque)
        {
        }
    }
}
