/*
 * Shows a series title and image, with the highlight driven by an Animator. Content is re-read
 * from the data object every frame in Update and also once at the end of SetData. Changes to the
 * data object therefore appear without another SetData call, and the card is filled even when it
 * starts hidden. Selection plays named animator states and is remembered in m_is_selected across
 * SetData calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
	/// <summary>
	/// Card to display series and their team experience.
	/// <summary>
	public class SeriesTeamExperienceListDisplayElement : AMachVisual, IMachListable< IMachMenuButtonDisplayable >, IMGIAnimatable
	{
		[SerializeField] private TMPro.TextMeshProUGUI m_title_text;
		[SerializeField] private Image m_image;
		[SerializeField] private Animator m_button_animator;
		
		/// <summary>
		/// The state hashes are computed once per instance, so Play takes the int overload instead
		/// of a state name on every call.
		/// </summary>
		private int normal_anim = UnityEngine.Animator.StringToHash("VisualOnDeselected");
		private int highlighted_anim = UnityEngine.Animator.StringToHash("VisualOnSelected");
				
		private bool m_is_selected = false;
		private IMachMenuButtonDisplayable m_data;
		
		private void set_state_to_regular()
		{
			m_button_animator.Play(normal_anim);
		}
		
		private void set_state_to_disabled()
		{
			m_button_animator.Play(normal_anim);
		}
		
		private void set_state_to_selected()
		{
			m_button_animator.Play(highlighted_anim);
			m_is_selected = true;
		}
		
		/// <summary>
		/// A disabled card and a regular card both return to the deselected animator state.
		/// </summary>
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

		private void update_helper(string title, Sprite image)
		{
			m_title_text.text = title;
			m_image.sprite = image;
		}
		
		private void do_update()
		{
			// Null data blanks the title and the image instead of throwing.
			if(m_data != null)
			{
				update_helper(m_data.GetTitle(), m_data.GetImage());
			}
			else
			{
				update_helper("", null);
			}
		}
		
		/// <summary>
		/// Unity calls Update only while the GameObject is active, which is why SetData also calls
		/// do_update directly.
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
			m_data = data;
			
			// SetData needs non-null data, even though do_update tolerates null.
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
			
			gameObject.SetActive(m_data.IsVisible());
			// This runs after the visibility is set, so a hidden card still gets its content.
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
