/*
 * Defines a creatable asset for a BUSINESS-type company manager. Its incentive and merch payout
 * factors come from two serialized fields that default to 1, and its parts and repair cost factors
 * are fixed at 1.
 */
using DORNEMEX.Utility.AssetBundles;
using UnityEngine;
using UnityEngine.Events;

namespace DORNEMEX.GameData
{
    [CreateAssetMenu(fileName = "BusinessManager.asset", menuName = "DORNEMEX/Career/Business Manager")]
    public class BusinessManagerInfo : ABaseCompanyManagerInfo, ICompanyManager
    {
        /// <summary>
        /// Value returned by GetIncentivePayoutFactor, set per asset in the editor.
        /// </summary>
        [SerializeField]
        private float m_incentive_payout_factor = 1.0f;

        [SerializeField]
        private float m_merch_payout_factor = 1.0f;

        public override CompanyManagerType GetManagerType()
        {
            return CompanyManagerType.BUSINESS;
        }

        public override float GetIncentivePayoutFactor()
        {
            return m_incentive_payout_factor;
        }

        public override float GetMerchPayoutFactor()
        {
            return m_merch_payout_factor;
        }

        /// <summary>
        /// Constant 1 whatever the asset settings are; only the facility manager type serializes
        /// this factor.
        /// </summary>
        public override float GetPartsCostFactor()
        {
            return 1.0f;
        }

        public override float GetRepairCostFactor()
        {
            return 1.0f;
        }
    }
}
