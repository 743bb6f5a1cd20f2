using UnityEngine;

/// <summary>
/// How fast a car gathers dirt: the seconds it takes to get fully dirty at the lowest and at the
/// highest speed that counts.
/// </summary>
[CreateAssetMenu(fileName = "New Filth Settings.asset", menuName = "DORNEMEX/Physics/Filth Settings")]
public class FilthSettings : ScriptableObject
{
    public float minMPH = 10.0f;
    public float maxMPH = 150.0f;
    public float secondsAtMinSpeed = 120.0f;
    public float secondsAtMaxSpeed = 30.0f;

    /// <summary>
    /// The dirt the car shader shows for the physics' filth amount, 0 for clean to 1.
    /// </summary>
    public float RemapFilth(float filth)
    {
        return Mathf.Clamp01(filth);
    }
}
