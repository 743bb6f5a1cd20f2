using UnityEngine;
using UnityEngine.Timeline;

namespace DORNEMEX
{
    /// <summary>
    /// Proxy for an object that already lives in the track scene: the subclass finds it, and it is
    /// bound to the proxy's child tracks of the kinds GetRequiredTracks names.
    /// </summary>
    public abstract class BaseTimelineGenericProxy : BaseTimelineTargetProxy
    {
        protected abstract GameObject find_target();

        private void bind_target()
        {
            find_bound_tracks();
            GameObject target = find_target();
            TrackTypeFlags tracks = GetRequiredTracks();
            if ((tracks & TrackTypeFlags.ACTIVATION) != 0)
            {
                bind_object_to_timeline<ActivationTrack>(target);
            }
            if ((tracks & TrackTypeFlags.ANIMATION) != 0)
            {
                bind_object_to_timeline<AnimationTrack>(target);
            }
        }

        private void unbind_target()
        {
            unbind_tracks_in_timeline<ActivationTrack>();
            unbind_tracks_in_timeline<AnimationTrack>();
        }

        public override void Initialize()
        {
            bind_target();
        }

        public override void PrepForDestruction()
        {
            unbind_target();
        }

        public override void Refresh()
        {
            bind_target();
        }

        public override void PreSave()
        {
            // The target is scene data, so no reference to it is saved with the timeline.
            unbind_tracks_in_timeline<TrackAsset>();
        }

        public override void PostSave()
        {
            bind_target();
        }
    }
}
