
/*
 * Fills a fixed set of caution leaderboard rows with a window of the race order sorted by place.
 * In single view the window is centred on viewport 0's focus car. In split screen the shift starts
 * from the best place held by any focus car, set on enable, and Up and Down input moves it by one
 * row. Each update clamps the shift so that the window stays inside the results before the rows
 * are filled.
 */
using UnityEngine;

public class CautionLeaderboardController : ACautionController {
    [SerializeField] LeaderRowController[] m_leader_rows;
    int m_shift_window;

    static bool is_split_screen() {
        return DORNEMEXGameMaster.GetGlobal().GetPlayerCount() > 1;
    }

    static int get_place_of_leading_focus_car() {
        var gm = DORNEMEXGameMaster.GetGlobal();
        PhysType.YFLeaderboard leaderboard;
        PhysDLL.YFGetLeaderboard(out leaderboard);

        // Starting at cnt means that with no focus car the result is cnt, which the clamp later
        // turns into the last full window.
        int min_place = leaderboard.cnt;
        for (int i = 0; i < leaderboard.cnt; ++i) {
            if (gm.IsFocusCar(leaderboard.e[i].car)) {
                min_place = DORNEMEXMath.iMin(min_place, leaderboard.e[i].place);
            }
        }

        return min_place;
    }

    void Update() {
        update_rows();
    }

    private void OnEnable() {
        if (is_split_screen()) {
            m_shift_window = get_place_of_leading_focus_car();
        } else {
            m_shift_window = 0;
        }

        update_rows();
    }

    public void ButtonPress(Overlay.OverlayMessage b) {
        //allow user to pan the leaderboard in split screen mode
        switch (b.msg) {
        case Overlay.Message.Up:
        case Overlay.Message.AnalogUp:
            m_shift_window -= 1;
            break;
        case Overlay.Message.Down:
        case Overlay.Message.AnalogDown:
            m_shift_window += 1;
            break;
        }
    }

    private int get_start_idx(int focus_idx) {
        // Centres the window on focus_idx and then adds the shift; with 7 rows, focus_idx 3 and
        // shift 0, the start is 3 - 3 = 0.
        return m_shift_window + focus_idx - m_leader_rows.Length / 2;
    }

    private void clamp_shift_window(int focus_idx, int result_cnt) {
        int start_idx = get_start_idx(focus_idx);

        // The end clamp runs before the start clamp, so with fewer results than rows the window
        // begins at 0. Example: 20 results, 7 rows and start 16 go past 13, so the shift drops by
        // 3 and the start becomes 13.
        if (start_idx > result_cnt - m_leader_rows.Length) {
            m_shift_window -= start_idx - (result_cnt - m_leader_rows.Length);
        }

        start_idx = get_start_idx(focus_idx);
        if (start_idx < 0) {
            m_shift_window -= start_idx;
        }
    }


    void update_rows() {
        var gm = DORNEMEXGameMaster.GetGlobal();
        PhysType.YFLeaderboard leaderboard;
        PhysDLL.YFGetLeaderboard(out leaderboard);

        // Trims e to cnt so that the sort and the lookups only see real entries.
        System.Array.Resize(ref leaderboard.e, leaderboard.cnt); 

        System.Array.Sort(leaderboard.e, (a, b) => a.place - b.place);

        int focus_idx = 0;
        if (!is_split_screen()) {
            int focus_car = gm.GetFocusCar(0);
            for (int i = 0; i < leaderboard.e.Length; ++i) {
                if (leaderboard.e[i].car == focus_car) {
                    focus_idx = i;
                    break;
                }
            }
        }

        clamp_shift_window(focus_idx, leaderboard.cnt);
        int start_idx = get_start_idx(focus_idx);
        DORNEMEXDebug.Assert(start_idx >= 0);

        var cars = CarList.GetGlobal();
        for (int i = 0; i < m_leader_rows.Length; ++i) {
            int leaderboard_idx = start_idx + i;

            if (leaderboard_idx < leaderboard.cnt) {
                var elem = leaderboard.e[leaderboard_idx];

                m_leader_rows[i].SetInformation(
                    elem.place,
                    cars[elem.car].driver_name,
                    elem.laps_down,
                    elem.intends_to_pit,
                    elem.action_summary,
                    gm.IsFocusCar(elem.car),
                    cars[elem.car].persona.isVerifiedPlayer);
            } else {
                // Rows past the end of the results, which occur when there are fewer cars than
                // rows, are blanked.
                m_leader_rows[i].ClearInformation();
            }
        }
    }
}
