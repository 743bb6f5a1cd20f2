/*
 * Declares AI fuel consumption rates and how often the AI prefers the high line.
 */
namespace PhysType
{
    public enum AIFuelConsumption
    {
        AFC_SLOWER,
        AFC_NORMAL,
        AFC_FASTER
    }

    public enum AIHighLinePreference
    {
        HLP_RANDOM,
        HLP_NEVER,
        HLP_VERY_RARELY,
        HLP_ALMOST_ALWAYS
    }
}
