/*
 * On refresh, shows the focused race story's effect text; the text is left unchanged when no story
 * is in focus.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class VSRaceStoryDescription : VSSelectDriver
{
	protected override void refresh()
	{
		var t = GetComponent<TextMeshProUGUI>();
		if (t != null)
		{
			var fc_rs = get_focused_race_story();
			if (fc_rs != null)
			{
				t.text = fc_rs.GetEffectText();
			}
		}
	}
}
