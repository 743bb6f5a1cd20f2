/*
 * Shows the Root child only while the game is not paused, checked every frame.
 */
using UnityEngine;

public class VSPauseButton : MonoBehaviour
{
    private GameObject m_root;

    private void Awake()
    {
        m_root = VSUtil.FindChildComponent<Transform>(gameObject, "Root").gameObject;
    }

    private void Update()
    {
        m_root.SetActive(!DORNEMEXPauseController.GetGlobal().IsPaused());
    }
}
