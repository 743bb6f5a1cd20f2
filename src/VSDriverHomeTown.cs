/*
 * On each refresh, writes the selected driver's home town from the persona info into this object's
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class VSDriverHomeTown : VSSelectDriver
{
	protected override void refresh()
	{
		var tx = transform.GetComponent<TextMeshProUGUI>();
		var p = get_persona_info();
		tx.text = p.homeTown;
	}
}
