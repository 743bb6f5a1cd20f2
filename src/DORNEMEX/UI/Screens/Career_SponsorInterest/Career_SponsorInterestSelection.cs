/*
 * Shows a fixed row of sponsor cards for the current series, with no input except backing out. The
 * handler reads every sponsor for the series from career progress and sorts them by rank, then
 * signing bonus. For each sponsor it works out whether it is current, whether it is the first
 * still possible, and how many races away it is, then sends the list through CreateDisplay. The
 * screen turns each entry into a card data element, fills its serialized cards by index, and
 * cascades their transition-on animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DORNEMEX.UI.MachUI;
using DORNEMEX.GameState;
using DORNEMEX.UI.Elements.MachElements;

using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.Career_SponsorInterest
{
	// ------------------------------------------------------------------------
	public class Career_SponsorInterest : AMachScreen
	{
		/// <summary>
		/// The number of cards is set by the scene; create_sponsor_tiles fills them by index.
		/// </summary>
		[SerializeField] SponsorInterestCard[] m_sponsor_displays;

		/// <summary>
		/// Delay between successive cards starting VisualTransitionOn in the cascade.
		/// </summary>
		const float SPONSOR_DISPLAY_CASCADE_DELAY = 0.1f;
		// ----------------------------------------------------------------------------
		protected override void mach_init()
		{
			m_msg_handler_registry.RegisterImmediateAction<List<SponsorInterestDisplayInfo>>( "CreateDisplay", create_sponsor_tiles );
		}
		// ----------------------------------------------------------------------------
		IEnumerator no_controller_animation()
		{
			// no Controller; do nothing
			yield return null;
		}
		// ------------------------------------------------------------------------
		protected override IEnumerator mach_transition_on()
		{
			yield return base.mach_transition_on();
			// Copies the card array into a list for CascadeTransition.
			var list = new List<SponsorInterestCard>();
			for( int i = 0; i < m_sponsor_displays.Length; ++i )
			{
				list.Add( m_sponsor_displays[ i ] );
			}

			// The base transition finishes first, then the cards cascade; no_controller_animation
			// fills the controller step, since this screen has no controller.
			yield return AnimationHelper.CascadeTransition( m_anim_system, list, no_controller_animation, "VisualTransitionOn", SPONSOR_DISPLAY_CASCADE_DELAY );
		}

		// ------------------------------------------------------------------------
		SponsorInterestCardDataElement create_data_element( SponsorInterestDisplayInfo display_info )
		{
			// The part discount is multiplied by 100 and rounded, so 0.15 arrives as 15.
			var element = new SponsorInterestCardDataElement(
				display_info.sponsorDisplay.sponsor.id.ToString()
				, display_info.sponsorDisplay.sponsor.logo
				, display_info.sponsorDisplay.sponsor.racePayout
				, display_info.sponsorDisplay.sponsor.signingBonus
				, Mathf.RoundToInt( display_info.sponsorDisplay.sponsor.partDiscount * 100 )
				, display_info.sponsorDisplay.sponsor.discountBrandLogo
				, display_info.isCurrent
				, display_info.isAvailable
				, display_info.isUpcoming
				, display_info.isUpNext
				, display_info.showcaseRequirement
				, display_info.nextShowcaseDescription
				, display_info.showcaseAvailable
				, display_info.raceAvailable
				, display_info.opportunityHasPassed );

			// The payload is the sponsor id itself; the card id above is its string form.
			element.SetPayload( display_info.sponsorDisplay.sponsor.id );
			return element;
		}
		// ----------------------------------------------------------------------------
		void create_sponsor_tiles( List<SponsorInterestDisplayInfo> display_list )
		{
			var sponsor_data = new List<SponsorInterestCardDataElement>();
			for( int i_sponsor = 0; i_sponsor < display_list.Count; ++i_sponsor )
			{
				sponsor_data.Add( create_data_element( display_list[ i_sponsor ] ) );
			}

			// Each card takes the entry at its own index, so the list needs at least as many
			// entries as there are cards; extra entries are not shown.
			for( int i_display = 0; i_display < m_sponsor_displays.Length; ++i_display )
			{
				m_sponsor_displays[i_display].SetData( sponsor_data[i_display] );
			}
		}
	};

	// ------------------------------------------------------------------------
	public struct SponsorInterestDisplayInfo
	{
		public SponsorStatusDisplay sponsorDisplay;
		public LeagueId series;
		public bool isCurrent;
		public bool isAvailable;
		public bool isUpcoming;
		public bool isUpNext;
		public string showcaseRequirement;
		public string nextShowcaseDescription;
		/// <summary>
		/// showcaseAvailable and raceAvailable carry the handler's ju_sc_race and ju_race values.
		/// </summary>
		public int showcaseAvailable;
		public int raceAvailable;
		public bool opportunityHasPassed;


		public SponsorInterestDisplayInfo(
			SponsorStatusDisplay sponsor_display,
			LeagueId _series,
			bool is_current,
			bool is_available,
			bool is_upcoming,
			bool is_up_next,
			string requirement_discription,
			string next_showcase_description,
			int showcase_available,
			int race_available,
			bool opportunity_has_passed )
		{
			sponsorDisplay = sponsor_display;
			series = _series;
			isCurrent = is_current;
			isAvailable = is_available;
			isUpcoming = is_upcoming;
			isUpNext = is_up_next;
			showcaseRequirement = requirement_discription;
			nextShowcaseDescription = next_showcase_description;
			showcaseAvailable = showcase_available;
			raceAvailable = race_available;
			opportunityHasPassed = opportunity_has_passed;
		}
	}

	// ------------------------------------------------------------------------
	public class Career_SponsorInterestReturn : HandlerReturn
	{
		public Career_SponsorInterestReturn( HandlerAction action_to_exit ) : base( action_to_exit ) {}
	}

	//--------------------------------------------------------------------------------
	public class Career_SponsorInterestHandler : AMachScreenHandler<Career_SponsorInterestReturn>
	{
		/// <summary>
		/// Set once at init from the current league and not changed afterwards.
		/// </summary>
		LeagueId m_desired_series;

		// --------------------------------------------------------------------
		public Career_SponsorInterestHandler() : base( typeof( Career_SponsorInterest ).ToString(), HandlerAction.HA_PRESENT ) {}

		// ----------------------------------------------------------------------------
		protected override void mach_init()
		{
			m_desired_series = LeagueManager.GetCurrentLeagueId();
			init_display( m_desired_series );
		}

		// ----------------------------------------------------------------------------
		protected override IEnumerator mach_update()
		{
			bool should_exit = false;
			while( !should_exit )
			{
				// Cancel is the only input read; it returns HA_BACK.
				if( m_input_state.CANCEL_BTN )
				{
					SetReturnValue( new Career_SponsorInterestReturn( HandlerAction.HA_BACK ) );
					should_exit = true;
				}

				yield return null;
			}
		}

		// ------------------------------------------------------------------------
		protected override string get_tab_name()
		{
			return "Sponsors";
		}

		// --------------------------------------------------------------------
		public override Career_SponsorInterestReturn GetExitValue()
		{
			return new Career_SponsorInterestReturn( HandlerAction.HA_EXIT );
		}

		// ---------
		void init_display( LeagueId series )
		{
			init_sponsor_list( series );
		}
		// ------------------------------------------------------------------------
		void init_sponsor_list( LeagueId series )
		{
			// get the sponsor information for the current series, not user selectable
			List<SponsorStatusDisplay> sponsors;

			var career_progress = get_career_progress();
			sponsors = career_progress.GetAllSponsors( series );
			// Ascending rank, with ties broken by ascending signing bonus; for example, at equal
			// rank a bonus of 500 comes before 800.
			sponsors.Sort( sort_by_rank );
			// Null when the player owns no team in this series, so no card is marked current.
			var cur_sponsor_id = is_valid_series( series ) ? career_progress.GetSponsor( series ).sponsor.id : null;


			var season_progress = career_progress.GetSeasonProgressByLeague( series );
			season_progress.GetSeasonSchedule();

			int event_idx = season_progress.GetCurrentEventIdx();

			// Only the first sponsor in sorted order whose stillPossible is true is marked
			// upcoming.
			bool upcoming_sponsor_found = false;

			var data = new List<SponsorInterestDisplayInfo>();
			for( int i = 0; i < sponsors.Count; ++i )
			{
				var id = sponsors[i].sponsor.id;

				bool is_current = cur_sponsor_id == id;
				bool unavailable = !sponsors[i].stillPossible;

				bool upcoming = false;

				if( !unavailable && !upcoming_sponsor_found )
				{
					upcoming = true;
					upcoming_sponsor_found = true;
				}

				// One more than nextCurrentShowcaseIdx.
				int ju_sc_race = sponsors[i].nextCurrentShowcaseIdx + 1;
				int ju_race = sponsors[i].nextRaceCount;

				var str_req = StringUtil.MakeGoalDescription( sponsors[i].sponsor.standingsPosRequirement, false );

				// Example: nextRaceCount 5 at event_idx 2 gives 2, so the text is "Upcoming in 2
				// race" plus PluralSuffix(2); at event_idx 4 it gives 0 and "Up Next"; a negative
				// result leaves the text empty.
				var remain_races = ju_race - event_idx - 1;

				var arrives = remain_races == 0;


				var remain_str = "";

				if( remain_races > 0 )
				{
					remain_str = "Upcoming in " + remain_races + " race" + StringUtil.PluralSuffix( remain_races );
				}

				if( arrives )
				{
					remain_str = "Up Next";
				}

				// isAvailable comes from sponsorAvailable, and opportunityHasPassed is the inverse
				// of stillPossible.
				data.Add( new SponsorInterestDisplayInfo( sponsors[i], series, is_current, sponsors[i].sponsorAvailable, upcoming, arrives, str_req, remain_str, ju_sc_race, ju_race, unavailable ) );
			}

			m_screen.DoImmediateAction<List<SponsorInterestDisplayInfo>>( "CreateDisplay", data );
		}

		// ------------------------------------------------------------------------
		LeagueId get_next_valid_series( LeagueId series )
		{
			return LeagueManager.NextValidLeague( series );
		}

		// ------------------------------------------------------------------------
		bool is_valid_series( LeagueId series )
		{
			// A series is valid here only when the player owns a team in it.
			return get_career_progress().HasPlayerOwnedTeamInLeague( series );
		}

		// ------------------------------------------------------------------------
		ICareerProgress get_career_progress()
		{
			return GSProxy.gameState.GetCareerProgress();
		}

		// ------------------------------------------------------------------------
		int sort_by_rank( SponsorStatusDisplay a, SponsorStatusDisplay b )
		{
			if( a.sponsor.rank != b.sponsor.rank )
			{
				return a.sponsor.rank - b.sponsor.rank;
			}

			return a.sponsor.signingBonus - b.sponsor.signingBonus;
		}
	};
	// ------------------------------------------------------------------------
}
