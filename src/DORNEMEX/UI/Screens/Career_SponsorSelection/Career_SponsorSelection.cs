/*
 * Shows the sponsor offers as a horizontal list of cards and reports which one is selected.
 * create_sponsor_tiles builds the card data, creates at most as many card visuals as the
 * controller's visible count, shrinks that count when there are fewer sponsors, forces one layout
 * pass for the card sizes, and then hands the data to the tile controller. Left, right and
 * interact are passed to the controller, and GetSelectedPayload returns the sponsor id of the
 * selected card.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;

using DORNEMEX.GameState;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;

namespace DORNEMEX.UI.Screens.Career_SponsorSelection
{
	// ------------------------------------------------------------------------
	public class Career_SponsorSelection : AMachScreen
	{
		[SerializeField] SponsorHorizontalListController m_tile_controller;
		[SerializeField] Transform m_button_attach_point;
		/// <summary>
		/// Kept disabled except during the forced rebuild in create_sponsor_tiles.
		/// </summary>
		[SerializeField] HorizontalLayoutGroup m_visual_layout_group;
		[SerializeField] SponsorCard m_visual_prefab;
		[SerializeField] TMPro.TextMeshProUGUI m_description;
		// ----------------------------------------------------------------------------
		protected override void mach_init()
		{
			m_msg_handler_registry.RegisterImmediateAction<string>( "SetTitle", set_title );
			m_msg_handler_registry.RegisterImmediateAction<int>( "SetSeasonLength", set_description );
			m_msg_handler_registry.RegisterImmediateAction<List<SponsorDisplayInfo>>( "CreateDisplay", create_sponsor_tiles );
			m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
			m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
			m_msg_handler_registry.RegisterAction( "OnInteract", on_interact );
			m_msg_handler_registry.RegisterRequest<SponsorId>( "GetSelectedPayload", get_selected_payload );
		}

		// ----------------------------------------------------------------------------
		protected override IEnumerator mach_transition_on()
		{
			yield return base.mach_transition_on();
			yield return m_tile_controller.TransitionOn();
		}
		// ------------------------------------------------------------------------
		void select_left()
		{
			m_tile_controller.SelectLeft();
		}

		// ------------------------------------------------------------------------
		void select_right()
		{
			m_tile_controller.SelectRight();
		}

		// ------------------------------------------------------------------------
		IEnumerator on_interact()
		{
			yield return m_tile_controller.Interact();
		}

		// ------------------------------------------------------------------------
		SponsorCardDataElement make_sponsor_data( SponsorDisplayInfo display )
		{
			var sponsor_data_element = MachDataElementUtil.MakeSponsorCardDataElement( display.sponsorDisplay );
			sponsor_data_element.SetPayload( display.sponsorDisplay.id );
			return sponsor_data_element;
		}
		// ----------------------------------------------------------------------------
		void create_sponsor_tiles( List<SponsorDisplayInfo> display_list )
		{
			var tile_list = new List<SponsorCard>();
			var element_list = new List<SponsorCardDataElement>();

			foreach( var display in display_list )
			{
				element_list.Add( make_sponsor_data( display ) );
			}

			// The smaller of the sponsor count and the visible size. For example, 2 sponsors with
			// 3 visible slots need 2 tiles and shrink the visible size to 2, while 5 sponsors need
			// 3 tiles and leave it unchanged.
			int required_elements = element_list.Count < m_tile_controller.GetVisibleListSize() ? element_list.Count : m_tile_controller.GetVisibleListSize();

			// tile_list is new and empty here, so this branch runs whenever at least one tile is
			// needed.
			if( tile_list == null || tile_list.Count < required_elements )
			{
				int i;
				for( i = 0; i < required_elements; ++i )
				{
					tile_list.Add( instantiate_visual_element() );
				}

				if( i < m_tile_controller.GetVisibleListSize() )
				{
					m_tile_controller.SetVisibleListSize( i );
				}
			}

			// An empty list gives an empty starting id.
			var first_title_id = element_list.Count > 0 ? element_list[ 0 ].GetId() : "";

			// force layout now so we can get the correct sizes for each tile
			m_visual_layout_group.enabled = true;
			LayoutRebuilder.ForceRebuildLayoutImmediate( m_visual_layout_group.gameObject.GetComponent<RectTransform>() );
			// The group is switched off again right after, so it arranges the tiles only during
			// this one rebuild.
			m_visual_layout_group.enabled = false;

			m_tile_controller.Initialize( element_list, first_title_id, m_anim_system );
		}
		// ------------------------------------------------------------------------
		SponsorId get_selected_payload()
		{
			return m_tile_controller.GetSelectedPayload<SponsorId>();
		}
		// ------------------------------------------------------------------------
		void set_title( string title_text )
		{
			m_tile_controller.SetTitle( title_text );
		}
		// ------------------------------------------------------------------------
		void set_description( int season_length )
		{
			// The style tags are TextMeshPro rich text; season_length is the schedule count the
			// handler sends.
			m_description.text = "Accept a <style=\"Accent\">sponsor</style> offer for your team. There will be <style=\"Accent\">" + season_length + " races</style> next season.";
		}
		// ------------------------------------------------------------------------
		SponsorCard instantiate_visual_element()
		{
			var tile = Instantiate( m_visual_prefab );
			// Each tile is attached under the button point with zero local position and unit
			// scale.
			tile.transform.SetParent( m_button_attach_point );
			tile.transform.localPosition = Vector3.zero;
			tile.transform.localScale = Vector3.one;
			return tile;
		}
	};
	// ------------------------------------------------------------------------
}
