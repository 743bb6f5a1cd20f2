/*
 * Shows race or qualifying results for every racing car in a scrolling window of m_window_size
 * rows. OnEnable sets the title, starts the timer that gates leaving, creates the list scroller
 * and renders once. Update then rebuilds the results each frame until the record provider reports
 * consolidated results, and after that only scrolling re-renders. update_results gathers per-car
 * data into reused ContestResult objects and passes the visible slice to update_rows.
 */
using TMPro;
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.ResultsDisplay;

public class VSMultiplayerResults : MonoBehaviour, IVisualRequiringViewport
{

	[SerializeField]
	float m_page_time = 2.0f;

    [SerializeField]
    int m_window_size = 10;

    VSResultsPagingHelper.Row[] m_row;
    ContestResult[] m_results;


    GameObject m_root;
    TextMeshProUGUI m_title_text;

    const string UNOFFICIAL_TITLE = "Live Results";
    const string OFFICIAL_TITLE = "Official Results";
    float m_leave_unofficial_result_timer;
    VSResultsPagingHelper.ListScroller m_list_scroller;
    VSListScrollBar m_scrollbar;

    // Sets this panel's idx to view.
    //
    int m_viewport_idx;
    void IVisualRequiringViewport.SetViewportIndex(int idx)
    {
        this.m_viewport_idx = idx;
    }

    void update_results()
    {
        // Any mode other than race counts as qualifying, which shows best lap times.
        bool is_qualify = PhysDLL.GetRaceMode() != PhysType.RaceMode.RM_RACE;

        CRecordProvider rec_p = DORNEMEXProviderManager.GetGlobal().GetRecordProvider();

        PhysType.LPlaceList pl;
        PhysDLL.LMPhysicsGetPlaceList(out pl);

        var sh = GSProxy.gameState.GetStageResultHandler();

        for (int i = 0; i < m_results.Length; i++)
        {
            // Reading the place list in order puts the car currently in place i + 1 in slot i.
            int car = pl.car_by_place[i];
            int place = i + 1;
            int laps_down = 0;
            float time = -1.0f;
            if (rec_p.ActuallyHasConsolidated())
            {
                // After consolidation the provider's zero-based place replaces the running order,
                // so 0 is shown as 1.
                place = rec_p.GetPlaceByCar(car) + 1;
            }
            if (is_qualify)
            {
                laps_down = 0;
                time = rec_p.GetBestLapTimeByCar(car);
                // Best lap values above this threshold are stored as -1, meaning no time.
                if (time > 1.7014117e+38f)
                {
                    time = -1.0f;
                }
            }
            else
            {
                // In a race, time and laps down stay -1 and 0 until the car has finished or the
                // results are consolidated.
                if (rec_p.ActuallyHasConsolidated() || rec_p.IsCarFinished(car))
                {
                    time = rec_p.GetRaceTimeByCar(car);
                    laps_down = rec_p.GetLapsDownByCar(car);
                }
            }
            var cr = m_results[i];
            cr.car = car;
            cr.place = place;
            cr.time = time;
            cr.lapsDown = laps_down;

            if (sh != null)
            {
                // Without a stage result handler, wonAStage keeps whatever the reused object held
                // before.
                cr.wonAStage = sh.DidCarWinAnyStages(car);
            }
        }

        update_rows(VSResultsPagingHelper.GetResultWindowByTopIdx<ContestResult>(m_results, m_window_size, m_list_scroller.GetTopIdx()));
        // The top index and the window end, each divided by the result count, give the bar's ends:
        // with 40 cars, top 10 and window 10 this is 0.25 to 0.5.
        m_scrollbar.setSliderPos((1.0f * m_list_scroller.GetTopIdx()) / m_results.Length, (1.0f * (m_list_scroller.GetTopIdx() + m_window_size)) / (m_results.Length));
        
    }

    void update_rows(ContestResult[] r)
    {
        CarList cl = CarList.GetGlobal();
        var playerCar = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);
        for (int i = 0; i < m_row.Length; i++)
        {
            if (i < r.Length)
            {
                ContestResult cr = r[i];
                bool is_focus_car = cr.car == playerCar;
                m_row[i].Update(cr, cl[cr.car], is_focus_car, "DISC", "RACING");
            }
            else
            {
                // Rows beyond the end of the window slice are blanked.
                m_row[i].UpdateNull();
            }
        }
    }

    public bool MayLeaveUnofficialResults()
    {
        // This becomes true once m_page_time seconds (2 by default) have passed since enabling;
        // Update keeps counting the timer down.
        return m_leave_unofficial_result_timer <= 0;
    }
		
    void Awake()
    {
        // Make 10 rows far the results
        //
        m_row = VSResultsPagingHelper.GetRows(gameObject, m_window_size);

        m_root = VSUtil.FindChildComponent<Transform>(gameObject, "Root").gameObject;
        m_title_text = VSUtil.FindChildComponent<TextMeshProUGUI>(m_root, "RaceResultsTitle");
        // The array is sized to the racing car count at Awake and is reused for every refresh.
        m_results = new ContestResult[CarList.GetGlobal().GetRacingCarCount()];

        for (int i = 0; i < m_results.Length; i++)
        {
            m_results[i] = new ContestResult();
        }
    }

    void OnEnable()
    {
        m_root.SetActive(true);
        // The title is chosen once per enable, so it stays "Live Results" if consolidation arrives
        // while the panel is shown.
        m_title_text.text = DORNEMEXProviderManager.GetGlobal().GetRecordProvider().ActuallyHasConsolidated() ? OFFICIAL_TITLE : UNOFFICIAL_TITLE;
        m_leave_unofficial_result_timer = m_page_time;

        // The scroller is rebuilt on each enable around the leadmost player car, and it must exist
        // before update_results reads its top index.
        m_list_scroller = new VSResultsPagingHelper.ListScroller(m_results, m_window_size, VSUtil.GetLeadmostPlayerCar(m_results));
        m_scrollbar = VSUtil.FindChildComponent<VSListScrollBar>(gameObject, "ScrollBar");
        update_results();
    }

    void Update()
    {
        m_leave_unofficial_result_timer -= Time.deltaTime;

        if (!DORNEMEXProviderManager.GetGlobal().GetRecordProvider().ActuallyHasConsolidated())
        {
            update_results();
        }
       
    }
    public void ButtonPress(Overlay.OverlayMessage b)
    {
        switch (b.msg)
        {
            case Overlay.Message.Up:
            case Overlay.Message.AnalogUp:
                m_list_scroller.ScrollUp();
                // Re-rendering here makes scrolling take effect even after the per-frame refreshes
                // have stopped.
                update_results();
                break;

            case Overlay.Message.Down:
            case Overlay.Message.AnalogDown:
                m_list_scroller.ScrollDown();
                update_results();
                break;
        }
    }
}
