/*
 * Lets the player pick a fraction between 0.45 and 0.55 in steps of 0.001, shown as a percentage
 * with one decimal. Each frame, Update hides the arrow for any direction that is already at its
 * limit. A step is taken only while animator layer 0 is in "Idle"; pressing toward a limit that
 * has already been reached plays the bonk sound instead.
 */
using UnityEngine;
using DORNEMEX;
using TMPro;
using AudioSystem = DORNEMEX.AudioSystem;

public class WedgePittingOptionsController : AFloatPittingOptionController
{
	public float defaultValue = 0.50f;
	public float minValue = 0.45f;
	public float maxValue = 0.55f;

	public override void SetDefaultValue()
	{
		// g3 keeps three significant digits, so the default of 0.50 shows as "50%".
		m_option_field.text = (defaultValue * 100.0f).ToString("g3") + "%";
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

	public override void Left()
	{
		// Repeatedly adding or subtracting 0.001 drifts from exact decimals, so a value only a
		// hair above the minimum counts as being at the limit and no further step is taken.
		if (m_current_value > minValue && !Mathf.Approximately(m_current_value, minValue))
		{
			if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
			{
				m_animator.SetTrigger("left");
				m_current_value -= 0.001f;
				// A step from just above the limit could overshoot it, so the value is clamped to
				// minValue.
				if (m_current_value < minValue)
				{
					m_current_value = minValue;
				}
				m_option_field.text = string.Format("{0:n1}%", m_current_value * 100.0f);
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
		if (m_current_value < maxValue && !Mathf.Approximately(m_current_value, maxValue))
		{
			if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
			{
				m_animator.SetTrigger("right");
				m_current_value += 0.001f;
				if (m_current_value > maxValue)
				{
					m_current_value = maxValue;
				}
				// n1 shows one decimal, so 0.501 reads "50.1%".
				m_option_field.text = string.Format("{0:n1}%", m_current_value * 100.0f);
				Overlay.OverlayHelper.PlaySound(AudioSystem.UISound.Select);
			}
		}
		else
		{
			Overlay.OverlayHelper.PlaySound(AudioSystem.UISound.Bonk);
		}
	}
}
