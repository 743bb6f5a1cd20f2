namespace DORNEMEX
{
    /// <summary>
    /// The one blocking message to the player (reconnect a controller, a save error) that is
    /// shown at a time, with an optional text of its own. Showing it is logged.
    /// </summary>
    public static class PlatformCriticalMessage
    {
        private static UserControllerPromptType s_type = UserControllerPromptType.NONE;

        public static bool IsActive()
        {
            return s_type != UserControllerPromptType.NONE;
        }

        public static void Enable(UserControllerPromptType type)
        {
            EnableWithCustomText(type, null);
        }

        public static void EnableWithCustomText(UserControllerPromptType type, string text)
        {
            s_type = type;
            DORNEMEX.Debug.Log.LogWarning("Critical message {0}: {1}", type, text);
        }

        public static void Disable()
        {
            s_type = UserControllerPromptType.NONE;
        }
    }
}
