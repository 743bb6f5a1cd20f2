/*
 * On each refresh, sets this object's image to the car number sprite for the selected driver's
 * persona.
 */
using DORNEMEX;

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class VSDriverNumberImage : VSSelectDriver
{
	protected override void refresh()
	{
		var image = transform.GetComponent<Image>();

		var number_img = PersonaAssetWarehouse.GetCarNumberImage(get_persona_info());
		image.sprite = number_img;
	}
}
