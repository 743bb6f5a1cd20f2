/*
 * Each frame writes the yellow-flag auto-skip time remaining, formatted as a time limit, into the
 * timer text.
 */
using TMPro;
using UnityEngine;

public class CautionTimerBoxController : ACautionController
{
    [SerializeField] private TextMeshProUGUI m_timer;

    private void Update()
    {
        m_timer.text = VSUtil.FormatTimeLimit(global::DORNEMEXGameMaster.GetGlobal().GetYellowFlagAutoSkipTimeRemaining());
    }
}
