using System.Collections.Generic;
using DORNEMEX.Game;
using DORNEMEX.GameState;

namespace DORNEMEX
{
    /// <summary>
    /// A signed (or offered) incentive contract: over `races` races the player has to meet each
    /// goal its required number of times. The payout is paid when the contract completes with
    /// every goal met.
    /// </summary>
    public class Incentive
    {
        private IncentiveId m_id;
        private int m_races;
        private int m_races_completed;
        private int m_payout;
        private bool m_success;
        private List<IncentiveGoal> m_goals;

        public IncentiveId id { get { return m_id; } }
        public int races { get { return m_races; } }
        public int racesCompleted { get { return m_races_completed; } }
        public int payout { get { return m_payout; } }
        /// <summary>
        /// True once every goal is met.
        /// </summary>
        public bool success { get { return m_success; } }
        /// <summary>
        /// True once all the contract's races are run.
        /// </summary>
        public bool complete { get { return m_races_completed >= m_races; } }
        public List<IncentiveGoal> goals { get { return m_goals; } }

        /// <summary>
        /// A new contract from its definition, nothing run yet.
        /// </summary>
        public Incentive(IIncentiveInfo info, int payout)
        {
            m_id = info.id;
            m_races = info.races;
            m_payout = payout;
            m_goals = new List<IncentiveGoal>(info.goals.Count);
            for (int i = 0; i < info.goals.Count; i++)
            {
                m_goals.Add(new IncentiveGoal(info.goals[i], m_races));
            }
            m_success = all_goals_met();
        }

        /// <summary>
        /// A contract restored from save data. Saved goals are matched to the definition's goals by
        /// goal id; a definition goal with no saved entry starts with no progress.
        /// </summary>
        public Incentive(IIncentiveInfo info, int payout, int races_completed, bool success, CareerPlayerState.IncentiveGoalSaveable[] saved_goals)
        {
            m_id = info.id;
            m_races = info.races;
            m_payout = payout;
            m_races_completed = races_completed;
            m_success = success;
            m_goals = new List<IncentiveGoal>(info.goals.Count);
            for (int i = 0; i < info.goals.Count; i++)
            {
                IncentiveGoal definition = info.goals[i];
                CareerPlayerState.IncentiveGoalSaveable saved = find_saved_goal(saved_goals, definition.goal.id);
                m_goals.Add(saved != null
                    ? new IncentiveGoal(definition, saved.successes, saved.history)
                    : new IncentiveGoal(definition, m_races));
            }
        }

        private static CareerPlayerState.IncentiveGoalSaveable find_saved_goal(CareerPlayerState.IncentiveGoalSaveable[] saved_goals, GoalId goal_id)
        {
            if (saved_goals == null)
            {
                return null;
            }
            for (int i = 0; i < saved_goals.Length; i++)
            {
                if (saved_goals[i].goalId == goal_id)
                {
                    return saved_goals[i];
                }
            }
            return null;
        }

        private bool all_goals_met()
        {
            for (int i = 0; i < m_goals.Count; i++)
            {
                if (!m_goals[i].IsMet())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counts one race of the contract. finish_place is the player's 0-based finish. A complete
        /// contract is left as it is.
        /// </summary>
        public void UpdateIncentive(PlayerRaceResult pr, int finish_place)
        {
            if (complete)
            {
                return;
            }

            for (int i = 0; i < m_goals.Count; i++)
            {
                IncentiveGoal g = m_goals[i];
                g.RecordRace(m_races_completed, IncentiveGoal.WasAchieved(g.goal, pr, finish_place));
            }

            m_races_completed++;
            m_success = all_goals_met();
        }
    }
}
