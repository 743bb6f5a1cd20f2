/*
 * Plays the current event's intro movie full screen and exposes a flag that turns true after
 * playback returns, for callers to poll before starting the event. A black-screen child is shown
 * when the component is enabled and again when the movie unloads. StartPlaying begins playback and
 * Reset clears the flag.
 */
using UnityEngine;
using System.Collections;

using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX;

public class VSMoviePlayer : MonoBehaviour
{
    private bool m_is_time_to_start_event;
    private GameObject m_black_screen;

    private IEnumerator play_movie()
    {     
        string event_id = DORNEMEXOptionsHub.GetGlobal().GetEventInfo().id.ToString();
        // The path is "Intros/" followed by the event id, for example "Intros/42" for id 42.
        string full_path = string.Format("Intros/{0}", event_id);

        // The flag is set only after this skippable playback wait returns.
        yield return MoviePlayer.Instance.PlayFullscreenInGameMovie(full_path, MoviePlayer.PlaybackFlags.ALLOW_SKIP, OnUnloadMovie);
        m_is_time_to_start_event = true;
    }

    private void init()
    {
        m_is_time_to_start_event = false;
        // The coroutine runs on the shared DORNEMEXCoroutine runner rather than on this component.
        DORNEMEXCoroutine.StartCoroutine(play_movie());
    }

    private void reset()
    {
        m_is_time_to_start_event = false;
    }

    private void find_black_screen()
    {
        m_black_screen = VSUtil.FindChildComponent<Transform>(gameObject, "BlackScreen").gameObject;
    }

    public void OnUnloadMovie()
    {
        m_black_screen.SetActive(true);
    }

    public bool IsTimeToStartEvent()
    {
        return m_is_time_to_start_event;
    }

    public void Reset()
    {
        reset();
    }

    void Awake ()
    {
        if (m_black_screen == null)
        {
            find_black_screen();
        }
    }

    void OnEnable()
    {
        // This relies on Awake having found the black screen; Unity runs Awake before the first
        // OnEnable.
        m_black_screen.SetActive(true);
    }

    public bool IsMoviePlayingOK()
    {
        return MoviePlayer.Instance.IsInGameMovieLoaded();
    }

    public void StartPlaying()
    {
        if (m_black_screen == null)
        {
            // The lookup is repeated here so that StartPlaying still has the black screen if it is
            // called before Awake has run.
            find_black_screen();
        }
        init();
    }
}
