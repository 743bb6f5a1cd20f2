// Stand-in for the engine's Light: keeps its type, range, intensity and shadow setting; lights nothing.
namespace UnityEngine
{
    public enum LightType
    {
        Point = 2
    }

    public enum LightShadows
    {
        None = 0
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; }
        public float range { get; set; } = 10f;
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
    }
}
