/*
 * Shows the session clock for time-limited contests. OnEnable hides the root when there is no
 * limit and sets the title from the race mode. Update writes the formatted remaining time every
 * frame.
 */
using TMPro;
using UnityEngine;

public class VSSessionTimer : MonoBehaviour
{
    DORNEMEXGameMaster m_gm;
    TextMeshProUGUI m_time_remaining;
    TextMeshProUGUI m_title;
    GameObject m_root;

    void Awake()
    {
        m_gm = DORNEMEXGameMaster.GetGlobal();
        m_time_remaining = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "TimeRemainingText");
        m_title = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "TitleText");
        m_root = VSUtil.FindChildComponent<Transform>(gameObject, "Root").gameObject;
    }

    void update_title_text()
    {
        PhysType.RaceMode race_mode = PhysDLL.GetRaceMode();
        if (race_mode == PhysType.RaceMode.RM_PRACTICE)
        {
            m_title.text = "Practice Time";
        }
        else if (race_mode == PhysType.RaceMode.RM_QUALIFY)
        {
            PhysType.QualifyStatus status;
            PhysDLL.QMGetQualifyStatus(out status);

            // Rounds count from zero, so round 0 reads as "Session 1 Time".
            int session_no = status.current_round + 1;
            m_title.text = string.Format("Session {0} Time", session_no);
        }
        else
        {
            // Only practice and qualifying have a title; any other mode hits the assert.
            DORNEMEXDebug.Assert(false);
        }
    }

    void OnEnable()
    {
        bool is_contest_time_limited = m_gm.IsContestTimeLimited();
        m_root.SetActive(is_contest_time_limited);

        if (is_contest_time_limited)
        {
            update_title_text();
        }
    }
    
    void Update()
    {
        // Runs even while the root is hidden.
        m_time_remaining.text = VSUtil.FormatTimeLimit(m_gm.GetTimeRemaining());
    }
}
