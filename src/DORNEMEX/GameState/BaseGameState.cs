using System.Collections.Generic;

namespace DORNEMEX.GameState {
	/// <summary>
	/// This is the base for game modes. Accessors that return null mean the mode provides no such
	/// service, and derived modes override what they support.
	/// </summary>
	public abstract class BaseGameState : IGameState {
		private BaseGameDataProvider m_game_data_provider;
		private BasicSpeedRatingRetriever m_basic_speed_rating_retriever;
		private IUpgradeCollection m_upgrade_collection;

		private GameStatePolicy m_policy;

		public abstract string GetAnalyticsName();

		public abstract List<CarEntry> MakeCarList(int car_count);

		/// <summary>
		/// Derived modes start from this and override individual fields.
		/// </summary>
		protected static GameStatePolicy make_default_policy() {
			// This is the default policy that every derived class should build off of with overrides.
			return new GameStatePolicy() {
				shouldAdjustSpeedRatingBasedOnUpgrades = false,
				canRecordFirstTrackRating = true,
				shouldPlayRaceIntroMovie = false,
				shouldSaveRaceResults = true,
				shouldUseDefaultLoadingScreen = false,
				shouldAllowStageQualifying = true,
				shouldPlayRaceIntro = true,
				allowRaceStories = true,
				shouldPlayRaceNarrationIntro = false,
				useCustomNamePlate = false,
				pqrSetting = Settings.PQRSetting.RACE_ONLY
			};
		}

		/// <summary>
		/// This replaces the whole policy object.
		/// </summary>
		protected void SetGameStatePolicy(GameStatePolicy p) {
			m_policy = p;
		}

		public BaseGameState() {
			// The default policy is set here, so GetGameStatePolicy returns it until a derived
			// mode replaces it.
			m_policy = make_default_policy();
			m_game_data_provider = new BaseGameDataProvider();
			m_upgrade_collection = new UpgradeCollection();
			m_basic_speed_rating_retriever = new BasicSpeedRatingRetriever();
		}

		public virtual GameStatePolicy GetGameStatePolicy() {
			return m_policy;
		}

		public virtual ISelectedEventMemory GetSelectedEventMemory() {
			return null;
		}

		public virtual IScenarioManager GetScenarioManager() {
			return null;
		}

		public virtual ISeasonProgress GetSeasonProgress() {
			return null;
		}

		public virtual ISeasonProgressViewModel GetSeasonProgressViewModel() {
			return null;
		}

		public virtual ISeasonProgressPlayerViewModel GetSeasonProgressPlayerViewModel() {
			return null;
		}

		public virtual IStandingsResultsHandler GetStandingsResultsHandler() {
			return null;
		}

		public virtual ICareerProgress GetCareerProgress() {
			return null;
		}

		public virtual ICareerCompany GetCareerCompany() {
			return null;
		}

		public virtual CareerSeriesDefinition GetCareerSeriesDefinition(LeagueId league_id, SeasonId season_id) {
			return null;
		}

		public virtual IHistoricSeasons GetHistoricSeasons() {
			return null;
		}

		public virtual IParticipantAngerCoordinator GetParticipantAngerCoordinator() {
			return null;
		}

		public virtual PhysType.DraftBuddyConfiguration GetDraftBuddyConfiguration(PersonaId persona_id) {
			// By default, both draft buddy values are -1. Modes that use draft buddies override
			// this.
			return new PhysType.DraftBuddyConfiguration() { vs_player_active_t = -1.0f, vs_player_inactive_t = -1.0f };
		}

		public virtual IFansTracker GetFans() {
			return null;
		}

		public virtual IUpgradeCollection GetUpgrades() {
			return m_upgrade_collection;
		}

		public virtual IGameDataProvider GetGameDataProvider() {
			return m_game_data_provider;
		}

		public virtual ISpeedRatingRetriever GetSpeedRatingRetriever() {
			return m_basic_speed_rating_retriever;
		}

		public virtual GarageSetupWarehouse GetGarageSetupWarehouse() {
			// Garage setups come from the player state, not from this game state.
			return GSProxy.playerState.GetGarageSetupWarehouse();
		}

		public virtual IStageResultHandler GetStageResultHandler() {
			return null;
		}

		public virtual TrackSettings.Data GetTrackSettingsData() {
			return null;
		}

		public virtual ISettingsOverrider GetSettingsOverrider() {
			return null;
		}

		public virtual ISelectedDrivers GetSelectedDrivers() {
			return null;
		}

		public virtual INetGameModel GetNetGameModel() {
			return null;
		}

		public virtual IChampionship GetChampionship() {
			return null;
		}

		public virtual IQuickRace GetQuickRace() {
			return null;
		}

		public virtual IRollingSeasonTracker GetRollingSeasonTracker() {
			return null;
		}

		/// <summary>
		/// This does nothing by default.
		/// </summary>
		public virtual void OnLeagueChanged() {
			// Currently, only CareerAIMQHandler uses this (as all other game states do not make two leagues with identical persona ids such as TME ROOKIE and TME PRO).
			//    If more than one game state needs this in the future, we should have a listener that registers itself for all league change occurrences.
		}

		public virtual int GetPlayerCount() {
			// We know this defaults to 1, we'll make it pretty here because i know eventually we'll have lots of players in our game states... 
			int player_count = 1;
			return player_count;
		}
	}
}
