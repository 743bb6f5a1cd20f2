/*
 * Holds the damage factors for one team department: aero, chassis, engine and radiator, plus the
 * department they apply to. The values are fixed once built and read back through getters. One
 * constructor copies them from a TeamDepartmentDamageData record. The other takes them as
 * arguments, which TeamDataLibrary.GetDepartmentDamageDataByDepartment uses as its 0.25-each
 * fallback when a league has no record for the department.
 */
using UnityEngine;
using DORNEMEX.GameState;

namespace DORNEMEX.Game
{
    public class DepartmentDamageFactors
    {
        private TeamDepartmentType m_department;
        private float m_aero_factor;
        private float m_chassis_factor;
        private float m_engine_factor;
        private float m_radiator_factor;

        public DepartmentDamageFactors(TeamDepartmentDamageData department_damage_data)
        {
            m_department = department_damage_data.GetDepartmentType();
            m_aero_factor = department_damage_data.GetAeroDamageFactor();
            m_chassis_factor = department_damage_data.GetChassisDamageFactor();
            m_engine_factor = department_damage_data.GetEngineDamageFactor();
            m_radiator_factor = department_damage_data.GetRadiatorDamageFactor();
        }

        /// <summary>
        /// Stores the arguments as given, with no range check or clamping, so any float value,
        /// including negatives or zero, is kept as is.
        /// </summary>
        public DepartmentDamageFactors(TeamDepartmentType dept, float areo_factor, float chassis_factor,
            float engine_factor, float radiator_factor)
        {
            this.m_department = dept;
            this.m_aero_factor = areo_factor;
            this.m_chassis_factor = chassis_factor;
            this.m_engine_factor = engine_factor;
            this.m_radiator_factor = radiator_factor;
        }

        public TeamDepartmentType GetDepartmentType()
        {
            return m_department;
        }

        public float GetAeroDamageFactor()
        {
            return m_aero_factor;
        }

        public float GetChassisDamageFactor()
        {
            return m_chassis_factor;
        }

        public float GetEngineDamageFactor()
        {
            return m_engine_factor;
        }

        public float GetRadiatorDamageFactor()
        {
            return m_radiator_factor;
        }
    }
}
