namespace DORNEMEX.Types
{
    /// <summary>
    /// Singleton reached through its interface TI. It is not created on demand: its owner
    /// constructs it (and runs its setup), which registers it as the Instance.
    /// </summary>
    public abstract class InterfaceSingleton<T, TI> where T : class, TI where TI : class
    {
        private static T s_instance;

        public static TI Instance { get { return s_instance; } }

        protected InterfaceSingleton()
        {
            s_instance = this as T;
        }

        protected virtual void DestroyImpl()
        {
        }

        protected virtual bool IsReadyToBeUsed()
        {
            return true;
        }
    }
}
