// Stand-in for the engine's Instantiate: copies an object, or a GameObject with its components and
// children, the way the engine's serializer does: serialized fields are copied, references into
// the copied hierarchy point at the copies, and the copies wake only once they are filled in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldStays)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                Type type = original.GetType();
                Object copy;
                if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    copy = (Object)Activator.CreateInstance(type, true);
                else
                {
                    copy = (Object)RuntimeHelpers.GetUninitializedObject(type);
                    typeof(Object).GetConstructor(Type.EmptyTypes).Invoke(copy, null);
                }
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                {
                    Lifecycle.SendPlain(copy, "Awake");
                    Lifecycle.SendPlain(copy, "OnEnable");
                }
                return copy;
            }

            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(srcRoot, map, pairs);
            root.name = srcRoot.name + "(Clone)";
            // Unity calls OnBeforeSerialize on the original's receivers before copying. This stub
            // never does, so the copy gets the original's fields as they stand.
            foreach ((Component src, Component dst) in pairs)
            {
                CopyFields(src, dst, map);
                if (src is Behaviour sb)
                    ((Behaviour)dst).m_enabled = sb.m_enabled;
            }
            bool active = srcRoot.activeSelf;
            root.SetActiveSilently(false);
            if (parent != null)
            {
                Vector3 pos = root.transform.localPosition;
                Quaternion rot = root.transform.localRotation;
                Vector3 scale = root.transform.localScale;
                root.transform.SetParent(parent, false);
                if (worldStays)
                {
                    root.transform.position = pos;
                    root.transform.rotation = rot;
                    root.transform.localScale = scale;
                }
            }
            // Only components get OnAfterDeserialize here; Unity also calls it on nested
            // serializable objects that implement the interface.
            foreach ((Component src, Component dst) in pairs)
            {
                if (dst is ISerializationCallbackReceiver receiver)
                    receiver.OnAfterDeserialize();
                if (dst is MonoBehaviour mb)
                    Lifecycle.s_behaviours.Add(mb);
            }
            root.SetActive(active);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform);
            go.SetActiveSilently(src.activeSelf);
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed)
                    continue;
                Component copy = Lifecycle.Construct(c.GetType());
                go.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.AttachChild(go.transform);
            }
            return go;
        }

        // As the engine's serializer leaves them on a new component or asset: a serialized string,
        // array, list or plain serializable class is never null.
        internal static void FillDefaults(object target, int depth = 0)
        {
            // Fields nested deeper than this stay null, whereas Unity's serializer fills them down
            // to 10 levels.
            if (depth > 7)
                return;
            for (Type t = target.GetType(); t != null && !IsEngineBase(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly)
                    continue;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsInitOnly || !IsSerialized(f) || f.GetValue(target) != null)
                        continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string))
                        value = "";
                    else if (ft.IsArray)
                        value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        value = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract)
                    {
                        value = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                            ? Activator.CreateInstance(ft, true)
                            : RuntimeHelpers.GetUninitializedObject(ft);
                        FillDefaults(value, depth + 1);
                    }
                    if (value != null)
                        f.SetValue(target, value);
                }
            }
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && !IsEngineBase(t) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsInitOnly && !engineType)
                        continue;
                    if (!engineType && !IsSerialized(f))
                        continue;
                    object value = f.GetValue(src);
                    f.SetValue(dst, engineType ? Remap(value, map) : CopyValue(value, f.FieldType, map, 0));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            // Nested arrays and lists such as int[][] or List<List<int>> count as serialized here,
            // although Unity does not serialize them.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
                return true;
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t))
                return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object o && map.TryGetValue(o, out object mapped))
                return mapped;
            return value;
        }

        static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth)
        {
            if (value == null)
                return null;
            if (value is Object)
                return Remap(value, map);
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
                return value;
            // Values nested deeper than this come out null, which is earlier than in Unity, whose
            // serializer goes 10 levels deep.
            if (depth > 7)
                return null;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                    copy.Add(CopyValue(item, t.GetGenericArguments()[0], map, depth + 1));
                return copy;
            }
            if (!IsSerializableType(t))
                return value;
            object result = RuntimeHelpers.GetUninitializedObject(t);
            for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(Fields))
                {
                    if (f.IsLiteral)
                        continue;
                    object v = f.GetValue(value);
                    f.SetValue(result, IsSerialized(f) || t.IsValueType ? CopyValue(v, f.FieldType, map, depth + 1) : v);
                }
            return result;
        }
    }
}
