/*
 * Sets the race-day start button's label on each enable. Active heats take priority and name the
 * pending stage. Otherwise, practice reads "Continue Practice" once the viewport's focus car has a
 * fastest lap above zero, and qualify and race get fixed labels. Any other mode keeps "Start
 * Race".
 */
using Overlay;
using DORNEMEX;
using TMPro;
using UnityEngine;


public class VSRaceDayStartButton : MonoBehaviour, IVisualRequiringViewport
{
    [SerializeField] private TextMeshProUGUI m_buttonText;

    /// <summary>
    /// Picks the focus car read in practice mode; it stays 0 until SetViewportIndex is called.
    /// </summary>
    private int m_viewport_idx = 0;
    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        m_viewport_idx = viewport_idx;
    }

    private void init()
    {
        RacedayRaceModeType mode_type = RacedayRaceModeHelper.GetCurrentRacedayMode();

        string button_text = "Start Race";

        if( PhysDLL.HMHeatsAreActive() )
        {
            int stage_idx = PhysDLL.HMGetPendingStageIdx();
            button_text = "Start " + HeatHelper.GetStageName(stage_idx);
        }
        else if( mode_type == RacedayRaceModeType.PRACTICE )
        {
            PhysType.LCarStats car_stats = DORNEMEXGameMaster.GetGlobal().GetFocusCarStats(m_viewport_idx);
            button_text = (car_stats.fastest_lap > 0.0f ) ? "Continue Practice" : "Start Practice";
        }
        else if( mode_type == RacedayRaceModeType.QUALIFY )
        {
            button_text = "Start Qualify";
        }
        else if( mode_type == RacedayRaceModeType.RACE )
        {
            button_text = "Start Race";
        }

        OverlayHelper.SafeTMProSetText( m_buttonText, button_text );
    }

    private void OnEnable()
    {
        init();
    }
    
}
