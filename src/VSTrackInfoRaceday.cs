/*
 * Sets the TrackLogo child image to the current event's track logo once, in Awake.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VSTrackInfoRaceday : MonoBehaviour
{
	void Awake()
	{
        var logo_image = VSUtil.FindChildComponent<Image>(gameObject, "TrackLogo");
        logo_image.sprite = DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.logoTexture;
    }

    void Update()
    {
    }
}
