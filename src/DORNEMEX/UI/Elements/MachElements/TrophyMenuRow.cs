/*
 * Builds one row of a per-track trophy table. The row shows the track name, a race total, and, for
 * five levels indexed 0 to 4, the practice, qualifying and race trophies, plus a multiplayer
 * trophy, a wins count and a medal count. Per-level results come from the data's GetPDD array, and
 * SetTrophyLevels must be called before SetData because every race and multiplayer trophy sprite
 * comes from it. A first pass finds the highest level reached in each category. A second pass
 * walks the levels from top to bottom and treats any level below the highest one reached as earned
 * too. The selection and interaction hooks do nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DORNEMEX.UI.Screens.Common_TrackSelection;
using DORNEMEX.GameState;
using DORNEMEX.Utility;


namespace DORNEMEX.UI.Elements.MachElements
{
public class TrophyMenuRow : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{
    [SerializeField] private TextMeshProUGUI m_track_name;
    [SerializeField] private TextMeshProUGUI m_races;
    [SerializeField] private Image m_mp_trophy_icon;
    [SerializeField] private GameObject[] m_trophy_practice; // trophy level 0 @ index 0
    [SerializeField] private GameObject[] m_trophy_qualify;
    [SerializeField] private GameObject[] m_trophy_race;
    [SerializeField] private TextMeshProUGUI[] m_finish_pos_text;
    [SerializeField] private Image[] m_trophy_icon;
    [SerializeField] private GameObject[] m_trophy_fillbars;
    [SerializeField] private TextMeshProUGUI m_wins;
    [SerializeField] private TextMeshProUGUI m_medals;
    [SerializeField] private GameObject m_track_locked;
    [SerializeField] private GameObject m_track_unlocked;

    private TrophyLevels m_trophy_levels;

    private IMachMenuButtonDisplayable m_data;


    private string times_number_or_blank(int num)
    {
        if(num <= 0)
            return "";
        return "x" + num;
    }

    private string oridinal_or_blank(int num)
    {
        if(num <= 0)
            return "";
        return StringUtil.MakeOrdinalString(num);
    }

    public void SetTrophyLevels(TrophyLevels trophy_levels)
    {
        m_trophy_levels = trophy_levels;
    }


    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;
        
        // locked holds IsEnabled() and decides whether the name, race count, trophy icons, finish
        // texts, wins and medals are shown; the locked and unlocked overlays follow the data's
        // bool instead.
        bool locked = m_data.IsEnabled();
        bool show_race_data = m_data.GetBool();
        m_track_locked.SetActive(show_race_data);
        m_track_unlocked.SetActive(!show_race_data);
       
        m_track_name.gameObject.SetActive(locked);
        m_races.gameObject.SetActive(locked);
        // Five levels are assumed here and below, so each per-level array needs at least five
        // entries.
        for(int i = 0; i <= 4; ++i)
        {
            m_trophy_icon[i].gameObject.SetActive(locked);
            m_finish_pos_text[i].gameObject.SetActive(locked);
        }
        m_wins.gameObject.SetActive(locked);
        m_medals.gameObject.SetActive(locked);

        if(m_data.IsEnabled())
        {
            
            m_track_name.text = m_data.GetTitle();
            // The race count adds the data's first and third ints; the third also chooses the
            // multiplayer participated trophy below.
            m_races.text = (m_data.GetInt() + m_data.GetInt3()).ToString();

			int total_practice  = 0;
			int total_qualifier = 0;
			int total_finishes  = 0;
			int total_wins      = 0;

			// Each total is one past the highest level with that result. For example, practice
			// beaten only at level 2 gives total_practice 3. A best_finish_place of -1 means that
			// level was never raced.
			for(int i = 0; i <= 4; ++i)
			{
				if(m_data.GetPDD()[i].practice_goal_beaten)
					total_practice = i + 1;

				if(m_data.GetPDD()[i].qualify_goal_beaten)
					total_qualifier = i + 1;

                if(m_data.GetPDD()[i].wins > 0)
                    total_wins = i + 1;

                if(m_data.GetPDD()[i].best_finish_place >= 0)
                    total_finishes = i + 1;
			}

            int total_race = 0;
            int num_trophies_won = 0;
            // Walking down from level 4, a trophy shows if it was earned at that level or if the
            // level lies below the highest earned one. For example, total_practice 3 shows
            // practice trophies at levels 0, 1 and 2.
            for(int i = 4; i >= 0; --i)
            {
                var pdd = m_data.GetPDD()[i];

                bool show_practice_this_medal = (pdd.practice_goal_beaten || i < total_practice);
                bool show_qualifier_this_medal = (pdd.qualify_goal_beaten || i < total_qualifier);

                // Each shown practice, qualify or win trophy adds one medal.
                if(show_practice_this_medal)
                    num_trophies_won += 1;
                if(show_qualifier_this_medal)
                    num_trophies_won += 1;

                m_trophy_practice[i].SetActive(show_practice_this_medal);
                m_trophy_qualify[i].SetActive(show_qualifier_this_medal);
                m_trophy_race[i].SetActive(true);

                if(pdd.wins > 0 || i < total_wins)
                {
                    num_trophies_won += 1;

                    if(pdd.wins > 0)
                    {
                        // The top level with wins gets the max win trophy, and lower levels with
                        // their own wins get the lower win trophy. Levels below the top that have
                        // no wins get the grandfather trophy.
                        if(i == total_wins-1)
                            m_trophy_icon[i].sprite = m_trophy_levels.GetMaxWinTrophy();
                        else
                            m_trophy_icon[i].sprite = m_trophy_levels.GetLowerWinTrophy();

                        
                    }
                    else
                        m_trophy_icon[i].sprite = m_trophy_levels.GetGrandfatherTrophy();

                    m_finish_pos_text[i].text = "";


                    total_race += pdd.wins;
                }
                else
                {
                    // Without a win, a raced level gets the raced trophy. A level below the
                    // highest raced one gets the empty trophy, or has its race trophy hidden when
                    // it already shows a practice or qualify medal.
                    if(pdd.best_finish_place >= 0)
                    {
                        m_trophy_icon[i].sprite = m_trophy_levels.GetRacedTrophy();
                    }
                    else if(i < total_finishes)
                    {
                        if (show_practice_this_medal || show_qualifier_this_medal)
                        {
                            // the sprite for this hide race trophy is missing
                            m_trophy_race[i].SetActive(false);
                        }
                        else
                        {
                            m_trophy_icon[i].sprite = m_trophy_levels.GetEmptyTrophy();
                        }
                    }    
                    else
                    {
                        m_trophy_icon[i].sprite = m_trophy_levels.GetEmptyTrophy();
                    }

                    // best_finish_place is zero-based, so 0 shows as 1st, while -1 becomes 0 and
                    // leaves the text blank.
                    m_finish_pos_text[i].text = oridinal_or_blank(pdd.best_finish_place + 1);
                }
            }

            int mp_wins = m_data.GetInt4();
            // Multiplayer wins add to the medal count. The icon is the max win trophy for any win,
            // the participated trophy when the third int is positive, and empty otherwise.
            num_trophies_won += mp_wins;
            if (mp_wins > 0)
            {
                m_mp_trophy_icon.sprite = m_trophy_levels.GetMaxWinTrophy();
            }
            else if (m_data.GetInt3() > 0)
            {
                m_mp_trophy_icon.sprite = m_trophy_levels.GetMultiplayerParticipatedTrophy();
            }
            else
            {
                m_mp_trophy_icon.sprite = m_trophy_levels.GetEmptyTrophy();
            }

            for(int i = 0; i < m_trophy_fillbars.Length; ++i)
            {
                // Only the fill bar at index total_wins is shown, the slot just above the highest
                // level won; with no wins that is index 0.
                m_trophy_fillbars[i].SetActive(i == total_wins);
            }

            // Wins shown are the data's second int plus the multiplayer wins.
            m_wins.text = (m_data.GetInt2() + mp_wins).ToString();
            m_medals.text = num_trophies_won.ToString();
        }
        
        this.gameObject.SetActive(m_data.IsVisible());
    }
        
    /// <summary>
    /// Selection and interaction are no-ops; OnSelected and OnDeselected are public methods rather
    /// than explicit interface members.
    /// </summary>
    public void OnSelected() {}
    IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted() { yield break; }
    public void OnDeselected() {}

    bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled()
    {
        return m_data.IsEnabled();
    }

    bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable()
    {
        return m_data.IsSelectable();
    }

    bool IMachListable<IMachMenuButtonDisplayable>.IsVisible()
    {
        return m_data.IsVisible();
    }
}
}
