namespace DORNEMEX.Types
{
    /// <summary>
    /// Lazily created MonoBehaviour singleton whose object is kept across scene loads.
    /// </summary>
    public abstract class MonoPersistentLazySingleton<T> : MonoLazySingleton<T> where T : MonoPersistentLazySingleton<T>
    {
        protected override bool IsPersistent() { return true; }
    }
}
