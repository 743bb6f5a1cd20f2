/*
 * Creates one row object per standings entry under a given parent, highlights the player's row and
 * shows only a window of m_visible_rows rows starting at m_top_selected_idx. GetStandingsRows
 * builds the rows and places the window. ButtonPress then moves the window one row at a time on up
 * or down input, and update_list_enables reactivates the rows inside it and moves the scrollbar.
 * GetStandingsRows must run before the scrolling methods, which read m_standings_rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class DORNEMEXStandingsHelper : MonoBehaviour
{
    int m_visible_rows = 14;
    public struct StandingsAnimationNode
    {
        public RectTransform Xform;
        public Vector2 StartVector;
        public Vector2 EndVector;
    }
    public delegate void f_UpdateStandingsPosition(RectTransform xform);

    [SerializeField]
    private GameObject m_driver_row_prefab;
    [SerializeField]
    private GameObject m_scroll_list_button;
    private List<DriverStandingsRow> m_standings_rows;
    [SerializeField]
    private VSListScrollBar m_scrollbar;
    private bool m_needs_to_scroll = false;
    private int m_top_selected_idx = 0;
        
    private f_UpdateStandingsPosition m_update_standings_position;

    public bool GetNeedsToScroll()
    {
        return m_needs_to_scroll;
    }

    public void ClearStandings()
    {
        // Destroys every row object and starts an empty list; it reads m_standings_rows, so it
        // needs a prior GetStandingsRows call.
        for (int n = 0; n < m_standings_rows.Count; n++)
        {
            Destroy(m_standings_rows[n].gameObject);
        }
        m_standings_rows = new List<DriverStandingsRow>();
    }

    public void GetStandingsRows(SeasonStandingsHelper.DriverStandingsInfo[] standings, GameObject standings_data_rect, int visible_rows, bool is_chase)
    {
        m_visible_rows = visible_rows;
        if (m_standings_rows != null)
        {
            ClearStandings();
        }
        m_standings_rows = new List<DriverStandingsRow>();
        
        int player_pos = SeasonStandingsHelper.GetPlayerPos();
        m_needs_to_scroll = false;
        
        for (int n = 0; n < standings.Length; n++)
        {
            // Copies the display fields into a fresh info object; personaId and participantId are
            // not copied.
            SeasonStandingsHelper.DriverStandingsInfo info = new SeasonStandingsHelper.DriverStandingsInfo();
            info.number = standings[n].number;
            info.driver = standings[n].driver;
            info.numTexture = standings[n].numTexture;
            info.plusMinusPoints = standings[n].plusMinusPoints;
            info.championshipPoints = standings[n].championshipPoints;
            info.playoffPoints = standings[n].playoffPoints;
            info.position = standings[n].position;
            info.wins = standings[n].wins;
            info.advancing = standings[n].advancing;

            // player_pos is used as a zero-based index into standings.
            bool is_selected = (n == player_pos);
            GameObject row = create_driver_row(info, "DriverRow " + info.position, standings_data_rect, is_chase, is_selected);
            m_standings_rows.Add(row.GetComponent<DriverStandingsRow>());

            // Rows past the first window are hidden and mark the list as scrollable;
            // update_list_enables below sets the final visibility.
            if (n >= m_visible_rows)
            {
                m_standings_rows[n].gameObject.SetActive(false);
                m_needs_to_scroll = true;
            }
        }

        // Chase puts the player on the last visible row: player 12 with 10 rows gives a top of 3.
        // Otherwise the player sits two rows below the top, or in the top rows when placed first
        // or second.
        if (is_chase)
        {
            m_top_selected_idx = DORNEMEXMath.iMax(0, player_pos - (visible_rows - 1));
        }
        else
        {
            m_top_selected_idx = DORNEMEXMath.iMax(player_pos - 2, 0);
        }
        // Keeps the window from running past the end: with 20 rows, 10 visible and a top of 17,
        // the top becomes 10. Lists shorter than the window start at 0.
        if (standings.Length - m_top_selected_idx < visible_rows)
        {
            m_top_selected_idx = DORNEMEXMath.iMax(0, standings.Length - visible_rows);
        }

        update_list_enables();
        m_scroll_list_button.SetActive(m_needs_to_scroll);
    }

    private bool in_promotion_zone(int idx)
    {
        // Outside the chase the cutoff is -1, so no index is in the promotion zone and every row
        // counts as in elimination danger.
        return idx <= SeasonStandingsHelper.GetChaseCutoffIdx();
    }

    private bool in_elimination_danger(int idx)
    {
        return idx > SeasonStandingsHelper.GetChaseCutoffIdx();
    }

    private GameObject create_driver_row(SeasonStandingsHelper.DriverStandingsInfo driver_standings_info, string name, GameObject parent, bool is_chase, bool is_selected = false)
    {
        GameObject row = Instantiate(m_driver_row_prefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        row.SetActive(true);
        row.name = name;
        row.transform.SetParent(parent.transform, false);
        DriverStandingsRow standingsRow_row = row.GetComponent<DriverStandingsRow>();
        // position is one-based, so 1 is subtracted to compare it with the zero-based cutoff
        // index.
        standingsRow_row.UpdateRow(driver_standings_info, in_promotion_zone(driver_standings_info.position-1), in_elimination_danger(driver_standings_info.position-1));
        standingsRow_row.SetSelected(is_selected);

        return row;
    }

    public GameObject CreateDriverRow(SeasonStandingsHelper.DriverStandingsInfo driver_standings_info,
                                      string name, GameObject parent, bool is_chase, bool is_selected = false)
    {
        return create_driver_row(driver_standings_info, name, parent, is_chase, is_selected);
    }

    private void update_list_enables()
    {
        for (int i = 0; i < m_standings_rows.Count; i++)
        {
            // Rows with top <= i < top + visible are active. The scrollbar gets the window's start
            // and end as fractions of the row count, so a top of 3, 10 visible and 40 rows give
            // 0.075 and 0.325.
            m_standings_rows[i].gameObject.SetActive(i >= m_top_selected_idx && i < m_top_selected_idx + m_visible_rows);
        }

        if (m_scrollbar != null)
        {
            m_scrollbar.setSliderPos((float)m_top_selected_idx / m_standings_rows.Count,
                (float)(m_top_selected_idx + m_visible_rows) / m_standings_rows.Count);
        }
    }

    private void scroll_up()
    {
        if (m_top_selected_idx > 0)
        {
            m_top_selected_idx--;
            update_list_enables();
        }
    }

    private void scroll_down()
    {
        // The top stops at row count minus visible rows, which leaves the last row at the bottom
        // of the window.
        if (m_top_selected_idx < m_standings_rows.Count - m_visible_rows)
        {
            m_top_selected_idx++;
            update_list_enables();
        }
    }

    public void TurnOffScrollButton()
    {
        m_scroll_list_button.SetActive(false);
    }

    public void ButtonPress(Overlay.OverlayMessage b)
    {
        // Input is ignored when every row fits; digital and analog directions scroll the same way.
        if (m_needs_to_scroll)
        {
            switch (b.msg)
            {
                case Overlay.Message.Up:
                case Overlay.Message.AnalogUp:
                    scroll_up();
                    break;
                case Overlay.Message.Down:
                case Overlay.Message.AnalogDown:
                    scroll_down();
                    break;
            }
        }
    }
}
