/*
 * Platform result values: keyboard text with its exit state, and user info with name and
 * per-console ids. A zeroed PlatformKeyboardResult reads as ACCEPTED.
 */
namespace DORNEMEX
{
    public enum PlatformKeyboardExitState
    {
        ACCEPTED,
        CANCELED,
    };

    public struct PlatformKeyboardResult
    {
        public string text;
        public PlatformKeyboardExitState exit_state;
    };

    public struct PlatformUserInfo
    {
        public string name;
        public int ps4_user_id;
        public int xb1_user_id;
        public string xb1_uid;
    };
}
