/*
 * Steps an index through min to max minus one with two arrow buttons, optionally wrapping, and
 * shows it as a one-based, two-digit "current / max" label. Init must run first, since it sets the
 * range and builds the arrow animations. Each press updates the index, then the arrow looks, then
 * the label, and an arrow is turned off whenever the index sits on its edge.
 */
using TMPro;

using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class NumberSelector : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_label_text;

        [SerializeField]
        private Animator m_decrement_arrow_anim;

        [SerializeField]
        private Animator m_increment_arrow_anim;

        [SerializeField]
        private bool m_allows_wrapping;

        private ArrowAnims decrement_arrow;
        private ArrowAnims increment_arrow;

        private DORNEMEXAnimationSystem m_anim_sys;

        /// <summary>
        /// The upper bound m_max_race_count is exclusive: the last valid index is max minus one.
        /// </summary>
        private int m_current_race_index;
        private int m_min_race_count;
        private int m_max_race_count;

        public void Init(int min, int max, int selected_idx, DORNEMEXAnimationSystem anim_sys)
        {
            m_current_race_index = selected_idx;
            m_min_race_count = min;
            m_max_race_count = max;
            m_anim_sys = anim_sys;

            decrement_arrow = new ArrowAnims(m_decrement_arrow_anim, m_anim_sys);
            increment_arrow = new ArrowAnims(m_increment_arrow_anim, m_anim_sys);

            show_starting_arrows();

            m_label_text.text = get_selected_race_string();
        }

        private void show_starting_arrows()
        {
            // With min 0 and max 5, index 0 turns off the decrement arrow and index 4 turns off
            // the increment arrow.
            bool isAtMinCount = m_current_race_index == m_min_race_count;
            bool isAtMaxCount = m_current_race_index == (m_max_race_count - 1);

            //at 0 and is not wrapping, hide decrement arrow
            increment_arrow.ToggleArrow(isAtMaxCount);
            decrement_arrow.ToggleArrow(isAtMinCount);
        }

        public void IncrementPressed()
        {
            bool should_play_press_anims = true;

            m_current_race_index++;

            // Past the end, wrapping jumps back to min. Without wrapping, the index is clamped to
            // max minus one and no arrow animation plays, so a press at the edge changes only the
            // label refresh.
            if (m_current_race_index >= m_max_race_count)
            {

                if (m_allows_wrapping)
                {
                    m_current_race_index = m_min_race_count;
                }
                else
                {
                    should_play_press_anims = false;
                    m_current_race_index = m_max_race_count - 1;
                }
            }
            
            if(should_play_press_anims)
            {
                bool isAtMaxCount = m_current_race_index == (m_max_race_count - 1);

                //pays anim for press, hides for the next time if the next num is at is max and we're in a wrapping option
                increment_arrow.PressAndPossiblyHide(isAtMaxCount);

                bool isAtMinCount = m_current_race_index == m_min_race_count;

                // After any accepted increment, the decrement arrow is switched back on unless the
                // wrap landed on min.
                decrement_arrow.ToggleArrow(isAtMinCount);
            }

            m_label_text.text = get_selected_race_string();
        }

        public void DecrementPressed()
        {
            bool should_play_press_anims = true;

            m_current_race_index--;

            // Mirror of the increment case: going below min wraps to max minus one, or clamps to
            // min with no animation.
            if (m_current_race_index < m_min_race_count)
            {

                if (m_allows_wrapping)
                {
                    m_current_race_index = m_max_race_count - 1;
                }
                else
                {
                    should_play_press_anims = false;
                    m_current_race_index = m_min_race_count;
                }
            }

            if (should_play_press_anims)
            {
                bool isAtMaxCount = m_current_race_index == (m_max_race_count - 1);

                increment_arrow.ToggleArrow(isAtMaxCount);

                bool isAtMinCount = m_current_race_index == m_min_race_count;

                //pays anim for press, hides for the next time if the next num is at is max and we're in a wrapping option
                decrement_arrow.PressAndPossiblyHide(isAtMinCount);
            }
            m_label_text.text = get_selected_race_string();
        }

        public int GetSelectedIdx()
        {
            return m_current_race_index;
        }

        public int GetTotalRaces()
        {
            // Counts the indices in the range; min 0 and max 5 give 5.
            return (m_max_race_count - m_min_race_count);
        }

        private string get_selected_race_string()
        {
            string smallify = "<size=32>";
            string embiggify = "<size=150>";

            // The index is shown one-based over the raw max, both zero-padded to two digits. Index
            // 4 with max 5 reads "05 / 05", with the current number large and the rest small.
            return embiggify + (m_current_race_index + 1).ToString("D2") + smallify + " / " + m_max_race_count.ToString("D2");
        }
    }
}
