// Stand-in for the engine's Collider: a shape that no physics uses here; it keeps its switch and
// physic material.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public PhysicMaterial material { get; set; }
    }
}
