/*
 * Whether patterns are allowed; ALLOWED is zero, hence the default.
 */
namespace DORNEMEX{
    public enum PATTERNS_STYLE
    {
        ALLOWED,
        NONE
    }
}
