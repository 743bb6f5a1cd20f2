/*
 * Holds one championship season. init finds the season by id in the data provider's championship
 * season list and builds a persona list with the player personas first and the rest in randomized
 * order. It then creates the SeasonProgress with player persona 0 and the chosen car appearance.
 * The view model getters return values only between ConnectViewModels and DisconnectViewModels.
 * Save data stores the season progress together with the ids that init needs, so NotifyLoad can
 * rebuild everything through init before loading the progress. The ConstructionIntent constructor
 * leaves the state empty for NotifyLoad to fill.
 */
using DORNEMEX.Types;
using System.Collections.Generic;


namespace DORNEMEX.GameState
{
    public class ChampionshipState : BaseGameState
    {
        /// <summary>
        /// The persona list is built from the base player id, and every career-only list (teams,
        /// hot seats, incentives, career season definition, sponsors, team picks) returns null.
        /// championshipSeasonList, which init reads, is inherited from BaseGameDataProvider.
        /// </summary>
        public class ChampionshipGameDataProvider : BaseGameDataProvider
        {
            private ChampionshipPersonaList m_persona_list;

            public ChampionshipGameDataProvider(PersonaId base_player_id)
            {
                m_persona_list = new ChampionshipPersonaList(base_player_id);
            }

            public override IPersonaList personaList
            {
                get
                {
                    return m_persona_list;
                }
            }

            public override ITeamList teamList
            {
                get
                {
                    return null;
                }
            }

            public override IEventList hotSeatSchedule
            {
                get
                {
                    return null;
                }
            }

            public override IHotSeatList hotSeatList
            {
                get
                {
                    return null;
                }
            }

            public override IIncentiveOfferList incentiveOfferList
            {
                get
                {
                    return null;
                }
            }

            public override IIncentivePayoutSchedule incentivePayoutSchedule
            {
                get
                {
                    return null;
                }
            }

            public override IIncentiveList incentiveList
            {
                get
                {
                    return null;
                }
            }

            public override CareerSeasonDefinition careerSeasonDefinition
            {
                get
                {
                    return null;
                }
            }

            public override ISponsorInfoList sponsorInfoList
            {
                get
                {
                    return null;
                }
            }

            public override IEventList teamPickSchedule
            {
                get
                {
                    return null;
                }
            }
        }

        private ChampionshipGameDataProvider m_game_data_provider;
        public override IGameDataProvider GetGameDataProvider()
        {
            return m_game_data_provider;
        }

        private SeasonProgress m_season_progress;
        public override ISeasonProgress GetSeasonProgress()
        {
            return m_season_progress;
        }

        public override IStandingsResultsHandler GetStandingsResultsHandler()
        {
            return m_season_progress;
        }

        /// <summary>
        /// This id, together with the season id and appearance id below, is saved so that
        /// NotifyLoad can call init again with the same arguments.
        /// </summary>
        private PersonaId m_base_persona_id;
        public PersonaId GetBasePersonaId()
        {
            return m_base_persona_id;
        }

        private SeasonId m_season_id;

        private CarAppearanceId m_appearance_id;

        /// <summary>
        /// Null until ConnectViewModels fills it in, and set back to null by DisconnectViewModels.
        /// </summary>
        private SeasonProgressViewModel m_season_progress_view_model;
        public override ISeasonProgressViewModel GetSeasonProgressViewModel()
        {
            return m_season_progress_view_model;
        }

        private SeasonProgressPlayerViewModel m_season_progress_player_view_model;
        public override ISeasonProgressPlayerViewModel GetSeasonProgressPlayerViewModel()
        {
            return m_season_progress_player_view_model;
        }

        private GameStatePolicy m_policy;
        /// <summary>
        /// Returns the default policy unchanged; only pqrSetting is rewritten later, in
        /// GetGameStatePolicy.
        /// </summary>
        private static GameStatePolicy make_championship_policy()
        {
            GameStatePolicy p = BaseGameState.make_default_policy();

            return p;
        }

        /// <summary>
        /// The order matters: the data provider must exist before the season lookup, and the
        /// randomized persona list must exist before SeasonProgress is created. The progress gets
        /// its player as GetPlayerPersonaId(0), while base_persona_id is used only to build the
        /// provider's persona list. Each call replaces the policy, the handler, the provider and
        /// the progress.
        /// </summary>
        private void init(SeasonId id, PersonaId base_persona_id, CarAppearanceId appearance_id)
        {
            m_policy = make_championship_policy();
            m_season_id = id;
            m_base_persona_id = base_persona_id;
            m_appearance_id = appearance_id;
            m_stage_result_handler = new SimpleStageResultHandler();

            m_game_data_provider = new ChampionshipGameDataProvider(base_persona_id);
            var all_seasons = m_game_data_provider.championshipSeasonList;
            var identified_season = all_seasons.GetById(id);
            
            var randomized_persona_list = create_randomized_persona_list(m_game_data_provider.personaList, identified_season.leagueType);

            m_season_progress = new SeasonProgress(
                identified_season,
                randomized_persona_list,
                ChampionshipPersonaList.GetPlayerPersonaId(0),
                appearance_id
            );
        }

        private BasicSpeedRatingRetriever m_speed_rating_retriever = new BasicSpeedRatingRetriever();
        public override ISpeedRatingRetriever GetSpeedRatingRetriever()
        {
            return m_speed_rating_retriever;
        }

        private IStageResultHandler m_stage_result_handler;
        public override IStageResultHandler GetStageResultHandler()
        {
            return m_stage_result_handler;
        }

        /// <summary>
        /// Copies the player personas to the front in their original order, then appends the other
        /// personas in the order returned by GetRandomizedPersonaListExcluding. For example, [P0,
        /// A, B, C], with P0 as the player, could come out as [P0, C, A, B].
        /// </summary>
        private IPersonaList create_randomized_persona_list(IPersonaList init_persona_list, LeagueId league_type)
        {
            var persona_list = new List<IPersona>();
            var player_persona_ids = new List<PersonaId>();
            for (int i = 0; i < init_persona_list.Count; ++i)
            {
                if (PersonaId.IsPlayerPersonaId(init_persona_list[i].id))
                {
                    persona_list.Add(init_persona_list[i]);
                    player_persona_ids.Add(init_persona_list[i].id);
                }
            }

            // Passing the player ids as exclusions keeps the player personas from appearing a
            // second time after the randomized part.
            var randomized_persona_list_ids = CarListUtility.GetRandomizedPersonaListExcluding(init_persona_list, player_persona_ids);
            
            for (int i = 0; i < randomized_persona_list_ids.Count; ++i)
            {
                persona_list.Add(init_persona_list.GetById(randomized_persona_list_ids[i]));
            }

            return new SimplePersonaList(persona_list);
        }


        public override PhysType.DraftBuddyConfiguration GetDraftBuddyConfiguration(PersonaId persona_id)
        {
            // A very large active time will mean that this config, if it is ever used, will always be  in its active state.
            return new PhysType.DraftBuddyConfiguration { vs_player_active_t=(float)1e6, vs_player_inactive_t = 1};
        }

        public override GameStatePolicy GetGameStatePolicy()
        {
            // Copies the player's championshipPracticeQualify setting into the shared policy on
            // each call.
            m_policy.pqrSetting = GSProxy.playerState.GetSettingsData().championshipPracticeQualify; 
            return m_policy;
        }

        public ChampionshipState(SeasonId id, PersonaId base_persona_id, CarAppearanceId appearance_id)
        {
            init(id, base_persona_id, appearance_id);
        }

        /// <summary>
        /// Apart from the speed rating retriever, which has a field initializer, every field stays
        /// null until NotifyLoad runs init.
        /// </summary>
        public ChampionshipState(ConstructionIntent ci)
        {
        }

        /// <summary>
        /// BeginCaching, called through ISeasonProgress, hands back both view models through out
        /// parameters, and these become what the view model getters return.
        /// </summary>
        public void ConnectViewModels()
        {
            ((ISeasonProgress)m_season_progress).BeginCaching(
                out m_season_progress_view_model, out m_season_progress_player_view_model
                );
        }

        /// <summary>
        /// Both fields are cleared before EndCaching, so the getters return null once caching
        /// stops.
        /// </summary>
        public void DisconnectViewModels()
        {
            m_season_progress_view_model = null;
            m_season_progress_player_view_model = null;
            ((ISeasonProgress)m_season_progress).EndCaching();
        }

        /// <summary>
        /// The stored id is updated too, so the next save records the new appearance.
        /// </summary>
        public void SetCarAppearanceId(CarAppearanceId id)
        {
            m_season_progress.SetPlayerCarAppearanceId(id);
            m_appearance_id = id;
        }

        public CarAppearanceId GetCarAppearanceId()
        {
            return m_appearance_id;
        }

        public enum ConstructionIntent
        {
            ForImminentLoading
        }

        public IGameState gameState
        {
            get
            {
                return this;
            }
        }

        private class ChampionshipStateSaveable
        {
            public object seasonprogress_data;
            public SeasonId season_id;
            public PersonaId base_persona_id;
            public CarAppearanceId appearance_id;
        }

        /// <summary>
        /// Saves the season progress data together with the three ids that init needs to rebuild
        /// the state on load.
        /// </summary>
        public object GetSaveData()
        {
            return new ChampionshipStateSaveable
            {
                seasonprogress_data = m_season_progress.GetSaveData(),
                season_id = m_season_id,
                base_persona_id = m_base_persona_id,
                appearance_id = m_appearance_id
            };
        }

        /// <summary>
        /// Returns false and changes nothing for null or wrong-type data. Otherwise it fixes up an
        /// unavailable appearance first and then rebuilds all state through init, which also
        /// produces a new randomized persona order, before the saved progress is loaded into it. If
        /// the progress load fails, the rebuilt state stays in place.
        /// </summary>
        public bool NotifyLoad(object data)
        {
            ChampionshipStateSaveable csd = data as ChampionshipStateSaveable;
            if (csd == null)
            {
                return false;
            }
            
            csd.appearance_id = CarAppearanceManager.FixupUnavailableCarAppearance("ChampionshipState/NotifyLoad", csd.appearance_id, csd.base_persona_id);
            init(csd.season_id, csd.base_persona_id, csd.appearance_id);
            if (!m_season_progress.NotifyLoad(csd.seasonprogress_data))
            {
                return false;
            }
            // The fixed-up appearance is applied after the progress has loaded, so it is the last
            // value the progress receives.
            m_season_progress.SetPlayerCarAppearanceId(csd.appearance_id);

            return true;
        }

        public override List<CarEntry> MakeCarList (int car_count)
        {
            // Delegates to the season progress, passing car_count through.
            return m_season_progress.MakeParticipantList(car_count);
        }

        public override string GetAnalyticsName()
        {
            return "championship";
        }

    }
}
