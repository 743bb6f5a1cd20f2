/*
 * Plain data passed between the series involvement handler and its screen: the cost figures for
 * the confirm prompt, one summary per series card, and the value returned when the screen closes.
 */
using DORNEMEX.UI.MachUI;
using DORNEMEX.GameState;
using DORNEMEX.Types;

namespace DORNEMEX.UI.Screens.Career_SeriesInvolvementSelection
{
	// --------------------------------------------------------------------------------
	struct CostDisplay
	{
		/// <summary>
		/// total is the summed new-team cost, canAfford is whether total fits the player's money,
		/// and seriesCount is the number of joined series.
		/// </summary>
		public int total;
		public bool canAfford;
		public int seriesCount;

		public CostDisplay( int _total, bool can_afford, int series_count )
		{
			total = _total;
			canAfford = can_afford;
			seriesCount = series_count;
		}
	}

	// ------------------------------------------------------------------------
	public class SeriesInvolvementSummary
	{
		public readonly LeagueId leagueId;
		public readonly int starCount;
		public readonly int teamCost;
		/// <summary>
		/// The handler fills hasTeam with whether the league team is started and isActive with
		/// whether the player is currently in that league; the screen reads hasTeam but not
		/// isActive.
		/// </summary>
		public readonly bool hasTeam;
		public readonly bool isActive;

		// --------------------------------------------------------------------
		public SeriesInvolvementSummary( LeagueId _league, int star_count, int team_cost, bool has_team, bool is_active )
		{
			leagueId = _league;
			starCount = star_count;
			teamCost = team_cost;
			hasTeam = has_team;
			isActive = is_active;
		}
	}
	// ------------------------------------------------------------------------
	public class Career_SeriesInvolvementSelectionReturn : HandlerReturn
	{
		/// <summary>
		/// Set true only by an exit with HA_ACCEPT.
		/// </summary>
		public bool accept      = false;
		public Career_SeriesInvolvementSelectionReturn( HandlerAction action_to_exit  ) : base( action_to_exit ) {}
	}
}
