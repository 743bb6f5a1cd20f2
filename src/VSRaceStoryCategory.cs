/*
 * On refresh, shows the focused race story's category; the text is left unchanged when no story is
 * in focus.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class VSRaceStoryCategory : VSSelectDriver
{
	protected override void refresh()
	{
		var t = GetComponent<TextMeshProUGUI>();
		if (t != null)
		{
			var focused_race_story = get_focused_race_story();
			if (focused_race_story != null)
			{
				t.text = focused_race_story.GetCategory();
			}
		}
	}
}
