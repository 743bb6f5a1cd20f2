namespace DORNEMEX.TrackSupport
{
    /// <summary>
    /// Holds back the race messages while any registered restrictor does not allow them (for
    /// example while a track or cut scene is still loading).
    /// </summary>
    public interface IMGIRaceMessageRelayRestrictor
    {
        bool MessagesAreAllowed();
    }
}
