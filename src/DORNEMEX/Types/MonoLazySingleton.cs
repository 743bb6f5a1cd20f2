namespace DORNEMEX.Types
{
    /// <summary>
    /// MonoBehaviour singleton that is usually not placed in a scene: the first use of Instance
    /// creates it on its own object.
    /// </summary>
    public abstract class MonoLazySingleton<T> : BaseMonoSingleton<T, T> where T : MonoLazySingleton<T>
    {
        public static bool IsInstantiated { get { return isInstantiated; } }
    }
}
