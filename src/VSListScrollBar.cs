/*
 * Moves and resizes a front bar over a back bar to show which part of a list is visible.
 * setSliderPos sets target values and Update eases toward them each frame.
 */
using UnityEngine;
public class VSListScrollBar : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup m_canvas_group;
    [SerializeField]
    private RectTransform m_front_bar;
    [SerializeField]
    private RectTransform m_back_bar;


    private enum Directions
    {
        Vertical,
        Horizontal
    }
    [SerializeField]
    private Directions m_direction;

    private Vector2 pos_goal = Vector2.zero;
    private Vector2 size_delta_goal = Vector2.zero;
    public void setSliderPos(float low_end_percent, float high_end_percent)
    {
        // Only the vertical layout sets targets. With a back bar 200 high, low 0.25 and high 0.75
        // give y = -50 and height 150 - 50 = 100. Low is clamped at 0 and high at 1.
        if (m_direction == Directions.Vertical)
        {
            pos_goal = new Vector2(m_front_bar.anchoredPosition.x, -m_back_bar.sizeDelta.y * Mathf.Max(0, low_end_percent));
            size_delta_goal = new Vector2(m_front_bar.sizeDelta.x, m_back_bar.sizeDelta.y * Mathf.Min(1, high_end_percent) - Mathf.Abs(pos_goal.y));
        }
    }

    public void setVisible(bool visible)
    {
        m_canvas_group.alpha = visible ? 1 : 0;
    }

    private void Update()
    {
        // Each frame covers 20% of the remaining distance, so the easing speed depends on frame
        // rate. The goals start at zero, so before the first setSliderPos call the bar eases
        // toward zero position and size.
        m_front_bar.anchoredPosition = Vector2.Lerp(m_front_bar.anchoredPosition, pos_goal, 0.2f);
        m_front_bar.sizeDelta = Vector2.Lerp(m_front_bar.sizeDelta, size_delta_goal, 0.2f);
    }
}
