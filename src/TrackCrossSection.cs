using UnityEngine;

/// <summary>
/// Asset that holds a full cross section for track extrusion.
/// </summary>
[CreateAssetMenu(fileName = "TrackCrossSection.asset", menuName = "DORNEMEX/TrackExtruder/Cross Section")]
public class TrackCrossSection : ScriptableObject
{

    [Tooltip("Cross section curve")]
    public AnimationCurve curve;

    /// <summary>
    /// Make sure this asset is valid
    /// </summary>
    public string Validate()
    {
        if (curve == null)
            return "No curve";

        // Endpoints are checked within 0.01, so f(0) = 0.005 passes but f(0) = 0.02 fails.
        if (DORNEMEXMath.Abs(curve.Evaluate(0.0f) - 0.0f) > 0.01f)
            return "Curve must evaluate f(0) == 0";

        if (DORNEMEXMath.Abs(curve.Evaluate(1.0f) - 1.0f) > 0.01f)
            return "Curve must evaluate f(1) == 1";

        // Null means the asset is valid; any string returned is the first failure found.
        return null;
    }
}
