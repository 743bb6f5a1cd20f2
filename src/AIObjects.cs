using NHostData;

/// <summary>
/// The AI catch-up value file handed to the physics library with the car's physics values. The
/// project holds no catch-up tuning, so the collection is empty and the library keeps its own.
/// </summary>
public static class AIObjects
{
    public static IValueFileObjectCollection MakeCatchupVAL()
    {
        return new CValueFileObjectCollection("catchup.val");
    }
}
