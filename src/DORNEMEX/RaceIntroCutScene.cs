using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using RaceCameras;
using System.Collections.Generic;
using DORNEMEX.AudioSystem;
using DORNEMEX.Types;

namespace DORNEMEX
{
/// <summary>
/// Drives the race intro timeline. Update skips story segments that are not active, and the
/// intro-to-story gap when there is no career narration.
/// </summary>
public class RaceIntroCutScene : Singleton<RaceIntroCutScene>, ICutSceneActivator
{
    private const int MAX_STORY_COUNT = 3;

    private class CamTrackList {
        public List<RuntimeObjectProxyTrack> tracks = new List<RuntimeObjectProxyTrack>(16);
    }

    private PlayableDirector m_director;

    private float m_final_t = -1.0f;
    private float m_last_cam_end_t = 0.0f;
    private float m_intro_end_t = 0.0f;
    private float m_race_story_start_t = 0.0f;

    private DORNEMEXAudioEvent m_race_intro_snapshot;
    private DORNEMEXAudioEvent m_race_intro_narration;
    private DORNEMEXAudioEvent m_race_intro_narration_snapshot;

    /// <summary>
    /// Audio is set up only in the game project. Narration and its snapshot exist only when the
    /// career narration intro plays.
    /// </summary>
    public RaceIntroCutScene() {
        if (DORNEMEX.Globals.AppManager.AppRunModeIsGameProject()) {
            m_race_intro_snapshot = DORNEMEXAudio.musicPlayer.CreateMusicSnapshot();

            if (Overlay.OverlayHelper.ShouldPlayCareerNarrationIntro()) {
                m_race_intro_narration = get_race_intro_narration(DORNEMEXOptionsHub.GetGlobal().GetEventInfo());
                m_race_intro_narration_snapshot = get_race_intro_narration_snapshot();
            }
        }
    }

    /// <summary>
    /// With no clips this returns 100000000.
    /// </summary>
    private static float get_first_time(IEnumerable<TimelineClip> clips) {
        float result = 100000000.0f; // # clips shouldn't be nearly *this* huge, but you never know

        foreach (TimelineClip c in clips) {
            if (result < 0.0f || result > c.start) {
                result = (float)c.start;
            }
        }

        return result;
    }

    /// <summary>
    /// With no clips this returns 0.
    /// </summary>
    private static float get_last_time(IEnumerable<TimelineClip> clips) {
        float result = 0.0f;

        foreach (TimelineClip c in clips) {
            if (result < c.end) {
                result = (float)c.end;
            }
        }

        return result;
    }

    /// <summary>
    /// With the existing event, this returns null, so Activate plays no narration.
    /// </summary>
    private static DORNEMEXAudioEvent get_race_intro_narration(IEventInfo ei) {
        // This intentionally is not quite the path to the event.
        // Not sure why it's done this way, but doing it this way
        // for compatibility's sake.
        string id = ei.resourceId;
        string path = string.Format("{0}/{1}", "event:/RaceIntro", id);

        if (DORNEMEXAudio.EventExists(path)) {
            DORNEMEXAudioEvent evt = new DORNEMEXAudioEvent();
            evt.CreateInstance(path, DORNEMEXAudioEvent.CallbackMode.DISABLED);
            return evt;
        }

        return null;
    }

    private static DORNEMEXAudioEvent get_race_intro_narration_snapshot() {
        string path = "snapshot:/race_intro_narration";
        if (DORNEMEXAudio.EventExists(path)) {
            DORNEMEXAudioEvent evt = new DORNEMEXAudioEvent();
            evt.CreateInstance(path, DORNEMEXAudioEvent.CallbackMode.DISABLED);
            return evt;
        }

        return null;
    }

    public static int GetMaxRaceStories() {
        return MAX_STORY_COUNT;
    }

    /// <summary>
    /// Clears the values that find_times takes a min or max of, so a replay starts fresh.
    /// </summary>
    private void reset() {
        m_final_t = -1.0f;
        m_last_cam_end_t = 0.0f;
    }

    private void update_times_for_segment(
        TimelineCameraProxy.RaceIntroSegment seg,
        AnimationTrack anim_trk
    ) {
        switch (seg) {
            case TimelineCameraProxy.RaceIntroSegment.INTRO: {
                float intro_end_t = get_last_time(anim_trk.GetClips());
                m_intro_end_t = intro_end_t;
                if (m_last_cam_end_t < intro_end_t) {
                    m_last_cam_end_t = intro_end_t;
                }
                break;
            }
            // Keeps the earliest FINAL clip start. Without a FINAL segment it stays -1, and Update
            // never jumps to it.
            case TimelineCameraProxy.RaceIntroSegment.FINAL:
                foreach (TimelineClip c in anim_trk.GetClips()) {
                    if (m_final_t < 0.0f || c.start < m_final_t) {
                        m_final_t = (float)c.start;
                    }
                }
                break;
            case TimelineCameraProxy.RaceIntroSegment.NONE:
                break;
            case TimelineCameraProxy.RaceIntroSegment.LONG_INTRO:
                break;
            // Only active stories extend m_last_cam_end_t. Later stories then fall inside the span
            // Update jumps over.
            default: { // STORY_1, STORY_2, STORY_3 | Assumes it's always at least that.
                int story_num = ((int)seg) - ((int)TimelineCameraProxy.RaceIntroSegment.STORY_1);
                if (story_num == 0) {
                    m_race_story_start_t = get_first_time(anim_trk.GetClips());
                }

                int num_active_stories = RaceStoryManager.Instance.GetNumActiveStories();
                if (story_num < num_active_stories) {
                    float story_end_t = get_last_time(anim_trk.GetClips());
                    if (m_last_cam_end_t < story_end_t) {
                        m_last_cam_end_t = story_end_t;
                    }
                }
                break;
            }
        }
    }

    private void find_times() {
        var iter = CutSceneSupport.GetCameraAnimationProxys(m_director);
        while (iter.MoveNext()) {
            TimelineCameraProxy proxy = iter.Current;
            AnimationTrack anim_trk = proxy.GetAnimationTrack();
            TimelineCameraProxy.RaceIntroSegment seg = proxy.GetRaceIntroSegment();
            update_times_for_segment(seg, anim_trk);
        }
    }

    public bool IntroIsReadyToEnd() {
        return m_director != null && CutSceneSupport.IsAlmostFinished(m_director);
    }

    /// <summary>
    /// Covers the last three fade durations. With a fade of 0.5 s, that is the final 1.5 s.
    /// </summary>
    public bool IntroIsMostLikelyOnFinalFade() {
        if (m_director != null && m_director.playableAsset is TimelineAsset trk) {
            // Rough approximation, but should always be true while we're
            // actually fading out. Probably.
            return m_director.time > trk.duration - 3.0f * VSFade.FadeDuration();
        }

        return false;
    }

    void ICutSceneActivator.Activate() {
        if (!CutSceneManager.isInstantiated) {
            return;
        }

        reset();

        if (m_race_intro_narration != null) {
            m_race_intro_narration.Play();

            if (m_race_intro_narration_snapshot != null) {
                m_race_intro_narration_snapshot.Play();
            }
        }

        // Clips are reset before the cutscene starts, and find_times needs the director returned
        // by StartCutScene.
        CutSceneManager.Instance.ResetRaceIntroClips();

        m_director = CutSceneManager.Instance.StartCutScene(CutSceneManager.CSType.RACE_INTRO);
        find_times();
    }

    void ICutSceneActivator.Deactivate() {
        if (m_race_intro_narration != null && m_race_intro_narration.isPlaying) {
            m_race_intro_narration.Stop(true);
        }

        if (m_race_intro_narration_snapshot != null) {
            m_race_intro_narration_snapshot.Stop(true);
        }

        if (m_race_intro_snapshot != null && m_race_intro_snapshot.isPlaying) {
            m_race_intro_snapshot.Stop(true);
        }

        CutSceneManager.Instance.StopCutScene(m_director);
        m_director = null;
    }

    public void Update() {
        bool narration_is_playing = false;

        if (m_race_intro_narration != null) {
            narration_is_playing = m_race_intro_narration.isPlaying;
        }

        // The narration snapshot is released as soon as the narration itself stops.
        if (!narration_is_playing && m_race_intro_narration_snapshot != null) {
            if (m_race_intro_narration_snapshot.isPlaying) {
                m_race_intro_narration_snapshot.Stop(true);
            }
        }

        if (m_director != null) {
            if (!Overlay.OverlayHelper.ShouldPlayCareerNarrationIntro()) {
                // Without narration, this jumps from the intro end to the first story start.
                if (m_director.time > m_intro_end_t && m_director.time < m_race_story_start_t) {
                    m_director.time = m_race_story_start_t;
                }
            }

            // Example: last active story ends at 14 and FINAL starts at 30. Time 14.1 jumps to 30.
            if (m_director.time > m_last_cam_end_t && m_director.time < m_final_t) {
                m_director.time = m_final_t;
            }
        }
    }

    protected override void DestroyImpl()
    {
        if (m_race_intro_narration != null)
        {
            m_race_intro_narration.DestroyInstance();
            m_race_intro_narration = null;
        }
        if (m_race_intro_narration_snapshot != null)
        {
            m_race_intro_narration_snapshot.DestroyInstance();
            m_race_intro_narration_snapshot = null;
        }
        if (m_race_intro_snapshot != null)
        {
            m_race_intro_snapshot.DestroyInstance();
            m_race_intro_snapshot = null;
        }
    }
}
}
