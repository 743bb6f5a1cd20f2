/*
 * Presents a car preview with an optional alternate-button prompt whose label and visibility are
 * set by messages from its handler. The visibility flag written by ShowAlt1Button decides whether
 * the enter, exit and interact animations play at all. Its value at transition time therefore
 * controls what the player sees.
 */
using System.Collections;
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.AudioSystem;

using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements;

namespace DORNEMEX.UI.Screens.Career_CarPreview
{
    public class Career_CarPreview : AMachScreen
    {
        [SerializeField] private GameObject m_alt1_display = null;
        [SerializeField] private ButtonPrompt m_alt1_button = null;
        [SerializeField] private Animator m_anim = null;

        /// <summary>
        /// Passed as the skip and loop flags of every animation call below; neither is ever
        /// changed.
        /// </summary>
        private bool NO_SKIP = false;
        private bool NO_LOOP = false;

        private bool alt1_display_visible;

        #region MACH_STATE_CONTRACT
        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction("SetAlt1Text", (string title) => { set_alt1_text(title); });
            m_msg_handler_registry.RegisterImmediateAction("ShowAlt1Button", (bool show) => { show_alt1(show); });
            m_msg_handler_registry.RegisterAction("OnInteract", () => on_interact());
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();

            // The screen transitions in first, then the alternate-button visuals animate in;
            // transition off runs the same steps in reverse order.
            if (alt1_display_visible)
            {
                DORNEMEXAudio.PlayUISound(UISound.Present);

                DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, "VisualTransitionOn", NO_LOOP);
                yield return m_anim_system.PlayTransition(anim, NO_SKIP);
            }

            yield break;
        }

        protected override IEnumerator mach_transition_off()
        {
            if (alt1_display_visible)
            {
                DORNEMEXAudio.PlayUISound(UISound.Unpresent);

                DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, "VisualTransitionOff", NO_LOOP);
                yield return m_anim_system.PlayTransition(anim, NO_SKIP);
            }

            yield return base.mach_transition_off();
            yield break;
        }
        #endregion

        private void set_alt1_text(string title)
        {
            m_alt1_button.SetButtonPromptText(title);
        }

        private void show_alt1(bool show)
        {
            m_alt1_display.SetActive(show);
            // The flag is kept in step with the object, so the transitions and interaction know
            // whether the prompt is shown.
            alt1_display_visible = show;
        }

        private IEnumerator on_interact()
        {
            if (alt1_display_visible)
            {
                DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, "VisualOnInteract", NO_LOOP);
                yield return m_anim_system.PlayTransition(anim, NO_SKIP);
            }
            else
            {
                // With nothing to animate, the caller still waits one frame.
                yield return null;
            }

            yield break;
        }
    }
}
