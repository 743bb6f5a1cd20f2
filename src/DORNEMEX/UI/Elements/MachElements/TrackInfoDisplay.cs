/*
 * Fills a track info panel from plain values: map sprite, location, a day or night label and icon,
 * lap count, purse, banking name and icon, and length as a mile fraction with a bar. A "Tough
 * Track" banner naming the series is shown only when a valid series is given and the track does
 * not match it. League names come from the league manager singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DORNEMEX.Utility;


namespace DORNEMEX.UI.Elements.MachElements
{
public class TrackInfoDisplay : MonoBehaviour
{
    [SerializeField] private Image m_trackmap;
    [SerializeField] private TextMeshProUGUI m_location;
    [SerializeField] private TextMeshProUGUI m_time_of_day;
    [SerializeField] private Image m_time_of_day_icon;
    [SerializeField] private TextMeshProUGUI m_laps;
    [SerializeField] private TextMeshProUGUI m_banking;
    [SerializeField] private Image m_banking_icon;
    [SerializeField] private TextMeshProUGUI m_purse;
    [SerializeField] private TextMeshProUGUI m_purse_label;
    [SerializeField] private GameObject m_series_match_container;
    [SerializeField] private TextMeshProUGUI m_series_match_series_name;
    [SerializeField] private TextMeshProUGUI m_track_length;
    [SerializeField] private FillBar m_track_length_fillbar;
    
    // track_match - means that the track is a 'regular' track (i.e. there are no special features that preclude it from being used in a series
    public void SetData(Sprite trackmap, string location, float track_length, int laps, 
        TrackData.TrackBankingType banking_type, int purse, EventData.TimeOfDay time_of_day, LeagueId series, 
        bool track_match, bool animate = false)
    {
        m_location.text = location;
        m_trackmap.sprite = trackmap;
        var is_day = time_of_day == EventData.TimeOfDay.DAY;
        m_time_of_day.text = is_day ? "Day" : "Night";
        m_time_of_day_icon.sprite = is_day ? MachStyleSupplier.todSunIcon : MachStyleSupplier.todMoonIcon;
        m_laps.text = laps.ToString() + " Laps";

        // A purse of zero or less blanks both the amount and its label instead of showing zero
        // cash.
        if (purse > 0)
        {
            m_purse.text = StringUtil.MakeCashString(purse);
            m_purse_label.text = "Purse";
        }
        else
        {
            m_purse.text = "";
            m_purse_label.text = "";
        }
        
        m_banking.text = TrackDataUtil.GetTrackBankingTypeName(banking_type);
        m_banking_icon.sprite = MachStyleSupplier.GetBankingSprite(banking_type);

        m_track_length.text = StringUtil.MakeFraction(track_length) + " mile";
        // The bar is scaled against one mile, so any length over a mile fills it; for example, 2.5
        // miles shows a full bar while the text still gives the fraction.
        m_track_length_fillbar.SetFillBar(Mathf.Clamp(track_length, 0.0f, 1.0f), 1.0f, animate);
        // With LeagueId.Invalid the league lookup is skipped and the banner is hidden. Otherwise
        // the series name is set even when the banner stays hidden.
        if (series != LeagueId.Invalid)
        {
            // A track_match of true means a regular track, so the banner is hidden.
            m_series_match_container.SetActive(!track_match);

            var league_data =
                Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(series);

            m_series_match_series_name.text = "Tough Track for\n" + league_data.shortName;
        }
        else
        {
            m_series_match_container.SetActive(false);
        }
    }
}
}
