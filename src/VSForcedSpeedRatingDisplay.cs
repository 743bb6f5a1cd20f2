/*
 * Finds the child SpeedRatingDisplay text on Awake and blanks it each time the object is enabled.
 */
using UnityEngine;
using TMPro;

public class VSForcedSpeedRatingDisplay : MonoBehaviour
{
    TextMeshProUGUI m_speed_rating_display;


    void Awake()
    {
        m_speed_rating_display = VSUtil.FindChildComponent<TextMeshProUGUI>( gameObject, "SpeedRatingDisplay" );
    }

    void OnEnable()
    {
        m_speed_rating_display.text = "";
    }

    void Update()
    { }
}
