// Stand-in for the engine's scripting runtime: calls the messages of the game's behaviours by
// reflection (Awake, OnEnable, Start, Update, OnDisable, OnDestroy...) as objects are added,
// activated, enabled and destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        internal static Component Construct(Type type)
        {
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object) && found == null; t = t.BaseType)
                found = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            s_methods[(type, name)] = found;
            return found;
        }

        internal static object SendPlain(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            return null;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            object result = SendPlain(mb, name);
            // Any message whose method returns an IEnumerator is started as a coroutine here,
            // Awake included; Unity does not run a coroutine Awake and logs an error instead.
            if (result is IEnumerator routine && mb && mb.gameObject.activeInHierarchy)
                CoroutineRunner.Start(mb, routine);
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb))
                return;
            s_behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy)
                Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_enabled && !mb.m_onEnableCalled && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_onEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_onEnableCalled)
                return;
            mb.m_onEnableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            List<GameObject> affected = new List<GameObject>();
            Collect(go, affected);
            foreach (GameObject g in affected)
                foreach (Component c in g.m_components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_destroyed)
                        continue;
                    if (active)
                    {
                        if (g.activeInHierarchy)
                            Wake(mb);
                    }
                    else
                    {
                        Disable(mb);
                        CoroutineRunner.StopAll(mb);
                    }
                }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.Children)
                if (child.gameObject.activeSelf)
                    Collect(child.gameObject, into);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_destroyed || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.m_enabled)
                Wake(mb);
            else
                Disable(mb);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                CoroutineRunner.StopAll(mb);
                if (mb.m_awoken)
                    Call(mb, "OnDestroy");
                s_behaviours.Remove(mb);
            }
            c.m_destroyed = true;
            ObjectRegistry.Remove(c);
            c.gameObject?.m_components.Remove(c);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            Transform parent = go.transform.parent;
            if (parent != null)
                parent.RemoveChild(go.transform);
            DestroyTree(go);
        }

        static void DestroyTree(GameObject go)
        {
            if (go.m_destroyed)
                return;
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    CoroutineRunner.StopAll(mb);
                }
            foreach (Transform child in go.transform.Children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_awoken)
                        Call(mb, "OnDestroy");
                    s_behaviours.Remove(mb);
                }
            foreach (Component c in go.m_components)
            {
                c.m_destroyed = true;
                ObjectRegistry.Remove(c);
            }
            go.m_destroyed = true;
            ObjectRegistry.Remove(go);
        }

        internal static bool Runs(MonoBehaviour mb)
        {
            return !mb.m_destroyed && mb.m_enabled && mb.m_awoken && mb.gameObject.activeInHierarchy;
        }
    }
}
