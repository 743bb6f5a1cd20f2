/*
 * Lets the player pick a tire pressure between the fixed limits 10 and 60 in steps of 0.25, shown
 * with two decimals. Each frame, Update hides the arrow for any direction that is already at its
 * limit. A step is taken only while animator layer 0 is in "Idle"; pressing toward a limit that
 * has already been reached plays the bonk sound instead.
 */
using UnityEngine;
using DORNEMEX;
using AudioSystem = DORNEMEX.AudioSystem;

public class TirePressurePittingOptionsController : AFloatPittingOptionController
{
	public float defaultValue = 30.0f;
	const float minValue = 10.0f;
	const float maxValue = 60.0f;

	public override void SetDefaultValue()
	{
		m_option_field.text = string.Format("{0:n2}", defaultValue);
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
	/// The value is not clamped; from 30.0 the exact 0.25 steps land on 10 and 60, which then stop
	/// further steps.
	/// </summary>
	public override void Left()
	{
		if (m_current_value > minValue)
		{
			if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
			{
				m_animator.SetTrigger("left");
				m_current_value -= 0.25f;
				// n2 keeps two decimals, so 29.75 shows as "29.75".
				m_option_field.text = string.Format("{0:n2}", m_current_value);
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
				m_current_value += 0.25f;
				m_option_field.text = string.Format("{0:n2}", m_current_value);
				Overlay.OverlayHelper.PlaySound(AudioSystem.UISound.Select);
			}
		}
		else
		{
			Overlay.OverlayHelper.PlaySound(AudioSystem.UISound.Bonk);
		}
	}
}
