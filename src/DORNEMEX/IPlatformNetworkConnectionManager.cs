namespace DORNEMEX
{
    // An IPlatformNetworkConnectionManager is used to 'hook up' callbacks which will be called when the connection
    // to the Internet is lost or resumed since we're still playing games / saving cloud data / joining servers etc.
    //
    public delegate void PlatformNetworkConnectionDisconnectHandler();

    /// <summary>
    /// Holds one disconnect handler at a time.
    /// </summary>
    public interface IPlatformNetworkConnectionManager
    {
        // Sets a callback to be called when the network connection is temporarily lost but the title is still in
        // an unsuspended state (the lack of connection is visible to the player / it doesn't go to sleep mode).
        //
        void InstallDisconnectHandler(PlatformNetworkConnectionDisconnectHandler handler);

        // Clears that callback so nothing will ever call it.
        void UninstallDisconnectHandler();
    }
}
