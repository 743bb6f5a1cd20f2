namespace DORNEMEX.GameState
{
    // Each track has multiple events linked to it with different race length, difficulties and flag rules,
    // select MRU events for quick game type / track selections from the UI.
    public interface ISelectedEventMemory
    {
        /// <summary>
        /// Returns an index into that track's list of events.
        /// </summary>
        int GetSelectedEventIdx(TrackId track_id);
        void SetSelectedEventIdx(TrackId track_id, int event_idx);
    }
}
