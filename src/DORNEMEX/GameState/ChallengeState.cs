/*
 * Owns one ScenarioManager and a private game state built around it, which is exposed through
 * gameState. The object registers with MemCardSystem under "ChallengeState" and saves only
 * year-dependent data, namely the scenario manager's save data wrapped in one object. The nested
 * ChallengeGameState answers game-state queries from the same scenario manager: it serves as the
 * selected drivers, builds the car list, and supplies the persona list to its data provider.
 */
using System.Collections.Generic;
using DORNEMEX.Utility.MemCard;

namespace DORNEMEX.GameState
{
    public class ChallengeState : IMemCardSavable
    {
        private const int MEMCARD_VERSION = 0;

        private ScenarioManager m_scenario_manager;
        private ChallengeGameState m_game_state;
        public IGameState gameState
        {
            get { return m_game_state; }
        }

        public ChallengeState()
        {
            m_scenario_manager = new ScenarioManager();
            // The scenario manager is created first because the game state constructor reads its
            // persona list and keeps a reference to it. Both objects share this one manager, so a
            // reset of the manager is seen through gameState too.
            m_game_state = new ChallengeGameState(m_scenario_manager);

            MemCardSystem.RegisterSavable(
                "ChallengeState",
                ChallengeState.MEMCARD_VERSION,
                0,
                this
                );
        }

        #region MemCard

        void IMemCardSavable.ResetSaveDataGameYearAgnostic()
        {
        }

        void IMemCardSavable.ResetSaveDataGameYearDependent()
        {
            // Year-dependent reset clears the shared scenario manager and does nothing else.
            m_scenario_manager.Reset();
        }

        [System.Serializable]
        private class ChallengeStateSaveable
        {
            public object scenarioManagerData;     
        }
        
        object IMemCardSavable.GetSaveDataGameYearAgnostic()
        {
            return null;
        }

        object IMemCardSavable.GetSaveDataGameYearDependent()
        {
            // The wrapper holds only the scenario manager's save data; there are no other
            // challenge fields to save.
            return new ChallengeStateSaveable
            {
                scenarioManagerData = m_scenario_manager.GetSaveData()
            };
        }

        System.Collections.Generic.List<string> IMemCardSavable.GetRequiredUniqueUnlockableIds()
        {
            return null;
        }

        bool IMemCardSavable.NotifyLoadGameYearAgnostic(object o)
        {
            return true;
        }

        bool IMemCardSavable.NotifyLoadGameYearDependent(object data)
        {
            // The as cast yields null both for null input and for an object of the wrong type, so
            // a single check rejects both. Success then depends only on the scenario manager's own
            // load.
            ChallengeStateSaveable casd = data as ChallengeStateSaveable;
            if ( casd == null )
            {
                return false;
            }

            if (!m_scenario_manager.NotifyLoad(casd.scenarioManagerData))
            {
                return false;
            }
            return true;
        }
        #endregion

        private class ChallengeGameState : BaseGameState
        {
            private ScenarioManager m_scenario_mgr;
            private IGameDataProvider m_gamedata_provider;

            /// <summary>
            /// The challenge policy turns off upgrade speed adjustment, the intro movie, the race
            /// intro, race stories and saving of results. It allows the first track rating to be
            /// recorded and uses the default loading screen.
            /// </summary>
            private static GameStatePolicy make_challenge_policy ()
            {
                GameStatePolicy p = new GameStatePolicy();

                p.shouldAdjustSpeedRatingBasedOnUpgrades = false;
                p.canRecordFirstTrackRating = true;
                p.shouldPlayRaceIntroMovie = false;
                p.shouldPlayRaceIntro = false;
                p.allowRaceStories = false;
                p.shouldSaveRaceResults = false;
                p.shouldUseDefaultLoadingScreen = true;
                p.pqrSetting = Settings.PQRSetting.RACE_ONLY;
                return p;
            }

            public ChallengeGameState(ScenarioManager sm)
            {
                SetGameStatePolicy(make_challenge_policy());
                m_scenario_mgr = sm;
                // The persona list is read from the manager once, here, and wrapped in a data
                // provider that this game state keeps for its lifetime.
                m_gamedata_provider = new BaseGameDataProviderWithCustomPersonaList(sm.GetPersonaList());
            }

            public override IScenarioManager GetScenarioManager()
            {
                return m_scenario_mgr;
            }

            public override IGameDataProvider GetGameDataProvider()
            {
                return m_gamedata_provider;
            }

            public override ISelectedDrivers GetSelectedDrivers()
            {
                return m_scenario_mgr;
            }

            public override List<CarEntry> MakeCarList(int car_count)
            {
                // car_count is ignored; the scenario manager alone decides who takes part.
                return m_scenario_mgr.MakeParticipantList();
            }

            public override string GetAnalyticsName()
            {
                return "challenge";
            }
        }
    }
}
