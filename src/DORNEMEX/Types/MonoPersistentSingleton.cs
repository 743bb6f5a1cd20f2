namespace DORNEMEX.Types
{
    /// <summary>
    /// MonoBehaviour singleton whose object is kept across scene loads.
    /// </summary>
    public abstract class MonoPersistentSingleton<T> : BaseMonoSingleton<T, T> where T : MonoPersistentSingleton<T>
    {
        protected override bool IsPersistent() { return true; }
    }
}
