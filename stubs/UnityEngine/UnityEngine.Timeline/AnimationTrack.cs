// Stand-in for the engine's AnimationTrack: a track of animation clips; nothing is animated.
namespace UnityEngine.Timeline
{
    public class AnimationTrack : TrackAsset
    {
        public TimelineClip CreateClip(AnimationClip clip)
        {
            AnimationPlayableAsset asset = CreateInstance<AnimationPlayableAsset>();
            asset.clip = clip;
            return AddClip(asset, clip != null && clip.length > 0f ? clip.length : 1.0);
        }
    }
}
