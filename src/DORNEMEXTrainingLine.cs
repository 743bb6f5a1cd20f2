/*
 * Draws a strip mesh along the ghost data's points for the player's car in single-player practice
 * modes, and feeds the car's speed and longitude to the material each frame. Start builds the mesh
 * once and subscribes to race mode changes, cb_new_race_mode turns drawing on or off, and
 * LateUpdate submits the mesh while drawing is enabled. With any player count other than one,
 * Start returns early, so no mesh exists and nothing is drawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class DORNEMEXTrainingLine : MonoBehaviour
{
    [SerializeField]
    private Material m_mat = null;
    /// <summary>
    /// Per-instance copy of m_mat, so the per-frame SetFloat calls leave the serialized material
    /// untouched.
    /// </summary>
    private Material m_working_mat = null;
    private Mesh m_mesh = null;

    /// <summary>
    /// Stays false until a race mode event turns it on.
    /// </summary>
    private bool m_enabled = false;

    static bool is_enabled_at_all ()
    {
        return true;
    }

    /// <summary>
    /// Casts down from 10 units above each point for up to 20 units against the Terrain layer, then
    /// lifts each hit 0.1 above the surface. A point with no terrain within 10 units above or below
    /// keeps its position.
    /// </summary>
    static void snap_to_terrain (List<Vector3> p)
    {
        int mask = 1 << LayerMask.NameToLayer("Terrain");
        var ray = new Ray(new Vector3(0,0,0), Vector3.down);

        for (int i = 0; i < p.Count; i++) {
            var v = p[i];
            v.y += 10f;
            ray.origin = v;
            RaycastHit info;
            if (Physics.Raycast(ray, out info, 20f, mask)) {
                var point = info.point;
                point.y += 0.1f;
                p[i] = point;
            }
        }
    }

    private void cb_new_race_mode (PhysType.RaceMode rm)
    {
        switch (rm) {
        case PhysType.RaceMode.RM_PRACTICE:
        case PhysType.RaceMode.VRM_PLAYER_ENTERING_ACTIVE_EVENT:
        case PhysType.RaceMode.VRM_RESTARTING_INTERACTIVE_PRACTICE_MODE:
            m_enabled = true;
            break;

        default:
            m_enabled = false;
            break;
        }

        // A network game model, or the global switch, turns drawing off whatever the mode.
        if ( DORNEMEX.GameState.GSProxy.gameState.GetNetGameModel() != null ) {
            m_enabled = false;
        }

        if ( is_enabled_at_all() == false ) {
            m_enabled = false;
        }
    }

    private bool should_draw (PhysType.LCarStats s)
    {
        // Draws only when the focus car's driver status carries the player flag.
        return (s.driver_status & PhysType.DriverStatus.DRIVERSTATUS_IS_PLAYER) == PhysType.DriverStatus.DRIVERSTATUS_IS_PLAYER;
    }

    private void LateUpdate ()
    {
        if (m_enabled == false || m_mesh == null) {
            return;
        }

        var gm = DORNEMEXGameMaster.GetGlobal ();
        if (should_draw (gm.GetFocusCarStats (0)) == false) {
            return;
        }

        var car_id = gm.GetFocusCar (0);

        var pc = DORNEMEXPhysXProvider.GetGlobal ().GetCarPacket (car_id);
        float speed = pc.speed;
        float lon = pc.longitude;

        m_working_mat.SetFloat ("_CarSpeed", speed);
        m_working_mat.SetFloat ("_CarLongitude", lon);

        // Graphics.DrawMesh draws for a single frame, so it is called every frame. The vertices
        // are in world space, hence the origin and identity rotation, and the mesh goes to layer
        // 30.
        Graphics.DrawMesh (m_mesh, Vector3.zero, Quaternion.identity, m_working_mat, 30);
    }

    private void Start ()
    {
        var gm = DORNEMEXGameMaster.GetGlobal ();
        if (gm.GetPlayerCount () != 1) {
            return;
        }

        m_enabled       = false;

        gm.RestartNewRaceModeEvent  += cb_new_race_mode;
        m_working_mat               = new Material (m_mat);

        var ghosts                  = DORNEMEXProviderManager.GetGlobal ().GetGhostDataProvider ().GetGhostPoints ();

        m_working_mat.SetFloat ("_TrackLength", DORNEMEXGhostDataAsset.CalculateLength (ghosts));

        int n_v                     = ghosts.Length * 2;
        var pos                     = new List<Vector3> (n_v);
        var uv                      = new List<Vector2> (n_v);
        var uv2                     = new List<Vector2> (n_v);
        var tri                     = new List<int> (n_v);

        DORNEMEXGhostDataAsset.EnumerateStripVerts (
                            ghosts,
                            1f,
                            (pos_v, x, s, r) => {
                                    pos.Add (pos_v);
                                    // The r flag sets u to 0 or 1 across the strip, and v is x
                                    // scaled by 0.1.
                                    uv.Add (new Vector2 (r ? 1f : 0f, x * 0.1f));
                                    uv2.Add (new Vector2 (x, s));
                                });

        DORNEMEXGhostDataAsset.EnumerateStripTris (pos.Count, (a, b, c) => { tri.Add (a); tri.Add (b); tri.Add (c); } );

        // Snapping moves only positions, so the triangle indices built earlier stay valid.
        snap_to_terrain (pos);

        m_mesh = new Mesh ();

        m_mesh.vertices  = pos.ToArray ();
        m_mesh.uv        = uv.ToArray ();
        m_mesh.uv2       = uv2.ToArray ();
        m_mesh.triangles = tri.ToArray ();
    }

    void OnDestroy ()
    {
        if (m_mesh != null) {
            DestroyImmediate (m_mesh, true);
            m_mesh = null;
        }
    }
}
