/*
 * Editor-created asset linking one team department to four damage factors: aero, chassis, engine
 * and radiator. Values are set in the inspector and start at 0 on a new asset. They are exposed
 * only through read-only getters, so code cannot change them through this class.
 */
using System;
using UnityEngine;
using DORNEMEX;

namespace DORNEMEX
{
    [Serializable]
    [CreateAssetMenu( fileName = "New Team Department Damage Data.asset", menuName = "DORNEMEX/Career/Team Department Damage Data" )]
    public class TeamDepartmentDamageData : UnityEngine.ScriptableObject
    {
        [SerializeField]
        private GameState.TeamDepartmentType m_partType;
        [SerializeField]
        private float m_aeroDamageFactor;
        [SerializeField]
        private float m_chassisDamageFactor;
        [SerializeField]
        private float m_engineDamageFactor;
        [SerializeField]
        private float m_radiatorDamageFactor;

        public GameState.TeamDepartmentType GetDepartmentType()
        {
            return m_partType;
        }
        public float GetAeroDamageFactor()
        {
            return m_aeroDamageFactor;
        }

        public float GetChassisDamageFactor()
        {
            return m_chassisDamageFactor;
        }
        public float GetEngineDamageFactor()
        {
            return m_engineDamageFactor;
        }
        public float GetRadiatorDamageFactor()
        {
            return m_radiatorDamageFactor;
        }
    }
}
