using UnityEngine;

/// <summary>
/// Where on a car model its sounds play from: one object a sound source. A source with no
/// object set plays from the car itself.
/// </summary>
public class DORNEMEXCarAudioLocator : MonoBehaviour
{
    public enum ComponentType
    {
        ENGINE,
        EXHAUST,
        TRANSMISSION,
        CHASE_TONE,
        WHEEL_LF,
        WHEEL_RF,
        WHEEL_LR,
        WHEEL_RR,
        WIND_FRONT,
        WIND_REAR,
        COUNT
    }

    [SerializeField] private GameObject[] m_locators = new GameObject[(int)ComponentType.COUNT];

    public GameObject GetLocator(ComponentType ct)
    {
        int i = (int)ct;
        if (m_locators != null && i < m_locators.Length && m_locators[i] != null) {
            return m_locators[i];
        }
        return gameObject;
    }
}
