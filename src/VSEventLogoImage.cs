/*
 * Sets this object's image to the current event's logo once, when the object wakes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class VSEventLogoImage : MonoBehaviour
{
	void Awake()
	{
		var image = transform.GetComponent<Image>();
		image.sprite = DORNEMEXOptionsHub.GetGlobal().GetEventInfo().eventLogo;
	}
}
