/*
 * Asset tying one upgrade mod category to a set of department factor pairs, each of them a
 * separate TeamDepartmentFactorPairs asset.
 */
using System;
using UnityEngine;
using DORNEMEX;

namespace DORNEMEX
{
    [Serializable]
    [CreateAssetMenu(fileName = "New Upgrade Mod Department Factors.asset", menuName = "DORNEMEX/Career/Upgrade Mod Department Factors")]
    public class UpgradeModDepartmentFactors : UnityEngine.ScriptableObject
    {
        public enum UpgradeModCategory
        {
            MASS,
            POWER,
            DRAG,
            GRIP,
            DOWNFORCE,
            MAX
        }

        [SerializeField]
        private UpgradeModCategory m_modType;
        [SerializeField]
        private TeamDepartmentFactorPairs[] m_departmentFactorPairs;

        public UpgradeModCategory GetUpgradeCategory()
        {
            return m_modType;
        }

        /// <summary>
        /// Returns the serialized array itself, not a copy, so callers that change its elements
        /// change the asset's data.
        /// </summary>
        public TeamDepartmentFactorPairs[] GetDepartmentFactorPairs()
        {
            return m_departmentFactorPairs;
        }
    }
}
