/*
 * Shows one series entry for a team: the name, the same logo on every logo image, an involved or
 * skipped marker, a confirmed marker, and either a star rating or a team cost. Highlighting is
 * handed to an OverlapingButtonAnimationSystem. Start initialises it, and SetData reads back its
 * selected flag, so this class keeps no selection field of its own. SetData accepts null data: the
 * card is then hidden and given blank content.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{
	/// <summary>
	/// Multi-purpose card for showing a team and that team's series.
	/// <summary>
	public class SeriesInvolvementCard : AMachVisual, IMachListable< IMachMenuButtonDisplayable >, IMGIAnimatable
	{
		[SerializeField] private TMPro.TextMeshProUGUI m_series_name;
		[SerializeField] private Image[] m_series_logos;
		[SerializeField] private GameObject m_involved_display;
		[SerializeField] private GameObject m_skipped_display;
		[SerializeField] private GameObject m_already_confirmed_display;
		[SerializeField] private OrderedImageDisplay m_star_display;
		[SerializeField] private GameObject m_cost_display;
		[SerializeField] private TMPro.TextMeshProUGUI m_team_cost;
		/// <summary>
		/// Holds the selected state and plays the selection transitions. Each set_state_to_* method
		/// only forwards to it with an instant flag.
		/// </summary>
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
		/// Deselection is always animated. The disabled and regular paths both end in the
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
		
		/// <summary>
		/// The involved and skipped markers are mutually exclusive, and so are the stars, shown
		/// when there is a team, and the cost, shown when there is none.
		/// </summary>
		private void set_data_helper(
			string league_title,
			Sprite series_logo,
			bool has_team,
			bool is_involved,
			bool is_confirmed,
			int star_count,
			int team_cost)
		{
			m_series_name.text = league_title;
			Array.ForEach(m_series_logos, logo => logo.sprite = series_logo);
			m_involved_display.SetActive(is_involved);
			m_skipped_display.SetActive(!is_involved);
			m_already_confirmed_display.SetActive(is_confirmed);
			m_star_display.SetData(star_count);
			m_star_display.gameObject.SetActive(has_team);
			m_cost_display.SetActive(!has_team);
			m_team_cost.text = StringUtil.MakeCashString(team_cost);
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
			
			// A card that is already selected animates into the selected look, while a regular or
			// disabled card snaps there instantly.
			if(m_data != null && m_data.IsEnabled())
			{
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
				set_state_to_disabled(true);
			}
			
			gameObject.SetActive(m_data != null && m_data.IsVisible());
			
			if(m_data != null)
			{
				// Passes Title, Image, Bool, Bool2, Bool4, Int and Int2 to the helper in parameter
				// order. The null branch below shows an empty card with zero stars and a zero
				// cost.
				set_data_helper(m_data.GetTitle(), m_data.GetImage(), m_data.GetBool(), m_data.GetBool2(), m_data.GetBool4(), m_data.GetInt(), m_data.GetInt2());
			}
			else
			{
				set_data_helper("", null, false, false, false, 0, 0);
			}
		}
		
		void IMachListable< IMachMenuButtonDisplayable >.OnSelected()
		{
			set_state_to_selected(false);
		}

		System.Collections.IEnumerator IMachListable< IMachMenuButtonDisplayable >.OnInteracted()
		{
			// The only step of this routine is the animation system's own interaction routine.
			yield return m_overlaping_button_anim_sys.OnInteracted();
		}
		
		void IMachListable< IMachMenuButtonDisplayable >.OnDeselected()
		{
			set_state_to_deselected();
		}
		
		/// <summary>
		/// Unlike SetData, these queries read m_data directly, so they need non-null data to have
		/// been set first.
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
