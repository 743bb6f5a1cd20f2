/*
 * Builds incentive offers, each with easy, medium and hard contracts from one offer definition.
 * Every contract's payout is priced by the payout schedule from its race count, offer class,
 * difficulty and the player's standing. An offer comes either from a named definition or from a
 * random pick among the definitions that fit the races left this season.
 */
using System.Collections.Generic;

namespace DORNEMEX
{
    /// <summary>
    /// Makes incentive offers from a league's offer definitions, with payouts from its payout
    /// schedule at the player's standing.
    /// </summary>
    public class IncentiveFactory
    {
        /// <summary>
        /// The offer definitions that random picks are drawn from and named lookups use.
        /// </summary>
        private IIncentiveOfferList m_offers;
        private IIncentivePayoutSchedule m_payout_schedule;

        public IncentiveFactory(IIncentiveOfferList offers, IIncentivePayoutSchedule payout_schedule)
        {
            m_offers = offers;
            m_payout_schedule = payout_schedule;
        }

        /// <summary>
        /// A definition with no contract for a difficulty gives null, so an offer can lack that
        /// tier.
        /// </summary>
        private Incentive make_incentive(IncentiveInfo info, IncentiveOfferClass offer_class, IncentiveDifficulty difficulty, int standings_position)
        {
            if (info == null)
            {
                return null;
            }
            // The same standing prices all three tiers, so they differ only by races, class and
            // difficulty.
            return new Incentive(info, m_payout_schedule.CalcPayout(info.races, offer_class, difficulty, standings_position));
        }

        private IncentiveOffer make_offer(IIncentiveOfferInfo info, int standings_position)
        {
            return new IncentiveOffer(info.id, standings_position,
                make_incentive(info.easyIncentive, info.offerClass, IncentiveDifficulty.ID_EASY, standings_position),
                make_incentive(info.mediumIncentive, info.offerClass, IncentiveDifficulty.ID_MEDIUM, standings_position),
                make_incentive(info.hardIncentive, info.offerClass, IncentiveDifficulty.ID_HARD, standings_position));
        }

        public IncentiveOffer MakeIncentiveOffer(IncentiveOfferCreationParams p)
        {
            // Rebuilding with the standing saved on the offer gives the same payouts, provided the
            // schedule is unchanged.
            return make_offer(m_offers.GetById(p.incentiveOfferId), p.standingsPosition);
        }

        /// <summary>
        /// A random offer among those whose contracts fit in the races left this season (every
        /// offer when no season is given). Null when none fits.
        /// </summary>
        public IncentiveOffer MakeRandomIncentiveOffer(RandomIncentiveOfferCreationParams p)
        {
            // Starting at int.MaxValue lets every offer fit when no season is given.
            int races_left = int.MaxValue;
            if (p.seasonProgress != null)
            {
                // Example: with 10 scheduled events and a current index of 7, 3 races are left. A
                // 3-race offer fits and a 4-race offer does not.
                races_left = p.seasonProgress.GetSeasonSchedule().Count - p.seasonProgress.GetCurrentEventIdx();
            }

            List<IIncentiveOfferInfo> candidates = new List<IIncentiveOfferInfo>();
            for (int i = 0; i < m_offers.Count; i++)
            {
                if (m_offers[i].raceCount <= races_left)
                {
                    candidates.Add(m_offers[i]);
                }
            }

            if (candidates.Count == 0)
            {
                return null;
            }
            // The integer Range excludes its upper bound, so every candidate index from 0 to
            // Count-1 can be picked.
            return make_offer(candidates[UnityEngine.Random.Range(0, candidates.Count)], p.standingsPosition);
        }

        public int GetNextPayoutIncreasePos(int standings_position)
        {
            return m_payout_schedule.GetNextPayoutIncreasePos(standings_position);
        }
    }
}
