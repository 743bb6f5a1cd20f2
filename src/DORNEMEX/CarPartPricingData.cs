/*
 * Designer-created asset that pairs one team department with an array of per-tick prices, one
 * entry per rank, and tells callers whether it belongs to a given department.
 */
using UnityEngine;

namespace DORNEMEX
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "New Career Car Part Pricing Data.asset", menuName = "DORNEMEX/Career/Career Car Part Pricing Data")]
    public class CarPartPricingData : ScriptableObject
    {
        [SerializeField]
        private GameState.TeamDepartmentType m_departmentType;
        [SerializeField]
        private int[] m_pricingPerTickPerRank = new int[3];

        public int[] GetPricing()
        {
            return m_pricingPerTickPerRank;
        }

        public bool DoesDepartmentMatch(GameState.TeamDepartmentType testDepartment)
        {
            return (m_departmentType == testDepartment);
        }
    }
}
