using System.Collections;

namespace DORNEMEX.UI.Screens
{
    /// <summary>
    /// A screen's logic run as one coroutine by a mode runner.
    /// </summary>
    public interface IScreenHandler
    {
        IEnumerator Run();
    }
}
