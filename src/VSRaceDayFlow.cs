/*
 * Fills the race-day summary overlay for one viewport from the session mode passed to
 * SetRacedayMode. Practice shows the focus car's best lap against the goal time. Qualify shows the
 * pole time under a quick-qualify policy. Race shows the start position, career goal position and
 * qualify time. Each call finds its children by name, resets panels and popups to a default
 * visibility and then turns on only what the mode needs, so it can be called again. The flag set
 * by StorePracticeTimes and cleared by ClearPracticeTimes decides whether practice lap panels are
 * hidden in qualify and race.
 */
using DORNEMEX.Types;
using DORNEMEX.GameState;
using DORNEMEX;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.Utility;

using Overlay;
public class VSRaceDayFlow : MonoBehaviour, IVisualRequiringViewport
{
    /// <summary>
    /// Mode last passed to SetRacedayMode; it starts as practice until the first call.
    /// </summary>
    private PhysType.RaceMode m_rm = PhysType.RaceMode.RM_PRACTICE;
    /// <summary>
    /// Selects which focus car's stats are read; it stays 0 until SetViewportIndex is called.
    /// </summary>
    private int m_viewport_idx = 0;
    /// <summary>
    /// When false, SetRacedayMode hides both practice lap panels in qualify and race mode and shows
    /// the PracticeSkipped marker; practice mode ignores this flag.
    /// </summary>
    private bool m_show_best_lap = false;
    [SerializeField] private GameObject m_practice_popup;
    [SerializeField] private GameObject m_practice_missed_target_popup;
    [SerializeField] private GameObject m_Y_button_prompt;
    [SerializeField] private GameObject m_practice_A_button;
    [SerializeField] private GameObject m_practice_popout_bar;
    [SerializeField] private TextMeshProUGUI m_Y_button_text;
    [SerializeField] private GameObject m_track_title;
    [SerializeField] private GameObject m_showcase_title;



    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        m_viewport_idx = viewport_idx;
    }
    private void OnEnable()
    {
    }

    /// <summary>
    /// Scans every racing car's qualify result and keeps the smallest lap time among the valid
    /// ones. It starts from 1000000 so that any valid time replaces it. If no result is valid, that
    /// starting value is returned unchanged and is formatted as the pole time.
    /// </summary>
    private float get_best_qualify_time()
    {
        float best_qualify_time = 1000000.0f;
        int iCarCount = CarList.GetGlobal().GetRacingCarCount();

        for (int i = 0; i < iCarCount; i++)
        {
            PhysType.DetailedQualifyResult qual_result;
            PhysDLL.QMGetQualifyResult(out qual_result, i);
            if (qual_result.is_valid)
                best_qualify_time = DORNEMEXMath.Min(best_qualify_time, qual_result.lap_time);
        }

        return best_qualify_time;
    }

    /// <summary>
    /// Reads the game master's per-play flag, so the result reflects only the current play and not
    /// the stored track record.
    /// </summary>
    public bool IsPracticeGoalAchieved()
    {
        bool practiceGoalBeatenThisPlay = DORNEMEXGameMaster.GetGlobal().HasBeatenPracticeGoal();
        return practiceGoalBeatenThisPlay;
    }

    public void SetRacedayMode(PhysType.RaceMode rm)
    {
        m_rm = rm;
        m_Y_button_text.text = "Next Session";

        GameObject bestLapPanelGO = VSUtil.FindChildComponent<Transform>(gameObject, "PracticeGoalLapPanel").gameObject;
        GameObject practiceLapPanelGO = VSUtil.FindChildComponent<Transform>(gameObject, "PracticeBestLapPanel").gameObject;
        TextMeshProUGUI practiceGoalLapText = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "PracticeGoalLapText");
        TextMeshProUGUI practiceBestLapText = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "PracticeBestLapText");

        GameObject practiceSkipped = VSUtil.FindChildComponent<Transform>(gameObject, "PracticeSkipped").gameObject;
        GameObject practiceCareerBonus = VSUtil.FindChildComponent<Transform>(gameObject, "PracticeCareerBonus").gameObject;
        ICareerStatus cs = DORNEMEXGameMaster.GetGlobal().GetCareerStatus();
        bool isCareer = cs.HasCareerProgress();
        
        bool practiceGoalBeatenThisPlay = IsPracticeGoalAchieved();

        // The career bonus marker needs both a career in progress and the practice goal beaten
        // this play; outside a career it stays hidden even when the goal is beaten.
        bool showCareerBonus = isCareer && practiceGoalBeatenThisPlay;
        practiceCareerBonus.SetActive(showCareerBonus);

        practiceSkipped.SetActive(false);

        // The qualify time panel is hidden by default. Only qualify under PRACTICE_QUICK_QUALIFY
        // or QUICK_QUALIFY, or race mode, switches it on; other qualify policies leave it hidden.
        bool showQualifyTime = false;
        GameObject qualifyTimePanelGO = VSUtil.FindChildComponent<Transform>(gameObject, "QualifyGoalTimePanel").gameObject;
        TextMeshProUGUI qualifyTimeLabelText = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "QualifyGoalTimeLabel");
        TextMeshProUGUI qualifyTimeText = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "QualifyGoalTimeText");
        GameObject qualifySkipped = VSUtil.FindChildComponent<Transform>(gameObject, "QualifySkipped").gameObject;
        OverlayHelper.SafeGameObjectSetActive(qualifySkipped, false);

        DORNEMEX.GameState.Settings.PQRSetting pqrMode = DORNEMEX.GameState.GSProxy.gameState.GetGameStatePolicy().pqrSetting;
        if (m_rm == PhysType.RaceMode.RM_QUALIFY)
        {
            if (pqrMode == DORNEMEX.GameState.Settings.PQRSetting.PRACTICE_QUICK_QUALIFY || 
                pqrMode == DORNEMEX.GameState.Settings.PQRSetting.QUICK_QUALIFY)
            {
                showQualifyTime = true;
                OverlayHelper.SafeTMProSetText(qualifyTimeLabelText, "Pole Pos");
                OverlayHelper.SafeTMProSetText(qualifyTimeText, VSUtil.FormatLapTime(get_best_qualify_time()));
            }
        }
        else if (m_rm == PhysType.RaceMode.RM_RACE)
        {
            // Race mode sets the label here, but the race branch further down either sets the
            // label again or hides the panel, depending on the focus car's qualify lap time.
            showQualifyTime = true;
            OverlayHelper.SafeTMProSetText(qualifyTimeLabelText, "Pos");
        }

        if (showQualifyTime)
        {
            OverlayHelper.SafeGameObjectSetActive(qualifyTimePanelGO, true);
        }
        else
        {
            OverlayHelper.SafeGameObjectSetActive(qualifyTimePanelGO, false);
        }

        // The career goal and start-position panels begin hidden; only the race branch below can
        // show them.
        GameObject careerGoalPanel = VSUtil.FindChildComponent<Transform>(gameObject, "CareerGoalPanel").gameObject;
        TextMeshProUGUI careerGoalPos = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "CareerGoalPosText");
        OverlayHelper.SafeGameObjectSetActive(careerGoalPanel, false);

        GameObject mainStartingPosition = VSUtil.FindChildComponent<Transform>(gameObject, "MainStartingPosition").gameObject;
        TextMeshProUGUI mainStartPositionText = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "MainStartPositionText");
        OverlayHelper.SafeGameObjectSetActive(mainStartingPosition, false);

        // Default popup layout: the goal-achieved and missed-target popups are off, and the button
        // prompt, A button and popout bar are on. The practice branch reverses these when the goal
        // was beaten.
        OverlayHelper.SafeGameObjectSetActive( m_practice_popup, false );
        OverlayHelper.SafeGameObjectSetActive(m_practice_missed_target_popup, false);
        OverlayHelper.SafeGameObjectSetActive( m_Y_button_prompt, true );
        OverlayHelper.SafeGameObjectSetActive( m_practice_A_button, true );
        OverlayHelper.SafeGameObjectSetActive( m_practice_popout_bar, true );

        if (m_rm == PhysType.RaceMode.RM_PRACTICE)
        {
            PhysType.LCarStats car_stats = DORNEMEXGameMaster.GetGlobal().GetFocusCarStats(m_viewport_idx);

            float goalLapTime = DORNEMEXGameMaster.GetGlobal().GetPracticeQualifyGoalTime();
            float bestPracticeTime = car_stats.fastest_lap;
            
            // With the goal beaten, the goal popup replaces the prompt, A button and popout bar,
            // and the button text changes to offer more practice.
            if (practiceGoalBeatenThisPlay)
            {
                OverlayHelper.SafeGameObjectSetActive(m_practice_popup, true);
                OverlayHelper.SafeGameObjectSetActive(m_Y_button_prompt, false);
                OverlayHelper.SafeGameObjectSetActive(m_practice_A_button, false);
                OverlayHelper.SafeGameObjectSetActive(m_practice_popout_bar, false);
                OverlayHelper.SafeTMProSetText(m_Y_button_text, "Continue Practice");
            }
            else
            {
                OverlayHelper.SafeTMProSetText(m_Y_button_text, "Next Session");
            }

            // A fastest lap of zero or less means no lap was set, so 0 is shown; for example, -1
            // becomes 0.
            float bestLapTime = bestPracticeTime > 0.0f ? bestPracticeTime : 0.0f;
            // best lap
            OverlayHelper.SafeTMProSetText(practiceBestLapText, VSUtil.FormatLapTime(bestLapTime));

            OverlayHelper.SafeTMProSetText(practiceGoalLapText, VSUtil.FormatLapTime(goalLapTime));
            OverlayHelper.SafeGameObjectSetActive(bestLapPanelGO, true);
            OverlayHelper.SafeGameObjectSetActive(practiceLapPanelGO, true);
        }
        else if (m_rm == PhysType.RaceMode.RM_RACE)
        {
            OverlayHelper.SafeGameObjectSetActive(mainStartingPosition, true);
            // The start position comes from the focus car's qualify result, and its place field is
            // formatted as an ordinal.
            int car_idx = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);
            PhysType.DetailedQualifyResult race_results;
            PhysDLL.QMGetQualifyResult(out race_results, car_idx);

            OverlayHelper.SafeTMProSetText(mainStartPositionText, VSUtil.FormatOrdinal(race_results.place));

            if (cs.HasCareerProgress())
            {
                int goalPos = cs.GetGoalPos();
                // A negative goal position means there is no goal, so the panel stays hidden. The
                // stored value is zero-based: a goal of 2 is passed to the formatter as 3.
                if( goalPos >= 0 )
                {
                    OverlayHelper.SafeGameObjectSetActive(careerGoalPanel, true);
                    OverlayHelper.SafeTMProSetText(careerGoalPos, VSUtil.FormatOrdinal(goalPos + 1));
                }
            }

            OverlayHelper.SafeGameObjectSetActive(qualifyTimePanelGO, true);
            // A positive qualify lap time is shown under the TIME label; otherwise the time panel
            // is hidden and the QualifySkipped marker is shown instead.
            if (race_results.lap_time > 0)
            {
                OverlayHelper.SafeTMProSetText(qualifyTimeLabelText, "TIME");
                OverlayHelper.SafeTMProSetText(qualifyTimeText, VSUtil.FormatLapTime(race_results.lap_time));
            }
            else
            {
                OverlayHelper.SafeGameObjectSetActive(qualifyTimePanelGO, false);
                OverlayHelper.SafeGameObjectSetActive(qualifySkipped, true);
            }
        }

        // Runs after the mode branches so it overrides them: in race or qualify without stored
        // practice times, the practice panels go off and PracticeSkipped goes on.
        if( ( m_rm == PhysType.RaceMode.RM_RACE || m_rm == PhysType.RaceMode.RM_QUALIFY ) && m_show_best_lap == false )
        {
            OverlayHelper.SafeGameObjectSetActive(practiceSkipped, true);
            OverlayHelper.SafeGameObjectSetActive(bestLapPanelGO, false);
            OverlayHelper.SafeGameObjectSetActive(practiceLapPanelGO, false);
        }

        // set the showcase
        bool isShowcase = DORNEMEXOptionsHub.GetGlobal().GetIsShowcase();
        // Exactly one of the track title and the showcase title is active, chosen by the options
        // hub's showcase setting.
        OverlayHelper.SafeGameObjectSetActive(m_track_title, !isShowcase);
        OverlayHelper.SafeGameObjectSetActive(m_showcase_title, isShowcase);
    }

    /// <summary>
    /// Clears the flag so that the next SetRacedayMode hides practice times in qualify and race;
    /// the panels change only when SetRacedayMode runs again.
    /// </summary>
    public void ClearPracticeTimes()
    {
        m_show_best_lap = false;
    }

    /// <summary>
    /// Sets the flag so that later SetRacedayMode calls leave the practice lap panels as they are
    /// in qualify and race instead of hiding them.
    /// </summary>
    public void StorePracticeTimes()
    {
        m_show_best_lap = true;
    }

    /// <summary>
    /// Works independently of SetRacedayMode, which always turns the missed-target popup off, so
    /// this must be called after it to show the popup.
    /// </summary>
    public void SetPracticeMissedDlgEnabled(bool enable)
    {
        OverlayHelper.SafeGameObjectSetActive(m_practice_missed_target_popup, enable);
    }
}
