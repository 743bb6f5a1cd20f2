/*
 * On refresh, when the configured focus matches the current focus, moves this object to the last
 * sibling so it draws above its siblings and plays the selection animation; otherwise nothing
 * happens.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;
using TMPro;

[RequireComponent(typeof(Animator))]
public class VSRaceStoryFader : VSSelectDriver
{
	[SerializeField]
	private VSSelectDriver.FocusType m_highlight_focus;
	protected override void refresh()
	{
		var a = transform.GetComponent<Animator>();
		if (m_highlight_focus == get_focus_enum())
		{
			transform.SetAsLastSibling();
			a.Play("StoryBox_Select");
		}
	}
}
