/*
 * Lets the player step one setup value through a fixed list of allowed values. Setup stores the
 * starting value and the list, SetDefaultValue turns that value into a list index and display
 * text, Left and Right move the index and keep the text and value in step, and Update shows an
 * arrow only where a further step exists.
 */
using System;
using DORNEMEX.AudioSystem;
using DORNEMEX.Types;
using TMPro;
using UnityEngine;

public class ListGarageOptionController : AFloatGarageOptionController 
{

	[SerializeField] GarageOptionListController.SetupElement m_setup_element;

	float m_default_value;
	/// <summary>
	/// Stays -1 until SetDefaultValue finds an index in a non-null list.
	/// </summary>
	int m_idx = -1;

	GarageItemScriptableObject m_list_object;

	public GarageOptionListController.SetupElement GetSetupElementType() {
		return m_setup_element;
	}

    public bool IsValid() { 
        return m_list_object != null;
    }

	public void Setup(float default_value, GarageItemScriptableObject lgi,bool is_selectable)
	{
		m_default_value = default_value;
		m_list_object = lgi;
		this.m_selectable = is_selectable;
		SetDefaultValue();
	}

	public override float GetValue() {
		return m_current_value;
	}

	public override void SetDefaultValue()
	{
		m_current_value = m_default_value;

		m_option_title.text = m_title;

        if (m_list_object != null ) {
		    m_idx = m_list_object.FindIdxFromTrueValue(m_current_value);
		    this.m_option_field.text = m_list_object.GetDisplayValue(m_idx);
	    }

        // A non-selectable row hides its value behind a placeholder, even if a list was given.
        if (!m_selectable) {
            m_option_field.text = "- - -";
        }
	}

	void Update()
	{
		if(m_list_object == null)
			return;
		// Example: with 4 values, index 0 shows only the right arrow, index 3 only the left, and
		// index 1 or 2 both; with 1 value neither shows.
		if(m_idx == 0)
		{
			if(m_leftArrow.activeSelf)
				m_leftArrow.SetActive(false);
			if(m_rightArrow.activeSelf != (m_list_object.Count() > 1))
				m_rightArrow.SetActive(m_list_object.Count() > 1);
		}
		else if(m_idx == m_list_object.Count()-1)
		{
			if(m_rightArrow.activeSelf)
				m_rightArrow.SetActive(false);
			if(!m_leftArrow.activeSelf)
				m_leftArrow.SetActive(true);
		}
		else
		{
			if(!m_leftArrow.activeSelf)
				m_leftArrow.SetActive(true);
			if(!m_rightArrow.activeSelf)
				m_rightArrow.SetActive(true);
		}
	}

	public override void Left()
	{
		// Presses while the animator's base layer is not in its Idle state are dropped silently,
		// so a step cannot start mid-animation.
		if(m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			if(m_idx > 0)
			{
				Overlay.OverlayHelper.PlaySound(UISound.Select);
				m_animator.SetTrigger("left");
				m_idx--;
				m_option_field.text = m_list_object.GetDisplayValue(m_idx);
				m_current_value = m_list_object.GetTrueValue(m_idx);
			}
			else
			{
				Overlay.OverlayHelper.PlaySound(UISound.Bonk);
			}
		}
	}

	public override void Right()
	{
		if(m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			if(m_idx < m_list_object.Count()-1)
			{
				Overlay.OverlayHelper.PlaySound(UISound.Select);
				m_animator.SetTrigger("right");
				m_idx++;
				m_option_field.text = m_list_object.GetDisplayValue(m_idx);
				m_current_value = m_list_object.GetTrueValue(m_idx);
			}
			else
			{
				Overlay.OverlayHelper.PlaySound(UISound.Bonk);
			}
		}
	}
}
