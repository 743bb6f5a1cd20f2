/*
 * Displays the current pit speed in whole mph each frame.
 */
using UnityEngine;
using TMPro;

public class VSPitSpeedWarning : MonoBehaviour
{
    private TextMeshProUGUI m_speed_text;

    void Awake()
    {
        m_speed_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "PitSpeed");
    }

    // Update is called once per frame
    void Update()
    {
        // The provider's speed is divided by 0.44444445 and rounded, so 20 becomes 45.
        int mile_per_hour = Mathf.RoundToInt(DORNEMEXProviderManager.GetGlobal().GetPitInfoProvider().GetPitSpeed() / 0.44444445f);
        m_speed_text.text = string.Format("{0} mph", mile_per_hour);
    }
}
