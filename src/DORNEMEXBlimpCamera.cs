using DORNEMEX;
using DORNEMEX.Input;
using UnityEngine;

/// <summary>
/// Lets an observer fly the blimp camera with the keyboard: W/S forward and back, A/D sideways,
/// Q/E down and up.
/// </summary>
public class DORNEMEXBlimpCamera
{
    private const float SPEED = 30.0f;
    private const int VIEWPORT_IDX = 0;

    private float m_speed_scale;

    /// <summary>
    /// Called when the blimp camera is chosen; it starts slow and speeds up while keys are held.
    /// </summary>
    public void Init()
    {
        m_speed_scale = 0.25f;
    }

    private static float axis(DORNEMEXKeyCode pos, DORNEMEXKeyCode neg)
    {
        var input = InputSys.Global();
        return (input.Debug_GetKeyDown(pos) ? 1.0f : 0.0f) - (input.Debug_GetKeyDown(neg) ? 1.0f : 0.0f);
    }

    public void MoveBlimpCamera()
    {
        var dir = new Vector3(axis(DORNEMEXKeyCode.D, DORNEMEXKeyCode.A), axis(DORNEMEXKeyCode.E, DORNEMEXKeyCode.Q), axis(DORNEMEXKeyCode.W, DORNEMEXKeyCode.S));
        if (dir == Vector3.zero) {
            Init();
            return;
        }
        m_speed_scale = Mathf.Min(1.0f, m_speed_scale + Time.deltaTime);
        var v = new CalmeNo.Point3D(dir * (SPEED * m_speed_scale * Time.deltaTime));
        var av = new CalmeNo.Point3D(0.0f, 0.0f, 0.0f);
        PhysDLL.CameraMoveBlimpCamera(ref v, ref av, 0.0f, VIEWPORT_IDX);
    }
}
