/*
 * Holds named data objects in collections, and holds collections and track info objects in a
 * provider, so the value file service can look them up by name. Every name comparison ignores
 * case.
 */
using NHostData;
using System;
using System.Collections.Generic;

public class CValueFileObjectCollection : IValueFileObjectCollection
{
    private struct Pair
    {
        public string name;
        public object o;

        public Pair (string _name, object _o)
        {
            o = _o;
            name = _name;
        }
    }

    private List <Pair> m_list;
    /// <summary>
    /// Case-insensitive name lookup that keeps only the first object added under each name, while
    /// m_list keeps every addition in order.
    /// </summary>
    private Dictionary <string, object> m_dict;
    private string m_name;

    public CValueFileObjectCollection (string name)
    {
        m_name  = name;
        m_list  = new List<Pair> ();
        m_dict  = new Dictionary<string, object> (StringComparer.OrdinalIgnoreCase);
    }

    string IValueFileObjectCollection.GetName ()
    {
        return m_name;
    }

    object IValueFileObjectCollection.GetObject (string name)
    {
        object r;
        if (m_dict.TryGetValue (name, out r)) {
            return r;
        }

        return null;
    }

    object IValueFileObjectCollection.GetObjectByIndex (out string name, int idx)
    {
        // Any out-of-range index, negative ones included, returns null with a null name.
        if (idx >= 0 && idx < m_list.Count) {
            name = m_list[idx].name;
            return m_list[idx].o;
        }

        name = null;
        return null;
    }

    public void AddObject (string name, object o)
    {
        DORNEMEXDebug.Assert (o != null);

        m_list.Add (new Pair (name, o));

        // A duplicate name still goes into the list for access by index, but it does not replace
        // the first entry used for lookup by name.
        if ( m_dict.ContainsKey (name) == false ) {
            m_dict.Add (name, o);
        }
    }
}

public class CValueFileObjectCollectionProvider : IValueFileObjectCollectionProvider
{
    private Dictionary <string, IValueFileObjectCollection> m_coll;
    private Dictionary <string, object> m_trackinfo_objects;

    public CValueFileObjectCollectionProvider ()
    {
        m_coll = new Dictionary<string, IValueFileObjectCollection> (StringComparer.OrdinalIgnoreCase);
        m_trackinfo_objects = new Dictionary<string, object> (StringComparer.OrdinalIgnoreCase);
    }

    IValueFileObjectCollection IValueFileObjectCollectionProvider.GetObjectCollection (string name)
    {
        IValueFileObjectCollection r;
        // A missing name leaves r null, so null is returned.
        m_coll.TryGetValue (name, out r);
        return r;
    }

    object IValueFileObjectCollectionProvider.GetTrackInfoObject (string name)
    {
        object r;
        m_trackinfo_objects.TryGetValue (name, out r);
        return r;
    }

    public void AddCollection (IValueFileObjectCollection c)
    {
        // Dictionary.Add throws ArgumentException when a collection with the same name, ignoring
        // case, is already present.
        m_coll.Add (c.GetName (), c);
    }

    public void AddTrackInfoObject (string name, object o)
    {
        // A track info name already present, ignoring case, makes Add throw ArgumentException.
        m_trackinfo_objects.Add (name, o);
    }
}
