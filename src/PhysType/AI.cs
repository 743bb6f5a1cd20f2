/*
 * Declares the AI levels for pack spread, recovery, stability and starting-grid spread.
 */
namespace PhysType {
    public enum AIPackSpread
    {
        AIPS_LOOSE,
        AIPS_NORMAL,
        AIPS_TIGHT
    }

    public enum AIRecovery
    {
        /// <summary>
        /// In the three High, Normal, Low enums, High is 0 and Low is 2, the reverse of
        /// AIMechanicalFailures, where Low is 1 and High is 3.
        /// </summary>
        High,
        Normal,
        Low
    }

    public enum AIStability
    {
        High,
        Normal,
        Low
    }

    public enum AIStartingGridSpread
    {
        High,
        Normal,
        Low
    }
}
