/*
 * Shows the current stage's goal text while heats are active and clears it otherwise. The
 * container is shown only when that text is non-empty. Both children are found by name in Awake;
 * without the text component nothing is updated.
 */
using UnityEngine;
using TMPro;

public class VSHMStageGoal : MonoBehaviour
{
    TextMeshProUGUI     m_text;
    GameObject          m_full_object;

    void Awake ()
    {
        m_full_object = VSUtil.FindChildComponent<Transform>(gameObject, "RaceGoalTextContainer").gameObject;
        m_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "RaceGoalText");
    }

    void OnEnable ()
    {
        if ( m_text != null ) {
            if ( PhysDLL.HMHeatsAreActive () ) {
                int         stage_idx = PhysDLL.HMGetCurrentStageIdx();
                m_text.text = DORNEMEX.HeatHelper.GetStageGoalText ( stage_idx );
            }
            else {
                m_text.text = "";
            }

            if ( m_full_object != null ) {
                m_full_object.SetActive ( m_text.text != "" );
            }
        }
    }
}
