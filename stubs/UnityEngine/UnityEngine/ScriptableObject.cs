// Stand-in for the engine's ScriptableObject: a data object made by CreateInstance, woken and
// enabled as the engine does.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so;
            try
            {
                so = (ScriptableObject)Activator.CreateInstance(type, true);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            so.name = "";
            ObjectCloner.FillDefaults(so);
            Lifecycle.SendPlain(so, "Awake");
            Lifecycle.SendPlain(so, "OnEnable");
            return so;
        }

        internal override void DestroyNow()
        {
            if (m_destroyed)
                return;
            Lifecycle.SendPlain(this, "OnDisable");
            Lifecycle.SendPlain(this, "OnDestroy");
            base.DestroyNow();
        }
    }
}
