namespace DORNEMEX.Input
{
    /// <summary>
    /// Which part of the game the input system updates for: the menus or driving at the track.
    /// </summary>
    public enum InputSystemUpdateModeType
    {
        UI,
        AT_TRACK,
    }
}
