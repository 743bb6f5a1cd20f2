/*
 * Shows, hides and pulses a bar of button prompts through named Animator states. The coroutine
 * versions wait on the transition, and the quick calls jump straight to the state's end. A single
 * visibility flag gates every call: showing while shown, hiding while hidden, or interacting while
 * hidden does nothing, except that the coroutines still yield once. The flag changes before the
 * animation starts, so a second call made during a transition is treated as a repeat.
 */
using System.Collections;
using UnityEngine;


namespace DORNEMEX.UI.ElementControllers
{
    public class ButtonPromptPopOutBar : UI.ElementControllers.AElementController<UI.Elements.IButtonPromptElement>
    {
        public GameObject AttachPoint;

        /// <summary>
        /// May be left unassigned; then every animation call only updates the visibility flag.
        /// </summary>
        [SerializeField] private Animator m_animator;

        const bool DOES_NOT_LOOP = false;
        const bool NOT_SKIPPABLE = false;

        DORNEMEXAnimationSystem m_anim_system = new DORNEMEXAnimationSystem();
        bool m_is_visible = false;

        //-------------------------------------------------------------------
        public IEnumerator Anim_ShowButtonPromptBar()
        {
            if (!m_is_visible)
            {
                m_is_visible = true;
                yield return play_transition("VisualTransitionOn");
            }
            else
                yield return null;
        }

        //-------------------------------------------------------------------
        public IEnumerator Anim_HideButtonPromptBar()
        {
            if (m_is_visible)
            {
                m_is_visible = false;
                yield return play_transition("VisualTransitionOff");
            }
            else
                yield return null;
        }

        //-------------------------------------------------------------------
        public void Anim_ShowButtonPromptBarQuick()
        {
            if (!m_is_visible)
            {
                m_is_visible = true;
                play_immediate("VisualTransitionOn");
            }
        }

        //-------------------------------------------------------------------
        public void Anim_HideButtonPromptBarQuick()
        {
            if (m_is_visible)
            {
                m_is_visible = false;
                play_immediate("VisualTransitionOff");
            }
        }        

        //-------------------------------------------------------------------
        public IEnumerator OnInteract()
        {
            if (m_is_visible)
            {
                yield return play_transition("VisualOnInteract");
            }
            else
                yield return null;
        }

        //-------------------------------------------------------------------
        private void play_immediate(string state_name)
        {
            if (m_animator != null)
            {
                DORNEMEXAnimator animator = new DORNEMEXAnimator(m_animator, state_name, false);
                // Jumps to the end of the state, so the bar reaches its final pose within this
                // call and nothing needs to be yielded.
                animator.SkipToEnd();
            }
        }

        //-------------------------------------------------------------------
        private IEnumerator play_transition(string state_name)
        {
            if (m_animator != null)
            {
                DORNEMEXAnimator animator = new DORNEMEXAnimator(m_animator, state_name, false);
                // The calling coroutine resumes only after the enumerator returned by
                // PlayTransition has finished.
                yield return m_anim_system.PlayTransition(animator, false);
            }
            else
                yield return null;
        }
    }
}
