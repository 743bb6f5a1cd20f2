/// <summary>
/// Plain-message logging for the providers that call it as Log; it reports through the game log.
/// </summary>
public static class DORNEMEXDebugBroker
{
    public static void Info(string message)
    {
        DORNEMEX.Debug.Log.LogReport("{0}", message);
    }
}
