using UnityEngine;

/// <summary>
/// Asset that holds a uv tweaker for track extrusion.
/// </summary>
[CreateAssetMenu(fileName = "TrackUVTweakerAsset.asset", menuName = "DORNEMEX/TrackExtruder/TrackUVTweakerAsset")]
public class TrackUVTweakerAsset : ScriptableObject
{

    public string submesh_name;

    [Header("For inspection")]
    public bool inside;

    /// <summary>
    /// Constant(0, 1, 1) is a flat curve of value 1 across time 0 to 1.
    /// </summary>
    public AnimationCurve u_scale = AnimationCurve.Constant(0.0f, 1.0f, 1.0f);
    public AnimationCurve v_scale = AnimationCurve.Constant(0.0f, 1.0f, 1.0f);

}
