// Stand-in for the engine's BoxCollider: a box shape; no physics uses it here.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
    }
}
