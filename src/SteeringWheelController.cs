using UnityEngine;

/// <summary>
/// Turns the steering wheel of a cockpit with the car's steering: full lock turns it m_max_angle
/// degrees either way about its own forward axis. The wheel follows the car, whoever drives it.
/// </summary>
public class SteeringWheelController : MonoBehaviour
{
    [SerializeField] private float m_max_angle = 180.0f;

    private int m_car_idx = -1;
    private Quaternion m_rest_rotation;

    public void SetCarIndex(int car_idx, int player_idx)
    {
        m_car_idx = car_idx;
        m_rest_rotation = transform.localRotation;
    }

    private void LateUpdate()
    {
        if (m_car_idx < 0) return;
        var cp = DORNEMEXProviderManager.GetGlobal().GetPhysXProvider().GetCarPacket(m_car_idx);
        if (cp == null) return;
        transform.localRotation = m_rest_rotation * Quaternion.AngleAxis(-cp.steering * m_max_angle, Vector3.forward);
    }
}
