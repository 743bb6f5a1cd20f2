// Stand-in for the engine's TimelineAsset: a tree of tracks and their clips that the game edits at
// run time; its length follows its clips unless fixed.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        public enum DurationMode
        {
            BasedOnClips,
            FixedLength
        }

        readonly List<TrackAsset> m_tracks = new List<TrackAsset>();

        public DurationMode durationMode { get; set; }

        public double fixedDuration { get; set; }

        public override double duration
        {
            get
            {
                if (durationMode == DurationMode.FixedLength)
                    return fixedDuration;
                double end = 0.0;
                foreach (TrackAsset track in AllTracks())
                    end = Math.Max(end, track.duration);
                return end;
            }
        }

        List<TrackAsset> AllTracks()
        {
            List<TrackAsset> all = new List<TrackAsset>();
            Stack<TrackAsset> pending = new Stack<TrackAsset>();
            for (int i = m_tracks.Count - 1; i >= 0; i--)
                pending.Push(m_tracks[i]);
            while (pending.Count > 0)
            {
                TrackAsset track = pending.Pop();
                all.Add(track);
                for (int i = track.m_children.Count - 1; i >= 0; i--)
                    pending.Push(track.m_children[i]);
            }
            return all;
        }

        public IEnumerable<TrackAsset> GetRootTracks() => m_tracks.ToArray();

        // Every track that plays into an output: all but the groups.
        public IEnumerable<TrackAsset> GetOutputTracks() => AllTracks().FindAll(t => !(t is GroupTrack));

        public T CreateTrack<T>(TrackAsset parent, string name) where T : TrackAsset, new()
        {
            T track = CreateInstance<T>();
            track.name = name;
            if (parent != null)
            {
                track.parent = parent;
                parent.m_children.Add(track);
            }
            else
            {
                track.parent = this;
                m_tracks.Add(track);
            }
            return track;
        }

        /// <summary>
        /// Only this track is detached, and its child tracks and clips stay attached to it, whereas
        /// Unity's DeleteTrack also removes the track's clips and subtracks.
        /// </summary>
        public bool DeleteTrack(TrackAsset track)
        {
            if (track == null)
                return false;
            TrackAsset parentTrack = track.parent as TrackAsset;
            bool removed = parentTrack != null ? parentTrack.m_children.Remove(track) : m_tracks.Remove(track);
            if (removed)
                track.parent = null;
            return removed;
        }

        public bool DeleteClip(TimelineClip clip)
        {
            if (clip == null || clip.parentTrack == null)
                return false;
            bool removed = clip.parentTrack.m_clips.Remove(clip);
            if (removed)
                clip.parentTrack = null;
            return removed;
        }
    }
}
