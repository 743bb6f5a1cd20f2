/*
 * Shows the digital dash camera and canvas only while the focus car's cockpit is visible. They are
 * switched whenever the game master reports a camera change for viewport 0.
 */
using UnityEngine;

public class DigitalDash : MonoBehaviour
{
    private GameObject m_digital_dash_cam;
    private GameObject m_digital_dash_canvas;

    private int m_viewport_idx;

    private void cb_notify_camera_change(int viewport, CamTypeProperties props)
    {
        if (viewport != m_viewport_idx)
        {
            return;
        }
        var is_in_cockpit = props.IsFocusCarCockpitVisible();
        m_digital_dash_cam.SetActive(is_in_cockpit);
        m_digital_dash_canvas.SetActive(is_in_cockpit);
    }
    private void Start()
    {
        m_digital_dash_cam = VSUtil.FindChildComponent<Transform>(gameObject, "DigitalDash_CAM").gameObject;
        m_digital_dash_canvas = VSUtil.FindChildComponent<Transform>(gameObject, "DigitalDashCanvas").gameObject;
        global::DORNEMEXGameMaster.GetGlobal().CameraChangedEvent += cb_notify_camera_change;
        // Fixed at 0, so camera changes in any other viewport are ignored.
        m_viewport_idx = 0;
    }
}
