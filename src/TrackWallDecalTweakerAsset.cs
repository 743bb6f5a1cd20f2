using UnityEngine;


/// <summary>
/// Asset that holds a custom height/alpha mapping for signs parented to track walls.
/// </summary>
[CreateAssetMenu(fileName = "TrackWallDecalTweakerAsset.asset", menuName = "DORNEMEX/TrackExtruder/TrackWallDecalTweakerAsset")]
public class TrackWallDecalTweakerAsset : ScriptableObject
{

    /// <summary>
    /// Enable is member zero, so new assets default to using the height curve.
    /// </summary>
    public enum HeightCurvePref
    {
        Enable,
        Disable
    }

    // user input
    public HeightCurvePref use_height_curve;
    public AnimationCurve height;

    public AnimationCurve alpha;

    // these two are simply used to match the technique to an input mesh
    public string submesh_name;
    [Header("For inspection")]
    public bool inside;


}
