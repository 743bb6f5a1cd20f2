/*
 * Builds skid-mark trails as one dynamic mesh per controller. Once per update,
 * DORNEMEXSkidController's state machine gets whether the tire skids and where it touches, and it
 * drives a SkidGenerator through StartSkid, ContinueSkid, EndSkid or EndSkidInstantly.
 * SkidGenerator keeps fixed-size vertex and triangle rings. Each bar is two vertices placed across
 * the contact point, and neighbouring bars are joined by a two-triangle quad. Once the rings wrap,
 * the oldest quads are killed and the tail is faded. Every change re-uploads the whole arrays to
 * the mesh, which DrawSkids submits each frame.
 */
using UnityEngine;

internal class SkidGenerator
{
    /// <summary>
    /// Parallel per-vertex arrays, all max_verts long, used as a ring; a bar takes two neighbouring
    /// slots.
    /// </summary>
    private Vector3[] m_p;
    private Vector2[] m_uv;
    private Color32[] m_col;
    private Vector3[] m_normal;
    private Vector4[] m_tangent;
    /// <summary>
    /// Triangle index ring with three ints per triangle; a killed triangle is all zeros and draws
    /// nothing.
    /// </summary>
    private int[] m_tri;
    private int m_max_tris;

    private Mesh m_mesh;
    /// <summary>
    /// Seconds since the last bar was emitted, compared with m_skid_delay.
    /// </summary>
    private float m_pending_t;
    private Vector3 m_prev_loc;
    /// <summary>
    /// Texture v at m_prev_loc; it grows with distance so the skid texture repeats along the trail.
    /// </summary>
    private float m_prev_tv;
    /// <summary>
    /// First vertex of the moving head bar, which ContinueSkid rewrites on each call.
    /// </summary>
    private int m_cur_bar;
    private int m_alloc_vert, m_alloc_tri;
    /// <summary>
    /// Oldest live triangle; destruction goes forward from here in ring order.
    /// </summary>
    private int m_destroy_tri;

    private float m_dtv, m_min_len;
    private float m_skid_delay;
    private float m_max_len;

    private int get_tri_vert(int tri_idx, int vidx)
    {
        return m_tri[tri_idx * 3 + vidx];
    }
    private void write_tri(int tri_idx, int v0, int v1, int v2)
    {
        m_tri[tri_idx * 3 + 0] = v0;
        m_tri[tri_idx * 3 + 1] = v1;
        m_tri[tri_idx * 3 + 2] = v2;
    }
    private void kill_tri(int tri_idx)
    {
        write_tri(tri_idx, 0, 0, 0);
    }
    private int alloc_tri()
    {
        int ret = m_alloc_tri;
        m_alloc_tri = next_tri(m_alloc_tri);
        return ret;
    }

    /// <summary>
    /// Killed triangles have zeros in their first two slots; the triangles add_quad writes never
    /// repeat a vertex in those slots, so this check tells them apart.
    /// </summary>
    private bool is_tri_legit(int tri_idx)
    {
        return !(get_tri_vert(tri_idx, 0) == 0 &&
            get_tri_vert(tri_idx, 1) == 0);
    }
    private int next_tri(int tri_idx)
    {
        tri_idx++;
        if (tri_idx == m_max_tris)
            tri_idx = 0;
        return tri_idx;
    }
    private int next_vert(int vert_idx)
    {
        vert_idx++;
        if (vert_idx == m_p.Length)
            vert_idx = 0;
        return vert_idx;
    }
    private bool tri_contains_vert(int tri_idx, int vidx)
    {
        for (int i = 0; i < 3; i++)
            if (get_tri_vert(tri_idx, i) == vidx)
                return true;
        return false;
    }
    /// <summary>
    /// Runs when a new bar reuses two vertex slots. If the oldest live triangle uses them, that
    /// triangle and the next one (its quad) are killed and the tail is faded. The two slots after
    /// the reused pair, which now start the trail, get alpha 0. Each of the following four pairs
    /// drops to two thirds of its own alpha, for example 255 to 170, so repeated cuts fade the tail
    /// further.
    /// </summary>
    private void destroy_tris_containing_verts(
        int vidx0, int vidx1)
    {
        if (!is_tri_legit(m_destroy_tri))
            return;
        if (tri_contains_vert(m_destroy_tri, vidx0) ||
            tri_contains_vert(m_destroy_tri, vidx1))
        {
            int tri_idx0 = m_destroy_tri;
            int tri_idx1 = next_tri(tri_idx0);
            DORNEMEXDebug.Assert(next_vert(vidx0) == vidx1);
            int vidx = next_vert(vidx1);
            var c = m_col[vidx];
            c.a = 0;
            m_col[vidx] = c;
            vidx = next_vert(vidx);
            m_col[vidx] = c;
            vidx = next_vert(vidx);
            for (int i = 0; i < 4; i++)
            {
                // set alpha
                var col = m_col[vidx];
                col.a = (byte)(col.a * 2 / 3);
                m_col[vidx] = col;
                vidx = next_vert(vidx);
                m_col[vidx] = col;
                vidx = next_vert(vidx);
            }
            kill_tri(tri_idx0);
            kill_tri(tri_idx1);
            m_destroy_tri = next_tri(tri_idx1);
        }
    }
    private void alloc_two_verts(
        out int v0, out int v1)
    {
        // Slots are handed out in ring order, so a new bar always sits right after the previously
        // allocated one, which add_quad relies on.
        v0 = m_alloc_vert;
        v1 = next_vert(v0);
        m_alloc_vert = next_vert(v1);
    }

    private Color32 make_col(float alpha)
    {
        return new Color32(
            255, 255, 255, (byte)(255.0f * alpha));
    }

    private float calc_dtv(Vector3 p)
    {
        // Distance times m_dtv; with the controller's 0.25, 2 m of travel adds 0.5 to v.
        return (p - m_prev_loc).magnitude * m_dtv;
    }

    private void write_segment_v(
        int v0, int v1,
        Vector3 loc, Vector3 r, Vector3 n,
        float wid, float alpha)
    {
        var tv = m_prev_tv + calc_dtv(loc);
        // The edges lie half the width to either side of loc along r; a width of 0.6 puts them 0.3
        // m to each side.
        m_p[v0] = loc + r * (wid * 0.5f);
        m_p[v1] = loc - r * (wid * 0.5f);
        m_col[v0] = m_col[v1] = make_col(alpha);
        m_uv[v0] = new Vector2(0.0f, tv);
        m_uv[v1] = new Vector2(1.0f, tv);
        m_normal[v0] = n;
        m_normal[v1] = n;
        m_tangent[v0] = r;
        m_tangent[v0].w = 1.0f;
        m_tangent[v1] = r;
        m_tangent[v1].w = 1.0f;
    }
    private int add_segment_v(
        Vector3 loc, Vector3 r, Vector3 n,
        float wid, float alpha)
    {
        int v0, v1;
        alloc_two_verts(out v0, out v1);
        // Old triangles are cleared off these slots before they are overwritten, so no quad from
        // the tail stretches to the new point.
        destroy_tris_containing_verts(v0, v1);
        write_segment_v(v0, v1, loc, r, n, wid, alpha);
        return v0;
    }

    private bool new_point_is_simply_too_close(Vector3 p)
    {
        // Under 1 mm of travel, get_r would have almost no direction to normalize.
        return (p - m_prev_loc).sqrMagnitude <
            0.001f * 0.001f;
    }

    private bool new_point_is_too_far(Vector3 p)
    {
        // More than 5 m, since 25 is 5 squared.
        return (p - m_prev_loc).sqrMagnitude > 25.0f;
    }

    private Vector3 get_r(Vector3 p, Vector3 n)
    {
        var loc = p - m_prev_loc;
        // Perpendicular to both the surface normal and the travel direction, which is across the
        // trail.
        return Vector3.Cross(n, loc).normalized;
    }

    /// <summary>
    /// Joins the bar at v0 with the bar in the next two slots, using the windings v0,v1,v2 and
    /// v1,v3,v2.
    /// </summary>
    private void add_quad(int v0)
    {
        int v1 = next_vert(v0);
        int v2 = next_vert(v1);
        int v3 = next_vert(v2);
        write_tri(alloc_tri(), v0, v1, v2);
        write_tri(alloc_tri(), v1, v3, v2);
    }

    private void flush_mesh()
    {
        // Mesh.vertices allocates 32 bytes every setter access.
        // https://forum.unity.com/threads/mesh-vertices-allocates-memory-what-to-do.538995/
        m_mesh.Clear();
        m_mesh.vertices = m_p;
        m_mesh.colors32 = m_col;
        m_mesh.uv = m_uv;
        m_mesh.triangles = m_tri;
        // normals and tangents for lit particle shaders
        m_mesh.normals = m_normal;
        m_mesh.tangents = m_tangent;
    }

    /// <summary>
    /// A bar is fixed when the head is more than m_max_len away, or more than m_min_len away once
    /// m_pending_t exceeds m_skid_delay. With the controller's 1 m, 0.1 m and 1/15 s, a head 0.5 m
    /// away after 0.05 s keeps stretching, and after 0.08 s it emits a bar.
    /// </summary>
    private bool should_emit_bar(Vector3 p)
    {
        float sqrlen = (p - m_prev_loc).sqrMagnitude;
        if (sqrlen > m_max_len * m_max_len)
            return true;
        if (sqrlen > m_min_len * m_min_len &&
            m_pending_t > m_skid_delay)
            return true;
        return false;
    }

    private void emit_bar(Vector3 p, Vector3 r, Vector3 n,
        float width, float alpha)
    {
        // When called from ContinueSkid, the head already sits at p: it stays there as a fixed bar
        // and a new head starts at the same point, so the new quad has zero length until later
        // calls drag the head forward.
        var prev_bar = m_cur_bar;
        m_cur_bar = add_segment_v(p, r, n, width, alpha);
        add_quad(prev_bar);

        // tv and prev_loc advance only here, so the head's v is always measured from the last
        // fixed bar.
        m_prev_tv += calc_dtv(p);
        m_prev_loc = p;
        m_pending_t = 0.0f;
    }

    public void Clear()
    {
        m_mesh.Clear();
        // Zeroing the indices kills every triangle; the vertex data stays but is no longer
        // referenced.
        for (int i = 0; i < m_tri.Length; i++)
            m_tri[i] = 0;
        m_pending_t = 0.0f;
        m_prev_tv = 0.0f;
        m_cur_bar = 0;
        m_alloc_vert = m_alloc_tri = m_destroy_tri = 0;
    }

    // PENDING -> ACTIVE -> FINISH
    public bool StartSkid(Vector3 prev_loc,
        Vector3 p, Vector3 n, float alpha, float width)
    {
        // prev_loc is where the skid was first seen, and the first bar goes there with alpha 0 so
        // the trail fades in toward p. When p is within 1 mm, this returns false without touching
        // the mesh, so the caller can retry.
        m_prev_loc = prev_loc;
        if (new_point_is_simply_too_close(p))
            return false;

        m_prev_tv = 0.0f;
        m_pending_t = 0.0f;
        var r = get_r(p, n);
        var v0 = add_segment_v(m_prev_loc,
            r, n, width, 0.0f);
        m_cur_bar = add_segment_v(p,
            r, n, width, alpha);
        add_quad(v0);

        flush_mesh();
        return true;
    }

    public void ContinueSkid(
        Vector3 p, Vector3 n, float alpha, float width)
    {
        // Time counts even for rejected points, so a slow skid still emits a bar once it passes
        // m_min_len.
        m_pending_t += Time.deltaTime;
        if (new_point_is_simply_too_close(p))
            return;
        var r = get_r(p, n);
        // The head bar follows the contact point on every call.
        write_segment_v(m_cur_bar, next_vert(m_cur_bar),
            p, r, n, width, alpha);
        if (should_emit_bar(p))
            emit_bar(p, r, n, width, alpha);

        flush_mesh();
    }

    public void EndSkidInstantly()
    {
        // Zeroing the head bar's alpha fades the last quad out toward the head.
        m_col[m_cur_bar] = m_col[next_vert(m_cur_bar)] =
            make_col(0.0f);
        flush_mesh();
    }

    public void EndSkid(Vector3 p, Vector3 n, float width)
    {
        // A point under 1 mm or over 5 m away gets no final bar; the head is only faded.
        if (new_point_is_simply_too_close(p) ||
            new_point_is_too_far(p))
        {
            EndSkidInstantly();
            return;
        }
        // The final bar at p gets alpha 0 so the trail fades out.
        emit_bar(p, get_r(p, n), n, width, 0.0f);
        flush_mesh();
    }

    public bool IsNextPointToFar(Vector3 p)
    {
        return new_point_is_too_far(p);
    }

    public SkidGenerator(
        int max_verts,
        float dtv, float min_len, float max_len, float skid_delay)
    {
        m_dtv = dtv;
        m_mesh = new Mesh();
        m_mesh.MarkDynamic();

        m_p = new Vector3[max_verts];
        m_p.Initialize();
        m_uv = new Vector2[max_verts];
        m_uv.Initialize();
        m_col = new Color32[max_verts];
        m_col.Initialize();
        m_normal = new Vector3[max_verts];
        m_normal.Initialize();
        m_tangent = new Vector4[max_verts];
        m_tangent.Initialize();

        // One triangle slot per vertex slot: 384 vertices give 192 bars and room for 384
        // triangles, which is 192 quads.
        m_max_tris = max_verts;
        m_tri = new int[m_max_tris * 3];

        m_min_len = min_len;
        m_max_len = max_len;
        m_skid_delay = skid_delay;
    }

    public Mesh GetMesh()
    {
        return m_mesh;
    }

    public void DestroyMesh()
    {
        if (m_mesh != null)
        {
            Object.DestroyImmediate(m_mesh, true);
            m_mesh = null;
        }
    }
}

public class DORNEMEXSkidController
{
    private Material m_skid_mat;
    private float m_skid_width;

    /// <summary>
    /// IdleAndEmpty differs from Idle only in that nothing has been drawn yet, so DrawSkids skips
    /// it.
    /// </summary>
    private enum State
    {
        IdleAndEmpty,
        Idle,
        // issued start skid command. after next update loop,
        // become Skidding.
        StartingSkid,
        Skidding,
    };
    private State m_state;
    private SkidGenerator m_sg;
    private Vector3 m_prev_loc;

    private float get_width()
    {
        float wid_car_speed = 0.5f;
        // The width is m_skid_width plus 0.1, which is 0.2 times the fixed 0.5.
        return m_skid_width + 0.2f * wid_car_speed;
    }

    private float calc_alpha(float skid_amount)
    {
        // Alpha is 0.07 times skid_amount plus 0.1, clamped to 0..1: a skid_amount of 5 gives
        // 0.45, and about 12.9 or more gives 1.
        return DORNEMEXMath.Bound(
            skid_amount * 0.07f + 0.1f,
            0.0f, 1.0f);
    }

    public DORNEMEXSkidController(Material skid_mat, float skid_width)
    {
        m_skid_mat = skid_mat;
        m_skid_width = skid_width;
        m_state = State.IdleAndEmpty;
        // 384 vertices, v grows by 0.25 per metre, bars are 0.1 to 1 m long, and time-driven bars
        // need 1/15 s.
        m_sg = new SkidGenerator(
            384,
            0.25f,
            0.1f,
            1.0f,
            1.0f / 15.0f);
    }

    public void StopSkidding()
    {
        // This also cancels a pending StartingSkid; an active trail is faded at its head instead
        // of getting a final bar.
        if (m_state == State.Skidding)
            m_sg.EndSkidInstantly();
        m_state = State.Idle;
    }

    public void Reset()
    {
        m_state = State.IdleAndEmpty;
        // Back to IdleAndEmpty, so nothing is drawn until a new skid starts.
        m_sg.Clear();
    }

    public void Destroy()
    {
        if (m_sg != null)
            m_sg.DestroyMesh();
    }

    public void UpdateSkid(
        bool is_skidding, float skid_amount,
        Vector3 contact_loc, Vector3 contact_n)
    {
        switch (m_state)
        {
            // StartSkid needs the contact to have moved from m_prev_loc; if it has not, the state
            // stays StartingSkid and the next update retries from the same recorded point.
            case State.StartingSkid:
                if (is_skidding)
                {
                    if (m_sg.StartSkid(
                        m_prev_loc,
                        contact_loc, contact_n,
                        calc_alpha(skid_amount),
                        get_width()))
                        m_state = State.Skidding;
                }
                else
                    m_state = State.Idle;
                break;
            case State.IdleAndEmpty:
            case State.Idle:
                if (is_skidding)
                {
                    m_state = State.StartingSkid;
                    // Records the first contact; the trail starts from here on the next update.
                    m_prev_loc = contact_loc;
                }
                break;
            case State.Skidding:
                if (is_skidding)
                    m_sg.ContinueSkid(
                        contact_loc, contact_n,
                        calc_alpha(skid_amount),
                        get_width());
                else
                {
                    // Ending the skid lays a final faded bar at the current contact.
                    m_sg.EndSkid(
                        contact_loc, contact_n,
                        get_width());
                    m_state = State.Idle;
                }
                break;
        }
    }

    public void OverrideMaterial(Material new_mat)
    {
        m_skid_mat = new_mat;
    }

    public void DrawSkids()
    {
        // Graphics.DrawMesh draws for one frame only, so this must run every frame; trails stay
        // visible while Idle, until Reset. The mesh is in world coordinates at identity, on layer
        // 27.
        if (m_state != State.IdleAndEmpty)
            Graphics.DrawMesh(
                m_sg.GetMesh(), Vector3.zero, Quaternion.identity,
                m_skid_mat, 27);
    }
};
