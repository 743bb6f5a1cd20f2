/*
 * Static helpers that take each BaseTimelineTargetProxy under a director's GameObject through its
 * lifecycle. InitializeProxys assigns the director, gathers bindings and initializes.
 * RefreshTimeline regathers bindings and refreshes. PrepProxysForDestruction runs cleanup before
 * destruction. Other helpers build landing timeline names, test whether playback is near its end,
 * walk track trees for proxy tracks, and yield the camera proxies bound to them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace DORNEMEX
{
    public static class CutSceneSupport
    { 
        // Provide the name of the primary landing anim based on the
        // given track name.
        public static string GetLandingAnimName(string track_res_id)
        {
            // For example, a resource id "ab" yields "AB_LandingTimeline".
            return $"{track_res_id.ToUpperInvariant()}_LandingTimeline";
        }

        #region private_impl
        private static T[] get_objs<T>(GameObject go) where T : UnityEngine.Object
        {
            // Passing true includes components on inactive children, so disabled proxies are still
            // initialized and cleaned up.
            return go.GetComponentsInChildren<T>(true);
        }
        
        private static BaseTimelineTargetProxy[] get_proxys(GameObject go)
        {
            return get_objs<BaseTimelineTargetProxy>(go);
        }

        private delegate void track_fn<T>(T t);
        
        private static void find_proxy_tracks<T>(IEnumerable<TrackAsset> tracks, track_fn<T> fn) where T : TrackAsset
        {
            foreach (TrackAsset track in tracks)
            {
                T t = track as T;
                if (t != null)
                {
                    fn(t);
                }
                // Recursion runs for every track, matching or not, so proxy tracks nested inside
                // group tracks at any depth are visited depth-first.
                find_proxy_tracks<T>(track.GetChildTracks(), fn);
            }
        }
        #endregion

        #region Unity_methods
        public static void RefreshTimeline(PlayableDirector director)
        {
            // The playhead is saved before Stop and written back after Play, so playback resumes
            // from the same point once bindings are rebuilt.
            double time = director.time;
            director.Stop();
            BaseTimelineTargetProxy[] array = get_proxys(director.gameObject);
            for (int i = 0; i < array.Length; i++)
            {
                array[i].FindBindings();
                array[i].Refresh();
            }
            director.Play();
            director.time = time;
        }
        
        public static void InitializeProxys(PlayableDirector director)
        {
            BaseTimelineTargetProxy[] array = get_proxys(director.gameObject);
            for (int i = 0; i < array.Length; i++)
            {
                // The director must be assigned before FindBindings, because the base class leaves
                // the bound track list empty when no director is set.
                array[i]._AssignDirector(director);
                array[i].FindBindings();
                array[i].Initialize();
            }
        }

        public static void PrepProxysForDestruction(PlayableDirector director)
        {
            BaseTimelineTargetProxy[] proxies = get_proxys(director.gameObject);
            foreach (BaseTimelineTargetProxy proxy in proxies)
            {
                proxy.PrepForDestruction();
            }
        }

        public static bool IsAlmostFinished(PlayableDirector director)
        {
            TimelineAsset timelineAsset = director.playableAsset as TimelineAsset;
            // True when there is no timeline asset, or when less than two fade durations remain:
            // with a duration of 10 and a fade of 0.5, it turns true once time passes 9.
            return !(timelineAsset != null) || director.time > timelineAsset.duration - (double)VSFade.FadeDuration() * 2.0;
        }
        #endregion
        
        #region cutscene_timeline_editor_public
        public static bool disableCameraFadeObjects { get; set; }
        public static bool disableAutoAdvancePastRaceIntro { get; set; }
        public static bool disableRandomizingRaceIntroClips { get; set; }
        public static bool forceAllRaceStories { get; set; }
        #endregion

        #region cutscene_timeline_editor
        public static IEnumerable<RuntimeObjectProxyTrack> GetProxyTracks(TimelineAsset tl)
        {
            List<RuntimeObjectProxyTrack> rts = new List<RuntimeObjectProxyTrack>(128);
            find_proxy_tracks<RuntimeObjectProxyTrack>(
            tl.GetRootTracks(), (RuntimeObjectProxyTrack x) => { rts.Add(x); }
            );
            return rts;
        }

        public static IEnumerator<TimelineCameraProxy> GetCameraAnimationProxys(PlayableDirector director)
        {
            TimelineAsset timelineAsset = director.playableAsset as TimelineAsset;
            if (timelineAsset != null)
            {
                IEnumerable<RuntimeObjectProxyTrack> proxyTracks = GetProxyTracks(timelineAsset);
                foreach (RuntimeObjectProxyTrack proxy_trk in proxyTracks)
                {
                    // Lazily yields only camera proxies on GameObjects bound to proxy tracks;
                    // other bindings and unbound tracks are skipped.
                    var obj = director.GetGenericBinding(proxy_trk);
                    if (obj is GameObject go)
                    {
                        var proxy = go.GetComponent<TimelineCameraProxy>();
                        if (proxy != null)
                        {
                            yield return proxy;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
