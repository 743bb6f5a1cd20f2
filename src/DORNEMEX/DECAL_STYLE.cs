/*
 * Decal shape choice, SQUARE or WIDE; SQUARE is the zero default.
 */
namespace DORNEMEX
{
    public enum DECAL_STYLE
    {
        SQUARE,
        WIDE
    }
}
