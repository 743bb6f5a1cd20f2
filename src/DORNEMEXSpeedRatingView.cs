/*
 * Holds the references for the speed rating panel and provides one setter per visual, with no
 * state of its own; DORNEMEXSpeedRatingPresenter decides what to show and calls these setters.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DORNEMEXSpeedRatingView : MonoBehaviour
{
    [SerializeField]
    private GameObject m_root;
    [SerializeField]
    private GameObject m_asterisk;
    [SerializeField]
    private TextMeshProUGUI m_new_record_text;
    [SerializeField]
    private TextMeshProUGUI m_speed_rating_text;
    [SerializeField]
    private TextMeshProUGUI m_speed_rating_title_text;
    [SerializeField]
    private GameObject m_NASCAR_bars;
    [SerializeField]
    private RectTransform m_speed_rating_group;

    /// <summary>
    /// Animator parameter names; the presenter fires PulseRating after the count-up finishes.
    /// </summary>
    public const string ANIM_TRIG_PULSE_RATING = "PulseRating";
    public const string ANIM_TRIG_EXIT_RACE_RESULTS = "ExitRaceResults";
    public const string ANIM_BOOL_IS_READY_FOR_EXIT = "IsReadyForExit";

    private const float TWO_DIGIT_WIDTH = 350.0f;
    private const float THREE_DIGIT_WIDTH = 400.0f;

    public void SetSpeedRatingWidth(string speed_rating)
    {
        // Width depends only on the string's length: "100" gives 400, and "99" or "7" gives 350.
        // The height is kept as it is.
        if(speed_rating.Length >= 3)
        {
            m_speed_rating_group.sizeDelta = new Vector2(THREE_DIGIT_WIDTH, m_speed_rating_group.sizeDelta.y);
            return;
        }

        m_speed_rating_group.sizeDelta = new Vector2(TWO_DIGIT_WIDTH, m_speed_rating_group.sizeDelta.y);
    }

    public void SetNewRecordEnabled(bool is_enabled)
    {
        // Toggles only the text component, so its GameObject stays active.
        m_new_record_text.enabled = is_enabled;
    }

    public void SetOfficialNASCARRace(bool is_official)
    {
        // The presenter passes the current league's isOfficialLeague value here.
        m_NASCAR_bars.SetActive(is_official);
    }

    public void SetSpeedRatingText(string speed_rating)
    {
        m_speed_rating_text.text = speed_rating;
    }

    public void SetSpeedRatingTextEnabled(bool is_enabled)
    {
        m_speed_rating_text.enabled = is_enabled;
    }

    public void SetTitleTextColor(Color title_text_color)
    {
        m_speed_rating_title_text.color = title_text_color;
    }

    public void SetSpeedRatingTitleText(string title)
    {
        m_speed_rating_title_text.text = title;
    }

    public void SetAsteriskActive(bool is_active)
    {
        m_asterisk.SetActive(is_active);
    }

    public GameObject GetRoot()
    {
        return m_root;
    }
}
