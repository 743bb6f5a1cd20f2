/*
 * Describes a racing season scored by points, wins and playoff brackets. ISeasonProgress holds the
 * schedule, per-event race results and standings. IStandingsResultsHandler takes race results in,
 * can remove the last submission for an event, and commits them, and ISeasonProgressUpdateable
 * lists the matching notifications plus one for a new season. Two view models turn standings into
 * display rows and player-centric figures. BeginCaching returns both view models through out
 * parameters, with EndCaching as its counterpart.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace DORNEMEX.GameState
{
	/// <summary>
	/// Explicit values 0 to 2 put team, paint and complete in that order.
	/// </summary>
	public enum PostSeasonState
	{
		PSS_TEAM		= 0,
		PSS_PAINT		= 1,
		PSS_COMPLETE	= 2
	}

	/// <summary>
	/// Values rise as the placement narrows, from top 20 at 1 to a championship win at 4;
	/// RT_NO_RECORD is 5, so comparing by size would rank it above a win.
	/// </summary>
	public enum RecordType
	{
		RT_START			= 0,
		RT_TOP20			= 1,
		RT_TOP10			= 2,
		RT_TOP5				= 3,
		RT_CHAMPIONSHIP_WIN = 4,
		RT_NO_RECORD		= 5,
	}

	/// <summary>
	/// Explicit values 0 to 3 order the damage states from CLEAN to ROUGH.
	/// </summary>
	public enum ReturnDamageState
	{
		CLEAN	= 0,
		AVERAGE	= 1,
		OK		= 2,
		ROUGH	= 3,
	};

	public interface ISeasonProgress
	{
		ISeasonInfo GetSeasonInfo();

		List<SeasonEvent> GetSeasonSchedule();

		bool IsSeasonFinished();

		// Returns the current event index based on the list
		int GetCurrentEventIdx();

		// Returns the current event info based on the list
		IEventInfo GetCurrentEventInfo();

		ParticipantId GetPlayerParticipantId();

		CarAppearanceId GetPlayerCarAppearanceId();
		void SetPlayerCarAppearanceId(CarAppearanceId id);
		
		ISPRaceResults GetRaceResults(int eventIdx);

		List<ISPParticipantStandingsInfo> GetCurrentStandingsInfo();
		List<ISPParticipantStandingsInfo> GetStandingsInfoThroughEvent(int eventIdx, GetStandingsInfoThroughEventOptions option);
		List<ISPParticipantStandingsInfo> GetStandingsInfoForEvent(int eventIdx);

		/// <summary>
		/// Re-sorts a given standings list under the rules of the bracket chosen by bracketIdx.
		/// </summary>
		List<ISPParticipantStandingsInfo> SortStandingsInfoForBracket(List<ISPParticipantStandingsInfo> standings, int bracketIdx);

		bool IsNeedsPointsOrWinsValid();
		ISPParticipantStandingsInfo[] GetSubsetOfParticipantsThatNeedWinsForCurrentBracket();
		ISPParticipantStandingsInfo[] GetSubsetOfParticipantsThatNeedPointsForCurrentBracket();

		List<ISPParticipantSeasonInfo> GetAllParticipantSeasonInfo();
		ISPParticipantSeasonInfo GetParticipantSeasonInfo(ParticipantId id);
		List<CarEntry> MakeParticipantList(int car_count);

		HistoricSeasonData GetCurrentSeasonHistoricData(int season_id);

		void BeginCaching(out SeasonProgressViewModel season_progress_vm, out SeasonProgressPlayerViewModel season_progress_player_vm);
		void EndCaching();
		void DumpCurrentSeasonState();
	}

	public interface ISPRaceResults
	{
		/// <summary>
		/// Results are exposed read-only; GetParticipantsRaceResult picks one participant's row by
		/// id.
		/// </summary>
		ReadOnlyCollection<ISPParticipantRaceResults> participantRaceResults { get; }
		ISPParticipantRaceResults GetParticipantsRaceResult(ParticipantId id);
	}

	public interface ISPParticipantRaceResults
	{
		ParticipantId participantId { get; }
		PersonaId proxyPersonaId { get; }
		bool wasDLC { get; }
		/// <summary>
		/// Stage points and stage wins are counted apart from finishPosition, so one result row
		/// carries both stage and final outcomes.
		/// </summary>
		int stagePointsAccumulated { get; }
		int stagesWon { get; }
		int lapsLed { get; }
		int lapsCompleted { get; }
		int finishPosition { get; }
		int qualifyPosition { get; }
		float fastestLap { get; }
		int speedRating { get; }
		int bestMainLevel { get; }
	}

	public interface ISPParticipantStandingsInfo
	{
		ParticipantId participantId { get; }
		int championshipPoints { get; }
		int playoffPoints { get; }
		/// <summary>
		/// Unapplied playoff points are held separately from playoffPoints, and wins in the current
		/// bracket separately from totalWins.
		/// </summary>
		int unappliedPlayoffPoints { get; }
		int totalWins { get; }
		int winsInCurrentBracket { get; }
	}

	public interface ISPParticipantSeasonInfo
	{
		ParticipantId participantId { get; }
		PersonaId personaId { get; }
		/// <summary>
		/// An index, so it lines up with the bracket indices taken by GetPlayoffBracketStandings
		/// and SortStandingsInfoForBracket.
		/// </summary>
		int furthestBracketReachedIdx { get; }
	}

	public interface ISeasonProgressViewModel
	{
		/// <summary>
		/// Two orderings of the standings rows, one by points and one for the chase.
		/// </summary>
		SPParticipantStandingsDisplayRow[] GetPointsSortedStandings();
		SPParticipantStandingsDisplayRow[] GetChaseSortedStandings();
		BracketSnapshot GetPlayoffBracketStandings(int playoff_bracket_idx);
		SPParticipantCriteriaNeededDisplayRow[] GetCurrentNeedPointsList();
		SPParticipantCriteriaNeededDisplayRow[] GetCurrentNeedWinsList();

		SPParticipantResultDisplayRow[] GetEventResults(int event_idx);
		SPParticipantResultDisplayRow GetResultsForEventAtPosition(int event_idx, int position);

		int GetMaxPackSize();
		int GetNumChaseBrackets();
		int GetFirstChaseBracketIdx();
		bool IsChaseActive();
		bool IsParticipantInPlayoffs(ParticipantId participant_id);
		ISeasonBracket GetCurrentBracketInfo();
	}

	public interface ISeasonProgressPlayerViewModel
	{
		bool IsInChase();

		bool JustMadePlayoffs();
		/// <summary>
		/// Takes a participant count, so one check covers a bracket of any size.
		/// </summary>
		bool JustMadeBracketX(int participant_count);

		bool JustMadeChampionshipRace();
		/// <summary>
		/// Only the championship check takes a league.
		/// </summary>
		bool JustWonChampionship(LeagueId league);

		int GetTotalSeasonWins();
		int GetFinishPos( int event_idx );

		int GetPointsPos();
		int GetBracketPos();
		int GetChampionshipPoints();
		int GetPlayoffPoints();

		int GetRacesRaced();
		int GetWinStreak();
		
		int[] GetPositionEachRace();
		PersonaId GetPersonaId();

		SPParticipantStandingsDisplayRow GetPreraceStanding();
	}

	public interface ISeasonProgressUpdateable
	{
		/// <summary>
		/// Every notification passes the ISeasonProgress it concerns.
		/// </summary>
		void NotifySubmitRaceResults( ISeasonProgress season_progress );
		void NotifyRemoveLastSubmittedRaceResults( ISeasonProgress season_progress );
		void NotifyCommitRaceResults( ISeasonProgress season_progress );
		void NotifyStartNewSeason( ISeasonProgress season_progress );
	}

	public interface IStandingsResultsHandler
	{
		/// <summary>
		/// A whole race arrives as one array of per-participant results; the next two members work
		/// on the last submission for a given event.
		/// </summary>
		void SubmitRaceResults(ISPParticipantRaceResults[] race);
		bool HasRecentRaceResultsToRemove(IEventInfo e);
		void RemoveLastSubmittedRaceResults(IEventInfo e);
		void CommitRaceResults(DORNEMEX.Game.RaceResultsHandler race_results_handler);
	}

	public interface ISeasonBracket
	{
		string displayName { get; }
		Sprite bracketSprite{ get; }
		int numRaces { get; }
		int numChaseDrivers { get; }
		/// <summary>
		/// Needs-wins has both an upper and a lower threshold, needs-points only an upper one.
		/// </summary>
		int upperNeedsWinsThreshold { get; }
		int lowerNeedsWinsThreshold { get; }
		int upperNeedsPointsThreshold { get; }
		int basePoints { get; }
		bool isChase { get; }

		SeasonBracket.PointsRulesFlags pointsRules { get; }
		SeasonBracket.AdvancementRules advancementRules { get; }
		PointsSchedule pointsSchedule { get; }
	}

	public interface IRaceResultsSupplier
	{
		/// <summary>
		/// Builds one race's per-participant results from the season progress and the car entries.
		/// </summary>
		ISPParticipantRaceResults[] GenerateRaceResults(ISeasonProgress season_progress, List<CarEntry> car_entries);
	}
}
