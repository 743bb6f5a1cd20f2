/*
 * Shows or hides the speedometer's root when the camera changes for its own viewport, based on
 * whether the focus car's cockpit is in view and the Visibility setting.
 */
using UnityEngine;

public class VSSpeedometer : MonoBehaviour, IVisualRequiringViewport
{
    public enum Visibility
    {
        OnlyInCar,
        NeverInCar,
    }

    GameObject m_root;
    public Visibility m_vis = Visibility.OnlyInCar;
    private int m_viewport_idx;
    private DORNEMEXGameMaster m_gm;

    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        m_viewport_idx = viewport_idx;
    }

    void cb_camera_changed(int viewport_idx, CamTypeProperties props)
    {
        // Events for other viewports are ignored.
        if (m_viewport_idx != viewport_idx)
            return;

        bool is_cockpit_visible = props.IsFocusCarCockpitVisible();
        // Reads as (m_vis == OnlyInCar) == cockpit visible: OnlyInCar shows only with the cockpit
        // in view, NeverInCar only without it.
        bool is_visible = m_vis == Visibility.OnlyInCar == is_cockpit_visible;
        m_root.SetActive(is_visible);
    }

    void Awake()
    {
        m_root = VSUtil.FindChildComponent<Transform>(gameObject, "Root").gameObject;

        DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
        m_gm = gm;
        // Subscribes, then applies the current camera straight away; OnDestroy removes the
        // handler.
        gm.CameraChangedEvent += new System.Action<int, CamTypeProperties>(cb_camera_changed);
        cb_camera_changed(m_viewport_idx, gm.GetCameraProperties(m_viewport_idx));
    }

    void OnDestroy()
    {
        if (m_gm != null)
            m_gm.CameraChangedEvent -= new System.Action<int, CamTypeProperties>(cb_camera_changed);
    }
}
