using System.Collections;

namespace DORNEMEX.UI
{
    /// <summary>
    /// A game mode's flow of screens, run as one coroutine.
    /// </summary>
    public interface IModeRunner
    {
        IEnumerator Run();
    }
}
