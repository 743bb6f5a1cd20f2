/*
 * License level of the title; NONE is zero, so it is the default.
 */
namespace DORNEMEX
{
    public enum EntitlementLicenseType
    {
        NONE,
        TRIAL,
        FULL,
    };
}
