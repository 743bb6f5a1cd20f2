using UnityEngine;

/// <summary>
/// Base of the garage setup value lists: a count of steps, each with a display string and the
/// true value sent to the car.
/// </summary>
public abstract class GarageItemScriptableObject : ScriptableObject
{
    public abstract int Count();
    public abstract string GetDisplayValue(int idx);
    public abstract float GetTrueValue(int idx);
    public abstract int FindIdxFromTrueValue(float v);
    public abstract string GetOverrideName();
}
