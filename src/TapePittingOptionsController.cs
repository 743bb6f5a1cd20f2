/*
 * Lets the player pick a fraction between minValue and maxValue in steps of 0.05, shown as a whole
 * percentage. Each frame, Update hides the arrow for any direction that is already at its limit. A
 * step is taken only while animator layer 0 is in its "Idle" state, so presses made during an
 * animation are dropped without sound. Pressing toward a limit that has already been reached plays
 * the bonk sound instead.
 */
using UnityEngine;
using DORNEMEX;
using TMPro;
using AudioSystem = DORNEMEX.AudioSystem;

public class TapePittingOptionsController : AFloatPittingOptionController
{
	public float defaultValue = 0.5f;
	public float minValue = 0.0f;
	public float maxValue = 1.0f;

	public override void SetDefaultValue()
	{
		// With the default of 0.5 this shows "50%".
		m_option_field.text = (defaultValue * 100.0f).ToString() + "%";
		m_option_title.text = m_title;
		m_current_value = defaultValue;
	}

	private void Update()
	{
		if (Mathf.Approximately(m_current_value, minValue))
		{
			if (m_leftArrow.activeSelf)
			{
				m_leftArrow.SetActive(false);
			}
			if (!m_rightArrow.activeSelf)
			{
				m_rightArrow.SetActive(true);
			}
		}

		else if (Mathf.Approximately(m_current_value, maxValue))
		{
			if (m_rightArrow.activeSelf)
			{
				m_rightArrow.SetActive(false);
			}
			if (!m_leftArrow.activeSelf)
			{
				m_leftArrow.SetActive(true);
			}
		}
		else
		{
			if (!m_leftArrow.activeSelf)
			{
				m_leftArrow.SetActive(true);
			}
			if (!m_rightArrow.activeSelf)
			{
				m_rightArrow.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Subtracting 0.05 can overshoot the minimum, for example 0.03 becomes -0.02, so the result is
	/// clamped back to minValue.
	/// </summary>
	public override void Left()
	{
		if (m_current_value > minValue)
		{
			if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
			{
				m_animator.SetTrigger("left");
				m_current_value -= 0.05f;
				if (m_current_value < minValue)
				{
					m_current_value = minValue;
				}
				// n0 rounds to a whole percent, so a value drifting to 0.4499 still shows "45%".
				m_option_field.text = string.Format("{0:n0}%", m_current_value * 100.0f);
				Overlay.OverlayHelper.PlaySound(AudioSystem.UISound.Select);
			}
		}
		else
		{
			Overlay.OverlayHelper.PlaySound(AudioSystem.UISound.Bonk);
		}
	}

	public override void Right()
	{
		if (m_current_value < maxValue)
		{
			if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
			{
				m_animator.SetTrigger("right");
				m_current_value += 0.05f;
				if (m_current_value > maxValue)
				{
					m_current_value = maxValue;
				}
				m_option_field.text = string.Format("{0:n0}%", m_current_value * 100.0f);
				Overlay.OverlayHelper.PlaySound(AudioSystem.UISound.Select);
			}
		}
		else
		{
			Overlay.OverlayHelper.PlaySound(AudioSystem.UISound.Bonk);
		}
	}
}
