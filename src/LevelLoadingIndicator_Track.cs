/*
 * Track loading screen implementing ILoadingIndicator. StartLoad shows the screen and its camera,
 * makes the image opaque and disables controller input. SetInformation fills logos, names and
 * track details from the loading results and plays HideDarkener. EndLoad starts a fade that hides
 * everything and restores input when the Fade animation ends. m_should_be_visible links these: a
 * StartLoad during the fade makes the fade coroutine quit before hiding anything.
 */
using DORNEMEX.Globals;
using DORNEMEX.Input;
using DORNEMEX.UI.Elements.MachElements;
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelLoadingIndicator_Track : MonoBehaviour, ILoadingIndicator
{
    [SerializeField]
    Image m_track_logo_image;
    [SerializeField]
    Image m_event_logo_image;
    [SerializeField]
    Image m_series_logo_image;
    [SerializeField]
    Image m_large_image;
    [SerializeField]
    TextMeshProUGUI m_track_name;
    [SerializeField]
    TextMeshProUGUI m_series_name;
    [SerializeField]
    TrackInfoDisplay m_track_info;
    [SerializeField]
    Animator m_screen_anim;

    Canvas m_canvas;
    public Camera m_camera;
    Image m_image;
    StringBuilder m_load_text;
    bool m_should_be_visible;

    /// <summary>
    /// The camera goes off first. Fade is then played from its start, and an update is forced so
    /// the loop reads Fade's state on its first check. If StartLoad runs mid-fade, the coroutine
    /// exits before it disables the canvas, object or input lock, so StartLoad's shown state
    /// stands.
    /// </summary>
    IEnumerator fade_out()
    {
        m_camera.enabled = false;
        m_camera.gameObject.SetActive(false);

        m_screen_anim.Play("Fade");
        m_screen_anim.Update(0.0f);
        while(m_screen_anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
        {
            yield return null;

            // scrap this if we're being requested to re-show
            if(m_should_be_visible)
                yield break;
        }

        m_canvas.enabled = false;
        DORNEMEX_ControllerInput.SetInputActive(true);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// In a networked game, meaning the net game model is non-null, laps come from the cached game
    /// info and eid is unused. Otherwise the count is looked up from the configured race length for
    /// the event's main race.
    /// </summary>
    static int get_lap_count_for_event(EventId eid)
    {
        var nc = DORNEMEX.GameState.GSProxy.gameState.GetNetGameModel();
        if (nc != null)
            return nc.GetCachedGameInfo().numLaps;

        // DORNEMEX.TrackSettingsData.raceLength tells us whether it's full, half, short or custom length
        // we need the custom info as well in case that's what it is.
        return DORNEMEX.TrackSettingsConfig.GetRaceLengthInfo(DORNEMEX.GameState.GSProxy.gameState.GetTrackSettingsData().raceLength).GetLapCountForEvent(eid).GetMainEventLaps();

    }
    protected void Awake()
    {
        m_load_text = new StringBuilder(4096);

        m_image = GetComponentInChildren<Image>();
        m_canvas = GetComponent<Canvas>();
        gameObject.SetActive(false);
        m_should_be_visible = false;
    }

    string ILoadingIndicator.Name()
    {
        return "LevelLoadingIndicator_Track";
    }

    void ILoadingIndicator.StartLoad()
    {        
        m_load_text.Length = 0;
        m_load_text.Append("Load Times:");
        gameObject.SetActive(true);
        m_camera.gameObject.SetActive(true);
        m_camera.enabled = true;
        m_canvas.enabled = true;
        m_image.color = new Color(m_image.color.r, m_image.color.g, m_image.color.b, 1.0f);
        DORNEMEX_ControllerInput.SetInputActive(false);
        m_should_be_visible = true;
    }

    /// <summary>
    /// The large image and the screen animator are used without null checks, so they must be
    /// assigned. Every other reference is optional and skipped when unset.
    /// </summary>
    public void SetInformation(ITrackLoadingScreenResults screen_results)
    {
        m_large_image.sprite = screen_results.screenshot;

        if(m_track_logo_image != null)
            m_track_logo_image.sprite = screen_results.cur_event.track.logoTexture;

        if(m_event_logo_image != null)
            m_event_logo_image.sprite = screen_results.cur_event.eventLogo;

        if(m_series_logo_image != null)
            m_series_logo_image.sprite = screen_results.league.logo;

        if(m_track_name != null)
            m_track_name.text = screen_results.cur_event.track.trackName;

        if(m_series_name != null)
            m_series_name.text = screen_results.league.shortName;

        if(m_track_info != null)
        {
            var lap_count = get_lap_count_for_event(screen_results.cur_event.id);
            m_track_info.SetData(screen_results.cur_event.track.trackMapData.GetSprite(),
            screen_results.cur_event.track.location,
            screen_results.cur_event.track.trackLength,
            lap_count,
            screen_results.cur_event.track.trackBankingType,
            0,
            screen_results.cur_event.timeOfDay,
            LeagueId.Invalid,
            false,
            false);
        }

        m_screen_anim.Play("HideDarkener");

    }

    /// <summary>
    /// Returns at once: the screen is hidden and input restored only when the fade coroutine
    /// finishes.
    /// </summary>
    void ILoadingIndicator.EndLoad()
    {
        m_should_be_visible = false;
        StartCoroutine(fade_out());
    }

    void ILoadingIndicator.SetLoadingText(string text)
    {
        m_load_text.Append("\n");
        m_load_text.Append(text);
    }
}
