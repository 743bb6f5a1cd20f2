namespace DORNEMEX.Platform.PC
{
    /// <summary>
    /// Kind of device reported by the DirectInput import; INVALID when the device is not usable.
    /// </summary>
    public enum DirectInputControllerType
    {
        INVALID,
        GENERIC_KEYBOARD,
    }
}
