// Stand-in for the engine's RuntimeAnimatorController: an animator controller asset and its clips.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips => new AnimationClip[0];
    }
}
