using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Utility and convenience functions
/// </summary>
public class DORNEMEXUtil
{
    public enum FindObjectComponentVerbosity
    {
        WARN_ON_MISSING_OBJECTS,
        QUIET
    }

    /// <summary>
    /// Returns the specified components of the transform's immediate children (non-recursive)
    /// </summary>
    public static List<T> GetChildComponents <T>(Transform transform)
    {
        // childCount is only an upper bound; children without the component are skipped.
        List<T> list = new List<T>(transform.childCount);

        for (int i = 0; i < transform.childCount; ++i)
        {
            T comp = transform.GetChild(i).gameObject.GetComponent<T>();

            if (comp != null)
            {
                list.Add(comp);
            }
        }

        return list;
    }

    /// <summary>
    /// Returns the first immediate child of the given transform with the given component
    /// </summary>
    public static T GetChildComponent<T>(Transform transform) where T: class
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            T comp = transform.GetChild(i).gameObject.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    /// <summary>
    /// Depth-first, parent before children. The first op that returns false stops the walk and
    /// makes the whole call return false.
    /// </summary>
    public static bool ForAllChildComponentsInHierarchy<T> (Transform transform, System.Func<T, bool> op) where T : class
    {

        var t = transform.gameObject.GetComponent<T>();

        if (t != null) {
            if (op(t) == false ) {
                return false;
            }
        }

        for (int i = 0; i < transform.childCount; ++i) {
            if (ForAllChildComponentsInHierarchy (transform.GetChild(i), op) == false) {
                return false;
            }
        }

        return true;
    }

    /// <summary>Returns the first child of the given transform with the given component (recursive)</summary>
    public static T GetChildComponentInHierarchy <T>(Transform transform) where T : class
    {
        // The transform itself is checked first, then each child subtree in order; the first match
        // in that order wins.
        var comp = transform.gameObject.GetComponent<T>();
        if (comp != null)
        {
            return comp;
        }

        for (int i = 0; i < transform.childCount; ++i)
        {
            comp = GetChildComponentInHierarchy<T>(transform.GetChild(i));
            if (comp != null)
            {
                return comp;
            }
        }

        return null;
    }

    /// <summary>Returns the first child of the given transform with the given component and name (recursive)</summary>
    public static T GetChildComponentInHierarchyWithName <T>(Transform transform, string name) where T : class
    {
        var comp = transform.gameObject.GetComponent <T>();
        // Both the component and an exact, case-sensitive name match are needed, and the root
        // itself can match.
        if (comp != null && transform.name == name)
        {
            return comp;
        }

        for (int i = 0; i < transform.childCount; ++i)
        {
            comp = GetChildComponentInHierarchyWithName<T>(transform.GetChild(i), name);
            if (comp != null)
            {
                return comp;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds the specified object and returns the given component
    /// </summary>
    public static T FindObjectComponent <T>(
                        string object_name,
                        FindObjectComponentVerbosity v = FindObjectComponentVerbosity.QUIET)
            where T : class
    {
        // GameObject.Find only returns active objects, so an inactive object yields null.
        GameObject returnObj = GameObject.Find(object_name);

        if (returnObj == null) {
            return null;
        }

        var t = returnObj.GetComponent <T>();

        return t;
    }

    /// <summary>
    /// Returns the first immediate child with the given name, or null if none exist
    /// </summary>
    public static GameObject FindChildWithName(GameObject parent, string name)
    {
        Transform pt = parent.transform;

        for (int i = 0; i < pt.childCount; ++i)
        {
            GameObject o = pt.GetChild(i).gameObject;

            // Ordinal, case-sensitive comparison; only direct children are searched.
            if (o.name == name)
            {
                return o;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns a new Color32
    /// </summary>
    public static Color32 MakeColor32(uint u)
    {
        // Input is laid out as 0xAARRGGBB. Example: 0x80FF0000 gives r 255, g 0, b 0, a 128.
        byte r = (byte)((u >> 16) & 255);
        byte g = (byte)((u >> 8) & 255);
        byte b = (byte)((u >> 0) & 255);
        byte a = (byte)((u >> 24) & 255);

        return new Color32(r, g, b, a);
    }

    /// <summary>
    /// Same as MakeColor32, but forces the 0xff000000 alpha bits to be set
    /// </summary>
    public static Color32 MakeOpaqueColor32(uint u)
    {
        // Example: 0x00FF00 gives green with alpha 255.
        return MakeColor32(u | 0xff000000);
    }
}
