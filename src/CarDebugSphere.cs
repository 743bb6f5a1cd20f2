/*
 * Debug helper that reads, sets and resets damage blends on a CarBlender for a single damage
 * shape, and draws its radius as a gizmo. Init must be called first to supply the blender.
 */
using DORNEMEX.CarManager;
using UnityEngine;

[ExecuteInEditMode]
public class CarDebugSphere : MonoBehaviour
{
    public float m_light = 0.0f;
    public float m_medium = 0.0f;
    public float m_heavy = 0.0f;
    public float m_crush = 0.0f;
    public CarDamageShape m_shape;
    public float m_radius = 0.0f;

    private CarBlender m_blender = null;

    public void Init(CarBlender blender, CarDamageShape shape, float radius)
    {
        m_blender = blender;
        m_shape = shape;
        m_radius = radius;
    }

    /// <summary>
    /// Fills the three level fields from the blender. m_crush is not read back here; it is only the
    /// amount passed to DoImpact.
    /// </summary>
    public void GetBlends()
    {
        m_light = m_blender.DebugGetBlendForSphere(m_shape, CarDamageLevel.LIGHT);
        m_medium = m_blender.DebugGetBlendForSphere(m_shape, CarDamageLevel.MEDIUM);
        m_heavy = m_blender.DebugGetBlendForSphere(m_shape, CarDamageLevel.HEAVY);
    }

    public void DoImpact()
    {
        m_blender.DebugImpactSphere(m_shape, m_crush);
    }

    public void PushBlends()
    {
        m_blender.DebugSetBlendsForSphere(m_shape, m_light, m_medium, m_heavy);
    }

    public void ResetAllBlends()
    {
        m_blender.DebugResetBlends();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
        Gizmos.DrawSphere(transform.position, m_radius);
    }
}
