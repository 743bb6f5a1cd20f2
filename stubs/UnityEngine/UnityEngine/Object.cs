// Stand-in for the engine's base object: names, the rule that a destroyed object equals null,
// Destroy, DontDestroyOnLoad, Instantiate and FindObjectOfType over the objects alive in this process.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;

        int m_instanceId;
        string m_name;
        internal bool m_destroyed;

        public Object()
        {
            m_instanceId = ++s_nextId;
            ObjectRegistry.Add(this);
        }

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
                return this == o;
            return other == null && m_destroyed;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return $"{name} ({GetType().FullName})";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!obj)
                return;
            StandInPlayer.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored and the object is always marked destroyed at once;
        /// Unity refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!obj)
                return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            m_destroyed = true;
            ObjectRegistry.Remove(this);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component c)
                go = c.gameObject;
            if (go != null)
                go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyOnLoadHandle);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Instantiate((Object)original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = Instantiate(original, parent, false);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            return ObjectCloner.Clone(original, parent, instantiateInWorldSpace);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T), false);
        }

        /// <summary>
        /// Returns the first match in creation order, whereas Unity promises no particular order.
        /// </summary>
        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (Object o in ObjectRegistry.Snapshot())
                if (Matches(o, type, includeInactive))
                    return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in ObjectRegistry.Snapshot())
                if (Matches(o, typeof(T), includeInactive))
                    found.Add((T)o);
            return found.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return FindObjectsOfType(type, false);
        }

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            foreach (Object o in ObjectRegistry.Snapshot())
                if (Matches(o, type, includeInactive))
                    found.Add(o);
            return found.ToArray();
        }

        static bool Matches(Object o, Type type, bool includeInactive)
        {
            if (o.m_destroyed || !type.IsInstanceOfType(o))
                return false;
            if (includeInactive)
                return true;
            if (o is Component c)
                return c.gameObject.activeInHierarchy;
            if (o is GameObject go)
                return go.activeInHierarchy;
            return true;
        }
    }

    // Every object made, weakly held, in the order made; GameObjects and components are also held
    // strongly, as the engine keeps them until they are destroyed.
    internal static class ObjectRegistry
    {
        /// <summary>
        /// The list holds its entries weakly, so a mesh or other non-scene object that managed code
        /// no longer references drops out of the find methods. In Unity such an object lives on
        /// until it is destroyed or unloaded.
        /// </summary>
        static readonly List<WeakReference<Object>> s_all = new List<WeakReference<Object>>();
        static readonly HashSet<Object> s_scene = new HashSet<Object>(ReferenceEqualityComparer.Instance);

        internal static void Add(Object o)
        {
            s_all.Add(new WeakReference<Object>(o));
            if (o is GameObject || o is Component)
                s_scene.Add(o);
        }

        internal static void Remove(Object o)
        {
            s_scene.Remove(o);
        }

        internal static List<Object> Snapshot()
        {
            List<Object> live = new List<Object>(s_all.Count);
            s_all.RemoveAll(w => !w.TryGetTarget(out Object o) || o.m_destroyed);
            foreach (WeakReference<Object> w in s_all)
                if (w.TryGetTarget(out Object o))
                    live.Add(o);
            return live;
        }
    }
}
