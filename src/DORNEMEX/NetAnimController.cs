using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// Mutate mounted GPUAnimInstance component to animate net proportional to car speed
    /// </summary>
    [RequireComponent (typeof (GPUAnimInstance))]
    public class NetAnimController : MonoBehaviour
    {
        private const float METERS_PER_SECOND_TO_MILES_PER_HOUR = 2.23694f;
        [SerializeField] private float m_begin_anim_mph;
        [SerializeField] private float m_max_anim_mph;
        [SerializeField] private float m_max_anim_amplitude;
        [SerializeField] private float m_max_anim_speed_factor;
        private GPUAnimInstance m_anim;

        /// <summary>
        /// Mutate net motion proportional to speed (meters/sec)
        /// </summary>
        public void SetSpeed (float speed)
        {
            // Example: begin 30, max 90 mph, 20 m/s is about 44.7 mph, so t is about 0.25.
            float t = (speed * METERS_PER_SECOND_TO_MILES_PER_HOUR - m_begin_anim_mph) / (m_max_anim_mph - m_begin_anim_mph);
            // Below the begin speed the net is still; above the max speed it stays at full
            // amplitude and speed.
            t = Mathf.Clamp01 (t);

            if (m_anim != null)
            {
                m_anim.SetAnimMagnitude (t * m_max_anim_amplitude);
                m_anim.SetAnimSpeedFactor (t * m_max_anim_speed_factor);
            }
        }

        private void Awake ()
        {
            // mount gpu-anim component
            m_anim = GetComponent<GPUAnimInstance> ();
        }

        private void Start ()
        {
            // kill animation till further notice
            m_anim.SetAnimMagnitude (0f);
            m_anim.SetAnimSpeedFactor (0f);
        }
    }
}
