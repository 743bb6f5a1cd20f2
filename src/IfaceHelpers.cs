/*
 * Lets callers read named data objects as value tables through IntPtr handles. TryFile looks up an
 * object collection, wraps it in a ValueFileWrapper and returns a handle. TryTable or
 * TryTableByIndex on that handle wraps one object in a CReflectionValueTable, which reads public
 * fields by name through reflection, and registers a further handle that the wrapper remembers.
 * One CIntPtrHandleManufacturer owns every file and table handle; ForgetFile releases a file
 * together with its tables, and AbandonAllHandles drops them all. InitializationTester separately
 * marks int and float fields so that unset ones can be found.
 */
using PhysType;
using DORNEMEX.GameState;
using DORNEMEX.Game;
using Newtonsoft.Json.Linq;
using NHostData;
using System.Collections.Generic;
using System;
using System.Reflection;

#region Initialization Tester

internal static class InitializationTester
{
    public const int INVALID_INT = 0x0f0f0f0f;        //-- marker value for ints that were never set

    const string SENTINEL_FIELD = "_initialization_tester";

    /// <summary>
    /// Overwrites each public int field with INVALID_INT and each public float field with NaN;
    /// fields of other types are left as they are.
    /// </summary>
    public static void Fill (object o)
    {
        FieldInfo[] fs = o.GetType().GetFields ();

        for (int i = 0; i < fs.Length; ++i) {
            if (fs[i].FieldType == typeof (int)) {
                fs[i].SetValue (o, INVALID_INT);
            }

            if (fs[i].FieldType == typeof (float)) {
                fs[i].SetValue (o, Single.NaN);
            }
        }
    }

    /// <summary>
    /// A field deliberately given INVALID_INT or NaN also counts as unset.
    /// </summary>
    static bool is_initialized (FieldInfo fi, object o)
    {
        if (fi.FieldType == typeof (int) && ((int)fi.GetValue (o)) == INVALID_INT) {
            return false;
        }

        if (fi.FieldType == typeof (float) && Single.IsNaN ((float)fi.GetValue (o))) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true when any public int or float field other than the sentinel field still holds
    /// its marker; the sentinel field's own state does not change the result.
    /// </summary>
    public static bool ReportUninitializedVariables (string what, object o)
    {
        FieldInfo[] fs = o.GetType().GetFields ();
        bool        found_sentinel_field = false;

        bool        bad_fields = false;
        bool        bad_init = false;

        for (int i = 0; i < fs.Length; ++i) {
            bool    is_sentinel = fs[i].Name == SENTINEL_FIELD;

            if (is_sentinel) {
                found_sentinel_field = true;
            }

            if ( is_initialized (fs[i], o) == false ) {
                if (is_sentinel) {
                    bad_init = true;
                } else {
                    bad_fields = true;
                }
            }
        }

        return bad_fields;
    }

    /// <summary>
    /// Creates an instance with every int and float field marked, so a later
    /// ReportUninitializedVariables catches any the caller left unset.
    /// </summary>
    public static T Construct <T> ()  where T : class, new ()
    {
        var r = new T();
        Fill (r);
        return r;
    }
}

#endregion
#region Value Field Reflection

internal class CReflectionValueTable : IValueTable
{
    private object m_o = null;
    private Type m_t = null;
    private string m_name = null;

    FieldInfo get_field_info (string key)
    {
        // Type.GetField with only a name finds public fields and matches the key exactly, case
        // included.
        return m_t.GetField (key);
    }

    bool has_field (string key)
    {
        var has_it = (get_field_info (key) != null);

        return has_it;
    }

    /// <summary>
    /// DORNEMEXDebug.Assert has an empty body, so these checks do nothing. A missing field throws
    /// NullReferenceException at GetValue, a null value throws at r.GetType() while the third
    /// message is built, and a wrong type throws InvalidCastException at the cast.
    /// </summary>
    T must_get_field <T> (string key)
    {
        var fi = get_field_info (key);

        DORNEMEXDebug.Assert (fi != null, 
                            string.Format ("CReflectionValueTable: table[{0}] has no field [{1}]", m_name, key));

        var r = fi.GetValue (m_o);

        DORNEMEXDebug.Assert (r != null, 
                            string.Format ("CReflectionValueTable: {0}.{1} is null?", m_name, key));

        DORNEMEXDebug.Assert (r is T,
                            string.Format ("CReflectionValueTable: {0}.{1} is wrong type.", m_name, key),
                            string.Format ("[expected {0} was {1}]", typeof (T), r.GetType()));

        return (T)r;
    }

    #region IValueTable

    string IValueTable.GetName ()
    {
        return m_name;
    }

    bool IValueTable.HasValue (string key)
    {
        return has_field (key);
    }

    float IValueTable.GetReal (string key)
    {
        // Unboxing needs the exact type, so a double or int field fails here instead of being
        // converted.
        return must_get_field <float> (key);
    }

    int IValueTable.GetInt (string key)
    {
        return must_get_field <int>(key);
    }

    bool IValueTable.GetBool (string key)
    {
        return must_get_field <bool>(key);
    }

    CalmeNo.Point3D IValueTable.GetPoint3D (string key)
    {
        return must_get_field <CalmeNo.Point3D>(key);
    }

    string IValueTable.GetString (string key)
    {
        return must_get_field <string>(key);
    }

    float IValueTable.GetScale (string key, float t)
    {
        // Reads a Point2D field and interpolates between its x and y by t.
        var p = must_get_field <CalmeNo.Point2D>(key);
        return DORNEMEXMath.Interpolate (p.x, p.y, t);
    }

    #endregion

    public CReflectionValueTable (string name, object data_source)
    {
        m_name  = name;
        m_o     = data_source;
        m_t     = data_source.GetType ();
    }
}

#endregion
#region Managed value file

internal class CValueFile : IValueFile
{
    IValueFileObjectCollection m_dc = null;

    public CValueFile (IValueFileObjectCollection dc)
    {
        m_dc = dc;
    }

    #region IValueFile

    IValueTable IValueFile.Try (string name)
    {
        var r = m_dc.GetObject (name);

        // A missing object gives null, not a table.
        return r == null ? null : new CReflectionValueTable (name, r);
    }

    IValueTable IValueFile.TryByIndex (int idx)
    {
        string  r_name;

        var r = m_dc.GetObjectByIndex (out r_name, idx);

        // The table takes the name the collection stored at that index.
        return r == null ? null : new CReflectionValueTable (r_name, r);
    }

    #endregion
}

internal class CValueFileProvider : IValueFileProvider
{
    IValueFileObjectCollectionProvider m_dcp = null;

    public CValueFileProvider (IValueFileObjectCollectionProvider dcp)
    {
        m_dcp = dcp;
    }

    #region IValueFileProvider

    IValueFile IValueFileProvider.Try (string name)
    {
        var c = m_dcp.GetObjectCollection (name);
        return c == null ? null : new CValueFile (c);
    }

    IValueTable IValueFileProvider.TryTrackInfoTable (string name)
    {
        var r = m_dcp.GetTrackInfoObject (name);
        return r == null ? null : new CReflectionValueTable (name, r);
    }

    #endregion
}
#endregion
#region Handles

/// <summary>
/// Issues small integer handles for objects; IntPtr.Zero stands for null and is never issued.
/// </summary>
internal class CIntPtrHandleManufacturer
{
    Dictionary <IntPtr, object> m_live_handles;
    int                         m_cur_h;

    public CIntPtrHandleManufacturer ()
    {
        m_live_handles  = new Dictionary <IntPtr, object> ();
        m_cur_h         = 0;
    }

    public IntPtr GetNULL ()
    {
        return IntPtr.Zero;
    }

    public IntPtr CreateHandle (object val)
    {
        if (val == null) {
            return GetNULL ();
        }

        // Counts upward, wraps from 1000000 back to 1 and skips values still live, so a released
        // number can be issued again later. Example: right after 1000000 is issued, the next call
        // tries 1.
        do {
            m_cur_h++;
            if (m_cur_h > 1000000) {
                m_cur_h = 1;
            }
        } while ((IntPtr)m_cur_h == GetNULL () || m_live_handles.ContainsKey ((IntPtr)m_cur_h));

        m_live_handles.Add ((IntPtr)m_cur_h, val);

        return (IntPtr)m_cur_h;
    }

    public void DestroyHandle (IntPtr p)
    {
        // Assert is empty, so Dictionary.Remove simply ignores an unknown handle.
        DORNEMEXDebug.Assert (m_live_handles.ContainsKey (p));
        m_live_handles.Remove (p);
    }

    public T GetObject <T>(IntPtr handle) where T : class
    {
        if (handle == GetNULL ()) {
            return null;
        }


        DORNEMEXDebug.Assert (m_live_handles.ContainsKey (handle), "Invalid handle");
        // An unknown handle throws KeyNotFoundException from the indexer, while a live handle of
        // another type yields null through as.
        T r = m_live_handles[handle] as T;

        DORNEMEXDebug.Assert (r != null, "Handle was incorrect type");

        return r;
    }

    /// <summary>
    /// Does not reset the counter, so numbering carries on from where it was.
    /// </summary>
    public void FreeAllHandles ()
    {
        m_live_handles.Clear ();
    }
}
#endregion
#region ValueFileWrapper

/// <summary>
/// Remembers the handles of tables opened from one file so they can be released along with it.
/// </summary>
internal class ValueFileWrapper
{
    private List <IntPtr>               m_vt_handles = null;
    private CIntPtrHandleManufacturer   m_hm = null;
    private IValueFile                  m_vf = null;

    private IntPtr make_handle (IValueTable vt)
    {
        var r = m_hm.CreateHandle (vt);

        // A missing table gets the zero handle, which is not recorded.
        if (r != m_hm.GetNULL()) {
            m_vt_handles.Add (r);
        }

        return r;
    }

    public ValueFileWrapper (IValueFile vf, CIntPtrHandleManufacturer hm)
    {
        m_vf        = vf;
        m_hm        = hm;
        m_vt_handles = new List<IntPtr> ();
    }

    public void NotifyDestroy ()
    {
        // Releases only the table handles; the caller releases the file's own handle.
        foreach (var whandle in m_vt_handles) {
            m_hm.DestroyHandle (whandle);
        }
    }

    public IntPtr TryTable (string name)
    {
        var wvt = m_vf.Try (name);
        return make_handle (wvt);
    }

    public IntPtr TryTableByIndex (int idx)
    {
            var wvt = m_vf.TryByIndex (idx);
            return make_handle (wvt);
    }
}
#endregion

public class CIntPtrValueFileService : IIntPtrValueFileService
{
    private CIntPtrHandleManufacturer m_hm   = null;
    private IValueFileProvider m_vfp = null;

    ValueFileWrapper get_vf_wrapper (IntPtr p)
    {
        return m_hm.GetObject <ValueFileWrapper>(p);
    }

    public CIntPtrValueFileService (IValueFileObjectCollectionProvider vocp)
    {
        m_vfp   = new CValueFileProvider (vocp);
        m_hm    = new CIntPtrHandleManufacturer ();
    }

    IntPtr IIntPtrValueFileService.TryFile (string name)
    {
        var wvf = m_vfp.Try (name);
        if (wvf == null) {
            return m_hm.GetNULL ();
        }

        var vf = new ValueFileWrapper (wvf, m_hm);
        return m_hm.CreateHandle (vf);
    }

    void IIntPtrValueFileService.ForgetFile (IntPtr p)
    {
        var vf = get_vf_wrapper (p);

        if (vf != null) {
            vf.NotifyDestroy ();
        }

        // The wrapper's tables are released first, then the file handle. A zero handle finds no
        // wrapper and removes nothing.
        m_hm.DestroyHandle (p);
    }

    IntPtr IIntPtrValueFileService.TryTrackInfoTable (string name)
    {
        var wvt = m_vfp.TryTrackInfoTable (name);
        // This table belongs to no file wrapper, so only AbandonAllHandles releases it; a missing
        // table gives the zero handle.
        return m_hm.CreateHandle (wvt);
    }

    IntPtr IIntPtrValueFileService.TryTable (IntPtr vf, string name)
    {
        // A zero file handle gives a null wrapper and throws NullReferenceException here.
        return get_vf_wrapper (vf).TryTable (name);
    }

    IntPtr IIntPtrValueFileService.TryTableByIndex (IntPtr vf, int idx)
    {
        return get_vf_wrapper (vf).TryTableByIndex (idx);
    }

    IValueTable IIntPtrValueFileService.GetVT (IntPtr p)
    {
        // A file handle returns null here, because a ValueFileWrapper is not an IValueTable.
        return m_hm.GetObject <IValueTable> (p);
    }

    void IIntPtrValueFileService.AbandonAllHandles ()
    {
        m_hm.FreeAllHandles ();
    }
}
