/*
 * Enumerates color channel modes; NONE is zero, so it is the default.
 */
namespace DORNEMEX
{
    public enum COLOR_CHANNEL
    {
        NONE,
        ONE,
        GRADIENT,

    }
}
