using UnityEngine;
using DORNEMEX;
using DORNEMEX.GameState;
using TMPro;

public class VSInGameGoalPosition : MonoBehaviour
{
    private TextMeshProUGUI m_goal_pos;
    private TextMeshProUGUI m_total;

    /// <summary>
    /// This returns false, so Awake always hides Root and the career lookup below is not reached.
    /// </summary>
    private bool should_ever_display()
    {
        return false;
    }
    void Awake ()
    {
        GameObject     root = VSUtil.FindChildComponent<Transform>(gameObject, "Root").gameObject;

        if (should_ever_display())
        {
            m_goal_pos = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "Position");

            ICareerStatus  status = DORNEMEXGameMaster.GetGlobal().GetCareerStatus();
            root.SetActive(status.HasCareerProgress());

            if (status.HasCareerProgress())
            {
                string pos_format = "d1";
                // More than nine cars pads to two digits; a goal index of 0 then reads "01".
                if (Overlay.OverlayHelper.GetActiveRacingCarCount() > 9)
                    pos_format = "d2";
                int goal_pos = status.GetGoalPos();

                // if the player lost out on the rock or roll they wont have a goal place and will be disqualified from result goal place display.
                if (goal_pos < 0)
                {
                    // Root is hidden, but the text below is still written.
                    root.SetActive(false);
                }

                m_goal_pos.text = (goal_pos +1).ToString(pos_format);
            }
        }
        else
        {
            root.SetActive(false);
        }
    }
}
