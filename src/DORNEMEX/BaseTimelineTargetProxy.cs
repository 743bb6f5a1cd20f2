using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace DORNEMEX
{
    // Common base for all timeline target proxy scripts.
    // Most of this doesn't look like it's required, but
    // there are some subtle things that are required to
    // make assets containing scripts sub-classed from this
    // behave in a more predictable way.
    public abstract class BaseTimelineTargetProxy : MonoBehaviour
    {
        /// <summary>
        /// Unity writes serialized fields after construction, so a loaded component gets back its
        /// saved m_proxy_id and only a newly created one keeps this fresh Guid.
        /// </summary>
        public BaseTimelineTargetProxy()
        {
            // this should happen way before assets are cooked,
            // but just in case...
            m_proxy_id = Guid.NewGuid().ToString();
        }

        // Which tracks each proxy requires info about.
        // This is queried once and cached.
        [Flags]
        public enum TrackTypeFlags
        {
            NONE = 0,
            /// <summary>
            /// Each value is a separate bit so a layout can combine them, e.g. ACTIVATION | AUDIO
            /// is 1 + 4 = 5.
            /// </summary>
            ACTIVATION = (1 << 0),
            ANIMATION = (1 << 1),
            AUDIO = (1 << 2),
        }

        // return include flags for each kind of track that
        // this proxy requires.  To keep timelines from getting
        // too complicated this is also referred to as the "layout"
        // for tracks that we will use.
        public abstract TrackTypeFlags GetRequiredTracks();

        // this is where you'd do stuff like bind objects to timeline tracks.
        public abstract void Initialize();

        // General purpose method for cleaning up references.
        // i.e., tell the timeline to remove any bound tracks.
        public abstract void PrepForDestruction();

        // Tell this object that we need to recapture it's bound tracks
        // this is required because we cook timeline objects, which destroys
        // old track bindings
        public abstract void Refresh();

        // Called before the parent asset is saved.
        public abstract void PreSave();

        // Called after the parent asset is saved.
        public abstract void PostSave();

        // ----------------------------------------------------------------

        // set to true if the ids match
        private static bool ids_match(BaseTimelineTargetProxy a, BaseTimelineTargetProxy b)
        {
            // Comparing the serialized id rather than references means an instantiated copy of a
            // proxy, which carries the same id, still matches its bound tracks.
            return a.m_proxy_id == b.m_proxy_id;
        }

        // get the director that owns us.  may be null.
        protected PlayableDirector get_director()
        {
            return m_director;
        }

        // get the outermost timeline.  may be null.
        protected TimelineAsset get_timeline() 
        {
            // Unity's bool conversion also treats a destroyed director as null here.
            return m_director ? m_director.playableAsset as TimelineAsset : null;
        }

       protected void find_bound_tracks()
        {
            // The list is rebuilt on every call so tracks from an earlier cook are dropped; with
            // no director it stays empty, not null.
            m_bound_tracks = new List<RuntimeObjectProxyTrack>();
            if (m_director == null)
                return;

            TimelineAsset timeline = get_timeline();
            if (timeline != null)
            {
                // Only output tracks are scanned. A proxy track is kept when it is bound to a
                // GameObject whose first BaseTimelineTargetProxy has this proxy's id.
                foreach (var trk in timeline.GetOutputTracks())
                {
                    RuntimeObjectProxyTrack rop_trk = trk as RuntimeObjectProxyTrack;
                    if (rop_trk != null)
                    {
                        var binding = m_director.GetGenericBinding(rop_trk);
                        if (binding != null)
                        {
                            GameObject obj = binding as GameObject;
                            if (obj != null)
                            {
                                BaseTimelineTargetProxy proxy = obj.GetComponent<BaseTimelineTargetProxy>();
                                if (proxy != null && ids_match(this, proxy))
                                    m_bound_tracks.Add(rop_trk);
                            }
                        }
                    }
                }
            }
        }

        // get the track siblings for a given track asset.
        // the assumption here is that any proxy is 
        // wrapped by a group
        private static IEnumerable<TrackAsset> find_track_siblings(TrackAsset track)
        {
            // Null when the track's direct parent is not a GroupTrack; callers treat that as
            // having no children.
            GroupTrack group_track = track.parent as GroupTrack;
            return group_track ? group_track.GetChildTracks() : null;
        }

        // get we track children associated with a proxy track.
        // this will filter out track siblings, based on the 
        // assumption that we are looking for things like
        // audio, animation, and activation track children...
        private static IEnumerable<TrackAsset> find_proxy_children(RuntimeObjectProxyTrack track)
        {
            // Only the first GroupTrack among the proxy track's siblings counts; its child tracks
            // are taken as the proxy's own tracks.
            IEnumerable<TrackAsset> siblings = find_track_siblings(track);
            if (siblings != null)
                foreach (var s in siblings)
                {
                    var grp_trk = s as GroupTrack;
                    if (grp_trk)
                        return grp_trk.GetChildTracks();
                }
            return null;
        }

        /// <summary>
        /// Applies func to every T child track under every bound proxy track, not just the first.
        /// </summary>
        private void do_for_proxy_children<T>(GameObject obj, Action<TrackAsset, GameObject> func)
        {
            if (m_bound_tracks != null)
                for (var i = 0; i < m_bound_tracks.Count; ++i)
                {
                    var siblings = find_proxy_children(m_bound_tracks[i]);
                    if (siblings != null)
                        foreach (var s in siblings)
                        {
                            if (s is T)
                                func(s, obj);
                        }
                }
        }

        // bind a track to an object.
        protected void bind_object_to_timeline(TrackAsset target, GameObject obj)
        {
            // Needs m_director assigned through _AssignDirector first; it is used here without a
            // check.
            m_director.SetGenericBinding(target, obj);
        }

        // bind a track to an object.
        protected void bind_object_to_timeline<T>(GameObject obj) where T : TrackAsset
        {
            // Binds obj to all matching child tracks of every bound proxy track.
            do_for_proxy_children<T>(obj, (TrackAsset trk, GameObject o) => {
                m_director.SetGenericBinding(trk, o);
            });
        }

        protected void unbind_tracks_in_timeline<T>() where T : TrackAsset
        {
            // Binding null clears the binding on each matching track.
            bind_object_to_timeline<T>(null);
        }

        /// <summary>
        /// Yields nothing when there are no bound tracks or the first one has no grouped children.
        /// </summary>
        protected IEnumerable<T> find_proxy_children<T>() where T : TrackAsset
        {
            // the first index of m_bound_tracks should be the proxy track
            if (m_bound_tracks != null && m_bound_tracks.Count > 0)
            {
                IEnumerable<TrackAsset> track_children = find_proxy_children(m_bound_tracks[0]);
                if (track_children != null)
                    foreach (var trk in track_children)
                    {
                        T kid = trk as T;
                        if (kid)
                            yield return kid;
                    }
            }
        }

        protected T find_proxy_child<T>(string name) where T : TrackAsset
        {
            // the first index of m_bound_tracks should be the proxy track
            if (m_bound_tracks != null && m_bound_tracks.Count > 0)
            {
                IEnumerable<TrackAsset> track_children = find_proxy_children(m_bound_tracks[0]);
                if (track_children != null)
                {
                    foreach (var trk in track_children)
                    {
                        T track = trk as T;
                        if (track)
                        {
                            // With a null name the first T track in group order is returned.
                            if (name == null || ((UnityEngine.Object)track).name == name)
                                return track;
                        }
                    }
                }
            }
            return null;
        }

        // get a track of a certain type and/or named.  if name is null, ignore the name.
        protected T find_proxy_child<T>() where T : TrackAsset
        {
            return find_proxy_child<T>(null);
        }

        // delete all children tracks of the given type, excluding the relevant bound tracks for
        // the owner.
        protected void delete_all_tracks_of_type<T>() where T : TrackAsset
        {
            if (m_director != null)
            {
                TimelineAsset timeline = get_timeline();
                if (timeline != null)
                {
                    // Deletes only T tracks in the child group of the first bound proxy track, not
                    // every T track in the timeline.
                    foreach (var trk in find_proxy_children<T>())
                        timeline.DeleteTrack(trk);
                }
            };
        }

        // same as per the description for find_proxy_children, except this
        // adds a new track of the appropriate type to each group track and returns
        // the first occurrence.
        protected T create_track<T>(string name) where T : TrackAsset, new()
        {
            T track = null;
            if (m_director != null)
            {
                TimelineAsset timeline = get_timeline();
                if (timeline != null)
                {
                    if (m_bound_tracks != null && m_bound_tracks.Count > 0)
                    {
                        // go and attach the new track to the proper group
                        foreach (var grp in find_track_siblings(m_bound_tracks[0]) ?? Enumerable.Empty<TrackAsset>())
                        {
                            GroupTrack group = grp as GroupTrack;
                            if (group != null)
                            {
                                // The track is created in the first sibling GroupTrack, the same
                                // group find_proxy_children reads, so later lookups find it. The
                                // result is null when there is no director, timeline or bound
                                // track.
                                track = timeline.CreateTrack<T>(group, name);
                                break;
                            };
                        }
                    }
                }
            }
            return track;
        }

        // delete the given track.
        protected bool delete_track(TrackAsset track)
        {
            if (m_director != null)
            {
                var timeline = get_timeline();
                if (timeline != null)
                {
                    return timeline.DeleteTrack(track);
                }
            };
            return false;
        }


        // ----------------------------------------------------------------
        // Fields
        [SerializeField(), HideInInspector()]
        string m_proxy_id;
        [SerializeField(), HideInInspector()]
        PlayableDirector m_director;
        /// <summary>
        /// Not serialized, so it is null until FindBindings runs, and it has to be rebuilt after
        /// cooking replaces the bindings.
        /// </summary>
        private List<RuntimeObjectProxyTrack> m_bound_tracks;

        // for setting director pointer
        public void _AssignDirector(PlayableDirector d)
        {
            // Must run before FindBindings, Initialize or any bind helper, since they all read
            // m_director.
            m_director = d;
        }

        // allows updating the bound tracks
        public void FindBindings()
        {
            find_bound_tracks();
        }

        // necessary so that names get set properly
        public virtual void SetName(string n)
        {
            name = n;
        }
    }
}
