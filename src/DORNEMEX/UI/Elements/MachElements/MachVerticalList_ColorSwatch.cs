/*
 * A switchable vertical list row that shows a colour swatch with left and right arrows for
 * stepping through values. InitVisuals must run before any arrow use. It finds the child objects
 * named ArrowLeft and ArrowRight, wraps their Animators in ArrowAnims with the shared animation
 * system, and hides both arrows. Selecting shows the arrows according to the stored edge flags,
 * and deselecting hides them. Increment and Decrement record which end was reached and animate the
 * pressed arrow. Update rewrites the swatch from GetColor every frame.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
public class MachVerticalList_ColorSwatch : AMachVListSwitchable
{
	[SerializeField] private Image color_swatch = null;
	protected DORNEMEXAnimationSystem m_anim_sys = null;
	bool m_is_at_low_edge = false;
	bool m_is_at_high_edge = false;

	GameObject left_button = null;
	GameObject right_button = null;

	Animator m_decrement_arrow_anim = null;
	Animator m_increment_arrow_anim = null;

	protected bool m_is_selected = false;

	ArrowAnims decrement_arrow;
	ArrowAnims increment_arrow;

	public override IEnumerator Increment( bool is_at_edge)
	{
		// A step up always leaves the low end, so that flag is cleared; e.g. Increment(true)
		// leaves high = true and low = false.
		m_is_at_high_edge = is_at_edge;
		m_is_at_low_edge = false;

		increment_arrow.PressAndPossiblyHide(is_at_edge);
		// The opposite arrow is set back to normal, since this move leaves its end.
		decrement_arrow.NormalArrow();
	    yield break;
	}

	public override IEnumerator Decrement( bool is_at_edge)
	{
		m_is_at_high_edge = false;
		m_is_at_low_edge = is_at_edge;

		decrement_arrow.PressAndPossiblyHide(is_at_edge);
		increment_arrow.NormalArrow();
		yield break;
	}

	public override void InitVisuals(bool is_at_low_edge,bool is_at_high_edge,DORNEMEXAnimationSystem anim_system)
	{
		m_anim_sys = anim_system;
		m_is_at_low_edge = is_at_low_edge;
		m_is_at_high_edge = is_at_high_edge;

		// Find returns null for a missing child, and .gameObject then throws, so both arrow
		// children must exist under this row with these exact names.
		left_button = transform.Find("ArrowLeft").gameObject;
		right_button = transform.Find("ArrowRight").gameObject;

		m_decrement_arrow_anim = left_button.GetComponent<Animator>();
		m_increment_arrow_anim = right_button.GetComponent<Animator>();

		decrement_arrow = new ArrowAnims(m_decrement_arrow_anim, m_anim_sys); 
		increment_arrow = new ArrowAnims(m_increment_arrow_anim, m_anim_sys);

		hide_arrows();
	}

    public override void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge)
    {
        m_is_at_low_edge = is_at_low_edge;
        m_is_at_high_edge = is_at_high_edge;
        // Edge flags are always stored, but the arrows are redrawn only while the row is selected;
        // unselected rows keep them hidden.
        if (m_is_selected)
        {
            show_arrows();
        }
    }

	/// <summary>
	/// Enabling shows the row as selected with arrows; disabling returns it to the regular state
	/// without arrows.
	/// </summary>
	public override void SetEnabled(bool enable)
	{
		if (enable)
		{
			set_state_to_selected();
		}
		else
		{
			set_state_to_regular();
		}
	}

	void show_arrows()
	{
		// Skipped on inactive objects, so calls made while the row is hidden leave the arrows as
		// they were.
		if(gameObject.activeSelf)
		{
			// Each arrow gets the edge flag for its own side; at the low edge, the decrement arrow
			// receives true.
			decrement_arrow.ToggleArrow(m_is_at_low_edge);
			increment_arrow.ToggleArrow(m_is_at_high_edge);
		}
	}

	void hide_arrows()
	{
		if(gameObject.activeSelf)
		{
			decrement_arrow.TurnOffArrow();
			increment_arrow.TurnOffArrow();
		}
	}

	void set_state_to_selected()
	{
		Color c = color_swatch.color;
		c.a = 1f;
		color_swatch.color = c;
		m_is_selected = true;
		show_arrows();
	}

	void set_state_to_disabled()
	{
	    Color c = color_swatch.color;
	    c.a = 0.5f;
	    color_swatch.color = c;
		hide_arrows();
	}

    void set_state_to_regular()
    {
        Color c = color_swatch.color;
        c.a = 1f;
        color_swatch.color = c;
		m_is_selected = false;
		hide_arrows();
    }

	#region IMachListable

	public override void SetData(IMachMenuButtonDisplayable data)
	{
		m_data = data;
		gameObject.SetActive(m_data.IsVisible());
		Color c = m_data.GetColor();
		c.a = 1f;
		color_swatch.color = c;
		
		// Selection survives rebinding: m_is_selected reapplies the selected look and arrows to
		// the new item.
		if(m_data.IsEnabled())
		{
			if(m_is_selected)
			{
				set_state_to_selected();
			}
			else
			{
				set_state_to_regular();
			}
		}
		else
		{
			set_state_to_disabled();
		}
	}

	public override void OnSelected()
	{
		set_state_to_selected();
	}

	public override void OnDeselected()
	{
		if(m_data.IsEnabled())
		{
			set_state_to_regular();
		}
		else
		{
			set_state_to_disabled();
		}
	}
    #endregion


    void Update()
    {
        if (m_data != null)
        {
            Color c = m_data.GetColor();
            c.a = 1f;
			color_swatch.color = c;
        }
        else
        {
            color_swatch.color = Color.white;
        }
    }
}
}
