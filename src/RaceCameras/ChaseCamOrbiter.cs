using UnityEngine;

namespace RaceCameras
{
    /// <summary>
    /// Follows a viewport's chase camera from frame to frame and tells when it jumped to another
    /// car instead of moving.
    /// </summary>
    public class ChaseCamOrbiter
    {
        public enum ResetType
        {
            NONE,
            INSTANTANEOUS
        }

        private int m_focus_car = -1;

        public ResetType Update(Transform cam, int focus_car, PhysType.LCarStats focus_car_stats, CamTypeProperties props)
        {
            bool jumped = focus_car != m_focus_car;
            m_focus_car = focus_car;
            return jumped ? ResetType.INSTANTANEOUS : ResetType.NONE;
        }
    }
}
