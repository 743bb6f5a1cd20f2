/*
 * On each refresh, sets this object's image to the headshot sprite for the selected driver's
 * persona.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;

[RequireComponent(typeof(Image))]
public class VSDriverPicImage : VSSelectDriver
{
	protected override void refresh()
	{
		var image = transform.GetComponent<Image>();

		var headshot = PersonaAssetWarehouse.GetHeadshot(get_persona_info());
		image.sprite = headshot;
	}
}
