// Stand-in for the engine's GameObject: a named, layered, tagged holder of components with its
// own active flag; activation wakes and enables its behaviours as the engine does.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        bool m_activeSelf = true;
        Transform m_transform;
        internal int m_sceneHandle;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_sceneHandle = SceneManager.CreationSceneHandle;
            m_transform = new Transform();
            Attach(m_transform);
            if (components != null)
                foreach (Type t in components)
                    AddComponent(t);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            m_sceneHandle = SceneManager.CreationSceneHandle;
            m_transform = rect ? new RectTransform() : new Transform();
            Attach(m_transform);
        }

        public Transform transform => m_transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is kept in this stub; Unity reports an error for a layer outside 0 to 31 and
        /// does not set it.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity rejects a tag that is not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool isStatic { get; set; }

        public bool CompareTag(string tag)
        {
            // A plain string compare, with no check that the tag is defined, which Unity makes.
            return this.tag == tag;
        }

        public Scene scene => new Scene(m_sceneHandle);

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf)
                    return false;
                Transform p = m_transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed)
                return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
                Lifecycle.HierarchyActiveChanged(this, now);
        }

        internal void SetActiveSilently(bool value)
        {
            m_activeSelf = value;
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        internal void ReplaceTransform(Transform t)
        {
            Transform old = m_transform;
            m_transform = t;
            t.CopyFrom(old);
            int i = m_components.IndexOf(old);
            m_components[i] = t;
            t.m_gameObject = this;
            old.m_destroyed = true;
            ObjectRegistry.Remove(old);
        }

        internal void MoveToScene(int handle)
        {
            m_sceneHandle = handle;
            foreach (Transform child in m_transform.Children)
                child.gameObject.MoveToScene(handle);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return m_transform;
            if (componentType == typeof(RectTransform))
            {
                if (!(m_transform is RectTransform))
                    ReplaceTransform(new RectTransform());
                return m_transform;
            }
            // No DisallowMultipleComponent check is made here, so a second copy of such a type is
            // added; Unity refuses it.
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
                throw new ArgumentException($"Cannot add component of type {componentType}");
            // Only the first type each RequireComponent names is added in this stub; Unity adds
            // every type the attribute names.
            foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type t = ((RequireComponent)attr).m_Type0;
                if (t != null && t != componentType && !t.IsAbstract && GetComponent(t) == null)
                    AddComponent(t);
            }
            Component c = Lifecycle.Construct(componentType);
            ObjectCloner.FillDefaults(c);
            Attach(c);
            Lifecycle.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !(component is Object o && !o);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_components)
                if (!c.m_destroyed && c is T t)
                    results.Add(t);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return null;
            Component c = GetComponent(type);
            if (c != null)
                return c;
            foreach (Transform child in m_transform.Children)
            {
                c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null)
                    return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(includeInactive, results);
        }

        void CollectInChildren<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in m_components)
                if (!c.m_destroyed && c is T t)
                    results.Add(t);
            foreach (Transform child in m_transform.Children)
                child.gameObject.CollectInChildren(includeInactive, results);
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                    continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInParent(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                    continue;
                foreach (Component c in t.gameObject.m_components)
                    if (!c.m_destroyed && c is T item)
                        results.Add(item);
            }
        }

        public static GameObject Find(string name)
        {
            foreach (Object o in ObjectRegistry.Snapshot())
                if (o is GameObject go && go.activeInHierarchy && go.name == name)
                    return go;
            if (name != null && name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (Object o in ObjectRegistry.Snapshot())
                    if (o is GameObject go && go.activeInHierarchy && go.transform.parent == null && go.name == parts[0])
                    {
                        Transform t = go.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy)
                            return t.gameObject;
                    }
            }
            return null;
        }

        /// <summary>
        /// An undefined tag just gives an empty array in this stub; Unity throws for a tag that is
        /// not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Object o in ObjectRegistry.Snapshot())
                if (o is GameObject go && go.activeInHierarchy && go.tag == tag)
                    list.Add(go);
            return list.ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Gives a bare object named after the type; Unity also adds a mesh, a renderer and a
            // collider for the shape.
            return new GameObject(type.ToString());
        }

        internal override void DestroyNow()
        {
            if (m_destroyed)
                return;
            Lifecycle.DestroyGameObject(this);
        }
    }

    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad
    }
}
