// Stand-in for the engine's AnimationClip: a clip asset with its length; it animates nothing.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }
}
