using System.Collections.Generic;
using UnityEngine;
using BezierSolution;


/// <summary>
/// Main component for track extrusion.
/// </summary>
public class TrackExtrusion : MonoBehaviour
{

    // ----------------------------------------------------------------------
    // Enumerations and structures
    // ----------------------------------------------------------------------
    public enum SectionState
    {
        /// <summary>
        /// Unity saves these by integer value, so reordering or inserting members changes the state
        /// of saved sections. Hidden is zero and is the default for every ss_* field.
        /// </summary>
        Hidden,
        ReadOnly,
        Writable,
    }

    /// <summary>
    /// Serializable so enabled and val are saved together with the component.
    /// </summary>
    [System.Serializable]
    public struct optional_float
    {
        public bool enabled;
        public float val;
    }

    // ----------------------------------------------------------------------
    // UI behavior for Inspector
    // ----------------------------------------------------------------------
    public SectionState ss_input_model;
    public SectionState ss_build_performance;
    public SectionState ss_subdivision;
    public SectionState ss_banking;
    public SectionState ss_outfield;
    public SectionState ss_infield;
    public SectionState ss_racingline;
    public SectionState ss_gamedata;
    public SectionState ss_tvcam;
    public SectionState ss_track_size;
    public SectionState ss_output;
    public SectionState ss_wall_chunks;
    public SectionState ss_uvs;


    // ----------------------------------------------------------------------
    // Readable configuration parameters
    // ----------------------------------------------------------------------
    public int autogen_spline_cnt = 3;  // number of points we place per meter when we auto-generate splines  (try to make sure this is divisible by 2 and 3 so it aligns with spokes)
    /// <summary>
    /// Range only limits the Inspector slider; values set from script or already in saved data are
    /// not clamped.
    /// </summary>
    [Range(5.0f, 100.0f)]
    public float wall_interval_ft = 10.0f;  // maximum distance between walls
    [Range(3.0f, 50.0f)]
    public float track_interval_ft = 15.0f;    // maximum distance between wall joints on the track line, which bank is calculated for
    /// <summary>
    /// With HideInInspector the slider is never drawn, so this keeps its saved value, 0.5 by
    /// default, unless script changes it.
    /// </summary>
    [HideInInspector]
    [Range(0.5f, 5.0f)]
    public float master_interval_m = 0.5f;  // overall most precision we'll go for in an extrusion

    /// <summary>
    /// Range on an int field gives an integer slider from 1000 to 50000.
    /// </summary>
    [Range(1000.0f, 50000.0f)]
    public int ts_max_triangles = 20000;    // maximum number of triangles to use when adaptive-subdividing track cross-sections
    /// <summary>
    /// Units are mixed across these settings: inches here, feet and meters above, degrees below.
    /// </summary>
    [Range(0.1f, 6.0f)]
    public float ts_error_inches = 3.0f;  // in inches, how far off from a straight would we allow before we put more subdivisions across
    [Range(1.0f, 20.0f)]
    public float ts_error_degrees = 3.0f;   // in degrees, how much error would we have to see before putting more subdivisions across
    [Range(1.0f, 6.0f)]
    public int ts_min_segments_across = 1;  // No matter how many triangles we're allowed, always put at least this many segments
    [Range(1.0f, 2.0f)]
    public float ts_dish = 1.2f; // how concave is the ideal, straight-mapped cross section?  1.0f is "very", and higher than that is less so

    public float outfield_freq = 8.33f;
    public float outfield_amp = 30.0f;


    // Banking PREFERENCES (we don't directly impact geometry, just perf betas)
    public TrackBanking banking;    // banking script.  optional.  if missing, always generates 0 bank.
    public TrackBanking inside_banking;    // if missing, uses banking
    public TrackBanking outside_banking;    // if missing, uses banking
    public bool bank_constant_width = false;    // do generated (i.e.: missing) banking scripts use IdealBanking or ConstantWidthBanking?

    // Gameplay spline (track_mid) CORE PROPERTIES
    // (gameplay spline defines gameplay-critical functions, like speed limit.  It can wiggle/shift as needed, but should not cross the ApronL|ApronR or BarnOut|Infield walls)
    [Tooltip("Optional: if omitted, uses ts_dish to set cross section")]
    public TrackCrossSection cross_section;     // optional, overrides the ts_* parameters

    [Tooltip("Optional: overrides height of left track edge")]
    public TrackSplineHeight track_edge_height;       // optional.  if set, overrides the height of the LEFT track edge.

    [Tooltip("Optional: overrides height of outer apron edge (Spline 4)")]
    public TrackSplineHeight outer_edge_height;       // optional.  if set, overrides the height of the OUTER APRON edge (Spline 4).

    /// <summary>
    /// There is no Range attribute, so the Inspector does not keep this within 1..4.
    /// </summary>
    [Tooltip("Apron and track width are offset from this spline. It is fixed.")]
    public int fixed_spline_id = 2;    // 1..4

    // Gameplay spline (track_mid) EXTENDED PROPERTIES (some users would rarely use)
    public bool terrain_uses_new_excavator_technique = false;
    public Vector2 outfield_shift;
    public float outfield_y = 0.0f;
    public Transform outfield_center;
    [Range(-100.0f, 500.0f)]
    public float ring_height = 0.0f;
    [Range(1.0f, 2.0f)]
    public float ring_dish = 1.0f;

    // ... also infield
    public float infield_freq = 0.0f;
    public float infield_amp = 0.0f;
    public Vector2 infield_shift;
    public float infield_y = 0.0f;
    [Range(2.0f, 30.0f)]
    public float infield_grid_spacing = 8.0f;
    [Range(1.0f, 10.0f)]
    public float infield_blend_f = 1.0f;

    // Stripey things along spline 3
    [Tooltip("This marks the start of extrusion and can't be safely changed without breaking banking/walls/etc.")]
    public Transform sfline_marker;
    [Tooltip("This is the gameplay sfline.  It is safe to move this after banking/walls/etc have been created.")]
    public Transform gameplay_sfline_marker;
    public bool sfline_compatibility_mode = false;
    [Range(0.5f, 8.0f)]
    public float sfline_width_ft = 2.0f;
    [Range(20.0f, 50.0f)]
    public float pitstall_interval_ft = 20.0f;
    [Range(0.0f, 1.0f)]
    public float pitstall_shift = 0.0f;
    [Range(0.0f, 50.0f)]
    public float pitstall_x_offset_ft_alt = 0.0f;
    [Range(5.0f, 50.0f)]
    public float centerline_interval_ft = 20.0f;

    // Racing line tweaks
    public TrackRacingLineFloater racingline_floater;
    public TrackRacingLineFloater racingline_floater_2;   // optional
    public TrackRacingLineFloater racingline_floater_3;   // optional

    // Wall generator (required to make banking 'see' the walls)
    public TrackWallChunkerAsset inside_wall_chunker;
    public TrackWallChunkerAsset outside_wall_chunker;


    // Wall shader tweakers
    public List<TrackWallDecalTweakerAsset> decal_tweakers;

    // Track UV tweakers
    public List<TrackUVTweakerAsset> uv_tweakers;

    // Texture space overrides
    public TrackTextureSpaceOverrideAsset texspace_override;
    public bool enable_outside_apron_alt_texture_lon;
    public bool enable_outerwall_orientation_fix;

    // track width (RO), track length, apron width, outside apron width
    public TrackWidth track_width;
    public TrackWidth apron_width;
    public TrackWidth outside_apron_width;

    /// <summary>
    /// Attributes on a multi-field declaration apply to each field, so all four are hidden.
    /// </summary>
    [HideInInspector]
    public optional_float track_length_miles, track_width_feet, apron_width_feet, outside_apron_width_feet;  // RO versions of the above results.

    // TV cameras
    public float tv_lon_shift = 0.0f;
    /// <summary>
    /// Initializer values only apply to new components; Unity restores saved values over them.
    /// </summary>
    public int tv_group_count = 4;
    public Vector2 tv_inside_pan = new Vector2(1.0f, 2.0f);
    public Vector2 tv_inside_boom = new Vector2(2.0f, 2.0f);
    public Vector2 tv_outside_pan = new Vector2(1.0f, 3.5f);
    public Vector2 tv_outside_fixed = new Vector2(1.0f, 2.5f);
    public bool tv_enable_boom = true;

    public bool disable_wall_extrusion;


    // we "don't care" about outputting these, unless the toggle is set true.  This allows us to easily regen the others without rebuilding.
    [HideInInspector]
    public GameObject output_model;
    [HideInInspector]
    public GameObject output_collision_model;
    [HideInInspector]
    public GameObject output_gamedata;
    [HideInInspector]
    public GameObject output_tvcams;
    [HideInInspector]
    public bool b_output_model = true;
    [HideInInspector]
    public bool b_output_collision_model = true;
    [HideInInspector]
    public bool b_output_gamedata = true;
    [HideInInspector]
    public bool b_output_tvcams = true;


    public GameObject profile_model;
    /// <summary>
    /// The tooltips offer a choice between this and spline_object; nothing here stops both from
    /// being set.
    /// </summary>
    [Tooltip("Specify an FBX model containing splines...or a spline object below")]
    public GameObject spline_model;
    [Tooltip("Specify a spline object...or an FBX model above")]
    public BezierSpline spline_object;

}
