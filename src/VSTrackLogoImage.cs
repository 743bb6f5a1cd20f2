/*
 * At Awake, sets the sibling Image's sprite to the current event's track logo from the options
 * hub.
 */
using DORNEMEX.Types;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class VSTrackLogoImage : MonoBehaviour
{
    void Awake()
    {
        // get graphics component
        Image images = transform.GetComponent<Image>();

        images.sprite =  DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.logoTexture;
    }
}
