/*
 * Drives the career stats screen. It gathers season rows from the game state, sends them to the
 * Career_Stats screen through named immediate actions, and then checks input once per frame until
 * cancel is pressed. Seasons use one global index: stored past seasons come first, and the index
 * equal to the stored count is the in-progress season. ALT1 steps back to the previous stored
 * season that includes the player and returns to the current season when none is left. Current
 * rows are built from live standings, while historic rows come from stored per-participant totals.
 */
using System.Collections;
using System.Collections.Generic;

namespace DORNEMEX.UI.Screens.Career_Stats
{
	using GameState;
	using UI;
	using UI.MachUI;
	using UI.Screens.Career_Stats;
	using HandlerAction = MachUI.HandlerAction;
    using DORNEMEX.UI.Elements.MachElements;

    public class Career_StatsReturn : MachUI.HandlerReturn
	{
		public Career_StatsReturn(HandlerAction action_to_exit)
			: base(action_to_exit)
		{
		}
	}

	public class Career_StatsHandler : MachUI.AMachScreenHandler<Career_StatsReturn>
	{
		/// <summary>
		/// Uses the Career_Stats type name as the screen id, which ties this handler to that screen
		/// class.
		/// </summary>
		public Career_StatsHandler() : base(typeof(Career_Stats).ToString(), HandlerAction.HA_PRESENT)
		{
		}

		private static ICareerProgress get_career_progress() => GSProxy.gameState.GetCareerProgress();

		private static ICareerCompany get_career_company() => GSProxy.gameState.GetCareerCompany();

		/// <summary>
		/// Bundles everything update_screen_stats sends for one season: the title number, the row
		/// kind and the rows.
		/// </summary>
		private struct SeasonStats
		{
			public int seasonNumber;
			public List<StatPacket> driverStats;
			public SeasonStatsType type;
		}

		/// <summary>
		/// Rows follow the points-sorted standings. Career_Stats numbers rows in that order, so
		/// position 1 is the points leader. Races is -1 in every row built here.
		/// </summary>
		private static List<StatPacket> get_current_season_stat_packets()
		{
			var progress = get_career_progress();
			var stats = new List<StatPacket>();

			var playerId = progress.GetCurrentSeasonProgress().GetPlayerParticipantId();
			var leagueId = LeagueManager.GetCurrentLeagueId();
			var view = progress.GetSeasonProgressViewModelByLeague(leagueId);
			var standings = view.GetPointsSortedStandings();

			foreach (var participant in standings)
			{
				var participantId = participant.participantId;
				stats.Add(new StatPacket(
					participant.driverName,
					participant.LookupDriverNumberImg(),
					participant.championshipPoints,
					progress.CalcSeasonPoles(participantId),
					progress.CalcSeasonTop20s(participantId),
					progress.CalcSeasonTop10s(participantId),
					progress.CalcSeasonTop5s(participantId),
					progress.CalcSeasonWins(participantId),
					progress.CalcSeasonAverageFinish(participantId) + 1, // avg finish is 0-based index
					-1, // don't have this info in play-this-year
					participantId == playerId
				));
			}

			return stats;
		}

		/// <summary>
		/// A null past season yields an empty list.
		/// </summary>
		private static List<StatPacket> get_historic_season_stat_packets(int global_season_idx)
		{
			var company = get_career_company();
			var progress = get_career_progress();
			var leagueId = LeagueManager.GetCurrentLeagueId();
			var stats = new List<StatPacket>();
			var season = company.GetHistoricSeasonsByLeague(leagueId).GetPastSeason(global_season_idx);

			if (season != null)
			{
				foreach(var driver_stats in season.participantSeasonStats)
				{
					var persona = GSProxy.gameState.GetGameDataProvider().personaList.GetById(driver_stats.personaId);
					int avg_finish = -1;
					if (driver_stats.races > 0)
					{
						// Integer division truncates, so a finish sum of 47 over 10 races gives 4.
						// A driver with zero races keeps -1, which the average-finish sort places
						// apart from the positive values.
						avg_finish = driver_stats.raceFinishSum / driver_stats.races;
					}
					stats.Add( new StatPacket(
						persona.driverName,
						PersonaAssetWarehouse.GetCarNumberImageByPersonaId(driver_stats.personaId),
						-1, 													// don't have this info in play-this-year
						driver_stats.poleQualifies,
						driver_stats.top20s,
						driver_stats.top10s,
						driver_stats.top5s,
						driver_stats.wins,
						avg_finish,
						driver_stats.races,
						driver_stats.isPlayer
						));
				}
			}

			return stats;
		}

		private static SeasonStats get_current_season_stats()
		{
			var company = get_career_company();
			var stats = new SeasonStats();
			stats.type = SeasonStatsType.CURRENT;
			stats.seasonNumber = get_current_season_idx(); ;
			stats.driverStats = get_current_season_stat_packets();

			return stats;
		}

		private static SeasonStats get_historic_season_stats(int global_season_idx)
		{
			var stats = new SeasonStats();
			var company = get_career_company();
			stats.type = SeasonStatsType.HISTORIC;
			stats.seasonNumber = global_season_idx;
			stats.driverStats = get_historic_season_stat_packets(global_season_idx);

			return stats;
		}

		/// <summary>
		/// The +1 counts the in-progress season along with the stored ones. For example, 3 stored
		/// seasons give a count of 4 and a current index of 3.
		/// </summary>
		private static int get_season_count()
		{
			return get_career_company().GetSeasonCount() + 1;
		}

		private static int get_current_season_idx() { return get_season_count()-1; }

		/// <summary>
		/// Any index other than the current one is treated as a stored season.
		/// </summary>
		private static SeasonStats get_season_stats(int global_season_idx)
		{
			if ( global_season_idx == get_current_season_idx() )
			{
				return get_current_season_stats();
			}

			return get_historic_season_stats(global_season_idx);
		}

		private static bool does_historic_data_include_player_participant(HistoricSeasonData hd)
		{
			foreach (var stats in hd.participantSeasonStats)
			{
				if (stats.isPlayer)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the index of the first non-null stored season, or -1 when there is none.
		/// </summary>
		private static int find_first_recorded_season_idx(IHistoricSeasons hist)
		{
			var season_count = hist.Count();
			for (int i = 0; i < season_count; i++)
			{
				var hd = hist.GetPastSeason(i);
				if ( null != hd )
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Walks backwards from the index just before start_season_idx and skips stored seasons the
		/// player did not race in. When it finds none, it returns the current index, so repeated
		/// presses cycle. Example: current index 3, seasons 2 and 1 include the player and season 0
		/// does not, so presses go 3, 2, 1, 3. The i &gt;= 0 test stops the loop when
		/// find_first_recorded_season_idx returns -1.
		/// </summary>
		private static int find_prev_valid_season_idx(int start_season_idx, LeagueId league)
		{
			var company = get_career_company();
			var hist = company.GetHistoricSeasonsByLeague(league);
			var start_earliest_idx = find_first_recorded_season_idx(hist);
			for (int i = start_season_idx - 1; i >= start_earliest_idx && i >= 0; i--)
			{
				var hd = hist.GetPastSeason(i);
				if (null != hd && does_historic_data_include_player_participant(hd))
				{
					return i;
				}
			}

			return get_current_season_idx();
		}

		private void decrement_cur_season_idx()
		{
			var league = LeagueManager.GetCurrentLeagueId();
			m_season_idx = find_prev_valid_season_idx(m_season_idx, league);
		}

		private int m_season_idx;

		/// <summary>
		/// The order matters. SetStatsType rebuilds the header list and sets the row kind that
		/// SetLeaderboard reads when it builds the rows.
		/// </summary>
		private void update_screen_stats(SeasonStats stats)
		{
			m_screen.DoImmediateAction("SetTitle", stats.seasonNumber);
			m_screen.DoImmediateAction("SetStatsType", stats.type);
			m_screen.DoImmediateAction("SetLeaderboard", stats.driverStats) ;
		}

		/// <summary>
		/// Always opens on the current season. The ALT1 prompt shows only when at least one stored
		/// season exists besides it.
		/// </summary>
		protected override void mach_init()
		{
			var league = LeagueManager.GetCurrentLeagueId();

			m_season_idx = get_current_season_idx();

			m_screen.DoImmediateAction("SetSeriesLogo", LeagueManager.Instance.GetLeagueInfo(league).logo);
			m_screen.DoImmediateAction("ShowAlt1Button", get_season_count()>1 );

			var stats = get_season_stats(m_season_idx);
			update_screen_stats(stats);

			base.mach_init();
		}

		/// <summary>
		/// Handles at most one input per frame, in the order of the else-if chain, so UP wins over
		/// every other input pressed in the same frame.
		/// </summary>
		protected override IEnumerator mach_update()
		{
			bool should_exit = false;

			while (!should_exit)
			{
				if( m_input_state.UP )
				{
					m_screen.DoImmediateAction("SelectUp");
				}
				else if( m_input_state.DOWN )
				{
					m_screen.DoImmediateAction("SelectDown");
				}
				else if (m_input_state.ALT1_BTN)
				{
					// This check matches the prompt shown in mach_init, so ALT1 does nothing when
					// only the current season exists.
					if(get_season_count() > 1)
					{
						decrement_cur_season_idx();
						var stats = get_season_stats(m_season_idx);
						update_screen_stats(stats);
					}
				}
				else if (m_input_state.ALT2_BTN)
				{
					play_sound(HandlerAction.HA_OPTION);
					m_screen.DoImmediateAction("ToggleSortDirection");
				}
				else if (m_input_state.LEFT_BUMPER)
				{
					m_screen.DoImmediateAction("SelectSortLeft");
				}
				else if (m_input_state.RIGHT_BUMPER)
				{
					m_screen.DoImmediateAction("SelectSortRight");
				}
				else if ( m_input_state.CANCEL_BTN )
				{
					// Input is cleared before leaving, so the press that closed this screen is not
					// seen again.
					ClearInput();
					SetReturnValue(new Career_StatsReturn(HandlerAction.HA_BACK));
					should_exit = true;
				}

				yield return null;
			}
		}

		/// <summary>
		/// Returns HA_EXIT, which is separate from the HA_BACK set when cancel is pressed.
		/// </summary>
		public override Career_StatsReturn GetExitValue()
		{
			return new Career_StatsReturn(HandlerAction.HA_EXIT);
		}
	}
}
