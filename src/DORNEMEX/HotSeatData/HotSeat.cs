/*
 * Builds one career hot-seat offer from a template IHotSeat, the team the player would join and
 * the persona being replaced. The constructor copies the template's id, required finish position,
 * payout and ranking, then rolls a random chassis for the team once. After that, only the
 * offer-displayed flag can change, through SetWasOfferDisplayed.
 */
using UnityEngine;

namespace DORNEMEX.HotSeatData
{
 	public class HotSeat : IHotSeat, IIdResourceType<HotSeatId>
    {
		HotSeatId m_id;								// The unique id of this hot seat during this career
		HotSeatId m_asset_id;								// The unique id of this hot seat asset
		int m_finish_pos_required;							// The finish position required to enter the hot seat
		int m_payout;										// Payout for completing the hot seat
		int m_ranking;										// Difficulty ranking
		IPersona m_persona_to_replace;
		ITeamInfo m_team;
		TeamChassis m_all_chassis;
		bool m_was_offer_displayed;

		public int finishPosRequired { get { return m_finish_pos_required; } }
		public int payout { get { return m_payout; } }
		public int ranking { get { return m_ranking; } }
		public IPersona personaToReplace { get { return m_persona_to_replace; } }
		public ITeamInfo team { get { return m_team; } }
		public HotSeatId id { get { return m_id; } }
		public TeamChassis allChassis { get { return m_all_chassis; } }
		public bool wasOfferDisplayed { get { return m_was_offer_displayed; } }
		
		/// <summary>
		/// Picks a performance band from the team's league and ranking. Ranking 4 uses low cap to
		/// mid cap, ranking 5 uses mid cap to high cap, and any other ranking uses minimum to low
		/// cap. Each of the five part values is then drawn on its own from that band.
		/// </summary>
		TeamChassis create_random_chassis(ITeamInfo team_info)
		{
			var min_pts = DORNEMEX.Game.TeamDataLibrary.GetPartPerformanceMinimum(team_info.league);
			var max_pts = DORNEMEX.Game.TeamDataLibrary.GetPartPerformanceLowCap(team_info.league);
			if(team_info.ranking == 4)
			{
				min_pts = DORNEMEX.Game.TeamDataLibrary.GetPartPerformanceLowCap(team_info.league);
				max_pts = DORNEMEX.Game.TeamDataLibrary.GetPartPerformanceMidCap(team_info.league);
			}
			if(team_info.ranking == 5)
			{
				min_pts = DORNEMEX.Game.TeamDataLibrary.GetPartPerformanceMidCap(team_info.league);
				max_pts = DORNEMEX.Game.TeamDataLibrary.GetPartPerformanceHighCap(team_info.league);
			}
			
			// The int overload of Random.Range excludes its upper bound, so the +1 makes max_pts
			// reachable; with a band of 10 to 20, each part lands in 10..20.
			int frame = UnityEngine.Random.Range(min_pts, max_pts + 1);
			int body = UnityEngine.Random.Range(min_pts, max_pts + 1);
			int engine = UnityEngine.Random.Range(min_pts, max_pts + 1);
			int drive = UnityEngine.Random.Range(min_pts, max_pts + 1);
			int driver = UnityEngine.Random.Range(min_pts, max_pts + 1);
			
			return new TeamChassis(frame, body, engine, drive, driver);
		}

		public void SetWasOfferDisplayed(bool was_offer_displayed)
		{
			m_was_offer_displayed = was_offer_displayed;
		}
		
		/// <summary>
		/// The chassis is rolled here and never rerolled, so the same offer shows the same parts
		/// every time it is read. The displayed flag starts false.
		/// </summary>
		public HotSeat(IHotSeat hot_seat_info, ITeamInfo team_info, IPersona persona_to_replace)
        {
			m_id = hot_seat_info.id;
			m_finish_pos_required = hot_seat_info.finishPosRequired;
			m_payout = hot_seat_info.payout;
			m_ranking = hot_seat_info.ranking;
			m_persona_to_replace = persona_to_replace;
			m_team = team_info;
			
			// Runs after the fields are set, but it reads only team_info, so it depends on the
			// team's league and ranking, not on the template.
			m_all_chassis = create_random_chassis(team_info);
        }
    }
}
