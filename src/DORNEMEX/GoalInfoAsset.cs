/*
 * Stores the editable data of one career goal, with its id taken from a referenced id asset.
 */
using System;
using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// Career goal definition asset (see IGoalInfo).
    /// </summary>
    [Serializable]
    [CreateAssetMenu(fileName = "New Goal Info.asset", menuName = "DORNEMEX/Career/Incentives/Goal Info")]
    public class GoalInfo : ScriptableObject, IGoalInfo
    {
        [SerializeField] private GoalIdAsset m_id_asset;
        [SerializeField] private GoalType m_type;
        [SerializeField] private string m_goal_name;
        [SerializeField] private int m_position;

        /// <summary>
        /// The id comes from the linked id asset, not from a field in this class.
        /// </summary>
        public GoalId id { get { return m_id_asset.id; } }
        public GoalType type { get { return m_type; } }
        public string goalName { get { return m_goal_name; } }
        /// <summary>
        /// A 0-based place. IncentiveGoal.WasAchieved passes a finish or qualifying place at or
        /// below it, so 2 means top three.
        /// </summary>
        public int position { get { return m_position; } }
    }
}
