/// <summary>
/// A setup chosen outside the garage, in a multiplayer lobby, that the race starts with.
/// </summary>
public static class GarageSetupForcer
{
    private static int g_forced_idx = -1;

    public static void SetForcedSetup(int idx)
    {
        g_forced_idx = idx;
    }

    public static void ClearForcedSetup()
    {
        g_forced_idx = -1;
    }

    public static bool IsForced()
    {
        return g_forced_idx >= 0;
    }

    public static int GetForcedSetup()
    {
        return g_forced_idx;
    }
}
