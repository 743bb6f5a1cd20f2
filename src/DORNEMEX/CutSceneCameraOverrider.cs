/*
 * Overrides the race camera with a cutscene camera while this GameObject is active. On the first
 * Update where a camera is set and the eCSD override slot is free, it moves itself onto the target
 * transform and begins the override. OnDisable ends that override.
 */
using UnityEngine;

namespace DORNEMEX {

    // Serves as a component for proper cutscene camera override.
    // Implicitly GameObjects with this component will force a camera to override
    // whenever the GameObject is active.  
    public class CutSceneCameraOverrider : MonoBehaviour
    {
        #region fields
        private Camera m_cam;
        private Transform m_target_xf;
        private RaceCameras.RaceCameraPackage m_rcp;
        private bool m_ov;
        #endregion

        #region public_api
        public void SetCamera(Camera c)
        {
            m_cam = c;
        }
        public void SetTargetXf(Transform xf)
        {
            m_target_xf = xf;
        }
        #endregion

        #region implementation

        private void Awake()
        {
            m_rcp = RaceCameras.RaceCameraPackage.Instance;
            m_ov = false;
        }

        private void Update()
        {
            // m_ov stops the override from being begun twice; while another camera holds eCSD,
            // this check repeats every frame until the slot frees.
            if (!m_ov && m_cam != null && !m_rcp.IsUsingOverride(RaceCameras.RaceCameraPackage.OVSlot.eCSD))
            {
                if (m_target_xf != null)
                    transform.SetPositionAndRotation(m_target_xf.position, m_target_xf.rotation);
                m_rcp.BeginOverrideCamera(RaceCameras.RaceCameraPackage.OVSlot.eCSD, m_cam);
                m_ov = true;
            }
        }

        // safety
        private void OnDisable()
        {
            if (m_ov && m_cam != null)
            {
                m_rcp.EndOverrideCamera(RaceCameras.RaceCameraPackage.OVSlot.eCSD, m_cam);
                // Clearing the flag lets a later re-enable begin the override again.
                m_ov = false;
            }
        }
        #endregion
    }
}
