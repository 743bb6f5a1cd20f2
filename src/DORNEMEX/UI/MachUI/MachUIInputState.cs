namespace DORNEMEX.UI.MachUI
{
    /// <summary>
    /// The UI buttons hit this frame by the focus player. The default value has every flag false.
    /// </summary>
    public struct MachUIInputState
    {
        public bool ACCEPT_BTN;
        public bool CANCEL_BTN;
        public bool ALT1_BTN;
        public bool ALT2_BTN;
        public bool ANIMATION_SKIP_BTN;
        public bool RIGHT_BUMPER;
        public bool LEFT_BUMPER;
        public bool UP;
        public bool DOWN;
        public bool RIGHT;
        public bool LEFT;
        public bool START;
    }
}
