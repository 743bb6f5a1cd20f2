using UnityEngine;

/// <summary>
/// Conversions from the physics' point types to the engine's.
/// </summary>
public static class DORNEMEXUnityUtils
{
    public static Vector3 Convert(CalmeNo.Point3D p)
    {
        return new Vector3(p.x, p.y, p.z);
    }

    public static Quaternion Convert(CalmeNo.Quat q)
    {
        return new Quaternion(q.x, q.y, q.z, q.w);
    }
}
