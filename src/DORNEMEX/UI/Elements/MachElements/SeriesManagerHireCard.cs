/*
 * Shows one series slot in a manager hiring list: the series name and logos, then either a manager
 * panel or an empty panel. The manager panel holds a photo, a name and two labelled percentage
 * bonuses. SetData needs non-null data and refreshes content and selection together. The selected
 * look lives in an OverlapingButtonAnimationSystem that Start initialises, and SetData reads its
 * flag to keep a selected card highlighted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{
	/// <summary>
	/// Element to list series manager in the manager hire menu.
	/// <summary>
	public class SeriesManagerHireCard : AMachVisual, IMachListable< IMachMenuButtonDisplayable >, IMGIAnimatable
	{
		[SerializeField] private TMPro.TextMeshProUGUI m_series_name;
		/// <summary>
		/// Each logo image gets the series sprite and is enabled only when that sprite is non-null.
		/// </summary>
		[SerializeField] private Image[] m_series_logo;
		[SerializeField] private GameObject m_empty_display;
		[SerializeField] private GameObject m_mgr_display;
		[SerializeField] private Image m_mgr_photo;
		[SerializeField] private TMPro.TextMeshProUGUI m_mgr_name;
		[SerializeField] private TMPro.TextMeshProUGUI m_mgr_bonus1;
		[SerializeField] private TMPro.TextMeshProUGUI m_mgr_bonus1_label;
		[SerializeField] private TMPro.TextMeshProUGUI m_mgr_bonus2;
		[SerializeField] private TMPro.TextMeshProUGUI m_mgr_bonus2_label;
		[SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;
		
		private IMachMenuButtonDisplayable m_data;
		
		private void set_state_to_regular(bool instant)
		{
			m_overlaping_button_anim_sys.SetSelected(false, instant);
		}
		
		private void set_state_to_disabled(bool instant)
		{
			m_overlaping_button_anim_sys.SetSelected(false, instant);
		}
		
		private void set_state_to_selected(bool instant)
		{
			m_overlaping_button_anim_sys.SetSelected(true, instant);
		}
		
		/// <summary>
		/// Deselection is always animated. Disabled and enabled cards end in the same unselected
		/// look.
		/// </summary>
		private void set_state_to_deselected()
		{
			if(!m_data.IsEnabled())
			{
				set_state_to_disabled(false);
				return;
			}
			
			set_state_to_regular(false);
		}
		
		private void Start()
		{
			m_overlaping_button_anim_sys.Init();
		}
		
		/// <summary>
		/// IMachListable[TData] implementation.
		/// <summary>
		void IMachListable< IMachMenuButtonDisplayable >.SetData(IMachMenuButtonDisplayable data)
		{
			m_data = data;
			
			if(m_data.IsEnabled())
			{
				m_series_name.text = m_data.GetTitle();
				Array.ForEach(m_series_logo, logo =>
				{
					logo.sprite = m_data.GetImage();
					logo.enabled = m_data.GetImage() != null;
				});

				// GetBool chooses which panel is active, so exactly one of m_mgr_display and
				// m_empty_display is shown.
				bool is_series_manager = m_data.GetBool();
				
				m_mgr_display.SetActive(is_series_manager);
				m_empty_display.SetActive(!is_series_manager);

				// Manager fields are written only when a manager exists; otherwise they keep the
				// values from earlier data.
				if(is_series_manager)
				{
					// The manager photo comes from GetImage2, separate from the series logo from
					// GetImage, and is disabled when it is null.
					m_mgr_photo.sprite = m_data.GetImage2();
					m_mgr_photo.enabled = m_data.GetImage2() != null;
					m_mgr_name.text = m_data.GetLabel();
					m_mgr_bonus1_label.text = m_data.GetLabel2();
					m_mgr_bonus2_label.text = m_data.GetLabel3();
					m_mgr_bonus1.text = StringUtil.MakePercentageWithDecimalString(m_data.GetFloat());
					m_mgr_bonus2.text = StringUtil.MakePercentageWithDecimalString(m_data.GetFloat2());
				}

				// A selected card animates back into the selected look, while any other card snaps
				// instantly to regular.
				if(m_overlaping_button_anim_sys.GetSelected())
				{
					set_state_to_selected(false);
				}
				else
				{
					set_state_to_regular(true);
				}
			}
			else
			{
				// A disabled entry keeps all earlier text and images; only the unselected look and
				// the visibility change.
				set_state_to_disabled(true);
			}
			
			gameObject.SetActive(m_data.IsVisible());
		}
		
		void IMachListable< IMachMenuButtonDisplayable >.OnSelected()
		{
			set_state_to_selected(false);
		}

		System.Collections.IEnumerator IMachListable< IMachMenuButtonDisplayable >.OnInteracted()
		{
			yield return m_overlaping_button_anim_sys.OnInteracted();
		}
		
		void IMachListable< IMachMenuButtonDisplayable >.OnDeselected()
		{
			set_state_to_deselected();
		}
		
		bool IMachListable< IMachMenuButtonDisplayable >.IsEnabled()
		{
			return m_data.IsEnabled();
		}
		
		bool IMachListable< IMachMenuButtonDisplayable >.IsSelectable()
		{
			return m_data.IsSelectable();
		}
		
		bool IMachListable< IMachMenuButtonDisplayable >.IsVisible()
		{
			return m_data.IsVisible();
		}
	}
}
