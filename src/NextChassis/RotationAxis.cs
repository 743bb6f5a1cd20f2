using UnityEngine;

namespace NextChassis
{
    /// <summary>
    /// An axis in space: the point it passes through and the direction it points.
    /// </summary>
    public struct RotationAxis
    {
        public Vector3 origin;
        public Vector3 direction;

        public RotationAxis(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }
}
