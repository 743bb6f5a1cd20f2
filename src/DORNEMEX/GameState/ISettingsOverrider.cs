namespace DORNEMEX.GameState
{
    /// <summary>
    /// A game mode's override of the player's settings; the base game state has none.
    /// </summary>
    public interface ISettingsOverrider
    {
    }
}
