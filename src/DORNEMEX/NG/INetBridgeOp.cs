using System.Collections;

namespace DORNEMEX.NG
{
    /// <summary>
    /// A bridge operation run as a coroutine. GetResult is null until it has finished, and stays
    /// null when it failed.
    /// </summary>
    public interface INetBridgeOp<T> : IEnumerator
    {
        T GetResult();
    }
}
