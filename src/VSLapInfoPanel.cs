/*
 * Shows four lap-timing values for one viewport's focus car: the gap to the leader, the last lap,
 * the best lap and the player's stored track record. Awake binds the rows and finds the leader
 * row. OnEnable sets that row's visibility from the race mode and reads the record once per
 * enable. Update then rewrites every text each frame from the game master's car stats. The
 * viewport index from SetViewportIndex picks both the player whose record is read and the car
 * whose stats are shown, and it is 0 until set.
 */
using TMPro;
using UnityEngine;
using DORNEMEX;
using DORNEMEX.GameState;

public class VSLapInfoPanel : MonoBehaviour, IVisualRequiringViewport
{
    private class Row
    {
        public TextMeshProUGUI val;
    }

    /// <summary>
    /// Each value is also an index into m_row and picks child "ValText" plus its value plus one, so
    /// Leader binds "ValText1" and Record binds "ValText4".
    /// </summary>
    private enum RowID
    {
        Leader,
        Last,
        Best,
        Record
    };

    Row[] m_row;
    DORNEMEXGameMaster m_gm;

    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx) 
    {
        this.m_viewport_idx = viewport_idx;
    }

    void set_text(RowID r, string s)
    {
        m_row[(int)r].val.text = s;
    }

    Row[] make_rows()
    {
        // The size comes from the enum's ends, 3 - 0 + 1 = 4 rows, and the loop below runs over
        // the same range.
        Row[] r = new Row[(int)RowID.Record - (int)RowID.Leader + 1];
        for (int i = (int)RowID.Leader; i <= (int)RowID.Record; i++)
        {
            r[i] = new Row();
            r[i].val = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "ValText" + (i + 1));
        }

        return r;
    }

    string m_empty_string;

    void Awake()
    {
        m_row = make_rows();
        m_gm = DORNEMEXGameMaster.GetGlobal();
        m_empty_string = "---";
        m_leader_ahead_behind_row = VSUtil.FindChildComponent<Transform>(gameObject, "LeaderAheadBehindRow").gameObject;
    }

    GameObject m_leader_ahead_behind_row;
    DORNEMEX.GameState.TrackRecord m_record;
    int m_viewport_idx;

    void OnEnable()
    {		
        int playerId = Overlay.OverlayHelper.GetDefaultPlayerForViewport(m_viewport_idx);
        // The gap-to-leader row is only shown in race mode.
        m_leader_ahead_behind_row.SetActive(PhysDLL.GetRaceMode() == PhysType.RaceMode.RM_RACE);
        var currentLeague = LeagueManager.GetCurrentLeagueId();
        // The record is fetched once per enable for the current league, event track and player, so
        // changes to it show only after the panel is enabled again.
        m_record = GSProxy.playerState.GetTrackRecord(currentLeague, DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.id, playerId);
    }

    void Update()
    {
        PhysType.LCarStats cs = m_gm.GetFocusCarStats(m_viewport_idx);
        // The car in first place has no gap to itself, so it shows "---" instead.
        set_text(RowID.Leader, cs.place == 1 ? m_empty_string : VSUtil.FormatAheadBehindTime(true, cs.time_from_leader));
        set_text(RowID.Last, VSUtil.FormatLapTime(cs.last_laptime));
        set_text(RowID.Best, VSUtil.FormatLapTime(cs.fastest_lap));

        float best_time_on_record = (float)m_record.fastest_lap;
        set_text(RowID.Record, VSUtil.FormatLapTime(best_time_on_record));

    }


    void SlideOutComplete()
    {

    }
}
