/*
 * On each refresh, writes the selected driver's name from the persona info into this object's
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class VSDriverName : VSSelectDriver
{
	protected override void refresh()
	{
		var t = transform.GetComponent<TextMeshProUGUI>();
		var pi = get_persona_info();
		t.text = pi.driverName;
	}
}
