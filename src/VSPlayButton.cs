/*
 * Shows the Root child only while the global pause controller reports paused, rechecked each
 * frame.
 */
using UnityEngine;

public class VSPlayButton : MonoBehaviour
{
    GameObject m_root;

    void Awake()
    {
        m_root = VSUtil.FindChildComponent<Transform>( gameObject, "Root" ).gameObject;
    }

    void Update()
    {
        m_root.SetActive( DORNEMEXPauseController.GetGlobal().IsPaused() );
    }
}
