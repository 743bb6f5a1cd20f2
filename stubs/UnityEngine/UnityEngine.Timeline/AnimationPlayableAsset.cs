// Stand-in for the engine's AnimationPlayableAsset: the asset of an animation track's clip.
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class AnimationPlayableAsset : PlayableAsset
    {
        internal AnimationClip clip { get; set; }

        public bool removeStartOffset { get; set; } = true;

        public override double duration => clip != null ? clip.length : base.duration;
    }
}
