/*
 * Consumable entitlement kinds; TRIAL_RACE is the only member, value zero.
 */
namespace DORNEMEX
{
    public enum EntitlementType
    {
        TRIAL_RACE,
    };
}
