using System.Collections.ObjectModel;
using NHostData;
using UnityEngine;

/// <summary>
/// Hands the track's lines to the physics: the racing line, the two pit lanes, the start/finish
/// line, the pit walls and the pace car's spot. Pit index -1 is the racing line, 0 and 1 the pit
/// lanes.
/// </summary>
public class DORNEMEXCenterlineProvider : ICenterLineProvider
{
    private CenterLineNode[] m_centerline;
    private CenterLineNode[][] m_pitlines = new CenterLineNode[2][];
    private PhysDLLGameDataObjects m_gd;

    private static CenterLineNode[] make_nodes(DORNEMEXCenterline line)
    {
        if (line == null) return null;
        var nodes = line.CreateNodeArray();
        return (nodes == null || nodes.Length == 0) ? null : nodes;
    }

    public void NotifyAwake(PhysDLLGameDataObjects gd)
    {
        m_gd = gd;
        m_centerline = make_nodes(gd.centerline);
        m_pitlines[0] = make_nodes(gd.pitline1);
        m_pitlines[1] = make_nodes(gd.pitline2);
    }

    public CenterLineNode[] GetNodeArray(int pit_idx)
    {
        if (pit_idx < 0) return m_centerline;
        return pit_idx < m_pitlines.Length ? m_pitlines[pit_idx] : null;
    }

    /// <summary>
    /// Once around the racing line.
    /// </summary>
    public float GetLineLength()
    {
        if (m_centerline == null) return 0.0f;
        float len = 0.0f;
        for (int i = 0; i < m_centerline.Length; ++i) {
            len += CalmeNo.Util.DistanceBetween(m_centerline[i].p, m_centerline[(i + 1) % m_centerline.Length].p);
        }
        return len;
    }

    public Bounds GetBounds()
    {
        var b = new Bounds();
        if (m_centerline == null) return b;
        for (int i = 0; i < m_centerline.Length; ++i) {
            var p = new Vector3(m_centerline[i].p.x, 0.0f, m_centerline[i].p.y);
            if (i == 0) b = new Bounds(p, Vector3.zero);
            else b.Encapsulate(new Bounds(p, Vector3.zero));
        }
        return b;
    }

    private static CalmeNo.Point2D xz(Vector3 v)
    {
        return new CalmeNo.Point2D(v.x, v.z);
    }

    void ICenterLineProvider.GetSFLine(out CalmeNo.Segment2D line)
    {
        line = new CalmeNo.Segment2D();
        if (m_gd == null || m_gd.sfline == null) return;
        line.a = xz(m_gd.sfline.GetA());
        line.b = xz(m_gd.sfline.GetB());
    }

    /// <summary>
    /// The pace car waits in the stall marked for it, on the first pit lane.
    /// </summary>
    void ICenterLineProvider.GetPacecarInfo(out CalmeNo.Point2D loc, out CalmeNo.Point2D orientation, out int pit_idx)
    {
        loc = new CalmeNo.Point2D(0.0f, 0.0f);
        orientation = new CalmeNo.Point2D(1.0f, 0.0f);
        pit_idx = 0;
        if (m_gd == null || m_gd.pit_stalls == null) return;
        ReadOnlyCollection<DORNEMEXPitStalls.PitStall> stalls = m_gd.pit_stalls.GetPitStallList();
        for (int i = 0; i < stalls.Count; ++i) {
            if (!stalls[i].IsPaceCar()) continue;
            loc = xz(stalls[i].position);
            orientation = CalmeNo.Util.Normalize(xz(stalls[i].forward));
            return;
        }
    }

    /// <summary>
    /// A wall is the unit-wide box collider placed on it, from its left edge to its right.
    /// </summary>
    void ICenterLineProvider.GetPitWall(out CalmeNo.Segment2D wall, int pit_idx, EPitWallType wall_type)
    {
        wall = new CalmeNo.Segment2D();
        if (m_gd == null) return;
        var pair = pit_idx == 0 ? m_gd.pitwall_1 : m_gd.pitwall_2;
        if (pair == null) return;
        BoxCollider box = wall_type == EPitWallType.ENTRY ? pair.entry : pair.exit;
        if (box == null) return;
        wall.a = xz(box.transform.TransformPoint(new Vector3(-0.5f, 0.0f, 0.0f)));
        wall.b = xz(box.transform.TransformPoint(new Vector3(0.5f, 0.0f, 0.0f)));
    }
}
