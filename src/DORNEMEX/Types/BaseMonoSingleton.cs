using UnityEngine;

namespace DORNEMEX.Types
{
    /// <summary>
    /// Base of the MonoBehaviour singletons: the component registers itself in Awake and leaves in
    /// OnDestroy. Instance finds the component in the loaded scenes, or creates it on a new object,
    /// when none has registered yet.
    /// </summary>
    public abstract class BaseMonoSingleton<T, TI> : MonoBehaviour where T : MonoBehaviour, TI where TI : class
    {
        protected static T m_instance;

        public static bool isInstantiated { get { return m_instance != null; } }

        public static TI Instance { get { return get_or_create(); } }

        protected static T get_or_create()
        {
            if (m_instance == null)
            {
                T found = FindObjectOfType<T>();
                if (found == null)
                {
                    // AddComponent runs Awake, which registers the new component.
                    found = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                if (m_instance == null)
                {
                    m_instance = found;
                }
            }
            return m_instance;
        }

        protected virtual bool IsPersistent() { return false; }

        protected virtual void Awake()
        {
            if (m_instance != null && m_instance != this)
            {
                if (IsPersistent())
                {
                    // The one kept across scene loads stays; a copy from a reloaded scene goes.
                    Destroy(gameObject);
                    return;
                }
            }
            m_instance = this as T;
            if (IsPersistent())
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        protected virtual void OnDestroy()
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
