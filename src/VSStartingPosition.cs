/*
 * Shows the focus car's starting position as an ordinal, read from its qualifying result each time
 * the text is enabled.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class VSStartingPosition : MonoBehaviour, IVisualRequiringViewport
{
    TextMeshProUGUI m_pos;
    int m_viewport_idx;

    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        m_viewport_idx = viewport_idx;
    }

    void Awake()
    {
        m_pos = transform.GetComponent<TextMeshProUGUI>();
    }

    void OnEnable()
    {
        int us = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);
        PhysType.DetailedQualifyResult result;
        PhysDLL.QMGetQualifyResult(out result, us);

        int value = 0;
        // Without a valid qualifying result the car is placed last, so with 40 racing cars it
        // shows the ordinal of 40.
        if (result.is_valid)
        {
            value = result.place;
        }
        else
        {
            value = CarList.GetGlobal().GetRacingCarCount();
        }

        m_pos.text = VSUtil.FormatOrdinal(value);
    }
}
