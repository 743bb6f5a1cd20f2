/*
 * Implements IGameState by forwarding each query to an inner game state that SetState can replace
 * at any time, so one object can present different game states to the rest of the game. Subclasses
 * supply GetChampionship and GetTrackSettingsData themselves. GetPlayerCount always answers 1
 * without asking the inner state.
 */
using System.Collections.Generic;

using DORNEMEX.GameState;
using DORNEMEX;

/// <summary>
/// A game state that forwards its queries to an exchangeable inner game state.
/// </summary>
public abstract class GameStateDelegator : IGameState
{
	/// <summary>
	/// Target of every forwarded call; a null value makes those calls throw NullReferenceException.
	/// </summary>
	private IGameState m_impl;

	public abstract IChampionship GetChampionship();

	public abstract TrackSettings.Data GetTrackSettingsData();

	public GameStateDelegator(IGameState gs)
	{
		m_impl = gs;
	}

	/// <summary>
	/// Takes effect on the next forwarded call; no one is notified, and this class simply drops its
	/// reference to the previous state.
	/// </summary>
	public void SetState(IGameState gs)
	{
		m_impl = gs;
	}

	GameStatePolicy IGameState.GetGameStatePolicy()
	{
		return m_impl.GetGameStatePolicy();
	}

	ISelectedDrivers IGameState.GetSelectedDrivers()
	{
		return m_impl.GetSelectedDrivers();
	}

	ISelectedEventMemory IGameState.GetSelectedEventMemory()
	{
		return m_impl.GetSelectedEventMemory();
	}

	IScenarioManager IGameState.GetScenarioManager()
	{
		return m_impl.GetScenarioManager();
	}

	ISeasonProgress IGameState.GetSeasonProgress()
	{
		return m_impl.GetSeasonProgress();
	}

	ISeasonProgressViewModel IGameState.GetSeasonProgressViewModel()
	{
		return m_impl.GetSeasonProgressViewModel();
	}

	ISeasonProgressPlayerViewModel IGameState.GetSeasonProgressPlayerViewModel()
	{
		return m_impl.GetSeasonProgressPlayerViewModel();
	}

	IStandingsResultsHandler IGameState.GetStandingsResultsHandler()
	{
		return m_impl.GetStandingsResultsHandler();
	}

	ICareerProgress IGameState.GetCareerProgress()
	{
		return m_impl.GetCareerProgress();
	}

	ICareerCompany IGameState.GetCareerCompany()
	{
		return m_impl.GetCareerCompany();
	}

	CareerSeriesDefinition IGameState.GetCareerSeriesDefinition(LeagueId league_id, SeasonId season_id)
	{
		return m_impl.GetCareerSeriesDefinition(league_id, season_id);
	}

	IHistoricSeasons IGameState.GetHistoricSeasons()
	{
		return m_impl.GetHistoricSeasons();
	}

	PhysType.DraftBuddyConfiguration IGameState.GetDraftBuddyConfiguration(PersonaId persona_id)
	{
		return m_impl.GetDraftBuddyConfiguration(persona_id);
	}

	IParticipantAngerCoordinator IGameState.GetParticipantAngerCoordinator()
	{
		return m_impl.GetParticipantAngerCoordinator();
	}

	IFansTracker IGameState.GetFans()
	{
		return m_impl.GetFans();
	}

	IUpgradeCollection IGameState.GetUpgrades()
	{
		return m_impl.GetUpgrades();
	}

	ISpeedRatingRetriever IGameState.GetSpeedRatingRetriever()
	{
		return m_impl.GetSpeedRatingRetriever();
	}

	GarageSetupWarehouse IGameState.GetGarageSetupWarehouse()
	{
		return m_impl.GetGarageSetupWarehouse();
	}

	INetGameModel IGameState.GetNetGameModel()
	{
		return m_impl.GetNetGameModel();
	}

	DORNEMEX.IGameDataProvider IGameState.GetGameDataProvider()
	{
		return m_impl.GetGameDataProvider();
	}

	ISettingsOverrider IGameState.GetSettingsOverrider()
	{
		return m_impl.GetSettingsOverrider();
	}

	List<CarEntry> IGameState.MakeCarList(int car_count)
	{
		// Forwarded as is, so while the inner state is a PreSelectionState this returns null.
		return m_impl.MakeCarList(car_count);
	}

	string IGameState.GetAnalyticsName()
	{
		return m_impl.GetAnalyticsName();
	}

	void IGameState.OnLeagueChanged()
	{
		m_impl.OnLeagueChanged();
	}

	IQuickRace IGameState.GetQuickRace()
	{
		return m_impl.GetQuickRace();
	}

	IStageResultHandler IGameState.GetStageResultHandler()
	{
		return m_impl.GetStageResultHandler();
	}

	DORNEMEX.IRollingSeasonTracker IGameState.GetRollingSeasonTracker()
	{
		return m_impl.GetRollingSeasonTracker();
	}

	// a delegated game state always serves a single player
	int IGameState.GetPlayerCount()
	{
		return 1;
	}
}
