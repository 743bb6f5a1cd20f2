/*
 * Part brand tiers; MAX equals the count of brands, four.
 */
namespace DORNEMEX
{
    public enum CarPartBrand
    {
        BUDGET,
        DURABILITY,
        PERFORMANCE,
        PREMIUM,

        MAX
    }
}
