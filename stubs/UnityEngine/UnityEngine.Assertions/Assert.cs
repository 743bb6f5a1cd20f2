// Stand-in for the engine's UnityEngine.Assertions namespace; the game names it and calls none of
// its checks (it asserts through Debug.Assert).
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
