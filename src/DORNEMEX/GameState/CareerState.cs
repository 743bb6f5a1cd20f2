/*
 * Holds the state for career mode. The constructor builds the data provider, speed rating
 * retriever, garage warehouse, track settings, stage result handler and career company, and
 * registers with MemCardSystem only after all of these exist. Most game-state queries are passed
 * on to the career company's current career progress, so replacing m_career_company, as
 * year-dependent reset does, changes what they return. Saving uses year-dependent data only: the
 * company, garage, track settings and the team-explanation flag are packed into one object, and
 * loading restores them in that order.
 */
using System.Collections.Generic;
using DORNEMEX.Utility.MemCard;

namespace DORNEMEX.GameState
{
    public class CareerState : BaseGameState, IMemCardSavable
    {
        /// <summary>
        /// Version number passed to MemCardSystem.RegisterSavable together with the "CareerState"
        /// key.
        /// </summary>
        private const int MEMCARD_VERSION = 18;

        private ICareerCompany m_career_company;
        private CareerGameDataProvider m_career_game_data_provider;
        private CareerSpeedRatingRetriever m_speed_rating_retriever;
        private GarageSetupWarehouse m_garage_warehouse;
        private TrackSettings m_track_settings;
        private ISelectedDrivers m_player_drivers;

        /// <summary>
        /// Saved with the year-dependent data, and set back to false by the year-dependent reset.
        /// </summary>
        private bool m_shown_team_explanation;

        private static GarageSetupWarehouse make_career_garage_warehouse ()
        {
            return new GarageSetupWarehouse("Custom Career");
        }

        /// <summary>
        /// Changes the settings in place: a race length whose integer value is below 15 is raised
        /// to LENGTH_2, damage is always forced to LIGHT_DAMAGE, and a CUSTOM AI factor is replaced
        /// by a named level.
        /// </summary>
        private static void make_career_default_track_settings (TrackSettings s)
        {
            if ((int)s.Get().raceLength < 15)
            {
                s.Get().raceLength = TrackSettingsConfig.RaceLengthType.LENGTH_2;
            }

            s.Get().damage = TrackSettingsConfig.DamageSettings.LIGHT_DAMAGE;

            // The thresholds are tested from highest to lowest, so each custom value lands on
            // exactly one level. For example, custom_ai 102 fails the 105 test, passes 100 and
            // becomes EXPERT, while 89 fails every test and becomes EASY.
            if (s.Get().aiFactor == TrackSettingsConfig.AIFactorType.CUSTOM)
            {
                if (s.Get().custom_ai >=105)
                {
                    s.Get().aiFactor = TrackSettingsConfig.AIFactorType.LEGEND;
                }
                else if (s.Get().custom_ai >= 100)
                {
                    s.Get().aiFactor = TrackSettingsConfig.AIFactorType.EXPERT;
                }
                else if (s.Get().custom_ai >= 95)
                {
                    s.Get().aiFactor = TrackSettingsConfig.AIFactorType.HARD;
                }
                else if (s.Get().custom_ai >= 90)
                {
                    s.Get().aiFactor = TrackSettingsConfig.AIFactorType.NORMAL;
                }
                else
                {
                    s.Get().aiFactor = TrackSettingsConfig.AIFactorType.EASY;
                }
            }
            
        }

        /// <summary>
        /// Built once in the constructor and returned by GetGameStatePolicy, which rewrites its
        /// pqrSetting on every call.
        /// </summary>
        private GameStatePolicy m_policy;

        /// <summary>
        /// The RACE_ONLY pqrSetting set here only lasts until the first GetGameStatePolicy call
        /// overwrites it from the player's settings.
        /// </summary>
        private static GameStatePolicy make_career_policy ()
        {
            GameStatePolicy p = new GameStatePolicy();

            p.shouldAdjustSpeedRatingBasedOnUpgrades = true;
            p.canRecordFirstTrackRating = false;
            p.shouldPlayRaceIntroMovie = true;
            p.shouldSaveRaceResults = true;
            p.shouldUseDefaultLoadingScreen = false;
            p.shouldAllowStageQualifying = true;
            p.allowRaceStories = true;
            p.shouldPlayRaceIntro = true;
            p.shouldPlayRaceNarrationIntro = true;
            p.useCustomNamePlate = true;
            p.pqrSetting = Settings.PQRSetting.RACE_ONLY;

            return p;
        }

        private CareerCompany make_career_company ()
        {
            return new CareerCompany();
        }

        /// <summary>
        /// The track settings object has to exist before the career defaults are applied to it.
        /// Registration with MemCardSystem comes last, after every field that the IMemCardSavable
        /// methods use has been created.
        /// </summary>
        public CareerState()
        {
            m_policy = make_career_policy();
            m_career_game_data_provider = new CareerGameDataProvider();
            m_speed_rating_retriever = new CareerSpeedRatingRetriever();
            m_garage_warehouse = make_career_garage_warehouse();
            m_track_settings = new TrackSettings();
            make_career_default_track_settings(m_track_settings);
            m_stage_result_handler = new SimpleStageResultHandler();

            m_career_company = make_career_company();

            MemCardSystem.RegisterSavable(
                "CareerState",
                CareerState.MEMCARD_VERSION,
                0,
                this
                );
        }

        public CareerPersonaList GetCareerPersonaListByLeague(LeagueId league)
        {
            return m_career_game_data_provider.GetCareerPersonaList(league);
        }

        /// <summary>
        /// This getter and the ones that follow fetch the current career progress on every call
        /// instead of caching it, so they follow whatever progress the company currently holds.
        /// </summary>
        public override ISeasonProgress GetSeasonProgress()
        {
            return m_career_company.GetCurrentCareerProgress().GetCurrentSeasonProgress();
        }

        public override ISeasonProgressViewModel GetSeasonProgressViewModel()
        {
            return m_career_company.GetCurrentCareerProgress().GetCurrentSeasonProgressViewModel();
        }

        public override ISeasonProgressPlayerViewModel GetSeasonProgressPlayerViewModel()
        {
            return m_career_company.GetCurrentCareerProgress().GetCurrentSeasonProgressPlayerViewModel();
        }

        /// <summary>
        /// The current career progress object itself acts as the standings results handler, and
        /// later also as the participant anger coordinator.
        /// </summary>
        public override IStandingsResultsHandler GetStandingsResultsHandler()
        {
            return m_career_company.GetCurrentCareerProgress();
        }

        public override ICareerCompany GetCareerCompany()
        {
            return m_career_company;
        }

        public override ICareerProgress GetCareerProgress()
        {
            return m_career_company.GetCurrentCareerProgress();
        }

        /// <summary>
        /// Only league and seasonInfo depend on the arguments; seasonInfo is looked up by league
        /// and then by season id. The star requirements come from the league that LeagueManager
        /// reports as current, not from league_id.
        /// </summary>
        public override CareerSeriesDefinition GetCareerSeriesDefinition (LeagueId league_id, SeasonId season_id)
        {
            return new CareerSeriesDefinition
            {
                hotSeatList = m_career_game_data_provider.hotSeatList,
                hotSeatSchedule = m_career_game_data_provider.hotSeatSchedule,
                incentiveList = m_career_game_data_provider.incentiveList,
                incentiveOfferList = m_career_game_data_provider.incentiveOfferList,
                incentivePayoutSchedule = m_career_game_data_provider.incentivePayoutSchedule,
                league = league_id,
                payoutSchedule = m_career_game_data_provider.payoutSchedule,
                seasonInfo = m_career_game_data_provider.careerSeasonDefinition.GetByLeague(league_id).GetById(season_id),
                showcaseInfoList = m_career_game_data_provider.showcaseInfoList,
                sponsorInfoList = m_career_game_data_provider.sponsorInfoList,
                teamList = m_career_game_data_provider.teamList,
                teamPickSchedule = m_career_game_data_provider.teamPickSchedule,
                starRequirements = LeagueManager.GetCurrentLeagueInfo().careerData.GetStarRequirementData(),
                dlcStarRequirements = LeagueManager.GetCurrentLeagueInfo().careerData.GetDLCStarRequirementData()
            };
        }

        public override IParticipantAngerCoordinator GetParticipantAngerCoordinator()
        {
            return m_career_company.GetCurrentCareerProgress();
        }

        public override IUpgradeCollection GetUpgrades()
        {
            return m_career_company.GetCurrentCareerProgress().GetUpgrades();
        }

        public override PhysType.DraftBuddyConfiguration GetDraftBuddyConfiguration (PersonaId persona_id)
        {
            return m_career_company.GetCurrentCareerProgress().GetDraftBuddyConfiguration(persona_id);
        }

        public override ISpeedRatingRetriever GetSpeedRatingRetriever()
        {
            return m_speed_rating_retriever;
        }

        public override GarageSetupWarehouse GetGarageSetupWarehouse()
        {
            return m_garage_warehouse;
        }

        public override IGameDataProvider GetGameDataProvider()
        {
            return m_career_game_data_provider;
        }

        public override TrackSettings.Data GetTrackSettingsData()
        {
            return m_track_settings.Get();
        }

        public override ISelectedDrivers GetSelectedDrivers()
        {
            // Resolves the persona list for whichever league is current at the time of the call.
            return m_career_game_data_provider.GetCareerPersonaListForCurrentLeague(); 
        }

        private IStageResultHandler m_stage_result_handler;
        public override IStageResultHandler GetStageResultHandler()
        {
            return m_stage_result_handler;
        }

        public override GameStatePolicy GetGameStatePolicy()
        {
            // Copies the player's careerPracticeQualify setting into the shared policy on each
            // call, so callers always receive the latest setting.
            m_policy.pqrSetting = GSProxy.playerState.GetSettingsData().careerPracticeQualify;
            return m_policy;
        }

        public override List<CarEntry> MakeCarList (int car_count)
        {
            // The participant list comes from the current season progress, and car_count is passed
            // straight through.
            return GetSeasonProgress().MakeParticipantList(car_count);
        }

        public override string GetAnalyticsName()
        {
            return "career";
        }

        #region IMemCardSavable

        /// <summary>
        /// Discards career progress by building a new company. The existing TrackSettings object is
        /// reused and only has the career defaults applied again, so the fields those defaults do
        /// not touch keep their current values.
        /// </summary>
        void IMemCardSavable.ResetSaveDataGameYearDependent()
        {
            m_career_company = make_career_company();
            m_garage_warehouse.Clear(); // ensure that "recent cars" are reset; they behave as if in the agnostic save data
            make_career_default_track_settings(m_track_settings);
            m_shown_team_explanation = false;
        }

        /// <summary>
        /// Career state keeps nothing in year-agnostic data, so there is nothing to reset here.
        /// </summary>
        void IMemCardSavable.ResetSaveDataGameYearAgnostic()
        {

        }


        /// <summary>
        /// Each object field holds whatever that component's own save method returned, and it is
        /// handed back to the matching load method in NotifyLoadGameYearDependent.
        /// </summary>
        private class CareerStateSaveable
        {
            public object careerCompany;
            public object garageSetup;
            public object trackSettings;
            public bool hasShownTeamExplanation;
        }

        object IMemCardSavable.GetSaveDataGameYearDependent()
        {
            return new CareerStateSaveable
            {
                careerCompany = m_career_company.GetSaveData(),
                garageSetup = m_garage_warehouse.GetGarageSaveData(),
                trackSettings = m_track_settings.GetTrackSettingsSaveData(),
                hasShownTeamExplanation = m_shown_team_explanation
            };
        }

        object IMemCardSavable.GetSaveDataGameYearAgnostic()
        {
            // Returns null because career state saves nothing year-agnostic.
            return null;
        }


        System.Collections.Generic.List<string> IMemCardSavable.GetRequiredUniqueUnlockableIds()
        {
            // The list of required unlockables comes entirely from the career company.
            return m_career_company.GetRequiredUniqueUnlockableIds();
        }
        
        /// <summary>
        /// Rejects null and any object that is not a CareerStateSaveable. It then loads the
        /// company, the garage and the track settings in that order and returns false at the first
        /// failure. Parts loaded before the failure stay loaded, and the team-explanation flag is
        /// set only when all three succeed.
        /// </summary>
        bool IMemCardSavable.NotifyLoadGameYearDependent (object data)
        {
            if (data == null)
            {
                return false;
            }

            CareerStateSaveable csd = null;
            if (data is CareerStateSaveable)
            {
                csd = (CareerStateSaveable)data;
            }
            else
            {
                return false;
            }
            
            if (!m_career_company.NotifyLoad(csd.careerCompany))
            {
                return false;
            }

            if (!m_garage_warehouse.NotifyGarageLoad(csd.garageSetup))
            {
                return false;
            }

            if (!m_track_settings.NotifyTrackSettingsLoad(csd.trackSettings))
            {
                return false;
            }

            m_shown_team_explanation = csd.hasShownTeamExplanation;

            return true;
        }

        bool IMemCardSavable.NotifyLoadGameYearAgnostic (object o)
        {
            // Reports success because there is no year-agnostic data to load.
            return true;
        }

        #endregion
        #region Data retrieval

        /// <summary>
        /// Keeps one CareerPersonaList per league. The constructor creates one for every league
        /// through SetForEachLeague, and SetNewPersonaList replaces the list for a single league.
        /// </summary>
        public class CareerGameDataProvider : BaseGameDataProvider
        {
            private LeagueBundle<CareerPersonaList> m_career_persona_lists;
            
            private CareerPersonaList get_persona_list (LeagueId league)
            {
                return m_career_persona_lists.GetByLeague(league);
            }

            private CareerPersonaList get_persona_list_for_current_league ()
            {
                // Looks up the current league through the LeagueManager singleton on each call, so
                // the result follows league changes.
                LeagueId current_league = Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
                return m_career_persona_lists.GetByLeague(current_league);
            }
            
            public CareerGameDataProvider ()
            {
                m_career_persona_lists = new LeagueBundle<CareerPersonaList>();
                m_career_persona_lists.SetForEachLeague(
                    (LeagueId league) =>
                    {
                        return new CareerPersonaList(league);
                    }
                    );
            }

            public void SetNewPersonaList (CareerPersonaList pl, LeagueId league)
            {
                m_career_persona_lists.SetByLeague(league, pl);
            }

            public CareerPersonaList GetCareerPersonaList (LeagueId league)
            {
                return get_persona_list(league);
            }

            public CareerPersonaList GetCareerPersonaListForCurrentLeague()
            {
                return get_persona_list_for_current_league();
            }

            public override IPersonaList personaList
            {
                get
                {
                    return get_persona_list_for_current_league();
                }
            }
            /// <summary>
            /// Career mode has no championship season list, so this returns null.
            /// </summary>
            public override ISeasonList championshipSeasonList
            {
                get
                {
                    return null;
                }
            }
        }
        
        #endregion
    }
}
