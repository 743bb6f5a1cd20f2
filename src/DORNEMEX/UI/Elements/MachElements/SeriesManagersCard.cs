/*
 * Shows a series with its two manager slots. Business-manager data and facility-manager data go to
 * two SeriesManagerInfo panels, each with fixed role and bonus captions and its own colour.
 * SetData needs non-null data, and disabled data changes only the visibility. Selection is tracked
 * only in m_is_selected, which persists across SetData calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.Utility;
using DORNEMEX.UI.Screens.CareerCompany_Managers;

namespace DORNEMEX.UI.Elements.MachElements
{
	/// <summary>
	/// Multipurpose card for dsplaying series managers.
	/// <summary>
	public class SeriesManagersCard : AMachVisual, IMachListable< IMachMenuButtonDisplayable >, IMGIAnimatable
	{
		[SerializeField] private TMPro.TextMeshProUGUI m_series_name;
		/// <summary>
		/// Fed from GetImage, GetLabel, GetFloat and GetFloat2.
		/// </summary>
		[SerializeField] private SeriesManagerInfo m_bmgr;
		/// <summary>
		/// Fed from GetImage2, GetLabel2, GetFloat3 and GetFloat4.
		/// </summary>
		[SerializeField] private SeriesManagerInfo m_fmgr;
		
		private bool m_is_selected = false;
		private IMachMenuButtonDisplayable m_data;
		
		private void set_state_to_regular()
		{
		}
		
		private void set_state_to_disabled()
		{
		}
		
		private void set_state_to_selected()
		{
			m_is_selected = true;
		}
		
		private void set_state_to_deselected()
		{
			if(!m_data.IsEnabled())
			{
				set_state_to_disabled();
			}
			
			m_is_selected = false;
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
				
				// Whether a slot holds a manager is derived from its photo: a null GetImage marks
				// the business slot as empty, and a null GetImage2 does the same for the facility
				// slot.
				m_bmgr.SetData(m_data.GetImage() != null, "Business Manager", m_data.GetLabel(), m_data.GetFloat(), "Sponsor Goal Bonus", m_data.GetFloat2(), "Merch Bonus", m_data.GetImage(), MachStyleSupplier.careerBusinessManagerColor);
				m_fmgr.SetData(m_data.GetImage2() != null, "Facility Manager", m_data.GetLabel2(), m_data.GetFloat3(), "Car Part Discount", m_data.GetFloat4(), "Repair Discount", m_data.GetImage2(), MachStyleSupplier.careerFacilityManagerColor);
				
				// The stored selection flag is re-applied, so a card reused for new data stays
				// selected or deselected as before.
				if(m_is_selected)
				{
					set_state_to_selected();
				}
				else
				{
					set_state_to_deselected();
				}
			}
			else
			{
				set_state_to_disabled();
			}
			
			// Visibility is applied on both the enabled and the disabled paths.
			gameObject.SetActive(m_data.IsVisible());
		}
		
		void IMachListable< IMachMenuButtonDisplayable >.OnSelected()
		{
			set_state_to_selected();
		}

		System.Collections.IEnumerator IMachListable< IMachMenuButtonDisplayable >.OnInteracted()
		{
			yield break;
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
