/*
 * Adds no members of its own; the coroutine tracker keys its list entries on instances of it.
 */
namespace DORNEMEX.Utility.Coroutines
{
    public class DORNEMEXCoroutineGUID : RuntimeGUID
    {
    }
}
