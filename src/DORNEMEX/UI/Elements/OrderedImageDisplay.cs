/*
 * Drives a row of slots, each with a main display plus checked, failed and unchecked markers, held
 * in parallel arrays by index. SetData shows the first total slots and marks the completed ones
 * from a success history. The Anim_ coroutines play an update or reset animation on one slot
 * through a new animation system. They must be run with StartCoroutine or yielded from another
 * coroutine, as SetData does for the reset.
 */
namespace DORNEMEX.UI.Elements
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using TMPro;

    public class OrderedImageDisplay : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_title;
        [SerializeField] private GameObject[] m_main_display;
        [SerializeField] private GameObject[] m_state_unchecked;
        [SerializeField] private GameObject[] m_state_checked;
        [SerializeField] private GameObject[] m_state_failed;

        public void SetData(int total)
        {
            for (int i = 0; i < m_main_display.Length; i++)
            {
                m_main_display[i].SetActive(i < total);
            }
        }
        public void SetData(string title, int total, int completed, bool[] history)
        {
            m_title.text = title;

            // The loop walks the unchecked array's length, so the main display, checked and failed
            // arrays need at least that many entries, and history needs at least completed
            // entries.
            for (int i = 0; i < m_state_unchecked.Length; i++)
            {
                m_main_display[i].SetActive(i < total);
                if (i < completed)
                {
                    // Example: total 5, completed 2 and history true,false show slot 0 as checked
                    // and slot 1 as failed. Slots 2 to 4 get the reset animation, and slots from 5
                    // on are hidden.
                    m_state_checked[i].SetActive(history[i]);
                    m_state_failed[i].SetActive(!history[i]);
                }
                else
                {
                    m_state_checked[i].SetActive(false);
                    m_state_failed[i].SetActive(false);
                }

                // Once we're done, reset the rest back to their defaults.
                if(i >= completed && i < total)
                {
                    StartCoroutine(Anim_ResetImage(i));
                }
            }

        }

        public void Anim_Reset()
        {
            for (int i = 0; i < m_state_unchecked.Length; i++)
            {
                m_main_display[i].GetComponent<Animator>().StopPlayback();
            }
        }
        public IEnumerator Anim_UpdateImage(int image_idx, bool was_successful)
        {
            const bool IS_NOT_LOOPING = false;

            const bool WAIT_IS_MINIMUM_TIME = true;

            if(image_idx >= m_main_display.Length)
            {
                yield break;
            }

            if(image_idx >= m_state_checked.Length)
            {
                yield break;
            }

            var animator = m_main_display[image_idx].GetComponent<Animator>();
            var anim_name = was_successful ? "Update_Success" : "Update_Fail";

            var my_anim = new DORNEMEXAnimator(animator, anim_name, IS_NOT_LOOPING);

            var anim_system = new DORNEMEXAnimationSystem();

            // The markers switch and the sound plays before the transition starts, so both show
            // while it runs.
            m_state_checked[image_idx].SetActive(was_successful);
            m_state_failed[image_idx].SetActive(!was_successful);

            AudioSystem.DORNEMEXAudio.PlayUISound(AudioSystem.UISound.PositionIncrease);

            // Yielding on the transition holds the caller's coroutine until the animation ends.
            yield return anim_system.PlayTransition( my_anim, WAIT_IS_MINIMUM_TIME );
        }

        public IEnumerator Anim_ResetImage(int image_idx)
        {
            const bool IS_NOT_LOOPING = false;

            const bool WAIT_IS_MINIMUM_TIME = true;

            if(image_idx >= m_main_display.Length)
            {
                yield break;
            }

            if(image_idx >= m_state_checked.Length)
            {
                yield break;
            }

            var animator = m_main_display[image_idx].GetComponent<Animator>();

            

            // Slots whose Animator has no Reset state on layer 0 are left as they are.
            if(animator.HasState(0, Animator.StringToHash("Reset")))
            {
                var my_anim = new DORNEMEXAnimator(animator, "Reset", IS_NOT_LOOPING);

                var anim_system = new DORNEMEXAnimationSystem();

                yield return anim_system.PlayTransition( my_anim, WAIT_IS_MINIMUM_TIME );
            }
            else
            {
                yield break;
            }
        }
        private void Awake()
        {
        }
    }
}
