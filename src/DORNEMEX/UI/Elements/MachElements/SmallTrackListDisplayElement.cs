/*
 * Shows only a track image, refreshed from the data object every frame in Update and once more at
 * the end of SetData. Selection only updates m_is_selected, which SetData keeps across data
 * changes; the regular and disabled states change nothing on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
	/// <summary>
	/// Small track list display element
	/// <summary>
	public class SmallTrackListDisplayElement : AMachVisual, IMachListable< IMachMenuButtonDisplayable >, IMGIAnimatable
	{
		[SerializeField] private Image m_image;
		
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
			else
			{
				set_state_to_regular();
			}
			
			m_is_selected = false;
		}

		private void update_helper(Sprite image)
		{
			m_image.sprite = image;
		}
		
		private void do_update()
		{
			// Null data clears the image instead of throwing.
			if(m_data != null)
			{
				update_helper(m_data.GetImage());
			}
			else
			{
				update_helper(null);
			}
		}
		
		/// <summary>
		/// Unity calls Update only while the GameObject is active, so SetData's direct call covers
		/// hidden cards.
		/// </summary>
		private void Update()
		{
			do_update();
		}
		
		/// <summary>
		/// IMachListable[TData] implementation.
		/// <summary>
		void IMachListable< IMachMenuButtonDisplayable >.SetData(IMachMenuButtonDisplayable data)
		{
			// data must be non-null: IsEnabled picks the state, and IsVisible sets the visibility.
			m_data = data;
			
			if(m_data.IsEnabled())
			{
				// The stored selection flag carries over, so a reused card keeps its selection.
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
			
			gameObject.SetActive(m_data.IsVisible());
			do_update();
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
		
		/// <summary>
		/// These queries delegate straight to m_data, so SetData must have run first.
		/// </summary>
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
