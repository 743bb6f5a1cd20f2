/*
 * Shows either the focus car's current lap over the total, or the contest time remaining, for one
 * viewport. OnEnable picks the mode once from the game master, unless m_onlyShowsLaps forces lap
 * mode. It then activates the matching group and stores the matching update method in
 * m_update_func, which Update calls every frame. CalculateCurrentLapInfo is static and, when
 * staged racing is on, turns a raw lap number into a lap within the current stage.
 */
using UnityEngine;
using TMPro;
using DORNEMEX.GameState;
using Overlay;

public class VSCurrentLapPanel : MonoBehaviour, IVisualRequiringViewport
{
    [SerializeField]
    bool                m_onlyShowsLaps = false;
    TextMeshProUGUI     m_cur_lap;
    TextMeshProUGUI     m_total_laps;
    TextMeshProUGUI     m_time_remaining;
    GameObject          m_lap_group;
    GameObject          m_time_group;

    DORNEMEXGameMaster       m_gm;
    System.Action       m_update_func;
    int                 m_viewport_idx;
    void IVisualRequiringViewport.SetViewportIndex( int viewport_idx ) { m_viewport_idx = viewport_idx; }

    void Awake()
    {
        m_cur_lap = VSUtil.FindChildComponent< TextMeshProUGUI >( gameObject, "Lap" );
        m_total_laps = VSUtil.FindChildComponent< TextMeshProUGUI >( gameObject, "LapTotal" );
        m_time_remaining = VSUtil.FindChildComponent< TextMeshProUGUI >( gameObject, "TimeRemaining" );
        m_lap_group = VSUtil.FindChildComponent<Transform>( gameObject, "LapGroup" ).gameObject;
        m_time_group = VSUtil.FindChildComponent<Transform>( gameObject, "TimeGroup" ).gameObject;
    }

    void OnEnable()
    {
        m_gm = DORNEMEXGameMaster.GetGlobal();
        bool is_time_limited = m_gm.IsContestTimeLimited();
        if ( m_onlyShowsLaps == true )
            is_time_limited = false;
        m_lap_group.SetActive( !is_time_limited );
        m_time_group.SetActive( is_time_limited );

        if( is_time_limited )
            m_update_func = update_time_limit;
        else
            m_update_func = update_current_lap;

        // Runs once right away so the text is correct on the first visible frame, before any
        // Update.
        m_update_func();
    }

    public struct CurrentLapInfo{ public int cur_lap; public int num_laps; };
    /// <summary>
    /// Without stages, or on the last stage, the count is the race total and the lap is capped at
    /// it: 12 laps and raw lap 13 give 12. Otherwise laps are relative to the stage: start lap 10,
    /// end lap 21 and raw lap 15 give num_laps 10 and cur_lap 5, bounded to 0..10.
    /// </summary>
    public static CurrentLapInfo CalculateCurrentLapInfo( DORNEMEXGameMaster gm, int cur_lap)
    {
        CurrentLapInfo li = new CurrentLapInfo();
        PhysType.StageStatus stage_status = gm.GetStageStatus();

        if (!stage_status.cfg.IsEnabled() || stage_status.cur_stage == (stage_status.cfg.stage_cnt-1))
        {
            li.num_laps = gm.GetNumLaps();
            li.cur_lap = DORNEMEXMath.iMin(cur_lap, li.num_laps);
        }
        else
        {
            li.num_laps = (stage_status.cur_stage_end_lap - stage_status.cur_stage_start_lap) - 1;
            li.cur_lap = DORNEMEXMath.iBound(
                cur_lap - stage_status.cur_stage_start_lap,
                0, li.num_laps);
        }
        return li;
    }

    void update_current_lap()
    {
        CurrentLapInfo li = CalculateCurrentLapInfo(m_gm, m_gm.GetFocusCarStats(m_viewport_idx).cur_lap);
        
        // Re-read every frame. When m_onlyShowsLaps forces lap mode in a time-limited contest, the
        // width stays at two digits and the total is hidden.
        bool is_time_limited = m_gm.IsContestTimeLimited();
        // Digit width follows the total: 7 laps gives "D1" and "3 / 7", and 25 laps gives "D2" and
        // "03 / 25". At 1000 laps or more the default of two digits is kept.
        int X = 2;
        if (!is_time_limited)
        {
            if (li.num_laps < 10) X = 1;
            else if (li.num_laps < 100) X = 2;
            else if (li.num_laps < 1000) X = 3;
        }
        var format_string = string.Concat("D", X);
        m_cur_lap.text = li.cur_lap.ToString(format_string);
        m_total_laps.gameObject.SetActive(!is_time_limited);
        m_total_laps.text = "/ " + li.num_laps.ToString(format_string);
    }

    void update_time_limit()
    {
        m_time_remaining.text = VSUtil.FormatTimeLimit(m_gm.GetTimeRemaining());
    }

    void Update()
    {
        m_update_func();
    }


    void NotifySlideOutComplete()
    { }
}
