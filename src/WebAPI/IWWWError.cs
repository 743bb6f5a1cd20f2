namespace WebAPI
{
    /// <summary>
    /// How an error ends the operation that met it; Noerror errors are not reported.
    /// </summary>
    public enum EErrorTermination
    {
        Noerror,
        User,
        System,
        Application
    }

    /// <summary>
    /// Whether the user may stay in online play after an error.
    /// </summary>
    public enum EIsMultiplayerAllowed
    {
        Yes,
        No,
        LoginAgain
    }

    public interface IWWWError
    {
        int StatusCode();

        string Description();

        EErrorTermination Termination();

        EIsMultiplayerAllowed IsMultiplayerAllowed();
    }
}
