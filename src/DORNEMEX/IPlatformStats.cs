namespace DORNEMEX
{
    /// <summary>
    /// Sends all stats in one call.
    /// </summary>
    public interface IPlatformStats
    {
        // As an alternative to using individual stat calls, the game can provide a UpdateStats call which should allow the platform to update all stats with only one call to the servers.
        void UpdateStats(int races, int wins, float miles);
    }
}
