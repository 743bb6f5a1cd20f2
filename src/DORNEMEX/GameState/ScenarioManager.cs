/*
 * Runs challenge mode: it tracks the current scenario pack and index, records which scenarios are
 * done per pack, and builds the starting grid for a scenario. Completions are kept as sets of
 * scenario indexes keyed by pack id text. GetSaveData and NotifyLoad move them to and from a
 * serializable list. Whenever a pack becomes current, finishes a scenario or completions are
 * loaded, the scenario after each completed one is unlocked on that pack. Before a launch, prepare
 * switches to the scenario's league and refreshes the persona list, which then supplies the
 * drivers for MakeParticipantList. Driver selection is passed on to that same persona list.
 */
using System;
using System.Collections.Generic;

namespace DORNEMEX.GameState
{
    /// <summary>
    /// Challenge mode: the current scenario pack and scenario, which scenarios are completed (the
    /// saved part), and the grid for a scenario. Completing a scenario unlocks the next one of its
    /// pack. The player drives the driver chosen for quick races.
    /// </summary>
    public class ScenarioManager : IScenarioManager, ISelectedDrivers
    {
        /// <summary>
        /// Saved form of one pack's completions: the pack id text and its sorted indexes.
        /// </summary>
        [Serializable]
        private class CompletedPack
        {
            public string packId;
            public List<int> scenarios = new List<int>();
        }

        [Serializable]
        private class ScenarioManagerSaveable
        {
            public List<CompletedPack> completed = new List<CompletedPack>();
        }

        /// <summary>
        /// Keyed by ScenarioPackId.ToString(); every lookup must use the same text, as completed_in
        /// does.
        /// </summary>
        private Dictionary<string, HashSet<int>> m_completed = new Dictionary<string, HashSet<int>>();
        private IScenarioPack m_pack;
        /// <summary>
        /// -1 means no scenario is chosen; it is reset whenever the pack changes.
        /// </summary>
        private int m_scenario_idx = -1;
        /// <summary>
        /// While set, this scenario is returned as the current one, whatever the pack and index
        /// say.
        /// </summary>
        private DORNEMEXScenario m_test_scenario;
        private QuickRacePersonaList m_persona_list = new QuickRacePersonaList(1);

        private HashSet<int> completed_in(ScenarioPackId pack_id)
        {
            HashSet<int> s;
            return m_completed.TryGetValue(pack_id.ToString(), out s) ? s : null;
        }

        /// <summary>
        /// Example: done holds {0, 2} in a pack of 3. Scenario 1 is unlocked, and 3 is skipped
        /// because it is not below 3. Packs with no completions are left alone.
        /// </summary>
        private void unlock_after_completed(IScenarioPack pack)
        {
            HashSet<int> done = completed_in(pack.id);
            if (done == null)
            {
                return;
            }
            foreach (int idx in done)
            {
                if (idx + 1 < pack.GetNumberOfScenarios())
                {
                    pack.UnlockScenario(idx + 1);
                }
            }
        }

        public IPersonaList GetPersonaList()
        {
            return m_persona_list;
        }

        /// <summary>
        /// The persona list and its driver selection are kept; only challenge progress and the
        /// current choice are cleared.
        /// </summary>
        public void Reset()
        {
            m_completed.Clear();
            m_pack = null;
            m_scenario_idx = -1;
            m_test_scenario = null;
        }

        public object GetSaveData()
        {
            ScenarioManagerSaveable save = new ScenarioManagerSaveable();
            foreach (KeyValuePair<string, HashSet<int>> kvp in m_completed)
            {
                CompletedPack cp = new CompletedPack();
                cp.packId = kvp.Key;
                cp.scenarios.AddRange(kvp.Value);
                // Sorting gives the same saved order on every save, since a HashSet has none.
                cp.scenarios.Sort();
                save.completed.Add(cp);
            }
            return save;
        }

        public bool NotifyLoad(object data)
        {
            ScenarioManagerSaveable save = data as ScenarioManagerSaveable;
            if (save == null)
            {
                // Data of another type is rejected and nothing already held is changed.
                return false;
            }

            m_completed.Clear();
            foreach (CompletedPack cp in save.completed)
            {
                // A pack id that appears twice in the save keeps its last entry's set.
                m_completed[cp.packId] = new HashSet<int>(cp.scenarios);
            }
            // A pack that is already current gets unlocks for the loaded completions straight
            // away; other packs get them when they are set.
            if (m_pack != null)
            {
                unlock_after_completed(m_pack);
            }
            return true;
        }

        #region IScenarioManager
        void IScenarioManager.SetCurrentPack(IScenarioPack pack)
        {
            m_pack = pack;
            // An index from the old pack would be meaningless here, so no scenario is chosen until
            // SetCurrentScenario.
            m_scenario_idx = -1;
            if (pack != null)
            {
                unlock_after_completed(pack);
            }
        }

        IScenarioPack IScenarioManager.GetCurrentPack()
        {
            return m_pack;
        }

        void IScenarioManager.SetCurrentScenario(int scenario_idx)
        {
            m_scenario_idx = scenario_idx;
        }

        /// <summary>
        /// The scenario launched for testing while there is one, else the current pack's scenario;
        /// null before a pack and scenario are set.
        /// </summary>
        DORNEMEXScenario IScenarioManager.GetCurrentScenario()
        {
            if (m_test_scenario != null)
            {
                return m_test_scenario;
            }
            // An index outside the pack yields null instead of calling GetScenario with it.
            if (m_pack == null || m_scenario_idx < 0 || m_scenario_idx >= m_pack.GetNumberOfScenarios())
            {
                return null;
            }
            return m_pack.GetScenario(m_scenario_idx);
        }

        int IScenarioManager.GetCurrentScenarioIdx()
        {
            return m_scenario_idx;
        }

        void IScenarioManager.SetCurrentScenarioCompleted()
        {
            if (m_pack == null || m_scenario_idx < 0)
            {
                return;
            }

            string key = m_pack.id.ToString();
            HashSet<int> done;
            if (!m_completed.TryGetValue(key, out done))
            {
                done = new HashSet<int>();
                m_completed[key] = done;
            }
            // The set ignores a repeat, so finishing a scenario twice counts it once.
            done.Add(m_scenario_idx);

            // The last scenario of a pack has no next one to unlock.
            if (m_scenario_idx + 1 < m_pack.GetNumberOfScenarios())
            {
                m_pack.UnlockScenario(m_scenario_idx + 1);
            }
        }

        bool IScenarioManager.IsCurrentScenarioComplete()
        {
            return m_pack != null && ((IScenarioManager)this).IsScenarioCompleted(m_pack.id, m_scenario_idx);
        }

        bool IScenarioManager.IsScenarioCompleted(ScenarioPackId pack_id, int scenario_idx)
        {
            HashSet<int> done = completed_in(pack_id);
            return done != null && done.Contains(scenario_idx);
        }

        int IScenarioManager.GetCompletedScenarioCount(ScenarioPackId pack_id)
        {
            HashSet<int> done = completed_in(pack_id);
            return done != null ? done.Count : 0;
        }

        private void prepare(DORNEMEXScenario scenario)
        {
            // The scenario races in its own league; the drivers are taken from that league.
            LeagueId league = scenario != null ? scenario.GetLeagueId() : null;
            // A scenario with no league, or an invalid one, races in whatever league is current.
            if (league != null && league != LeagueId.Invalid)
            {
                LeagueManager.Instance.SetCurrentLeague(league);
            }
            // Runs even when the league did not change, so the drivers are always rebuilt before a
            // launch.
            m_persona_list.OnLeagueChanged();
        }

        void IScenarioManager.PrepareToLaunchScenario()
        {
            // Cleared first, so GetCurrentScenario returns the pack's scenario and not an earlier
            // test one.
            m_test_scenario = null;
            prepare(((IScenarioManager)this).GetCurrentScenario());
        }

        void IScenarioManager.PrepareToLaunchScenarioForTesting(DORNEMEXScenario s)
        {
            m_test_scenario = s;
            prepare(s);
        }

        void IScenarioManager.NotifyReturnedFromScenario()
        {
            // From here on, the current scenario comes from the pack again.
            m_test_scenario = null;
        }

        /// <summary>
        /// One car per car of the scenario, in its order. The player's car takes the selected
        /// driver. A car with a driver number takes the league driver with that number; the others
        /// take drivers at random from those left.
        /// </summary>
        public List<CarEntry> MakeParticipantList()
        {
            List<CarEntry> cars = new List<CarEntry>();
            DORNEMEXScenario scenario = ((IScenarioManager)this).GetCurrentScenario();
            if (scenario == null)
            {
                return cars;
            }

            ISelectedDrivers drivers = this;
            // Drivers not yet used, starting as every non-player persona; each one is removed once
            // placed, so none drives twice.
            List<IPersona> unused = new List<IPersona>();
            for (int i = 0; i < m_persona_list.Count; i++)
            {
                if (!PersonaId.IsPlayerPersonaId(m_persona_list[i].id))
                {
                    unused.Add(m_persona_list[i]);
                }
            }

            List<DORNEMEXScenarioCar> scenario_cars = scenario.GetScenarioCars();
            List<int> random_slots = new List<int>();
            for (int i = 0; i < scenario_cars.Count; i++)
            {
                DORNEMEXScenarioCar sc = scenario_cars[i];
                if (sc.IsPlayer())
                {
                    // The player car uses player 0's persona and quick-race participant id, with
                    // the appearance from the driver selection.
                    cars.Add(new PlayerCarEntry(0, new CarPassport(ChampionshipPersonaList.GetPlayerPersonaId(0), ParticipantId.QUICKRACE_PLAYER_ID[0], drivers[0].appearance_id)));
                }
                else if (sc.IsRandomDriver())
                {
                    // A null placeholder keeps the car's place in the scenario order until the
                    // random pass fills it.
                    cars.Add(null);
                    random_slots.Add(i);
                }
                else
                {
                    // Takes the first unused persona whose car number matches the scenario's
                    // driver number.
                    IPersona p = unused.Find(x => x.carNumberString == sc.GetDriverNumber());
                    if (p != null)
                    {
                        unused.Remove(p);
                        cars.Add(make_ai_car(p, i));
                    }
                    else
                    {
                        // A number that no unused persona carries falls back to a random driver.
                        cars.Add(null);
                        random_slots.Add(i);
                    }
                }
            }

            // Stops early when the unused drivers run out; any slots still null are dropped below.
            for (int i = 0; i < random_slots.Count && unused.Count > 0; i++)
            {
                int pick = UnityEngine.Random.Range(0, unused.Count);
                cars[random_slots[i]] = make_ai_car(unused[pick], random_slots[i]);
                unused.RemoveAt(pick);
            }
            // Example: 5 scenario cars, one of them the player, 4 random slots and 2 unused
            // drivers. The result has 3 cars.
            cars.RemoveAll(x => x == null);
            return cars;
        }

        private static CarEntry make_ai_car(IPersona p, int idx)
        {
            // The participant id is the car's slot index in the scenario, and the appearance is
            // the persona's default.
            return new AICarEntry(new CarPassport(p.id, new ParticipantId(idx), CarAppearanceManager.GetDefaultCarAppearanceForPersona(p.id)));
        }
        #endregion

        #region ISelectedDrivers
        ISelectedDriverInfo ISelectedDrivers.this[int i]
        {
            // Driver selection lives in the persona list; this class only passes calls on to it.
            get { return ((ISelectedDrivers)m_persona_list)[i]; }
        }

        ISelectedDriverInfo ISelectedDrivers.GetForLeague(LeagueId lt, int player_idx)
        {
            return ((ISelectedDrivers)m_persona_list).GetForLeague(lt, player_idx);
        }

        void ISelectedDrivers.Set(int player_idx, PersonaId p, CarAppearanceId c)
        {
            ((ISelectedDrivers)m_persona_list).Set(player_idx, p, c);
        }
        #endregion
    }
}
