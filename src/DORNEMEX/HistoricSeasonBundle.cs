/*
 * Keeps one past-season history per league in a LeagueBundle, starting with an empty
 * HistoricSeasons for each league. New seasons are appended to every league at once, so index i
 * means the same season in every league. Saving writes one record per league, pairing the league
 * id with that history's own save object. Loading rebuilds those records and pads any league
 * missing from the save so that all lengths still line up.
 */
using UnityEngine;
using System.Collections.Generic;
using System;



namespace DORNEMEX
{
	[Serializable]
	public class HistoricSeasonBundle
	{
		public HistoricSeasonBundle()
		{
			m_mod_data = new ModData();

			m_mod_data.historicSeasons = new GameState.LeagueBundle<IHistoricSeasons>();

			m_mod_data.historicSeasons.SetForEachLeague( x => new HistoricSeasons() );
		}


		/// <summary>
		/// Counts only real seasons. Null placeholders added for leagues that sat out a season are
		/// skipped, so an index-based Count() of 5 with two null entries gives 3.
		/// </summary>
		private int count_non_null_seasons( IHistoricSeasons hs )
		{
			int count = 0;

			for ( int i = 0; i < hs.Count(); i ++ )
			{
				if ( hs.GetPastSeason( i ) == null ) { continue; }
				count ++;
			}

			return count;
		}


		/// <summary>
		/// The first league visited sets the reference count and each later league is compared with
		/// it. For example, counts 3, 3, 2 give false.
		/// </summary>
		private bool are_all_counts_equal()
		{
			bool    all_equal   = true;
			int cnt     = -1;

			m_mod_data.historicSeasons.DoForAllLeagues( hs =>
			{
				if ( cnt == -1 )
				{
					cnt = hs.Count();
					return;
				}

				if ( hs.Count() != cnt ) { all_equal = false; }
			} );

			return all_equal;
		}


		/// <summary>
		/// This is the number of entries GetByLeaguePriority yields when the filter accepts
		/// everything. It is not a season count; use GetCount for a league's seasons.
		/// </summary>
		public int Count
		{
			get { return m_mod_data.historicSeasons.GetByLeaguePriority( x => true ).Count(); }
		}


		public int GetCount( LeagueId series )
		{
			return count_non_null_seasons( m_mod_data.historicSeasons.GetByLeague( series ) );
		}


		public IHistoricSeasons GetHistoricSeasonsByLeague( LeagueId league_type )
		{
			return m_mod_data.historicSeasons.GetByLeague( league_type );
		}


		/// <summary>
		/// Every league gets exactly one entry appended, null when data has no entry for it. This
		/// keeps all histories the same length and the indexes aligned.
		/// </summary>
		public void AddHistoricSeasonData( GameState.LeagueBundle<HistoricSeasonData> data )
		{
			m_mod_data.historicSeasons.DoForAllLeagues( ( historic_seasons, league_id ) =>
			{
				HistoricSeasonData savable = data.HasLeague( league_id ) ? data.GetByLeague( league_id ) : null;

				historic_seasons.AddPastSeason( savable );
			} );
		}


		#region Save/Load
		public object GetSaveData()
		{
			List<HistoricSeasonSaveable>    historic_season_saves  = new List<HistoricSeasonSaveable>();

			m_mod_data.historicSeasons.DoForAllLeagues( ( historic_season, league_id ) =>
			{
				HistoricSeasonSaveable s = new HistoricSeasonSaveable();

				s.historicSeasonData   = historic_season.GetSaveData();
				s.leagueId             = league_id;

				historic_season_saves.Add( s );
			} );

			return historic_season_saves;
		}


		[Serializable]
		private class HistoricSeasonSaveable
		{
			public LeagueId leagueId;
			public object   historicSeasonData;
		}


		/// <summary>
		/// A null save means there is nothing to load and counts as success. Any other type fails.
		/// If a league's history fails to load, the method returns false before m_mod_data is
		/// replaced, so the current data stays as it was.
		/// </summary>
		public bool NotifyLoad( object data )
		{
			if ( data == null ) { return true; }

			List<HistoricSeasonSaveable> hist_list    = null;

			int count   = -1;

			if ( data is List<HistoricSeasonSaveable> )
			{
				hist_list = ( List<HistoricSeasonSaveable> )data;

				GameState.LeagueBundle<IHistoricSeasons> historic_seasons = new GameState.LeagueBundle<IHistoricSeasons>();
				for ( int i = 0; i < hist_list.Count; ++ i )
				{
					IHistoricSeasons historic_season = new HistoricSeasons();

					if ( !historic_season.NotifyLoad( hist_list[i].historicSeasonData ) ) { return false; }

					historic_seasons.SetByLeague( hist_list[i].leagueId, historic_season );

					// The first loaded league sets the length used to pad missing leagues. With no
					// records it stays at -1, and no padding is added.
					if ( count < 0 ) { count = historic_season.Count(); }
				}

				m_mod_data.historicSeasons   = new GameState.LeagueBundle<IHistoricSeasons>();

				historic_seasons.DoForAllLeagues( ( hs, l ) =>
				{
					IHistoricSeasons target = hs;

					// A league with no saved record gets a history of count null seasons. For
					// example, if leagues A and B each have 4 seasons, a new league C gets 4
					// nulls, which keeps the indexes aligned.
					if ( hs == null )
					{
						target  = new HistoricSeasons();

						for ( int i = 0; i < count; ++ i )
						{
							target.AddPastSeason( null );
						}
					}

					m_mod_data.historicSeasons.SetByLeague( l, target );
				} );
			}
			else
			{
				return false;
			}

			return true;
		}
		#endregion

		#region Members
		private class ModData
		{
			public GameState.LeagueBundle<IHistoricSeasons> historicSeasons;
		}

		private ModData m_mod_data;
		#endregion
	}
}
