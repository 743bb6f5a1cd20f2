using DORNEMEX.Types;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VSTrackLocation : MonoBehaviour
{
    /// <summary>
    /// Read once at Awake from the current event's track.
    /// </summary>
    void Awake()
    {
        // get text compm
        Text text = transform.GetComponent<Text>();

        // set the location of the track.
        text.text = DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.location;
    }
}
