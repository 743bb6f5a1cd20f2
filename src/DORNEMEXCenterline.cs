/*
 * Stores a hand-edited list of points in the transform's local space and turns them into
 * centre-line samples with a width. The points are read in consecutive pairs, taken as the two
 * sides of the track. Each pair's midpoint is a centre point, and one sample is produced between
 * every two neighbouring centres. Editing methods take and return world positions and convert at
 * the boundary, so the stored data moves with the object. CreateNodeArray flattens the samples
 * into 2D host nodes using x and z.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using UnityEngine;

public class DORNEMEXCenterline : MonoBehaviour
{
    public class LinePoint
    {
        public Vector3 p;
        public float width;

        public LinePoint(Vector3 _p, float w)
        {
            this.p = _p;
            this.width = w;
        }
    }

    /* ------------------------------- Implementation below ------------------------------- */

    [SerializeField]
    List<Vector3> m_p = null;

    /// <summary>
    /// Horizontal distance only: the y difference is dropped.
    /// </summary>
    static float distance_2d(Vector3 a, Vector3 b)
    {
        var c = new Vector3(a.x - b.x, 0, a.z - b.z);
        return c.magnitude;
    }

    /// <summary>
    /// The serialized list may be null, so both Awake and StartEditing create it before anything
    /// else touches it.
    /// </summary>
    private void maybe_create_list()
    {
        if (m_p == null)
        {
            m_p = new List<Vector3>();
        }
    }

    private void Awake()
    {
        this.maybe_create_list();
    }

    public void StartEditing()
    {
        this.maybe_create_list();
    }

    /// <summary>
    /// For n points this gives floor(n/2) - 1 samples. A trailing odd point is ignored, and 2 or 3
    /// points give an empty array rather than null.
    /// </summary>
    public DORNEMEXCenterline.LinePoint[] CreateLinePoints()
    {
        if (m_p.Count < 2)
        {
            return null;
        }

        List<LinePoint> line_points = new List<LinePoint>(m_p.Count);
        var wp_cur_prev = new Vector3(0, 0, 0);
        for (int i = 1; i < m_p.Count; i += 2)
        {
            // Centre of the current pair, moved to world space. TransformPoint is affine, so the
            // midpoint maps the same as the two ends would.
            Vector3 wp_cur = xform_to_world((m_p[i - 1] + m_p[i]) * 0.5f);
            if (i > 1)
            {
                var wp_i = (wp_cur + wp_cur_prev) * 0.5f;
                // Midpoint of the first points of the previous and current pairs, which is a point
                // on one side halfway along the segment.
                Vector3 wp0 = xform_to_world((m_p[i - 1] + m_p[i - 3]) * 0.5f);
                var a = wp_cur - wp_cur_prev;
                var b = wp0 - wp_cur_prev;
                var dot = Vector3.Dot(a.normalized, b);
                // Width is twice the horizontal distance from that side point to its projection on
                // the centre segment. Example with an identity transform: pairs (-5,0,0)/(5,0,0)
                // and (-5,0,10)/(5,0,10) give centre (0,0,5), side point (-5,0,5), projection
                // (0,0,5) and width 10.
                float w_i = distance_2d(wp_cur_prev + a.normalized * dot, wp0) * 2.0f;
                line_points.Add(new DORNEMEXCenterline.LinePoint(wp_i, w_i));
            }
            wp_cur_prev = wp_cur;
        }

        return line_points.ToArray();
    }

    public NHostData.CenterLineNode[] CreateNodeArray()
    {
        var line_points = this.CreateLinePoints();
        if (line_points == null)
        {
            return null;
        }
        var nodes = new NHostData.CenterLineNode[line_points.Length];
        for (int i = 0; i < line_points.Length; ++i)
        {
            nodes[i] = new NHostData.CenterLineNode();
            nodes[i].p.x = line_points[i].p.x;
            // World z becomes node y, so the nodes lie in the horizontal plane.
            nodes[i].p.y = line_points[i].p.z;
            nodes[i].width = line_points[i].width;
        }
        return nodes;
    }

    private Vector3 xform_to_local(Vector3 v)
    {
        return this.transform.InverseTransformPoint(v);
    }

    private Vector3 xform_to_world(Vector3 v)
    {
        return this.transform.TransformPoint(v);
    }

    public void InsertPoint(int idx, Vector3 v)
    {
        m_p.Insert(idx, this.xform_to_local(v));
    }

    public void ClearPoints()
    {
        m_p.Clear();
    }

    public int AddPoint(Vector3 v)
    {
        m_p.Add(this.xform_to_local(v));
        return m_p.Count - 1;
    }

    public void SetPoint(int idx, Vector3 v)
    {
        m_p[idx] = this.xform_to_local(v);
    }

    public void RemovePoint(int idx)
    {
        m_p.RemoveAt(idx);
    }

    /// <summary>
    /// Returns world-space copies, so changing the returned list cannot alter the stored points.
    /// </summary>
    public ReadOnlyCollection<Vector3> GetPointList()
    {
        List<Vector3> wp_list = new List<Vector3>(m_p.Count);
        for (int i = 0; i < m_p.Count; ++i)
        {
            wp_list.Add(this.xform_to_world(m_p[i]));
        }
        return wp_list.AsReadOnly();
    }

    /// <summary>
    /// Keeps indices whose value mod 4 is 2 or 3, so whole pairs are dropped. For example, from 8
    /// points it keeps 2, 3, 6 and 7, halving the pair count while keeping the pairing intact.
    /// </summary>
    public void ReducePointCount()
    {
        List<Vector3> point_list = new List<Vector3>(m_p.Count / 2);
        for (int i = 0; i < m_p.Count; ++i)
        {
            if ((i & 3) >= 2)
            {
                point_list.Add(m_p[i]);
            }
        }
        m_p = point_list;
    }
}
