/*
 * Gathers in one interface the accessors through which callers reach each piece of game state:
 * season and career progress, standings, selected drivers and events, upgrades, fans, net play,
 * championship and quick race modes, and track settings. Most members take no arguments and return
 * a sub-interface. Only the career series definition and the draft buddy configuration are looked
 * up by key. The last four members build a car list, react to a league change or report a count or
 * name instead of returning a component.
 */
using DORNEMEX.Game;
using System.Collections.Generic;
using DORNEMEX.TrackData;

namespace DORNEMEX.GameState 
{
    public interface IGameState
    {
		GameStatePolicy          GetGameStatePolicy();
        ISelectedDrivers         GetSelectedDrivers();
        ISelectedEventMemory     GetSelectedEventMemory();
        IScenarioManager         GetScenarioManager();
		ISeasonProgress          GetSeasonProgress();
		IStandingsResultsHandler GetStandingsResultsHandler();
        ISeasonProgressViewModel GetSeasonProgressViewModel();
        ISeasonProgressPlayerViewModel GetSeasonProgressPlayerViewModel();
        ICareerProgress GetCareerProgress();
        ICareerCompany GetCareerCompany();
        CareerSeriesDefinition GetCareerSeriesDefinition(LeagueId league_id, SeasonId season_id);

		PhysType.DraftBuddyConfiguration GetDraftBuddyConfiguration(PersonaId persona_id);

        IParticipantAngerCoordinator GetParticipantAngerCoordinator();
		IHistoricSeasons					GetHistoricSeasons();

		IFansTracker GetFans();

        IUpgradeCollection GetUpgrades();

        ISpeedRatingRetriever GetSpeedRatingRetriever();
		
		GarageSetupWarehouse GetGarageSetupWarehouse();

        IStageResultHandler GetStageResultHandler();

        INetGameModel GetNetGameModel();

		IGameDataProvider GetGameDataProvider();
		TrackSettings.Data GetTrackSettingsData();
		ISettingsOverrider GetSettingsOverrider();
		IChampionship GetChampionship();
        IQuickRace GetQuickRace();

		IRollingSeasonTracker GetRollingSeasonTracker();
        
        /// <summary>
        /// Takes the number of cars wanted, the same shape as ISeasonProgress.MakeParticipantList.
        /// </summary>
        List<CarEntry> MakeCarList(int car_count);
        void OnLeagueChanged();
        int GetPlayerCount();
        string GetAnalyticsName();
    }
}
