/*
 * Places prefabs along a cubic or quintic Bezier curve that lies flat in XZ relative to this
 * object, and works only outside play mode. P stores the control points as offsets from the
 * transform, and for_each_point_on_curve samples them in steps of 1/1000 for both the gizmo and
 * the placement. MakeObjects rebuilds one child container: it spawns a prefab at a sample, slides
 * it along the curve until its renderer bounds clear the previous object, and raycasts it onto
 * colliders below. It can also swap a material, and a second pass adds random slop.
 */
using DORNEMEX;
using DORNEMEX.Types;
using RaceCameras;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

[ExecuteInEditMode]
public class BezierObjectPlacer : MonoBehaviour
{
    /// <summary>
    /// Per-prefab settings, matched to objects by the same list index. GetRandomMaterial first
    /// picks a set uniformly and then lets that set pick a material. It returns null when no sets
    /// are selected.
    /// </summary>
    [Serializable]
    public class BezierPlacementInfo
    {
        public float y_placement_offset;
        public float r_placement_offset;
        public List<DORNEMEXMaterialSet> selected_material_sets = new List<DORNEMEXMaterialSet>();
        public string replace_material_name;
        public Material GetRandomMaterial()
        {
            if (selected_material_sets.Count > 0)
                return selected_material_sets[UnityEngine.Random.Range(0, selected_material_sets.Count)].GetRandom();
            return null;
        }
    }

    /// <summary>
    /// P0 to P3 are the cubic points, and the quintic curve uses P0 to P5. MAX equals the count, 6,
    /// and is used as a loop bound and a guard.
    /// </summary>
    public enum ControlPoint
    {
        P0 = 0,
        P1 = 1,
        P2 = 2,
        P3 = 3,
        P4 = 4,
        P5 = 5,
        MAX
    }

    public enum CurveType
    {
        CUBIC,
        QUINTIC
    }

    /// <summary>
    /// A raycast result: p is in this object's local space, and n is the surface normal.
    /// </summary>
    private struct DropPoint
    {
        public Vector3 p;
        public Vector3 n;
    }

    public enum Winding
    {
        CLOCKWISE,
        ANTICLOCKWISE
    }

    public CurveType curve_type = CurveType.CUBIC;

    /// <summary>
    /// RESOLUTION fixes the sampling step at 0.001 in t. TANGENT_SCALE multiplies the cubic handles
    /// and is 1.0 here.
    /// </summary>
    const float TANGENT_SCALE  = 1.0f;
    const int RESOLUTION       = 1000;

    public float    spacing_min = 1.0f;
    public float    spacing_max = 3.0f;
    public List<GameObject> objects = new List<GameObject>( 1 );
    public bool         randomize = true;
    public List<DORNEMEXMaterialSet> material_sets = new List<DORNEMEXMaterialSet>( 1 );
    public bool         align_to_contour = false;
    public float        bury_depth = 0.2f;
    public List<BezierPlacementInfo> placement_infos = new List<BezierPlacementInfo>();

    /// <summary>
    /// Slop values are ranges for the random jitter in the second pass of MakeObjects. slop_factor
    /// scales all three, and a value of 0 turns the jitter off.
    /// </summary>
    public float        slop_factor = 1.0f;
    public float        horizontal_slop = 0.3f;
    public float        vertical_slop = 0.1f;
    public float        tilt_slop = 0.25f;
    public Winding      winding = Winding.CLOCKWISE;

    /// <summary>
    /// Local offsets from transform.position, with y kept at 0 by SetPoint. All six entries are
    /// serialized even in cubic mode, so switching curve types keeps the quintic points.
    /// </summary>
    [SerializeField][HideInInspector] Vector3[] P = new Vector3[] {
        new Vector3( -10, 0, 0 ),
        new Vector3( -10, 0, 10 ),
        new Vector3(  10, 0, 10 ),
        new Vector3(  10, 0, 0 ),
        new Vector3(  20, 0, 10 ),
        new Vector3(  20, 0, 0 )
    };

    //Sets a control point in world-space.
    public void SetPoint( ControlPoint p, Vector3 v )
    {
        // Input is converted to a local offset and flattened to y = 0. When an end point P0 or P3
        // moves, its neighbouring handle P1 or P2 moves by the same delta. Example: moving P0 from
        // (-10,0,0) to (-8,0,0) shifts P1 from (-10,0,10) to (-8,0,10). P4 and P5 are not linked
        // this way.
        if ( Application.isPlaying ) { return; }

        v -= transform.position;
        v.y = 0;

        if ( p == ControlPoint.P0 || p == ControlPoint.P3 )
        {
            int index_to_set;
            int index_to_move;

            if ( p == ControlPoint.P0 )
            {
                index_to_set = 0;
                index_to_move = 1;
            }
            else
            {
                index_to_set = 3;
                index_to_move = 2;
            }

            Vector3 anchor      = P[ index_to_set ];
            Vector3 old_other   = P[ index_to_move ];
            Vector3 movement    = ( v - anchor );
            P[ index_to_move ]  = ( old_other + movement );
        }

        P[ (int)p ] = v;
    }

    public Vector3 GetPoint( ControlPoint p )
    {
        if ( p == ControlPoint.MAX ) { return Vector3.zero; }

        // If the serialized array has fewer than six entries, it is grown to six. Existing points
        // are kept, and the new slots are filled with (0,0,5).
        if ( (int)p >= P.Length )
        {
            var new_arr = new Vector3[6];
            for ( int i = 0; i < 6; ++i )
            {
                if ( i < P.Length )
                {
                    new_arr[ i ] = P[ i ];
                    continue;
                }

                new_arr[ i ] = new Vector3( 0, 0, 5 );
            }

            P = new_arr;
        }

		return P[ (int)p ] + transform.position;
    }

    const string CONTAINER_NAME = "Placed Objects";
    /// <summary>
    /// The one container child that holds every placed object. Destroying it clears them all at
    /// once.
    /// </summary>
    GameObject m_container = null;

    public void ClearObjects()
    {
        if ( Application.isPlaying ) { return; }

        if ( m_container != null )
        {
            DestroyImmediate( m_container );
        }
    }

    public void Awake()
    {
        // ExecuteInEditMode lets this run in the editor. It finds an existing container by name,
        // so ClearObjects and MakeObjects can replace it after a reload.
        if ( Application.isPlaying ) { return; }

        m_container = null;
        for ( int i = 0, cnt = transform.childCount; i < cnt; ++i )
        {
            var child = transform.GetChild( i );
            if ( child.name == CONTAINER_NAME )
            {
                m_container = child.gameObject;
                break;
            }
        }
    }

    public void MakeObjects() {
		if ( Application.isPlaying ) { return; }

	    // An empty prefab list leaves any existing container in place.
	    if ( objects.Count <= 0 ) { return; }

        if ( m_container != null )
        {
            DestroyImmediate( m_container );
        }

        m_container = new GameObject();
        m_container.transform.SetParent( transform );
        m_container.transform.localPosition = Vector3.zero;
        m_container.name = CONTAINER_NAME;

        int object_spawn_index = 0;
        // Counts down the curve length still to skip before the next spawn. While it is above 0,
        // samples only subtract their chord length. When it reaches 0 or below, an object is
        // spawned at that sample.
        float distance_away_from_last_object = 0;

        GameObject last_object = null;
        List<Vector3> y_offsets = new List<Vector3>();

        for_each_point_on_curve( ( p, t, step ) =>
        {
            float distance1;
            // CLOCKWISE negates the tangent, which flips which side of the curve the objects face.
            Vector3 tangent = ( (int)winding == 0 ? -1.0f : 1.0f ) * get_tangent( t, step, out distance1 );

            if ( distance_away_from_last_object <= 0 )
            {
                distance_away_from_last_object = 0;
                int index = 0;
                if ( !randomize )
                {
                    index = object_spawn_index++ % objects.Count;
                }
                else
                {
                    index = UnityEngine.Random.Range( 0, objects.Count );
                }

                var prefab = objects[ index ];
                // Returning here skips only this sample. The counter stays at 0, so the next
                // sample tries to spawn again.
                if ( prefab == null ) { return; }
                GameObject obj = Instantiate( prefab );
                // A prefab with no matching entry in placement_infos gets default settings: zero
                // offsets and no material sets.
                var info = index < placement_infos.Count ? placement_infos[ index ] : new BezierPlacementInfo();

                Vector3 y_offset = new Vector3( 0, info.y_placement_offset, 0 );
                // Each spawned object pushes one entry, and an object destroyed below pops it.
                // This keeps y_offsets[i] aligned with container child i for the second pass.
                y_offsets.Add( y_offset );

                obj.transform.SetParent( m_container.transform );
                var dp = drop( p );
                obj.transform.localPosition = dp.p;
                var up_norm = ( align_to_contour ) ? dp.n : Vector3.up;
                // The forward axis is perpendicular to the curve. Example: a tangent along +x with
                // up along +y gives Cross = +z. When align_to_contour is set, up follows the
                // ground normal.
                var lookup = Vector3.Cross( tangent.normalized, up_norm );
                obj.transform.rotation = Quaternion.LookRotation( lookup, up_norm );

                obj.transform.Rotate( 0, info.r_placement_offset, 0 );

                float additional_distance = 0;

                if ( last_object != null )
                {
                    // Every prefab needs a Renderer somewhere in its hierarchy. The bounds are
                    // world-space, and the previous object's bounds grow by a random spacing
                    // between spacing_min and spacing_max.
                    Bounds bounds = obj.GetComponentInChildren<Renderer>().bounds;
                    Bounds last_object_bounds = last_object.GetComponentInChildren<Renderer>().bounds;
                    last_object_bounds.Expand( UnityEngine.Random.Range( spacing_min, spacing_max ) );

                    float t_advance = t;
                    float distance2 = 0;
                    // While the two objects overlap, the new one is moved one step further along
                    // the curve and re-dropped and re-oriented. The chord lengths it passes are
                    // summed into additional_distance. The first object has no predecessor and is
                    // never moved.
                    while ( bounds.Intersects( last_object_bounds ) )
                    {
                        t_advance += step;
                        p = get_point_on_curve( t_advance );

                        tangent = ( (int)winding == 0 ? -1.0f : 1.0f ) * get_tangent( t_advance, step, out distance2 );
                        dp = drop( p );
                        obj.transform.localPosition = dp.p;
                        up_norm = ( align_to_contour ) ? dp.n : Vector3.up;
                        lookup = Vector3.Cross( tangent.normalized, up_norm );

                        obj.transform.rotation = Quaternion.LookRotation( lookup, up_norm );

                        obj.transform.Rotate( 0, info.r_placement_offset, 0 );

                        additional_distance += distance2;

                        bounds = obj.GetComponentInChildren<Renderer>().bounds;

                        // If the object reaches the end of the curve while still overlapping, it
                        // is destroyed and its y offset is removed.
                        if ( t_advance >= 1.0f )
                        {
                            DestroyImmediate( obj );
                            y_offsets.RemoveAt( y_offsets.Count - 1 );
                            break;
                        }
                    }
                }

                // The outer loop resumes just after the original sample, so this makes it skip
                // roughly the stretch the object was pushed along. With no push, the counter stays
                // 0 and the very next sample spawns again, so spacing comes only from the overlap
                // push.
                distance_away_from_last_object += additional_distance;

                // Unity's null check is true after DestroyImmediate, so a discarded object is
                // never used as last_object.
                if ( obj != null )
                {
                    last_object = obj;

                    int spawn_index = 0;

                    if ( info.selected_material_sets.Count > 0 )
                    {
                        var mesh_renderers = obj.GetComponentsInChildren<MeshRenderer>();

                        for ( spawn_index = 0; spawn_index < mesh_renderers.Length; ++spawn_index )
                        {
                            var r = mesh_renderers[ spawn_index ];

                            // FindIndex returns -1 when no slot has that name. In that case every
                            // slot keeps its material, and the array is only copied back.
                            var matchindex = Array.FindIndex( r.sharedMaterials, m => m.name == info.replace_material_name );

                            var new_mats = new Material[ r.sharedMaterials.Length ];

                            for ( int i = 0; i < new_mats.Length; ++i )
                            {
                                var mat = ( i == matchindex ) ? info.GetRandomMaterial() : r.sharedMaterials[ i ];
                                new_mats[ i ] = mat;
                            }

                            r.sharedMaterials = new_mats;
                        }
                    }
                }
            }
            else
            {
                distance_away_from_last_object -= distance1;
            }
        } );

		int children = m_container.transform.childCount;

		// Second pass over every placed child. Each child is jittered along its own forward axis,
		// re-dropped onto the ground, and then lowered by the vertical slop, the bury depth and
		// its y offset.
		for ( int i = 0; i < children; ++i )
        {
            Transform child = m_container.transform.GetChild( i );
            Vector3 local_pos = child.transform.localPosition;

            float horizontal = slop_factor * UnityEngine.Random.Range( -horizontal_slop, horizontal_slop );
            local_pos += child.transform.TransformDirection( new Vector3( 0, 0, horizontal ) );
            // Example with the defaults: slop_factor 1, vertical_slop 0.1 and bury_depth 0.2 give
            // a drop of between 0.3 and 0.2 below the ground.
            float vertical = slop_factor * UnityEngine.Random.Range( -vertical_slop, 0 ) - bury_depth;
            child.transform.localPosition = drop( local_pos ).p + ( new Vector3( 0, vertical, 0 ) ) + y_offsets[ i ];

            // A tilt about local X of up to ±10·slop_factor·tilt_slop degrees, which is ±2.5
            // degrees with the defaults.
            child.transform.Rotate( 10.0f * slop_factor * UnityEngine.Random.Range( -tilt_slop, tilt_slop ), 0, 0 );
        }
    }

    Color get_cp_color( ControlPoint cp )
    {
        switch ( cp )
        {
            case ControlPoint.P0:
            case ControlPoint.P1:
                return Color.magenta;
            case ControlPoint.P2:
            case ControlPoint.P3:
                return Color.cyan;
            case ControlPoint.P4:
            case ControlPoint.P5:
                return Color.white;
        }

        return Color.black;
    }

    float get_cp_size( ControlPoint cp )
    {
        switch ( cp )
        {
            case ControlPoint.P0:
            case ControlPoint.P3:
            case ControlPoint.P5:
                return 2.0f;
            case ControlPoint.P1:
            case ControlPoint.P2:
            case ControlPoint.P4:
                return 1.0f;
        }

        // Reached only by values outside P0 to P5, such as MAX.
        return 10.0f;
    }

    void OnDrawGizmosSelected() {
        // Spheres mark the points, size 2 for the anchors and size 1 for the handles. Cubic mode
        // draws only P0 to P3.
        for ( int i = 0; i < (int)ControlPoint.MAX; ++i )
        {
            //In cubic mode, we just stop.
            if ( i >= ( (int)ControlPoint.P5 - 1 ) && curve_type == CurveType.CUBIC ) { break; }

            var pnt = P[ i ];
            ControlPoint type = (ControlPoint)i;
            Gizmos.color = get_cp_color( type );
            float len = get_cp_size( type );
            Gizmos.DrawSphere( transform.position + pnt, len );
        }

        Gizmos.color = Color.magenta;
        Gizmos.DrawLine( P[ 0 ] + transform.position, P[ 1 ] + transform.position );

        Gizmos.color = Color.cyan;
        Gizmos.DrawLine( P[ 3 ] + transform.position, P[ 2 ] + transform.position );

        if ( curve_type == CurveType.QUINTIC )
        {
            Gizmos.color = get_cp_color( ControlPoint.P4 );
            Gizmos.DrawLine( P[ 5 ] + transform.position, P[ 4 ] + transform.position );
        }

        Gizmos.color = Color.yellow;

        {
            Vector3? last_point = null;

            for_each_point_on_curve( ( p, t, step ) =>
            {
                p += transform.position;
                if ( last_point.HasValue )
                {
                    Gizmos.DrawLine( last_point.Value, p );
                }

                last_point = p;
            } );
        }
    }

    DropPoint drop( Vector3 p )
    {
        // The ray starts 1000 units above the world-space point and reaches 10000 units down. A
        // miss returns the point unchanged with a straight-up normal.
        if ( Physics.Raycast( transform.TransformPoint( p ) + new Vector3( 0, 1000, 0 ), -Vector3.up, out RaycastHit info, 10000 ) )
        {
            return new DropPoint { p = transform.InverseTransformPoint( info.point ), n = info.normal };
        }

        return new DropPoint { p = p, n = Vector3.up };
    }

    void for_each_point_on_curve( Action<Vector3, float, float> func )
    {
        float step = 1.0f / (float)RESOLUTION;
        // t grows by 0.001 each time until it passes 1. The callback gets the local point, t and
        // the step.
        for ( float t = 0.0f; t <= 1.0f; t += step )
        {
            Vector3 p = get_point_on_curve( t );
            func( p, t, step );
        }
    }


    Vector3 get_tangent( float t, float step, out float distance )
    {
        // A central difference clamped at the ends. At t = 0, previous is 0 and next is 0.001.
        // Near t = 1, next stays at t. The returned distance is the chord between the two samples.
        float next = ( t + step ) > 1 ? t : ( t + step );
        float previous = ( t - step ) < 0 ? 0 : ( t - step );

        var p1 = get_point_on_curve( next );
        var p2 = get_point_on_curve( previous );

        distance = Vector3.Distance( p1, p2 );
        return p1 - p2;
    }

    Vector3 get_point_on_curve( float t )
    {
        switch ( curve_type )
        {
            case CurveType.CUBIC:
                return get_point_on_cubic_curve( t );
            case CurveType.QUINTIC:
                return get_point_on_quintic_curve( t );
        }

        return Vector3.zero;
    }

    Vector3 get_point_on_cubic_curve( float t )
    {
        float inv = 1.0f - t;

        // Cubic Bernstein form: the curve starts at P0 and ends at P3, and P1 and P2 pull it as
        // handles.
        return
            ( Mathf.Pow( inv, 3.0f ) * P[ 0 ] ) +
            ( 3.0f * Mathf.Pow( ( inv ), 2.0f ) * ( t * ( P[ 1 ] * TANGENT_SCALE ) ) ) +
            ( 3.0f * inv * Mathf.Pow( t, 2.0f ) * ( P[ 2 ] * TANGENT_SCALE ) ) +
            ( Mathf.Pow( t, 3.0f ) * P[ 3 ] );
    }

    Vector3 get_point_on_quintic_curve( float t )
    {
        float inv = 1.0f - t;

        // Quintic Bernstein form over all six points: the curve starts at P0 and ends at P5, and
        // P1 to P4 only pull it.
        return
            ( Mathf.Pow( inv, 5.0f ) * P[ 0 ] ) +
            ( 5.0f * t * Mathf.Pow( ( inv ), 4.0f ) * P[ 1 ] ) +
            ( 10.0f * Mathf.Pow( t, 2.0f ) * Mathf.Pow( inv, 3.0f ) * P[ 2 ] ) +
            ( 10.0f * Mathf.Pow( t, 3.0f ) * Mathf.Pow( inv, 2.0f ) * P[ 3 ] ) +
            ( 5.0f * Mathf.Pow( t, 4.0f ) * ( 1.0f - t ) * P[ 4 ] ) +
            ( Mathf.Pow( t, 5.0f ) * P[ 5 ] );
    }
}
