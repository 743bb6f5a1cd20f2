/*
 * Shows at most one icon for the focused race story's effect: rival, friend, fast car or slow car.
 * All four icons are hidden at the start of every refresh. One is shown only when the car hats
 * setting is FULL and a story is in focus; pole position and start-at-back effects show no icon.
 */
using UnityEngine;
using UnityEngine.UI;

using DORNEMEX;
using DORNEMEX.GameState;

public class VSRaceStoryIcon : VSSelectDriver
{
	[SerializeField]
	Image m_rivalIcon;
	[SerializeField]
	Image m_friendIcon;
	[SerializeField]
	Image m_hotIcon;
	[SerializeField]
	Image m_coldIcon;

	/// <summary>
	/// Icon fields left unassigned are skipped instead of throwing.
	/// </summary>
	private static void safe_set_active(Component c, bool b)
	{
		if (c != null)
		{
			c.gameObject.SetActive(b);
		}
	}

	protected override void refresh()
	{
		// Hiding every icon first keeps an icon from a previous focus from staying visible.
		safe_set_active(m_rivalIcon, false);
		safe_set_active(m_friendIcon, false);
		safe_set_active(m_hotIcon, false);
		safe_set_active(m_coldIcon, false);
		if (GSProxy.playerState.GetSettingsData().carHats == Settings.CarHatSetting.FULL)
		{
			var focused_race_story = get_focused_race_story();
			if (focused_race_story != null)
			{
				switch (focused_race_story.GetEffect())
				{
					case RaceStoryEffect.RIVAL:
						safe_set_active(m_rivalIcon, true);
						break;
					case RaceStoryEffect.FRIEND:
						safe_set_active(m_friendIcon, true);
						break;
					case RaceStoryEffect.FAST_CAR:
						safe_set_active(m_hotIcon, true);
						break;
					case RaceStoryEffect.SLOW_CAR:
						safe_set_active(m_coldIcon, true);
						break;
					case RaceStoryEffect.POLE_POSITION:
					case RaceStoryEffect.START_AT_BACK:
						break;
				}
			}
		}
	}
}
