/*
 * Defines a creatable asset for a FACILITY-type company manager. Its parts and repair cost factors
 * come from two serialized fields that default to 1, and its incentive and merch payout factors
 * are fixed at 1.
 */
using DORNEMEX.Utility.AssetBundles;
using UnityEngine;
using UnityEngine.Events;

namespace DORNEMEX.GameData
{
    [CreateAssetMenu(fileName = "FacilityManager.asset", menuName = "DORNEMEX/Career/Facility Manager")]
    public class FacilityManagerInfo : ABaseCompanyManagerInfo, ICompanyManager
    {
        /// <summary>
        /// Value returned by GetPartsCostFactor, set per asset in the editor.
        /// </summary>
        [SerializeField]
        private float m_parts_cost_factor = 1.0f;

        [SerializeField]
        private float m_repair_cost_factor = 1.0f;

        public override CompanyManagerType GetManagerType()
        {
            return CompanyManagerType.FACILITY;
        }

        public override float GetPartsCostFactor()
        {
            return m_parts_cost_factor;
        }

        public override float GetRepairCostFactor()
        {
            return m_repair_cost_factor;
        }

        /// <summary>
        /// Constant 1; only the business manager type serializes this factor.
        /// </summary>
        public override float GetIncentivePayoutFactor()
        {
            return 1.0f;
        }

        public override float GetMerchPayoutFactor()
        {
            return 1.0f;
        }
    }
}
