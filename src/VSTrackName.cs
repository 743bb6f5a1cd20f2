/*
 * At Awake, writes the current event's track name into the sibling TextMeshProUGUI.
 */
using DORNEMEX.Types;
using UnityEngine;
using TMPro;

public class VSTrackName : MonoBehaviour
{
    void Awake()
    {
        // get text compm
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();

        text.text = DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.trackName;
    }
}
