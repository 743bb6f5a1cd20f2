using System.Collections;
using System.Collections.Generic;

using DORNEMEX.UI.MachUI;
using DORNEMEX.Types;

using DORNEMEX.GameState;

namespace DORNEMEX.UI.Screens.Career_SponsorSelection
{
	public struct SponsorDisplayInfo
	{
		public SponsorDisplay sponsorDisplay;
		public LeagueId series;

		public SponsorDisplayInfo( SponsorDisplay sponsor_display, LeagueId _series )
		{
			sponsorDisplay = sponsor_display;
			series = _series;
		}
	}

	// ------------------------------------------------------------------------
	public class Career_SponsorSelectionReturn : HandlerReturn
	{
		/// <summary>
		/// True only on the accept exit; GetExitValue's HA_EXIT result leaves it false and
		/// selectedSponsor unset.
		/// </summary>
		public bool accept		= false;
		public SponsorId selectedSponsor;

		public Career_SponsorSelectionReturn( HandlerAction action_to_exit ) : base( action_to_exit ) {}
	}

	// --------------------------------------------------------------------------------
	public class Career_SponsorSelectionHandler : AMachScreenHandler<Career_SponsorSelectionReturn>
	{
		/// <summary>
		/// Set only by accept and checked each frame by the update loop.
		/// </summary>
		bool m_should_exit;

		// ----------------------------------------------------------------
		public Career_SponsorSelectionHandler() : base( typeof( Career_SponsorSelection ).ToString(), HandlerAction.HA_PRESENT ) {}

		// ----------------------------------------------------------------------------
		protected override void mach_init()
		{
			var series = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;

			set_season_count( series );

			init_sponsor_list( series );

			// Both screen messages are sent before the base init runs.
			base.mach_init();
		}

		// ----------------------------------------------------------------------------
		protected override IEnumerator mach_update()
		{
			while( !m_should_exit )
			{
				if( m_input_state.ACCEPT_BTN )
				{
					var ret = new Career_SponsorSelectionReturn( HandlerAction.HA_ACCEPT );
					// Reads the selected card's payload, which make_sponsor_data set to the
					// sponsor id.
					ret.selectedSponsor = m_screen.GetValue<SponsorId>( "GetSelectedPayload" );
					ret.accept = true;
					SetReturnValue( ret );
					m_should_exit = true;
				}
				else if( m_input_state.LEFT )
				{
					m_screen.DoImmediateAction("SelectLeft");
				}
				else if( m_input_state.RIGHT )
				{
					m_screen.DoImmediateAction("SelectRight");
				}

				yield return null;
			}
		}

		// -----------------------------------------------------------------
		public override Career_SponsorSelectionReturn GetExitValue()
		{
			return new Career_SponsorSelectionReturn( HandlerAction.HA_EXIT );
		}
		// ----------------------------------------------------------------------------
		void init_sponsor_list(LeagueId series)
		{
			// Every available sponsor is passed on in the order career progress returns them.
			var sponsors = get_career_progress().GetAvailableSponsors( series );

			var data = new List<SponsorDisplayInfo>();
			for( int i = 0; i < sponsors.Count; ++i )
			{
				data.Add( new SponsorDisplayInfo( sponsors[i], series ) );
			}

			m_screen.DoImmediateAction<List<SponsorDisplayInfo>>("CreateDisplay", data );
		}
		// ----------------------------------------------------------------------------
		void set_season_count( LeagueId series )
		{
			// The season length is the number of entries in this league's season schedule.
			var season_length = get_career_progress().GetSeasonProgressByLeague( series ).GetSeasonSchedule().Count;
			m_screen.DoImmediateAction<int>( "SetSeasonLength", season_length );
		}
		// ----------------------------------------------------------------------------
		ICareerProgress get_career_progress()
		{
			return GSProxy.gameState.GetCareerProgress();
		}
	};
}
