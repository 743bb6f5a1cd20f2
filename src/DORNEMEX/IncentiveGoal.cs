using System;
using UnityEngine;
using DORNEMEX.Game;

namespace DORNEMEX
{
    /// <summary>
    /// One goal of an incentive contract: meet the goal in `races` of the contract's races. The
    /// asset holds the goal and that count; a contract's copy also tracks each race's result.
    /// </summary>
    [Serializable]
    public class IncentiveGoal
    {
        [SerializeField] private GoalInfo m_goal;
        [SerializeField] private int m_races;

        private int m_successes;
        private bool[] m_history = new bool[0];

        public IGoalInfo goal { get { return m_goal; } }
        public int races { get { return m_races; } }
        public int successes { get { return m_successes; } }
        /// <summary>
        /// One entry per race of the contract, true where the goal was met.
        /// </summary>
        public bool[] performanceHistory { get { return m_history; } }

        public IncentiveGoal() { }

        /// <summary>
        /// A fresh copy of a goal definition for a contract of contract_races races.
        /// </summary>
        public IncentiveGoal(IncentiveGoal definition, int contract_races)
        {
            m_goal = definition.m_goal;
            m_races = definition.m_races;
            m_successes = 0;
            m_history = new bool[contract_races];
        }

        /// <summary>
        /// A copy of a goal definition with saved progress.
        /// </summary>
        public IncentiveGoal(IncentiveGoal definition, int successes, bool[] history)
        {
            m_goal = definition.m_goal;
            m_races = definition.m_races;
            m_successes = successes;
            m_history = new bool[history.Length];
            Array.Copy(history, m_history, history.Length);
        }

        public bool IsMet() { return m_successes >= m_races; }

        /// <summary>
        /// Places are 0-based, like the goal's position: 0 is a win.
        /// </summary>
        public static bool WasAchieved(IGoalInfo goal, PlayerRaceResult pr, int finish_place)
        {
            switch (goal.type)
            {
                case GoalType.GT_FINISH_POS:
                    return finish_place >= 0 && finish_place <= goal.position;
                case GoalType.GT_QUALIFY_POS:
                    return pr.RecentQualifyPlace >= 0 && pr.RecentQualifyPlace <= goal.position;
                case GoalType.GT_LED_A_LAP:
                    return pr.RecentLedALap;
                case GoalType.GT_LED_MOST_LAPS:
                    return pr.RecentLedTheMostLaps;
            }
            return false;
        }

        /// <summary>
        /// Records race race_idx of the contract.
        /// </summary>
        public void RecordRace(int race_idx, bool achieved)
        {
            if (race_idx < m_history.Length)
            {
                m_history[race_idx] = achieved;
            }
            if (achieved && !IsMet())
            {
                m_successes++;
            }
        }
    }
}
