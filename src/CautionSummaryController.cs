/*
 * Fills a fixed set of summary rows with a window of the current yellow-flag leaderboard. The
 * entries are sorted by place and the window is placed around the focus car. The rows are
 * refreshed on enable and every frame.
 */
using DORNEMEX.GameState;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CautionSummaryController : ACautionController
{
    [SerializeField] private SummaryRowController[] m_summary_rows;

    private void OnEnable()
    {
        update_rows();
    }

    private void Update()
    {
        update_rows();
    }

    private void update_rows()
    {
        DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
        CarList car_list = CarList.GetGlobal();

        // Get the leaderboard for the current yellow flag
        PhysType.YFLeaderboard cur_leaderboard;
        PhysDLL.YFGetLeaderboard(out cur_leaderboard);
        // Trims the entry array to the cnt valid entries, so the sort and the loops skip unused
        // slots.
        Array.Resize(ref cur_leaderboard.e, cur_leaderboard.cnt);
        // Sort by place
        Array.Sort(cur_leaderboard.e, (a, b) => { return a.place - b.place; });

        // Find the position of focus car
        int player_pos = 0;
        for (int i = 0; i < cur_leaderboard.e.Length; i++)
        {
            // If no focus car is found, player_pos stays 0 and the window starts at the top.
            if (gm.IsFocusCar(cur_leaderboard.e[i].car))
            {
                player_pos = i;
                break;
            }
        }

        // Find the top most car we should display, bounded by whatever constraints
        int top = player_pos - (m_summary_rows.Length / 2);
        // Centres the focus car, then clamps the window to the list ends. With 5 rows and 20 cars,
        // position 1 gives -1 and then 0, and position 18 gives 16 and then 15. With fewer cars
        // than rows, top ends at 0 and the extra rows are cleared.
        top = DORNEMEXMath.iMin(cur_leaderboard.cnt - m_summary_rows.Length, top);
        top = DORNEMEXMath.iMax(0, top);

        // Populate the leaderboard
        for (int i = 0; i < m_summary_rows.Length; i++)
        {
            int idx = i + top;
            if (idx < cur_leaderboard.e.Length)
            {
                PhysType.YFLeaderboardElement leaderboard_elmt = cur_leaderboard.e[idx];
                m_summary_rows[i].SetInformation(leaderboard_elmt.place, car_list[leaderboard_elmt.car].driver_name, leaderboard_elmt.laps_down, leaderboard_elmt.action_summary, leaderboard_elmt.place_change_during_this_yellow,
                    gm.IsFocusCar(leaderboard_elmt.car), car_list[leaderboard_elmt.car].persona.isVerifiedPlayer);
            }
            else
            {
                m_summary_rows[i].ClearInformation();
            }
        }
    }
}
