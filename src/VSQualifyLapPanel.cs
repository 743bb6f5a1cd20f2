/*
 * Lap panel for qualifying. OnEnable picks the rows to show: laps to go for lap-limited sessions,
 * and last and best lap for time-limited ones. Update refreshes all three texts every frame from
 * this viewport's focus car stats, including texts in hidden rows.
 */
using TMPro;
using UnityEngine;

public class VSQualifyLapPanel : MonoBehaviour, IVisualRequiringViewport
{
    TextMeshProUGUI m_laps_to_go;
    TextMeshProUGUI m_last_lap;
    TextMeshProUGUI m_best_lap;
    GameObject m_laps_to_go_row;
    GameObject m_last_lap_row;
    GameObject m_best_lap_row;

    int m_viewport_idx;
    void IVisualRequiringViewport.SetViewportIndex( int viewport_idx )
    {
        m_viewport_idx = viewport_idx;
    }

    void Awake()
    {
        m_laps_to_go = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "LapsToGo" );
        // The row is looked up under its own child name, "LapsToGoRow", like the other rows.
        m_laps_to_go_row = VSUtil.FindChildComponent<Transform>( gameObject, "LapsToGoRow" ).gameObject;
        m_last_lap = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "LastLap" );
        m_last_lap_row = VSUtil.FindChildComponent<Transform>( gameObject, "LastLapRow" ).gameObject;
        m_best_lap = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "BestLap" );
        m_best_lap_row = VSUtil.FindChildComponent<Transform>( gameObject, "BestLapRow" ).gameObject;
    }

    void OnEnable()
    {
        bool is_contest_time_limited = DORNEMEXGameMaster.GetGlobal().IsContestTimeLimited();
        // The rows are chosen once per enable.
        m_laps_to_go_row.SetActive( ! is_contest_time_limited );
        m_last_lap_row.SetActive( is_contest_time_limited );
        m_best_lap_row.SetActive( is_contest_time_limited );
    }

    void Update()
    {
        DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
        PhysType.LCarStats cs = gm.GetFocusCarStats(m_viewport_idx);
        m_last_lap.text = VSUtil.FormatLapTime( cs.last_laptime );
        m_best_lap.text = VSUtil.FormatLapTime( cs.fastest_lap );

        // Uses the same helper as the goal panel, so both panels show the same laps-to-go count
        // and text.
        int laps_to_go = VSLapPanelHelper.GetLapsToGo( gm, cs );
        m_laps_to_go.text = VSLapPanelHelper.GetLapsToGoText( laps_to_go );
    }
}
