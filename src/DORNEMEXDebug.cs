/// <summary>
/// Provides Panic, Log and Assert entry points whose bodies are all empty, so calling them does
/// nothing.
/// </summary>
public class DORNEMEXDebug
{
    public static void Panic (string message)
    {
    }

    public static void Log (string message)
    {
    }

    public static void Assert (bool v)
    {

    }

    public static void Assert (bool v, string fmt, params object[] args)
    {
    }
}
