/*
 * Cached car appearance state; the zero default is Unloaded.
 */
namespace DORNEMEX
{
    public enum CarAppearanceCachedState
    {
        Unloaded,
        Invalid,
        Valid
    }
}
