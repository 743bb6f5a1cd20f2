namespace DORNEMEX
{
    /// <summary>
    /// Reports whether a streaming install has finished.
    /// </summary>
    public interface IPlatformStreamingInstall
    {
        // Has the streaming install of the title completed or not?
        // If it has not, the game should show an error screen to the user
        // and the install progress of the binary + disc.
        bool IsInstallComplete();
    }
}
