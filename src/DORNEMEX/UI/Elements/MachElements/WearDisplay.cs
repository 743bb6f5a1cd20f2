/*
 * Shows a car part's wear for one department as horizontal bars, with a condition label and a
 * bonus readout, then animates the wear away. Initialize must come first: it caches the max bar's
 * width and the stats that UpdateDegradation reads. A current stat of -1 or less marks an empty
 * slot and greys the display out. The wear bar starts at the current stat's position and its width
 * is the stat lost. UpdateDegradation shrinks that bar to zero while counting the bonus from
 * original to current, and swaps the condition label halfway if the condition changed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DORNEMEX.Game;
using DORNEMEX.GameState;
using DORNEMEX.Utility;


namespace DORNEMEX.UI.Elements.MachElements
{
public class WearDisplay : MonoBehaviour
{	
	[SerializeField] private Image m_icon;
	[SerializeField] private GameObject m_warning;
	[SerializeField] private TextMeshProUGUI m_department;
	[SerializeField] private TextMeshProUGUI m_status;
	[SerializeField] private CanvasGroup m_status_canvasgroup;

	[SerializeField] private TextMeshProUGUI m_current_performance;
	[SerializeField] private TextMeshProUGUI m_max_performance;
    [SerializeField] private RectTransform m_max_bar;
	[SerializeField] private RectTransform m_wear_bar;
	[SerializeField] private RectTransform m_new_value_bar;

	/// <summary>
	/// -1 marks values not yet set by Initialize.
	/// </summary>
	private float m_max_width = -1;
	/// <summary>
	/// Kept as a float so the stat ratios below divide in floating point instead of truncating to
	/// integers.
	/// </summary>
	private float m_max_stat = -1;
	private int m_max_bonus  = -1;

    private int m_original_stat  = -1;
    private int m_original_bonus = -1;
	private int m_current_stat = -1;
	private int m_current_bonus = -1;

    private const float SLIDE_TIME = 0.1f;
    private CarPartConditionStatus m_start_condition;
    private CarPartConditionStatus m_end_condition;

	public void Initialize(Sprite logo, string part_dept_name, 
                            int maxStat, int maxBonus, 
                            int originalStat, int originalBonus, 
                            int currentStat, int currentBonus,
                            CarPartConditionStatus startCondition,
                            CarPartConditionStatus endCondition)
	{
		m_icon.sprite = logo;
        m_department.text = part_dept_name;
        m_start_condition = startCondition;
        m_end_condition = endCondition;

		// All bar widths are scaled against the max bar's width.
		m_max_width = m_max_bar.gameObject.GetComponent<RectTransform>().sizeDelta.x;
		m_max_stat = maxStat;
		m_max_bonus = maxBonus;

        m_original_stat = originalStat;
        m_original_bonus = originalBonus;
		m_current_stat = currentStat;
		m_current_bonus = currentBonus;

		if (m_current_stat > -1)
		{
            Color color = CareerProgressUtil.GetPartConditionThresholdColor(m_start_condition);
			// Warns at POOR (as the part card does) and at any status with a higher enum value, so the
			// enum order matters.
			m_warning.SetActive((int)m_start_condition >= (int)CarPartConditionStatus.CPCS_POOR);

			// For example, with max stat 100 and width 200, original 80 and current 60 give 160
			// and 120. So the wear bar is 40 wide at x 120, and the new value bar is 120 wide.
			float orig_pos_x = (m_original_stat / m_max_stat) * m_max_width;
			float curr_pos_x = (m_current_stat / m_max_stat) * m_max_width;

			float wear_bar_size = orig_pos_x - curr_pos_x;

			m_wear_bar.sizeDelta = new Vector2(wear_bar_size, m_wear_bar.sizeDelta.y);
			m_wear_bar.localPosition = new Vector3(curr_pos_x, m_wear_bar.localPosition.y, m_wear_bar.localPosition.z);

			m_new_value_bar.sizeDelta = new Vector2(curr_pos_x, m_new_value_bar.sizeDelta.y);
            // The bar and status colour come from the start condition; UpdateDegradation later
            // switches to the end condition.
            m_new_value_bar.GetComponentInChildren<Image>().color = color;

			m_status.text = CareerProgressUtil.GetPartConditionThresholdName(m_start_condition);
			m_status.color = color;

			// The readout starts at the original bonus; UpdateDegradation counts it down to the
			// current bonus.
			m_max_performance.text = " / " + m_max_bonus.ToString();
			m_current_performance.text = m_original_bonus.ToString();
        }
        else
        {
			// Empty slot: everything is greyed, placeholders are shown, and both bars are hidden.
			m_icon.color = MachStyleSupplier.iconColorDisabled;

			m_warning.SetActive(false);
			
			m_department.color = MachStyleSupplier.mainTextColorDisabled;
			m_status.color = MachStyleSupplier.mainTextColorDisabled;
			m_status.text = "None";

			m_current_performance.color = MachStyleSupplier.mainTextColorDisabled;
			m_current_performance.text = "--";
			m_max_performance.color = MachStyleSupplier.mainTextColorDisabled;
			m_max_performance.text = " / --";

			m_wear_bar.gameObject.SetActive(false);
			m_new_value_bar.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// delay is a slot count multiplied by SLIDE_TIME, so a delay of 3 waits 0.3 seconds before
    /// anything moves.
    /// </summary>
    public IEnumerator UpdateDegradation(int delay, float anim_duration)
    {
        // Start
        float start = m_original_stat;
        // Matches the wear bar width set in Initialize, so the animation starts where the static
        // display left off.
        float start_width = ((m_original_stat - m_current_stat) / m_max_stat) * m_max_width;

        // End
        float end = m_current_stat;
        float end_width = 0.0f;

        Vector2 temp_vector = m_wear_bar.sizeDelta;

        Color end_color = CareerProgressUtil.GetPartConditionThresholdColor(m_end_condition);
        string end_text = CareerProgressUtil.GetPartConditionThresholdName(m_end_condition);

        bool changed_condition = (m_start_condition != m_end_condition);


        yield return new WaitForSeconds(delay * SLIDE_TIME);

        // If the stat did not drop, the animation is skipped and only the final colour and warning
        // are applied, so the status text is not updated.
        if (start > end)
        {
            float time_counter = 0.0f;
            float start_time = Time.time;
            
            while (time_counter < anim_duration)
            {
                // Steps come about every 15 ms, and progress is measured from Time.time, so the
                // duration holds at any frame rate.
                yield return new WaitForSeconds(0.015f);

                time_counter = Time.time - start_time;
                float temp_lerpTime = DORNEMEXMath.Map(0.0f, anim_duration, 0.0f, 1.0f, time_counter);

                // Three nested SmoothSteps give a strong ease-in and ease-out. SmoothStep clamps
                // its input, so the last step lands at 1 even when elapsed time overshoots the
                // duration.
                float lerpTime = Mathf.SmoothStep(0.0f, 1.0f, Mathf.SmoothStep(0.0f, 1.0f, Mathf.SmoothStep(0.0f, 1.0f, temp_lerpTime)));

                temp_vector.x = Mathf.Lerp(start_width, end_width, lerpTime);
                m_wear_bar.sizeDelta = temp_vector;

                float curr_perf = Mathf.Lerp(m_original_bonus, m_current_bonus, lerpTime);
                m_current_performance.text = Mathf.RoundToInt(curr_perf).ToString();

                if (changed_condition)
                {
                    // The status fades out over the first half and back in over the second:
                    // lerpTime 0.25 gives alpha 0.5, 0.5 gives 0, and 1 gives 1. The text and
                    // colour swap once past the midpoint, while the label is faded.
                    m_status_canvasgroup.alpha = Mathf.Abs(1f - (2f * lerpTime));

                    if (lerpTime > 0.5f)
                    {
                        m_status.text = end_text;
                        m_status.color = end_color;
                    }
                }
            }
        }

        m_new_value_bar.GetComponentInChildren<Image>().color = end_color;
		// Same threshold as in Initialize, now using the end condition.
		m_warning.SetActive((int)m_end_condition >= (int)CarPartConditionStatus.CPCS_POOR);
    }
}
}
