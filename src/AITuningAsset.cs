using UnityEngine;

/// <summary>
/// A track's AI tuning for one chassis.
/// </summary>
[CreateAssetMenu(fileName = "New AI Tuning.asset", menuName = "DORNEMEX/Physics/AI Tuning")]
public class AITuningAsset : ScriptableObject
{
    /// <summary>
    /// Whether the AI may make pit stops at this track.
    /// </summary>
    public bool can_pit = true;
}
