// Stand-in for the engine's MeshCollider: a mesh shape; no physics uses it here.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
    }
}
