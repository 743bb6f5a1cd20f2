// Stand-in for the engine's LODGroup: a switch the game turns on and off; nothing is culled.
namespace UnityEngine
{
    public class LODGroup : Component
    {
        public bool enabled { get; set; } = true;
    }
}
