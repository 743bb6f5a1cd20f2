/*
 * Describes a company manager: id, name, photo sprite, role, hiring cost, and float factors for
 * incentive, merch, parts and repair amounts.
 */
using UnityEngine;

namespace DORNEMEX
{
    public interface ICompanyManager
    {
        int GetId();
        string GetName();
        Sprite GetPhoto();
        CompanyManagerType GetManagerType();
        int GetCost();
        float GetIncentivePayoutFactor();
        float GetMerchPayoutFactor();
        float GetPartsCostFactor();
        float GetRepairCostFactor();
    }
}
