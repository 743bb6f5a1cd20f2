/*
 * Defines the serializable records for one finished season, with per-participant stats and season
 * metadata, and HistoricSeasons, an ordered list of those records behind IHistoricSeasons. The
 * whole list sits in a nested Data object, which is what gets saved and what a load swaps in.
 */
using UnityEngine;
using System.Collections.Generic;

using System;



namespace DORNEMEX
{
	[Serializable]
	public class ParticipantSeasonStats
	{
		public ParticipantSeasonStats( ParticipantId participant_id )
		{
			participantId   = participant_id;
		}


		public ParticipantSeasonStats()
		{
		}

		public PersonaId   personaId;
		public int finishPosition;
		public bool isPlayer;
		public ParticipantId   participantId;
		public int races;
		public bool hasRacedDLC;
		public int lapsCompleted;
		public int lapsLed;
		public int wins;
		public int dlcWins;
		public int top5s;
		public int top10s;
		public int top20s;
		public int poleQualifies;
		public int raceFinishSum;
		public bool abandanoned;
	}



	[Serializable]
	public class HistoricSeasonData
	{
		/// <summary>
		/// Stores the given stats list itself rather than a copy, so later changes to that list
		/// show up in this record.
		/// </summary>
		public HistoricSeasonData( List<ParticipantSeasonStats> participant_season_stats, int season_id, int season_length, bool had_dlc )
		{
			participantSeasonStats  = participant_season_stats;
			seasonId                = season_id;
			seasonLength            = season_length;
			hadDLC                  = had_dlc;
		}


		public HistoricSeasonData()
		{
		}


		public int seasonId;
		public int seasonLength;
		public List<ParticipantSeasonStats> participantSeasonStats = null;
		public bool hadDLC;
	}



	public class HistoricSeasons : IHistoricSeasons
	{
		public HistoricSeasons()
		{
			m_data = new Data();
		}


		#region IHistoricSeasons
		/// <summary>
		/// Null is accepted and stored as a placeholder for a season with no data, which keeps the
		/// indexes aligned with other leagues.
		/// </summary>
		void IHistoricSeasons.AddPastSeason( HistoricSeasonData season )
		{
			m_data.pastSeasons.Add( season );
		}


		/// <summary>
		/// season_idx must be an existing index. List&lt;T&gt; throws ArgumentOutOfRangeException
		/// otherwise, and this method never adds entries.
		/// </summary>
		void IHistoricSeasons.FixupSeason( int season_idx, HistoricSeasonData season )
		{
			m_data.pastSeasons[season_idx]  = season;
		}


		int IHistoricSeasons.Count()
		{
			return m_data.pastSeasons.Count;
		}


		HistoricSeasonData IHistoricSeasons.GetPastSeason( int idx )
		{
			return m_data.pastSeasons[idx];
		}


		/// <summary>
		/// Searches from the newest entry back and skips null placeholders, returning on the first
		/// seasonId match.
		/// </summary>
		bool IHistoricSeasons.HasDataForSeasonId( int season_id )
		{
			for ( int i = m_data.pastSeasons.Count - 1; i >= 0; -- i )
			{
				if ( ( m_data.pastSeasons[i] != null ) && ( m_data.pastSeasons[i].seasonId == season_id ) ) { return true; }
			}

			return false;
		}


		/// <summary>
		/// Input that is not a Data leaves m_data null and returns false. The instance should not
		/// be used after that, because every other member reads m_data.
		/// </summary>
		bool IHistoricSeasons.NotifyLoad( object data )
		{
			m_data  = data as Data;
			return m_data != null;
		}


		/// <summary>
		/// Returns the live Data object, so seasons added later also change what the caller holds.
		/// </summary>
		object IHistoricSeasons.GetSaveData()
		{
			return m_data;
		}
		#endregion

		[Serializable]
		public class Data
		{
			public List<HistoricSeasonData> pastSeasons = new List<HistoricSeasonData>();
		}

		private Data m_data;
	}
}
