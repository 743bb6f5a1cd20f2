/*
 * Shows a scrolling window of stage results for one viewport. Awake allocates one reusable
 * ContestResult per racing car. OnEnable sets the title, fills the results in place order, creates
 * a scroller seeded with the leadmost player car and draws the rows. ButtonPress scrolls and
 * redraws; the results themselves are refreshed only on enable.
 */
using TMPro;
using UnityEngine;

using DORNEMEX.ResultsDisplay;
using Overlay;

public class VSStageResults : MonoBehaviour, IVisualRequiringViewport
{
    /// <summary>
    /// Number of rows shown at once; it is also the number of rows taken from the hierarchy.
    /// </summary>
    [SerializeField] int m_window_size = 5;

    VSResultsPagingHelper.Row[] m_row;
    ContestResult[] m_results;

    [SerializeField]
    TextMeshProUGUI m_title_text = null;

    [SerializeField]
    private bool m_is_final = false;
    
    VSResultsPagingHelper.ListScroller m_list_scroller;
    int m_viewport_idx;

    void IVisualRequiringViewport.SetViewportIndex(int idx)
    {
        m_viewport_idx = idx;
    }

    void Awake()
    {
        m_row = VSResultsPagingHelper.GetRows(gameObject, m_window_size);

        // Results are allocated once here and overwritten in update_results.
        m_results = new ContestResult[CarList.GetGlobal().GetRacingCarCount()];
        for (int i = 0; i < m_results.Length; ++i )
            m_results[i] = new ContestResult();
    }

    void update_title()
    {
        var status = new PhysType.StageStatus();
        PhysDLL.StageGetStatus(status);

        string final_str = m_is_final ? "FINAL" : "LIVE";
        // Stage numbers count from zero, so cur_stage 0 reads "STAGE 1"; m_is_final picks FINAL
        // over LIVE.
        m_title_text.text = string.Format("STAGE {0} {1} RESULTS", status.cur_stage + 1, final_str);
    }

    void update_results()
    {
        PhysType.LPlaceList place_list;
        PhysDLL.LMPhysicsGetPlaceList(out place_list);

        var stats = new PhysType.LCarStats();
        
        // Index i is the place minus one, and car_by_place[i] is the car in that place.
        for (int i = 0; i < m_results.Length; ++i)
        {
            int car = place_list.car_by_place[i];
            PhysDLL.LMPhysicsGetCarStats(stats, car);

            var result = m_results[i];
            result.car = car;
            result.place = i + 1;

            if (stats.has_finished_stage)
            {
                result.time = stats.questionable_stage_finish_time;
                // Points are looked up by the zero-based place index.
                result.stagePoints = StagePointsHelper.GetPointsForPlace(i);
                // A negative time_from_leader becomes a positive lap count, for example -2.0 gives
                // 2; otherwise it is 0.
                result.lapsDown = stats.time_from_leader < 0.0f ? -(int)stats.time_from_leader : 0;

                // Only the first-place car, once finished, gets the stage-win flag.
                if (i == 0)
                {
                    result.wonAStage = true;
                }
            }
            else
            {
                // Time, laps down, stage points and the stage-win flag are reset for unfinished cars.
                result.time = 0;
                result.lapsDown = 0;
                result.stagePoints = 0;
                result.wonAStage = false;
            }
        }
    }

    void update_rows(ContestResult[] r)
    {
        CarList carlist = CarList.GetGlobal();
        int us = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);

        for (int i = 0; i < m_row.Length; ++i)
        {
            // Rows beyond the results in the window are blanked.
            if (i < r.Length)
            {
                ContestResult result = r[i];
                // Only the focus car of this viewport is marked as the player's.
                bool isPlayerTeam = result.car == us;
                m_row[i].Update(result, carlist[result.car], isPlayerTeam, "DISC", "RACING");
            }
            else
            {
                m_row[i].UpdateNull();
            }
        }
    }

    void update_rows()
    {
        // Draws the window of m_window_size results that starts at the scroller's top index.
        update_rows(VSResultsPagingHelper.GetResultWindowByTopIdx(m_results, m_window_size, m_list_scroller.GetTopIdx()));
    }

    void OnEnable()
    {
        update_title();
        update_results();

        m_list_scroller = new VSResultsPagingHelper.ListScroller(m_results, m_window_size, VSUtil.GetLeadmostPlayerCar(m_results));
        update_rows();
    }

    public void ButtonPress(OverlayMessage b)
    {
        // Up and down, digital or analog, scroll the list and redraw; other messages are ignored.
        switch (b.msg)
        {
        case Message.Up:
        case Message.AnalogUp:
            m_list_scroller.ScrollUp();
            update_rows();
            break;
        case Message.Down:
        case Message.AnalogDown:
            m_list_scroller.ScrollDown();
            update_rows();
            break;
        }
    }
}
