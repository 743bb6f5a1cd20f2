/*
 * Drives a post-season progress panel: a series logo and title, a fill bar sized against its
 * background, and a percentage label, all reached through serialized references. SetSeries fills
 * in or clears the header. SetPercentComplete sets the bar at once, while AnimatePercentComplete
 * eases it from its current width. The whole panel and the progress group can each be shown or
 * hidden instantly, and the progress group can also fade over a quarter second as a coroutine.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using DORNEMEX.Types;
using UnityEngine.UI;
using DORNEMEX;

public class CareerPostSeasonProgressBar : MonoBehaviour
{
    [SerializeField] CanvasGroup m_canvas_group;
    [SerializeField] CanvasGroup m_progress_group;
    [SerializeField] RectTransform m_progress_fill_bar;
    [SerializeField] RectTransform m_progress_bar_bg;
    [SerializeField] TextMeshProUGUI m_progress_title;
    [SerializeField] TextMeshProUGUI m_progress_text;
    [SerializeField] Image m_series_logo;

    /// <summary>
    /// Lerps alpha over 0.25 seconds of frame time, then snaps to the end value, because the loop's
    /// last step stops short of it.
    /// </summary>
    private IEnumerator fade(bool fade_on, CanvasGroup canvas_group)
    {
        float start = fade_on ? 0 : 1;
        float end = fade_on ? 1 : 0;
        float t = 0;

        while (t < 0.25f)
        {
            canvas_group.alpha = Mathf.Lerp(start, end, t / 0.25f);

            t += Time.deltaTime;
            yield return null;
        }

        canvas_group.alpha = end;
    }
    
    public void SetVisiblity(bool show)
    {
        m_canvas_group.alpha = show ? 1 : 0;
    }

    public void SetSeries(LeagueId league)
    {
        // LeagueId.Invalid hides the logo and blanks the title instead of looking up league info.
        bool has_league = league != LeagueId.Invalid;
        m_series_logo.gameObject.SetActive(has_league);

        if (has_league)
        {
            ILeagueInfo league_info = LeagueManager.Instance.GetLeagueInfo(league);
            m_series_logo.sprite = league_info.logo;
            m_progress_title.text = league_info.fullName;
        }
        else
        {
            m_progress_title.text = "";
        }
    }

    public void SetPercentComplete(float amount_complete)
    {
        // Width is a fraction of the background width: with a 400-unit background, 0.37 gives a
        // 148-unit fill and the label 37%.
        m_progress_fill_bar.sizeDelta = new Vector2(m_progress_bar_bg.rect.width * amount_complete, m_progress_fill_bar.rect.height);
        m_progress_text.text = string.Format("{0}% <alpha=#80><size=22>COMPLETE",Mathf.RoundToInt(amount_complete * 100));
    }

    public void SetProgressBarVisibility(bool visible)
    {
        m_progress_group.alpha = visible ? 1 : 0;
    }

    const float PROGRESS_FILL_PAUSE_DURATION = 0.5f;

    public IEnumerator AnimatePercentComplete(float amount_complete)
    {
        float start = m_progress_fill_bar.rect.width;
        float end = m_progress_bar_bg.rect.width * amount_complete;

        m_progress_text.text = string.Format("{0}% <alpha=#80><size=22>COMPLETE", Mathf.RoundToInt(amount_complete * 100));

        float time_passed = 0;

        while (time_passed < PROGRESS_FILL_PAUSE_DURATION)
        {
            // SmoothStep from 0.5 to 1.0, minus 0.5, runs from 0 to 0.5, so doubling it gives an
            // eased 0 to 1; at 0.25 seconds it is 0.25, doubled to 0.5, and the bar sits halfway
            // between start and end.
            float t = Mathf.SmoothStep(PROGRESS_FILL_PAUSE_DURATION, PROGRESS_FILL_PAUSE_DURATION*2, time_passed/(PROGRESS_FILL_PAUSE_DURATION)) - PROGRESS_FILL_PAUSE_DURATION;

            m_progress_fill_bar.sizeDelta = new Vector2(Mathf.Lerp(start, end, 2f * t), m_progress_fill_bar.rect.height);
            
            time_passed += Time.deltaTime;
            yield return null;
        }

        m_progress_fill_bar.sizeDelta = new Vector2(end, m_progress_fill_bar.rect.height);
    }

    public IEnumerator FadeProgressBar(bool fade_on)
    {
        yield return fade(fade_on, m_progress_group);
    }
}
