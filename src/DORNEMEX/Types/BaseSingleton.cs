using System;

namespace DORNEMEX.Types
{
    /// <summary>
    /// Base of the plain (non-MonoBehaviour) singletons. Constructing one registers it as the
    /// Instance; asking for the Instance before one exists constructs it.
    /// </summary>
    public abstract class BaseSingleton<T> where T : class
    {
        public enum BaseSingletonFlags
        {
            NONE,
        }

        protected static T m_instance;

        public static bool isInstantiated { get { return m_instance != null; } }

        public static T Instance
        {
            get
            {
                if (m_instance == null)
                {
                    // The constructor registers the new object.
                    Activator.CreateInstance(typeof(T), true);
                }
                return m_instance;
            }
        }

        protected BaseSingleton(BaseSingletonFlags flags)
        {
            m_instance = this as T;
        }

        protected BaseSingleton()
            : this(BaseSingletonFlags.NONE)
        {
        }

        public void Destroy()
        {
            if (m_instance != this)
            {
                return;
            }
            DestroyImpl();
            m_instance = null;
        }

        protected virtual void DestroyImpl()
        {
        }
    }
}
