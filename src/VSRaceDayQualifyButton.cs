/*
 * Labels the qualify button on enable, adding the one-based round number when qualifying has more
 * than one round; for example, current round 0 of 2 reads "Start Qualify 1".
 */
using TMPro;
using DORNEMEX;
using UnityEngine;

public class VSRaceDayQualifyButton : MonoBehaviour
{
    private void OnEnable()
    {
        PhysType.QualifyStatus qs;
        PhysDLL.QMGetQualifyStatus(out qs);
        TextMeshProUGUI buttonText = 
            VSUtil.FindChildComponent<TextMeshProUGUI>(this.gameObject, "ButtonText");
        if (qs.round_cnt > 1)
        {
            buttonText.text = "Start Qualify " +  (qs.current_round + 1).ToString();
        }
        else
        {
            buttonText.text = "Start Qualify";
        }
    }
}
