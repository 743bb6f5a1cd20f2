/*
 * Lets a collider's GameObject carry a sound type set in the inspector.
 */
using UnityEngine;


public class DORNEMEXCustomCollisionSound : MonoBehaviour {
    public enum SoundType {
        None
    }

    [SerializeField]
    private SoundType m_type = SoundType.None;

    public SoundType GetSoundType() {
        return m_type;
    }
}
