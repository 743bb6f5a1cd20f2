namespace RaceCameras
{
    /// <summary>
    /// How the race cameras share the screen: one viewport over all of it, the viewports side
    /// by side, or the viewports drawn one after another through the first camera.
    /// </summary>
    public enum VIEW_MODE
    {
        SINGLE,
        SPLIT,
        SERIAL
    }
}
