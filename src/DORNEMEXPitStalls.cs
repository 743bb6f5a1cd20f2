/*
 * Keeps a serialized list of pit stalls in this object's local space, and gives callers
 * world-space copies of them. Incoming stalls are cloned and converted to local space before
 * storing, and outgoing ones are cloned and converted back, so callers never edit stored entries
 * directly. Each stall has an integer preference order. A sentinel value marks the pace-car stall,
 * and SetPaceCar demotes any earlier pace car before marking a new one. Preference moves swap
 * values with the nearest neighbouring order, and a pace-car neighbour blocks the move. Awake or
 * StartEditing creates the list when it is null, which the other methods rely on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class DORNEMEXPitStalls : MonoBehaviour
{
    /// <summary>
    /// Preference value that marks the pace-car stall; ascending sorts place it after stalls with
    /// smaller orders.
    /// </summary>
    public const int PACECAR_SENTINEL = 1000000;
    public const int UNKNOWN_SENTINEL = 0;
    /// <summary>
    /// Stored in local space; may be null until maybe_create_list runs.
    /// </summary>
    [SerializeField] List<PitStall> m_l;
    [Serializable] public class PitStall
    {
        public Vector3 position;
        public Vector3 forward;
        public int preference_order = 0;
        public GameObject pitwall_banner;
        public bool IsPaceCar()
        {
            return preference_order == PACECAR_SENTINEL;
        }
        public void ClearPaceCar(int new_pref_order)
        {
            preference_order = new_pref_order;
        }
        public void SetPaceCar()
        {
            preference_order = PACECAR_SENTINEL;
        }
        public GameObject GetPitWallBanner()
        {
            return pitwall_banner;
        }
        public void SetPitWallBanner(GameObject g)
        {
            pitwall_banner = g;
        }
        /// <summary>
        /// Converts in place; the shown callers run it only on clones.
        /// </summary>
        public void XFormToLocal(Transform t)
        {
            position = t.InverseTransformPoint(position);
            forward = t.InverseTransformVector(forward);
        }
        public void XFormToWorld(Transform t)
        {
            position = t.TransformPoint(position);
            forward = t.TransformVector(forward);
        }
        /// <summary>
        /// Shallow copy: the clone shares the same banner GameObject reference.
        /// </summary>
        public PitStall Clone()
        {
            PitStall ret = new PitStall();
            ret.position = position;
            ret.forward = forward;
            ret.preference_order = preference_order;
            ret.pitwall_banner = pitwall_banner;
            return ret;
        }
    }
    /// <summary>
    /// Comparison for List.Sort, where a negative result means a comes first; orders 2 and 5 give
    /// -3.
    /// </summary>
    public static int sort_pitstalls_ascending_by_preference(PitStall a, PitStall b)
    {
        return a.preference_order - b.preference_order;
    }
    void maybe_create_list()
    {
        if (m_l == null)
        {
            m_l = new List<PitStall>();
        }
    }
    /// <summary>
    /// Returns one past the highest non-pace-car order, or 0 for an empty list; with orders 0, 3
    /// and the pace car it returns 4.
    /// </summary>
    int find_available_preference_order()
    {
        int ret = 0;
        for (int n = 0; n < m_l.Count; ++n)
        {
            if (!m_l[n].IsPaceCar())
            {
                if (m_l[n].preference_order >= ret)
                {
                    ret = m_l[n].preference_order + 1;
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// Pairwise check for any repeated order, the sentinel included.
    /// </summary>
    bool are_preference_orders_bogus()
    {
        for (int n = 0; n < m_l.Count; ++n)
        {
            int vn = m_l[n].preference_order;
            for (int nd = n+1; nd < m_l.Count; ++nd)
            {
                int vnd = m_l[nd].preference_order;
                if (vn == vnd)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Index of the stall with the smallest order strictly above v, or -1 if none; on ties the
    /// first match wins.
    /// </summary>
    int get_idx_for_lowest_preference_greater_than(int v)
    {
        int min_greater = int.MaxValue;
        int min_greater_idx = -1;
        for (int n = 0; n < m_l.Count; ++n)
        {
            if (m_l[n].preference_order < min_greater && m_l[n].preference_order > v)
            {
                min_greater = m_l[n].preference_order;
                min_greater_idx = n;
            }
        }
        return min_greater_idx;
    }
    int get_idx_for_highest_preference_less_than(int v)
    {
        int max_lesser = int.MinValue;
        int max_lesser_idx = -1;
        for (int n = 0; n < m_l.Count; ++n)
        {
            if (m_l[n].preference_order > max_lesser && m_l[n].preference_order < v)
            {
                max_lesser = m_l[n].preference_order;
                max_lesser_idx = n;
            }
        }
        return max_lesser_idx;
    }
    /// <summary>
    /// Picks the neighbour in order in direction dir, or -1 if there is none or it is the pace car;
    /// with orders 0, 1, 2 and idx holding 1, dir +1 gives the index of 2.
    /// </summary>
    int get_pref_adjust_slot(int dir, int idx)
    {
        DORNEMEXDebug.Assert(dir == -1 || dir == +1);
        int curlevel = m_l[idx].preference_order;
        int test = dir < 0 ? get_idx_for_highest_preference_less_than(curlevel) : get_idx_for_lowest_preference_greater_than(curlevel);
        if (test != -1 && m_l[test].IsPaceCar())
        {
            test = -1;
        }
        return test;
    }
    static void swap<T>(ref T a, ref T b)
    {
        T itemp = a;
        a = b;
        b = itemp;
    }
    /// <summary>
    /// Copies in storage order, each moved to world space with the current transform.
    /// </summary>
    List<PitStall> make_cloned_worldspace_pitstall_list()
    {
        List<PitStall> ret = new List<PitStall>(m_l.Count);
        for (int n = 0; n < m_l.Count; ++n)
        {
            PitStall ps = m_l[n % m_l.Count].Clone();
            ps.XFormToWorld(transform);
            ret.Add(ps);
        }
        return ret;
    }

    void Awake()
    {
        maybe_create_list();
    }
    public void StartEditing()
    {
        maybe_create_list();
    }
    /// <summary>
    /// Runs only when some order repeats; it renumbers non-pace stalls to their list index, so
    /// orders 0, 0, pace become 0, 1, pace.
    /// </summary>
    public void SanitizeOrder()
    {
        bool should_fix = are_preference_orders_bogus();
        if (!should_fix)
        {
            return;
        }
        for (int n = 0; n < m_l.Count; ++n)
        {
            if (!m_l[n].IsPaceCar())
            {
                m_l[n].preference_order = n;
            }
        }
    }
    public ReadOnlyCollection<PitStall> GetSortedPitStallList()
    {
        // The sort works on the copies; storage order is left unchanged.
        List<PitStall> ret = make_cloned_worldspace_pitstall_list();
        ret.Sort(sort_pitstalls_ascending_by_preference);
        return ret.AsReadOnly();
    }
    public ReadOnlyCollection<PitStall> GetPitStallList()
    {
        return make_cloned_worldspace_pitstall_list().AsReadOnly();
    }
    /// <summary>
    /// Returns the first pace-car stall as a world-space copy, or null when none is marked.
    /// </summary>
    public PitStall GetPaceCarStall()
    {
        for (int n = 0; n < m_l.Count; ++n)
        {
            if (m_l[n].IsPaceCar())
            {
                PitStall ps = m_l[n].Clone();
                ps.XFormToWorld(transform);
                return ps;
            }
        }
        return null;
    }
    /// <summary>
    /// Copies only position and forward; the stored preference and banner stay as they were.
    /// </summary>
    public void UpdatePitStallLocation(PitStall ps, int idx)
    {
        PitStall iso = ps.Clone();
        iso.XFormToLocal(transform);

        m_l[idx].position = iso.position;
        m_l[idx].forward = iso.forward;
    }
    public void SetPitWallBanner(int idx, GameObject g)
    {
        m_l[idx].pitwall_banner = g;
    }
    public bool CanAdjustPreference(int dir, int idx)
    {
        DORNEMEXDebug.Assert(dir == -1 || dir == +1);
        int slot = get_pref_adjust_slot(dir, idx);

        return slot != -1;
    }
    public void AdjustPreference(int dir, int idx)
    {
        DORNEMEXDebug.Assert(dir == -1 || dir == +1);
        int slot = get_pref_adjust_slot(dir, idx);

        if (slot != -1)
        {
            // Swapping keeps the same set of order values, so no duplicate is added.
            swap(ref m_l[idx].preference_order, ref m_l[slot].preference_order);
        }
    }
    public void AddPitStall(PitStall ps)
    {
        PitStall iso = ps.Clone();
        iso.XFormToLocal(transform);
        // Replaces the incoming order, placing the new stall after every non-pace stall.
        iso.preference_order = find_available_preference_order();
        m_l.Add(iso);
    }
    public void RemovePitStall(int idx)
    {
        // Leaves a gap in the orders; find_available_preference_order still works from the
        // maximum.
        m_l.RemoveAt(idx);
    }
    public void SetPaceCar(int idx)
    {
        for (int n = 0; n < m_l.Count; ++n)
        {
            if (m_l[n].IsPaceCar())
            {
                // The old pace car gets the next free order so that only one stall holds the
                // sentinel.
                m_l[n].ClearPaceCar(find_available_preference_order());
            }
        }
        m_l[idx].SetPaceCar();
    }
    public void SortStalls()
    {
        bool is_bogus = are_preference_orders_bogus();
        // Reorders storage so list index follows preference; indices that callers hold become
        // stale after this.
        m_l.Sort(sort_pitstalls_ascending_by_preference);
    }
}
