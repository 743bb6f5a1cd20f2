/*
 * Shows one card per unlocked series in a horizontal menu, and the handler drives it only through
 * the named messages registered at init. The handler first sends InitController with the series
 * summaries, which builds the card data and one button per card. Later messages find a card by the
 * series short name. Each card holds a bool payload meaning joined (true) or skipped (false);
 * toggling flips it and GetLeagueInvolvement reads it back. A card with both its enabled and
 * selectable flags cleared counts as disabled, while enabled cleared but selectable kept counts as
 * frozen.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using TMPro;

using DORNEMEX.UI.MachUI;
using DORNEMEX.GameState;
using DORNEMEX.Utility;
using DORNEMEX.Types;

using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;


namespace DORNEMEX.UI.Screens.Career_SeriesInvolvementSelection
{
	// ------------------------------------------------------------------------
	public class Career_SeriesInvolvementSelection : AMachScreen
	{
		/// <summary>
		/// Owns the card data, the current selection and each card's enabled and selectable flags;
		/// every message handler below delegates to it.
		/// </summary>
		[SerializeField] SeriesInvolvementHorizontalMenuController m_controller;
		/// <summary>
		/// Prefab cloned once per card when the controller is initialised.
		/// </summary>
		[SerializeField] GameObject m_button;
		[SerializeField] TextMeshProUGUI m_wallet;
		[SerializeField] TextMeshProUGUI m_total_cost;
		[SerializeField] TextMeshProUGUI m_series_selected_count;
		[SerializeField] ButtonPrompt m_accept_button; // this is for joining and skipping a series
		[SerializeField] ButtonPrompt m_confirm_button; // this is to finish and confirm your series involvement
		[SerializeField] Image m_confirm_background; // black background image behind m_confirm_button that highlights when correct conditions are met
		/// <summary>
		/// Plays its VisualOnInteract state when the OnInteract message is handled.
		/// </summary>
		[SerializeField] Animator m_confirm_anim;

		const string JOIN = "Participate";
		const string SKIP = "Skip";
		/// <summary>
		/// Base text of the confirm prompt; set_cost appends the total price in parentheses when it
		/// is above zero.
		/// </summary>
		const string CONFIRM = "Lock Selection Choices";

		// ------------------------------------------------------------------------
		protected override void mach_init()
		{
			// The handler calls immediate actions without yielding on them, yields on the
			// coroutines of the two RegisterAction entries, and reads the RegisterRequest entries
			// through GetValue.
			m_msg_handler_registry.RegisterImmediateAction<List<SeriesInvolvementSummary>>( "InitController", init_settings_controller );
			m_msg_handler_registry.RegisterImmediateAction( "SelectRight", m_controller.SelectRight );
			m_msg_handler_registry.RegisterImmediateAction( "SelectLeft", m_controller.SelectLeft );
			m_msg_handler_registry.RegisterAction( "OnInteractToggleSeries", on_interact_toggle_series );
			m_msg_handler_registry.RegisterAction( "OnInteract", on_interact_confirm );

			m_msg_handler_registry.RegisterImmediateAction( "ToggleSelectedOption", toggle_selected_option );

			m_msg_handler_registry.RegisterImmediateAction<LeagueId>( "SetSelection", set_selection );
			m_msg_handler_registry.RegisterImmediateAction<LeagueId>( "DisableOption", disable_option );
			m_msg_handler_registry.RegisterImmediateAction<LeagueId>( "SetOptionToJoin", set_option_to_join );
			m_msg_handler_registry.RegisterImmediateAction<LeagueId>( "SetOptionToSkip", set_option_to_skip );
			m_msg_handler_registry.RegisterImmediateAction<LeagueId>( "SetOptionFrozen", set_option_frozen );
			m_msg_handler_registry.RegisterImmediateAction<LeagueId>( "SetOptionUnfrozen", set_option_unfrozen );
			m_msg_handler_registry.RegisterImmediateAction<LeagueId>( "SetOptionToAlreadyConfirmed", set_option_to_already_confirmed );
			m_msg_handler_registry.RegisterImmediateAction<int>( "SetWallet", set_wallet );
			m_msg_handler_registry.RegisterImmediateAction<CostDisplay>( "SetCost", set_cost );
			m_msg_handler_registry.RegisterImmediateAction( "UpdateAcceptButton", update_accept_button );

			// Both checks only read back the enabled and selectable flags that DisableOption and
			// SetOptionFrozen set.
			m_msg_handler_registry.RegisterRequest<LeagueId, bool>( "IsOptionDisabled", option_is_disabled );
			m_msg_handler_registry.RegisterRequest<LeagueId, bool>( "IsOptionFrozen", option_is_frozen );
			m_msg_handler_registry.RegisterRequest<LeagueId, bool>( "GetLeagueInvolvement", get_involvement );
		}

		// ------------------------------------------------------------------------
		void init_settings_controller( List<SeriesInvolvementSummary> summary_list )
		{
			// Cards are built in the handler's list order, and every card starts with payload
			// false and not confirmed; summary.isActive is not passed on, so the handler's later
			// SetOptionToJoin calls are what mark planned series as joined.
			var slot_list = new List<SeriesInvolvementCardDataElement>();

			for( int i = 0; i < summary_list.Count; ++i )
			{
				var summary = summary_list[ i ];
				// The short name goes in as the card's first argument, and every other handler
				// here looks cards up by that same short name.
				var info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo( summary.leagueId );
				slot_list.Add( make_data_element( info.shortName, info.logo, summary.starCount, summary.teamCost, summary.hasTeam, false, false ) );
			}

			// One button instance per card must be added before Initialize is called.
			for( int i = 0; i < slot_list.Count; ++i )
			{
				var button = GameObject.Instantiate( m_button );
				m_controller.AddButton( button );
			}

			// Selection starts on the first card, which is the highest league given the handler's
			// reversed order; an empty summary list makes this index throw.
			var starting_selection_id = slot_list[0].GetId();

			m_controller.Initialize( slot_list, starting_selection_id, m_anim_system );
		}

		// ------------------------------------------------------------------------
		SeriesInvolvementCardDataElement make_data_element( string series_name, Sprite series_logo, int star_count, int team_cost, bool has_team, bool is_involved, bool is_confirmed )
		{
			// is_involved goes both into the card's shown state and, through SetPayload, into the
			// bool payload; toggle_selected_option keeps the two in step afterwards.
			var data = new SeriesInvolvementCardDataElement( series_name, series_logo, star_count, team_cost, has_team, is_involved, false, is_confirmed );
			data.SetPayload( is_involved );
			return data;
		}

		// ------------------------------------------------------------------------
		static string get_league_string( LeagueId league )
		{
			// Looks the league info up again on every call to get the short name used as the card
			// id.
			return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo( league ).shortName;
		}

		// ------------------------------------------------------------------------
		void disable_option( LeagueId league )
		{
			var id = get_league_string( league );
			// Clearing both flags is the exact state option_is_disabled tests for.
			m_controller.SetIsEnabledById( id, false );
			m_controller.SetIsSelectableById( id, false );
		}

		// ------------------------------------------------------------------------
		bool option_is_disabled( LeagueId league )
		{
			var id = get_league_string( league );
			// True only when both flags are false; a frozen card (enabled false, selectable true)
			// gives false here.
			return !m_controller.GetIsEnabledById( id ) && !m_controller.GetIsSelectableById( id );
		}

		// ------------------------------------------------------------------------
		void set_option_to_skip( LeagueId league )
		{
			var id = get_league_string( league );
			// Only the payload changes; unlike toggle_selected_option, the card's shown
			// involvement is not updated or pushed back to the controller.
			m_controller.GetDataElement( id ).SetPayload(false);
		}

		// ------------------------------------------------------------------------
		void set_option_to_join( LeagueId league )
		{
			var id = get_league_string( league );
			// Same as set_option_to_skip with true; the handler sends this for series already in
			// the saved plan.
			m_controller.GetDataElement( id ).SetPayload(true);
		}

		// ------------------------------------------------------------------------
		void toggle_selected_option()
		{
			// Reads the selected card's payload, flips it, writes it back, then sets the card's
			// involved flag to match. For example, a skipped card with payload false becomes true
			// and is shown as involved.
			var is_series_involved = m_controller.GetSelectedPayload<bool>();
			var cur_id = m_controller.GetCurrentSelectedID();
			var new_involvment = !is_series_involved;

			// update payload (used for GetLeagueInvolvement)
			m_controller.GetDataElement( cur_id ).SetPayload( new_involvment );

			// update visual
			var data = m_controller.GetDataElement( m_controller.GetCurrentSelectedID() );
			data.SetIsInvolved( new_involvment );
			// Passing the changed element back is what makes the card visual redraw.
			m_controller.UpdateDataElement( cur_id, data );
		}

		// ------------------------------------------------------------------------
		bool option_is_frozen( LeagueId league )
		{
			var id = get_league_string( league );
			// Frozen means enabled false while still selectable, the state set_option_frozen
			// leaves behind.
			return !m_controller.GetIsEnabledById( id ) && m_controller.GetIsSelectableById( id );
		}

		// ------------------------------------------------------------------------
		void set_option_frozen( LeagueId league )
		{
			var id = get_league_string( league );
			// Selectable is left untouched, so the player can still move onto a frozen card.
			m_controller.SetIsEnabledById( id, false );
		}

		// ------------------------------------------------------------------------
		void set_option_unfrozen( LeagueId league )
		{
			var id = get_league_string( league );
			m_controller.SetIsEnabledById( id, true );
		}


		// ------------------------------------------------------------------------
		void set_option_to_already_confirmed( LeagueId league )
		{
			// Marks the card as already confirmed; the handler pairs this with DisableOption for
			// planned series whose post-season is complete.
			var id = get_league_string( league );
			var data = m_controller.GetDataElement( id );
			data.SetIsConfirmed( true );

			m_controller.UpdateDataElement( id, data );
		}

		// ------------------------------------------------------------------------
		bool get_involvement( LeagueId league )
		{
			var id = get_league_string( league );
			// Reads the bool payload; true means the player has joined this series.
			return m_controller.GetPayloadById<bool>( id );
		}

		// ------------------------------------------------------------------------
		void set_selection( LeagueId league )
		{
			var id = get_league_string( league );
			m_controller.SetSelectedById( id );
		}

		// ------------------------------------------------------------------------
		void set_wallet( int cash )
		{
			// Formatted without a currency symbol, unlike the total cost in set_cost, which uses
			// MakeCashString.
			m_wallet.text = StringUtil.MakeCashStringWithoutCurrencySymbol( cash );
		}

		// ------------------------------------------------------------------------
		void update_accept_button()
		{
			var selected = m_controller.GetCurrentSelectedID();
			// The prompt is shown only for an enabled card; frozen and disabled cards hide it.
			var enabled = m_controller.GetIsEnabledById( selected );

			if( enabled )
			{
				var involved = m_controller.GetSelectedPayload<bool>();

				m_accept_button.ShowImageAndText( true );

				// Label follows the payload: a joined card offers removal and a skipped card
				// offers adding.
				m_accept_button.SetButtonPromptText( involved ? "Remove Series" : "Add Series" );
			}
			else
			{
				m_accept_button.ShowImageAndText( false );
			}
		}

		// ------------------------------------------------------------------------
		void set_cost( CostDisplay display_info )
		{
			// Worked case: total 0 with seriesCount 0 shows "--" and the bare CONFIRM text, grayed
			// out. A total of 3000 that can be afforded, with 2 series, shows "2 Series", the
			// price in parentheses on the prompt, full colour and the selected background.
			var price_str = StringUtil.MakeCashString( display_info.total );

			m_total_cost.text = price_str;
			m_total_cost.color = display_info.canAfford ? MachStyleSupplier.mainTextColorSelected : MachStyleSupplier.tileWarningTextColor;

			m_series_selected_count.text = display_info.seriesCount > 0 ? string.Format( "{0} Series", display_info.seriesCount ) : "--";

			// Same condition the handler checks before it accepts the alt button, so the prompt's
			// look matches whether confirming will work.
			bool can_confirm = display_info.canAfford && display_info.seriesCount > 0;

			m_confirm_button.SetButtonPromptText( CONFIRM + ( display_info.total > 0 ? string.Format( " ({0})", price_str ) : "" ) );
			m_confirm_button.SetGrayscale( !can_confirm );
			m_confirm_background.color = can_confirm ? MachStyleSupplier.tileBackgroundSelectedColor : MachStyleSupplier.tileBackgroundColor;
		}

		// ------------------------------------------------------------------------
		IEnumerator on_interact_toggle_series()
		{
			// The handler yields on this controller animation right after a toggle.
			yield return m_controller.Interact();
		}

		// ------------------------------------------------------------------------
		IEnumerator on_interact_confirm()
		{
			var play_sfx = false;
			// The sound flag is off, so only the confirm animator's VisualOnInteract state plays.
			var sfx_struct = new DORNEMEXAnimator( m_confirm_anim, "VisualOnInteract", play_sfx );

			yield return m_anim_system.PlayTransition( sfx_struct, false );
		}

		// ------------------------------------------------------------------------
		protected override IEnumerator mach_transition_on()
		{
			// Transitions are delegated entirely to the menu controller.
			yield return m_controller.TransitionOn();
		}

		// ------------------------------------------------------------------------
		protected override IEnumerator mach_transition_off()
		{
			yield return m_controller.TransitionOff();
		}
	};
}
