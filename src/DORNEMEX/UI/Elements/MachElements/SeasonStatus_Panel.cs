/*
 * Fills the season status panel with the season and week, league and team logos, standings place,
 * race progress and playoff state. The hot seat and normal race displays are toggled together. The
 * playoff banner and the playoff countdown exclude each other, so whichever setter runs last
 * decides which one is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
public class SeasonStatus_Panel : MonoBehaviour
{
#pragma warning disable 0649 // Never assigned
   [SerializeField]
   TextMeshProUGUI m_season_title_text = null;

   [SerializeField]
   Image m_league_image = null;
   
   [SerializeField]
   Image m_team_logo = null;

   [SerializeField]
   GameObject m_hot_seat_display = null;

   [SerializeField]
   GameObject m_normal_race_display = null;

   [SerializeField]
   GameObject m_playoffs_display = null;

   [SerializeField]
   Image m_playoffs_image = null;

   [SerializeField]
   GameObject m_playoff_countdown_diplay = null;

   [SerializeField]
   TextMeshProUGUI m_playoff_countdown_text = null;

   [SerializeField]
   TextMeshProUGUI m_place_text = null;

   [SerializeField]
   TextMeshProUGUI m_races_completed_text = null;

   [SerializeField]
   FillBar m_fill_bar = null;
#pragma warning restore 0649

   public void SetLeague(Sprite league_logo)
   {
      m_league_image.sprite = league_logo;
   }

   public void SetTeam(Sprite team_logo)
   {
      m_team_logo.sprite = team_logo;
   }

   public void SetSeasonTitle(int season_count, int week_count)
   {
      string season_title;

      // Season counts of zero or below read as the intro season. For example (2, 5) gives "SEASON
      // 2 - WEEK 5" and (0, 1) gives "INTRO SEASON - WEEK 1".
      if (season_count <= 0)
         season_title = "INTRO SEASON";
      else
         season_title = "SEASON " + season_count;

      season_title += " - WEEK " + week_count;

      m_season_title_text.text = season_title;
   }

   public void SetHotSeat(bool is_hotseat)
   {
      m_hot_seat_display.SetActive(is_hotseat);
      m_normal_race_display.SetActive(!is_hotseat);
      m_team_logo.gameObject.SetActive(!is_hotseat);
      // Switching the hot seat either way hides both playoff displays, so SetPlayoff or
      // SetPlayoffCountdown must come after it to show one.
      turn_off_playoff_displays();
   }

   public void SetPlaceDisplay(int place)
   {
      // place is zero-based and a negative value means unranked: -1 shows "--", and 0 reaches
      // MakeOrdinalString as 1.
      m_place_text.text = place < 0? "--" : DORNEMEX.Utility.StringUtil.MakeOrdinalString(place + 1);
   }

   public void SetRaceCount(int current_race, int total_race_count)
   {
      // Rich-text size and color tags make the current count larger than the total and the word
      // RACES.
      m_races_completed_text.text = "<size=32px><color=#FFFFFFFF>" + current_race.ToString() +
                                    "<size=22px><color=#C8C8C8DA> / " + total_race_count.ToString() +
                                    " RACES";
      m_fill_bar.SetFillBar(current_race, total_race_count);
   }

   public void SetPlayoff(Sprite playoff_banner)
   {
      // A null banner keeps the previous sprite but hides the banner display.
      if (playoff_banner != null)
         m_playoffs_image.sprite = playoff_banner;

      m_playoffs_display.SetActive(playoff_banner != null);
      m_playoff_countdown_diplay.SetActive(false);
   }

   public void SetPlayoffCountdown(int count)
   {
      m_playoff_countdown_text.text = "<size=32px><color=#FFFFFFFF>" + count +
                                      "<size=22px><color=#C8C8C8DA> UNTIL PLAYOFFS";
      m_playoff_countdown_diplay.SetActive(true);
      m_playoffs_display.SetActive(false);
   }

   private void turn_off_playoff_displays()
   {
      m_playoff_countdown_diplay.SetActive(false);
      m_playoffs_display.SetActive(false);
   }
}

}
