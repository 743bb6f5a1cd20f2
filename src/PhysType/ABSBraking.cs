/*
 * Sets anti-lock braking to off, low or high.
 */
namespace PhysType
{
    public enum ABSBraking
    {
        AB_OFF,
        AB_LOW,
        AB_HIGH
    }
}
