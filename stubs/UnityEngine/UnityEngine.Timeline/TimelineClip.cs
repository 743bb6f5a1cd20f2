// Stand-in for the engine's TimelineClip: a span of time on a track, with the asset it plays.
namespace UnityEngine.Timeline
{
    public class TimelineClip
    {
        internal TimelineClip(TrackAsset track)
        {
            parentTrack = track;
        }

        internal TrackAsset parentTrack { get; set; }

        public Object asset { get; set; }

        public double start { get; set; }

        public double duration { get; set; }

        public double end => start + duration;
    }
}
