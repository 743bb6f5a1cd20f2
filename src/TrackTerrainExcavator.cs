/*
 * Holds Inspector-serialized skirt settings (material, width, texture scale, variance, vertex
 * density) and a private beltline factor; it has no behaviour of its own.
 */
using UnityEngine;

/// <summary>
/// Component that saves all our track_mid terrain shaping data from Inspector.
/// </summary>
public class TrackTerrainExcavator : MonoBehaviour
{


    // ----------------------------------------------------------------------
    // Skirt
    // ----------------------------------------------------------------------
    [Header("Skirt")]
    [SerializeField] public Material skirt_material = null;
    [SerializeField] public float skirt_width = 1.0f;
    /// <summary>
    /// Range only clamps the Inspector slider to 0.01..10, so a value set from script is not
    /// limited.
    /// </summary>
    [SerializeField, Range(0.01f, 10.0f)] public float skirt_tex_vpm = 1.0f;
    [SerializeField] [Range(0.0f, 0.5f)] public float skirt_variance = 0.0f;
    [SerializeField, Range(0.1f, 2.0f)] public float skirt_vertex_density_f = 1.0f;


    // ----------------------------------------------------------------------
    // 'Floor' for Foot Finder Volume
    // ----------------------------------------------------------------------
    [Header("Foot Finder")]
    [SerializeField] private float beltline_factor = 0.1f;

    /// <summary>
    /// Read-only accessor, because beltline_factor is private and only editable through
    /// serialization.
    /// </summary>
    public float GetBeltlineFactor() { return beltline_factor; }

}
