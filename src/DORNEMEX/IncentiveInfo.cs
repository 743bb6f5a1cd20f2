/*
 * Defines one incentive contract: its race count and the goals a signed contract must meet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// Incentive contract definition asset: how many races it runs and its goals.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(fileName = "New Incentive Info.asset", menuName = "DORNEMEX/Career/Incentives/Incentive Info")]
    public class IncentiveInfo : ScriptableObject, IIncentiveInfo
    {
        [SerializeField] private IncentiveIdAsset m_id_asset;
        [SerializeField] private int m_races;
        /// <summary>
        /// Incentive copies each of these goals with its own progress record, so racing does not
        /// change the asset's goals.
        /// </summary>
        [SerializeField] private List<IncentiveGoal> m_goals = new List<IncentiveGoal>();

        public IncentiveId id { get { return m_id_asset.id; } }
        public int races { get { return m_races; } }
        public List<IncentiveGoal> goals { get { return m_goals; } }
    }
}
