using UnityEngine;

/// <summary>
/// Asset that overrides spline height.
/// </summary>
[CreateAssetMenu(fileName = "TrackSplineHeight.asset", menuName = "DORNEMEX/TrackExtruder/Spline Height")]
public class TrackSplineHeight : ScriptableObject
{

    [Tooltip("Spline height curve (meters)")]
    public AnimationCurve height;

    /// <summary>
    /// Make sure this asset is valid
    /// </summary>
    public string Validate()
    {
        // Only a missing curve fails; a non-null curve with no keys still passes.
        if (height == null)
            return "No height curve";
        
        return null;
    }
}
