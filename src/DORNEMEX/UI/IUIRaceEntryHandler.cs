namespace DORNEMEX.UI
{
    /// <summary>
    /// Receives the results of a race started from the UI.
    /// </summary>
    public interface IUIRaceEntryHandler
    {
        void HandleResults(DORNEMEX.Game.RaceResultsHandler rh);
    }
}
