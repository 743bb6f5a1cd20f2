/*
 * Asset pairing one team department with a single multiplier, read through getters.
 */
using System;
using UnityEngine;
using DORNEMEX;

namespace DORNEMEX
{
    [Serializable]
    [CreateAssetMenu(fileName = "New Team Department Factor Pairs.asset", menuName = "DORNEMEX/Career/Team Department Factor Pairs")]
    public class TeamDepartmentFactorPairs : UnityEngine.ScriptableObject
    {
        [SerializeField]
        private GameState.TeamDepartmentType m_departmentType;
        /// <summary>
        /// New assets start at 1.0, and a factor of 1 leaves any value it multiplies unchanged.
        /// </summary>
        [SerializeField]
        private float m_factor = 1.0f;

        public GameState.TeamDepartmentType GetDepartmentType()
        {
            return m_departmentType;
        }

        public float GetFactor()
        {
            return m_factor;
        }
    }
}
