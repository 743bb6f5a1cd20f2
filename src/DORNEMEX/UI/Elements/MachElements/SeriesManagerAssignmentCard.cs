/*
 * Shows one series manager in an assignment list: the name, the outline colour and a
 * current-manager label. When the entry holds a manager, it also shows a photo and two percentage
 * bonuses. SetData refreshes both content and selection and needs non-null data. The highlight is
 * held by an OverlapingButtonAnimationSystem: Start initialises it, and SetData queries it to
 * restore the current selection look.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{
	/// <summary>
	/// Element to list series managers in the manager assignments menu.
	/// <summary>
	public class SeriesManagerAssignmentCard : AMachVisual, IMachListable< IMachMenuButtonDisplayable >, IMGIAnimatable
	{
		/// <summary>
		/// Every entry in this array receives the same sprite and the same enabled flag.
		/// </summary>
		[SerializeField] private Image[] m_mgr_photo;
		[SerializeField] private Image m_mgr_photo_outline;
		[SerializeField] private TMPro.TextMeshProUGUI m_mgr_name;
		[SerializeField] private TMPro.TextMeshProUGUI m_mgr_bonus1;
		[SerializeField] private TMPro.TextMeshProUGUI m_mgr_bonus1_label;
		[SerializeField] private TMPro.TextMeshProUGUI m_mgr_bonus2;
		[SerializeField] private TMPro.TextMeshProUGUI m_mgr_bonus2_label;
		[SerializeField] private GameObject m_current_mgr_label;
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
		/// Deselection is always animated. The disabled and regular paths both end in the same
		/// unselected look.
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
				// GetBool decides whether the photo and bonus fields are filled or cleared. The
				// name, outline colour and current label are written either way.
				bool is_series_manager = m_data.GetBool();
				
				m_current_mgr_label.SetActive(m_data.GetBool2());
				m_mgr_photo_outline.color = m_data.GetColor();
				m_mgr_name.text = m_data.GetLabel();
				
				if(is_series_manager)
				{
					// An image is enabled only when GetImage returns a sprite, so a missing photo
					// shows nothing rather than a plain rectangle.
					Array.ForEach(m_mgr_photo, p =>
					{
						p.sprite = m_data.GetImage();
						p.enabled = m_data.GetImage() != null;
					});

					m_mgr_bonus1_label.text = m_data.GetLabel2();
					m_mgr_bonus2_label.text = m_data.GetLabel3();
					// GetFloat and GetFloat2 are formatted by MakePercentageWithDecimalString, and
					// their captions come from GetLabel2 and GetLabel3.
					m_mgr_bonus1.text = StringUtil.MakePercentageWithDecimalString(m_data.GetFloat());
					m_mgr_bonus2.text = StringUtil.MakePercentageWithDecimalString(m_data.GetFloat2());
				}
				else
				{
					// Without a manager, the photos are hidden and all four bonus texts are
					// blanked, so nothing from earlier data stays on screen.
					Array.ForEach(m_mgr_photo, p =>
					{
						p.sprite = null;
						p.enabled = false;
					});
					m_mgr_bonus1_label.text = "";
					m_mgr_bonus2_label.text = "";
					m_mgr_bonus1.text = "";
					m_mgr_bonus2.text = "";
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
				// A disabled entry leaves every text and image as the previous data left it. Only
				// the unselected look and the visibility change.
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
