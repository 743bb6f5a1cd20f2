/*
 * Draws a car's performance as three rings scaled against the maximum possible performance: total
 * installed, current installed and wear, plus a current-over-total label and an "Upgraded"
 * percentage. Initialize must run first; it stores the values that UpdateDegradation later uses to
 * shrink the wear ring to nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class CarPerformanceFillRing : MonoBehaviour
    {
        [SerializeField] private Image m_current_ring;
        [SerializeField] private Image m_total_ring;
        [SerializeField] private Image m_wear_ring;
        [SerializeField] private TextMeshProUGUI m_performance_text;
        [SerializeField] private TextMeshProUGUI m_upgraded_text;

        private int m_max_possible_perf;
        private int m_total_installed_perf;
        private int m_current_installed_perf;
        private int m_wear;

        /// <summary>
        /// Z rotation that places the wear ring right after the current ring's arc.
        /// </summary>
        private Vector3 m_wear_rotation = Vector3.zero;

        private void set_performance_text(int current_perf, int total_perf)
        {
            m_performance_text.text = string.Format("{0}<size=30%> / {1}</size>",
                        current_perf, total_perf);
        }

        private void set_upgraded_label(float upgraded_amount)
        {
            // The fraction is shown as a rounded whole percentage, e.g. 0.456 shows 46, wrapped in
            // the career upgraded font tag.
            m_upgraded_text.text = string.Format("{0}{1}%</color> Upgraded", 
                MachStyleSupplier.careerCarUpgradedFont,
                Mathf.RoundToInt(upgraded_amount * 100));
        }

        public void Initialize(
            int max_possible_perf, 
            int total_installed_perf, 
            int current_installed_perf,
            int wear)
        {
            m_max_possible_perf = max_possible_perf;
            m_total_installed_perf = total_installed_perf;
            m_current_installed_perf = current_installed_perf;
            m_wear = wear;

            // Fill amounts are ratios of the maximum, e.g. 120 of 200 gives 0.6.
            m_total_ring.fillAmount = (float)m_total_installed_perf / (float)m_max_possible_perf;
            m_current_ring.fillAmount = (float)m_current_installed_perf / (float)m_max_possible_perf;
            if ( m_wear > 0)
            {
                m_wear_ring.gameObject.SetActive(true);
                m_wear_ring.fillAmount = (float)m_wear / (float)m_max_possible_perf;
                // Rotates the wear ring by the current ring's swept angle, negative for the
                // clockwise direction: 120 of 200 gives -216 degrees. The leading -1f makes the
                // division floating point.
                m_wear_rotation = new Vector3(0, 0, -1f * m_current_installed_perf 
                    / m_max_possible_perf * 360f);
                m_wear_ring.gameObject.transform.localRotation = Quaternion.Euler(m_wear_rotation);
            }
            else
            {
                m_wear_ring.gameObject.SetActive(false);
            }

            set_performance_text(m_current_installed_perf, m_total_installed_perf);
            set_upgraded_label((float) m_total_installed_perf / (float) m_max_possible_perf);
        }

        /// <summary>
        /// delay counts tenths of a second, so 3 waits 0.3 s before the wear ring shrinks from its
        /// stored size toward empty over anim_duration seconds.
        /// </summary>
        public IEnumerator UpdateDegradation(int delay, float anim_duration)
        {
            float start_size = (float)m_wear / (float)m_max_possible_perf;
            float end_size = 0f;
            m_wear_ring.gameObject.SetActive(m_wear > 0);
            yield return new WaitForSeconds(delay * 0.1f);
            if (m_wear > 0)
            {
                float time_counter = 0f;
                // Elapsed time is measured from Time.time rather than summed per step, so uneven
                // waits do not stretch the animation.
                float start_time = Time.time;
                while (time_counter < anim_duration)
                {
                    yield return new WaitForSeconds(0.015f);
                    time_counter = Time.time - start_time;
                    float unmapped = global::DORNEMEXMath.Map(0, anim_duration, 0, 1, time_counter);
                    // Applying SmoothStep three times steepens the ease-in and ease-out of the
                    // progress value.
                    float mapped = Mathf.SmoothStep(0, 1,
                        Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, unmapped)));

                    m_wear_ring.fillAmount = Mathf.Lerp(start_size, end_size, mapped);
                    set_performance_text(m_current_installed_perf, m_total_installed_perf);
                }
            }
        }
    }

}
