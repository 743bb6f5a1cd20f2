using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// Incentive money: a per-race amount for each offer class and difficulty, times the number of
    /// races, times the factor of the player's standings step. Steps are listed best standing
    /// first; a standing below every step gets factor 1.
    /// </summary>
    [CreateAssetMenu(fileName = "New Incentive Payout Schedule.asset", menuName = "DORNEMEX/Career/Incentives/Incentive Payout Schedule")]
    public class IncentivePayoutSchedule : ScriptableObject, IIncentivePayoutSchedule
    {
        [Serializable]
        public class ClassPayout
        {
            public IncentiveOfferClass offerClass;
            public int easyPerRace;
            public int mediumPerRace;
            public int hardPerRace;
        }

        [Serializable]
        public class StandingsStep
        {
            /// <summary>
            /// The worst (highest, 0-based) standings position that still gets this step.
            /// </summary>
            public int maxStandingsPosition;
            public float payoutFactor = 1f;
        }

        [SerializeField] private List<ClassPayout> m_class_payouts = new List<ClassPayout>();
        [SerializeField] private List<StandingsStep> m_standings_steps = new List<StandingsStep>();

        private int per_race(IncentiveOfferClass offer_class, IncentiveDifficulty difficulty)
        {
            ClassPayout cp = m_class_payouts.Find(x => x.offerClass == offer_class);
            if (cp == null)
            {
                return 0;
            }
            switch (difficulty)
            {
                case IncentiveDifficulty.ID_MEDIUM: return cp.mediumPerRace;
                case IncentiveDifficulty.ID_HARD: return cp.hardPerRace;
                default: return cp.easyPerRace;
            }
        }

        private int find_step(int standings_position)
        {
            for (int i = 0; i < m_standings_steps.Count; i++)
            {
                if (standings_position <= m_standings_steps[i].maxStandingsPosition)
                {
                    return i;
                }
            }
            return -1;
        }

        private float factor(int step_idx)
        {
            return step_idx < 0 ? 1f : m_standings_steps[step_idx].payoutFactor;
        }

        public int CalcPayout(int races, IncentiveOfferClass offer_class, IncentiveDifficulty difficulty, int standings_position)
        {
            return Mathf.RoundToInt(per_race(offer_class, difficulty) * races * factor(find_step(standings_position)));
        }

        /// <summary>
        /// The worst standing of the nearest better step that pays more, or -1 when no step does.
        /// </summary>
        public int GetNextPayoutIncreasePos(int standings_position)
        {
            int step = find_step(standings_position);
            float current = factor(step);
            int last = step < 0 ? m_standings_steps.Count - 1 : step - 1;
            for (int i = last; i >= 0; i--)
            {
                if (m_standings_steps[i].payoutFactor > current)
                {
                    return m_standings_steps[i].maxStandingsPosition;
                }
            }
            return -1;
        }
    }
}
