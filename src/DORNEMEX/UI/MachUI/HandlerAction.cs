namespace DORNEMEX.UI.MachUI
{
    /// <summary>
    /// How a screen is entered (the handler's action_to_enter) and how it is left (the
    /// HandlerReturn's actionToExit). The exit action picks the UI sound, the alternate transition
    /// and whether OnInteract runs.
    /// </summary>
    public enum HandlerAction
    {
        HA_NORMAL = 0,
        HA_PRESENT,
        HA_PRESENT_ALT,
        HA_UNPRESENT,
        HA_NEXT,
        HA_FORWARD,
        HA_ACCEPT,
        HA_ACCEPT_NO_ANIM,
        HA_CONFIRM,
        HA_BACK,
        HA_BACK_ALT,
        HA_BACK_OUT,
        HA_OPTION,
        HA_OPTION_ALT,
        HA_OPTION_WITH_ANIM,
        HA_EXIT,
        HA_ERROR,
    }
}
