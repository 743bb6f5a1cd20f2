/*
 * Draws a scrollbar thumb (the front bar) inside a track (the back bar), along one axis chosen in
 * the inspector. The thumb eases each frame toward a position and length set by setSliderPos.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
public class MachListScrollBar : MonoBehaviour
{
	private enum Directions
	{
		Vertical, Horizontal
	}

	[SerializeField] private CanvasGroup m_canvas_group;
	[SerializeField] private RectTransform m_front_bar;
	[SerializeField] private RectTransform m_back_bar;
	[SerializeField] private Directions m_direction;

	private Vector2 pos_goal = Vector2.zero;
	private Vector2 size_delta_goal = Vector2.zero;

	/// <summary>
	/// Percents are fractions of the track length from 0 to 1. Example: a vertical 400-unit track
	/// with 0.25 and 0.75 gives goal y = -100 and goal height = 300 - 100 = 200, so the thumb
	/// covers the middle half.
	/// </summary>
	public void setSliderPos(float low_end_percent, float high_end_percent)
	{
		if (m_direction == Directions.Vertical)
		{
			pos_goal = new Vector2(m_front_bar.anchoredPosition.x, -m_back_bar.sizeDelta.y * low_end_percent);
			size_delta_goal = new Vector2(m_front_bar.sizeDelta.x, (m_back_bar.sizeDelta.y * high_end_percent) - (Mathf.Abs(pos_goal.y)));
		}
		else
		{
			pos_goal = new Vector2(m_back_bar.sizeDelta.x * low_end_percent, m_front_bar.anchoredPosition.y);
			size_delta_goal = new Vector2((m_back_bar.sizeDelta.x * high_end_percent) - (Mathf.Abs(pos_goal.x)), m_front_bar.sizeDelta.y);
		}
	}

	public void setVisible(bool visible)
	{
		m_canvas_group.alpha = (visible ? 1 : 0);
	}

	void Update()
	{
		// The goal stays zero until setSliderPos runs, so the bar keeps its layout until then.
		// Each frame moves it 20% of the remaining distance, so the approach slows as it nears the
		// goal.
		if (size_delta_goal != Vector2.zero)
		{
			m_front_bar.anchoredPosition = Vector2.Lerp(m_front_bar.anchoredPosition, pos_goal, 0.2f);
			m_front_bar.sizeDelta = Vector2.Lerp(m_front_bar.sizeDelta, size_delta_goal, 0.2f);
		}
	}
}
}
