/*
 * Inspector-edited data for one incentive offer: private serialized fields exposed read-only
 * through IIncentiveOfferInfo, giving the offer's class, race count and one contract for each
 * difficulty. No member changes them at run time.
 */
using System;
using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// Incentive offer definition asset: its rank class, length and the easy, medium and hard
    /// contracts it offers.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(fileName = "New Incentive Offer Info.asset", menuName = "DORNEMEX/Career/Incentives/Incentive Offer Info")]
    public class IncentiveOfferInfo : ScriptableObject, IIncentiveOfferInfo
    {
        [SerializeField] private IncentiveOfferIdAsset m_id_asset;
        [SerializeField] private IncentiveOfferClass m_offer_class;
        [SerializeField] private int m_race_count;
        [SerializeField] private IncentiveInfo m_easy_incentive;
        [SerializeField] private IncentiveInfo m_medium_incentive;
        [SerializeField] private IncentiveInfo m_hard_incentive;

        /// <summary>
        /// The id is read through the referenced id asset on every access, so the asset must have
        /// m_id_asset assigned or this getter fails.
        /// </summary>
        public IncentiveOfferId id { get { return m_id_asset.id; } }
        public IncentiveOfferClass offerClass { get { return m_offer_class; } }
        public int raceCount { get { return m_race_count; } }
        public IncentiveInfo easyIncentive { get { return m_easy_incentive; } }
        public IncentiveInfo mediumIncentive { get { return m_medium_incentive; } }
        public IncentiveInfo hardIncentive { get { return m_hard_incentive; } }
    }
}
