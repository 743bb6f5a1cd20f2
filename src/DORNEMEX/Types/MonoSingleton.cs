namespace DORNEMEX.Types
{
    /// <summary>
    /// MonoBehaviour singleton that lives with its scene.
    /// </summary>
    public abstract class MonoSingleton<T> : BaseMonoSingleton<T, T> where T : MonoSingleton<T>
    {
    }
}
