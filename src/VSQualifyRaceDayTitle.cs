/*
 * On enable, shows the one-based qualifying round number, and hides the label when there is only
 * one round.
 */
using TMPro;
using UnityEngine;

public class VSQualifyRaceDayTitle : MonoBehaviour
{
    TextMeshProUGUI m_title;

    void Awake()
    {
        m_title = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "QualifyNumberText" );
    }

    void OnEnable()
    {
        PhysType.QualifyStatus status;
		PhysDLL.QMGetQualifyStatus(out status);
        if ( status.round_cnt == 1 )
        {
            m_title.gameObject.SetActive(false);
        }
        else
        {
            m_title.gameObject.SetActive(true);
            // current_round is zero-based, so round 0 shows as 1.
            m_title.text = string.Format( "{0}", (status.current_round+1) );
        }
    }
}
