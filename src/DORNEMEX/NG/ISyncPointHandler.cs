using WebAPI.Net;

namespace DORNEMEX.NG
{
    /// <summary>
    /// The points in a race at which every client waits for the others.
    /// </summary>
    public enum SyncPointType
    {
        RaceStart,
        SYF,
        MP_GARAGE_TO_TR
    }

    /// <summary>
    /// Requests a sync point from the session and tells how long until every client reaches it.
    /// </summary>
    public interface ISyncPointHandler
    {
        void ResetSyncPoints();

        void RequestSyncPoint(SyncPointType t);

        uint GetMillisecondsUntilPoint(SyncPointType t, ISynchronizer s, bool is_spectator);

        void NotifySyncPointComplete(SyncPointType t, bool is_spectator);
    }
}
