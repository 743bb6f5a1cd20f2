// Stand-in for the engine's timeline tracks: a track holds clips and child tracks in a timeline;
// nothing is played from them.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        /// <summary>
        /// The type is dropped here, whereas Unity's attribute keeps it in its type field.
        /// </summary>
        public TrackBindingTypeAttribute(Type type)
        {
        }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        internal readonly List<TrackAsset> m_children = new List<TrackAsset>();
        internal readonly List<TimelineClip> m_clips = new List<TimelineClip>();

        public PlayableAsset parent { get; internal set; }

        public override double duration
        {
            get
            {
                double end = 0.0;
                foreach (TimelineClip clip in m_clips)
                    end = Math.Max(end, clip.end);
                return end;
            }
        }

        public IEnumerable<TrackAsset> GetChildTracks() => m_children.ToArray();

        public IEnumerable<TimelineClip> GetClips() => m_clips.ToArray();

        public TimelineClip CreateDefaultClip()
        {
            return AddClip(null, 1.0);
        }

        internal TimelineClip AddClip(Object asset, double length)
        {
            TimelineClip clip = new TimelineClip(this);
            clip.asset = asset;
            clip.start = duration;
            clip.duration = length;
            m_clips.Add(clip);
            return clip;
        }
    }
}
