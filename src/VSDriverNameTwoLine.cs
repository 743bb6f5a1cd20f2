/*
 * On each refresh, shows the selected driver's first and last names on two lines of this object's
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class VSDriverNameTwoLine : VSSelectDriver
{
	protected override void refresh()
	{
		var name = get_persona_info();
		var tx = transform.GetComponent<TextMeshProUGUI>();
		tx.text = name.firstName + "\n" + name.lastName;
	}
}
