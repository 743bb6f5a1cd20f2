/*
 * Sets how often AI mechanical failures happen, from None through High.
 */
namespace PhysType
{
    public enum AIMechanicalFailures
    {
        None,
        Low,
        Normal,
        High
    }
}
