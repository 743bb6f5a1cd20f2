/*
 * Shows a countdown of the race's hard time limit once 120 or less remains. The countdown is
 * hidden when time runs out, or when qualifying in split screen. Update re-evaluates visibility
 * and text every frame.
 */
using TMPro;
using UnityEngine;

public class VSMultiplayerRaceTimeLimit : MonoBehaviour
{
    GameObject m_root;
    TextMeshProUGUI m_time_limit_text;

    void update_active(float time_remaining)
    {
        bool should_be_active = !someone_else_is_handling_time_remaining() && time_remaining > 0.0f;
        // SetActive is only called when the wanted state differs from the current one.
        if (should_be_active != m_root.activeSelf)
        {
            m_root.SetActive(should_be_active);
        }
    }

    void Awake()
    {
        m_root = VSUtil.FindChildComponent<Transform>(gameObject, "Root").gameObject;
        m_time_limit_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "TimeRemainingText");

    }

    void OnEnable()
    {
        update_active(GetTimeRemaining());	
    }
		
	// Update is called once per frame
    void Update()
    {
        var t = GetTimeRemaining();
        update_active(t);
        if (t > 0.0f)
        {
            m_time_limit_text.text = VSUtil.FormatTimeLimit(t);
        }
        else
        {
            m_time_limit_text.text = "";
        }
    }

    static bool someone_else_is_handling_time_remaining()
    {
        bool is_split_screen = Overlay.OverlayHelper.IsSplitscreen();
        // Only qualifying in split screen returns true, which keeps the panel hidden.
        return (PhysDLL.GetRaceMode() == PhysType.RaceMode.RM_QUALIFY) && is_split_screen;
    }

    public static float GetTimeRemaining()
    {
        DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
        float hard_time_remaining = gm.GetHardTimeRemaining();
        // Anything above 120 returns -1, so the panel treats it like no time left: with 300
        // remaining it stays hidden, and with 90 it shows 90.
        if (hard_time_remaining <= 120.0f)
        {
            return hard_time_remaining;
        }
        return -1.0f;
    }
}
