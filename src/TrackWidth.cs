using UnityEngine;

/// <summary>
/// Asset that holds either a track_width or apron_width curve
/// used in TrackExtrusion
/// </summary>
[CreateAssetMenu(fileName = "TrackWidth.asset", menuName = "DORNEMEX/TrackExtruder/Width")]
public class TrackWidth : ScriptableObject
{

    [Tooltip("Width curve")]
    public AnimationCurve width;

    /// <summary>
    /// Both flags are hidden and default to false; the attribute covers both fields of the
    /// declaration.
    /// </summary>
    [HideInInspector]
    public bool outside, negative;

    /// <summary>
    /// Make sure this asset is valid
    /// </summary>
    public string Validate()
    {
        if (width == null)
            return "No width curve";
        
        return null;
    }


}
