namespace NHostData
{
    /// <summary>
    /// A race-wide event the physics reports to the game.
    /// </summary>
    public enum GlobalEvent
    {
    }
}
