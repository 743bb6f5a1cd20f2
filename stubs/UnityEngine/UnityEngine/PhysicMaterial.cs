// Stand-in for the engine's PhysicMaterial: a named surface asset.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
    }
}
