/*
 * Shows one league entry in a horizontal list as a logo. The selected, deselected and mask images
 * all take the same sprite from the bound data item. SetData stores the item and sets the whole
 * object active or inactive from IsVisible. For enabled items it also keeps the overlapping-button
 * animation's current selected state and shows or hides the DLC tag and scrim from GetBool3.
 * Selection changes go through that animation system. Update reapplies the sprites every frame, so
 * they follow the item and are cleared while none is bound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
public class MachHorizontalLeagueVisualElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable> , IMGIAnimatable
{
	[SerializeField] private Image m_logo_selected_image = null;
	[SerializeField] private Image m_logo_deselected_image = null;
	[SerializeField] private Image m_logo_mask_image = null;
	[SerializeField] private GameObject m_dlc_tag = null;
	[SerializeField] private GameObject m_dlc_scrim = null;
	[SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys = null;

	/// <summary>
	/// Null until SetData runs; the interface queries and OnDeselected read it without a null
	/// check, so SetData must come first.
	/// </summary>
	IMachMenuButtonDisplayable m_data = null;

	void set_state_to_regular(bool instant)
	{
		m_overlaping_button_anim_sys.SetSelected(false, instant);
	}

	void set_state_to_selected(bool instant)
	{
		m_overlaping_button_anim_sys.SetSelected(true, instant);
	}

	void set_state_to_disabled()
	{
	}

	void set_visuals_from_data(bool is_data_valid)
	{
		if (is_data_valid)
		{
			m_logo_selected_image.sprite = m_data.GetImage();
			m_logo_deselected_image.sprite = m_data.GetImage();
			m_logo_mask_image.sprite = m_data.GetImage();
		}
		else
		{
			m_logo_selected_image.sprite = null;
			m_logo_deselected_image.sprite = null;
			m_logo_mask_image.sprite = null;
		}
	}

	void OnAwake()
	{
		set_state_to_regular(true);
	}

	void Start()
	{
		m_overlaping_button_anim_sys.Init();
	}

	void Update()
	{
		// Runs every frame, so a sprite change in the data item shows up without a new SetData
		// call.
		set_visuals_from_data(m_data != null);
	}

	void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data) 
	{
		m_data = data;
		if(m_data.IsEnabled())
		{
			// Reuses the animation system's own selected flag: a row rebound while highlighted
			// stays highlighted, animated rather than instant, and an unselected one snaps to
			// regular at once.
			if(m_overlaping_button_anim_sys.GetSelected())
			{
				set_state_to_selected(false);
			}
			else
			{
				set_state_to_regular(true);
			}

			// Tag and scrim follow the same flag, so they appear together. They are only set for
			// enabled items; a disabled item keeps whatever the previous item left.
			m_dlc_tag.SetActive(m_data.GetBool3());
			m_dlc_scrim.SetActive(m_data.GetBool3());
		}
		else
		{
			set_state_to_disabled();
		}
		// Applies to enabled and disabled items alike, after the state is set.
		gameObject.SetActive(m_data.IsVisible());
	}

	void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
	{
		set_state_to_selected(false);
	}

	IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
	{
		yield return m_overlaping_button_anim_sys.OnInteracted();
	}

	void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
	{
		if(m_data.IsEnabled())
		{
			set_state_to_regular(false);
		}
		else
		{
			set_state_to_disabled();
		}
	}

	bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled()
	{
		return m_data.IsEnabled();
	}

	bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable()
	{
		return m_data.IsSelectable();
	}

	bool IMachListable<IMachMenuButtonDisplayable>.IsVisible()
	{
		return m_data.IsVisible();
	}

}
}
