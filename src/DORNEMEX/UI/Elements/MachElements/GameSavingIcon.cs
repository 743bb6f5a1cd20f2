/*
 * Shows a saving indicator while the memory-card system saves. On enable it hooks do_show and
 * do_hide to the system's pre-save and post-save events, and on disable it removes them. Each
 * handler starts a coroutine through DORNEMEXCoroutine that plays the non-looping TransitionOn or
 * TransitionOff animation through m_anim_system.
 */
using DORNEMEX.Types;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Utility.MemCard;
using System.Collections;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class GameSavingIcon : MonoBehaviour
    {
        // editor
        [SerializeField] private Animator m_anim;

        // animation
        protected DORNEMEXAnimationSystem m_anim_system = new DORNEMEXAnimationSystem();
        private const bool NO_LOOP = false;
        private const bool NO_SKIP = false;
        private const string ANIM_TRANSITION_ON = "TransitionOn";
        private const string ANIM_TRANSITION_OFF = "TransitionOff";

        // helpers
        private IEnumerator show()
        {
            DORNEMEXAnimator anim_controller = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON, NO_LOOP);
            yield return m_anim_system.PlayTransition(anim_controller, NO_SKIP);
        }

        private IEnumerator hide()
        {
            DORNEMEXAnimator anim_controller = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF, NO_LOOP);
            yield return m_anim_system.PlayTransition(anim_controller, NO_SKIP);
        }

        private void do_show()
        {
            DORNEMEXCoroutine.StartCoroutine(show());
        }

        private void do_hide()
        {
            DORNEMEXCoroutine.StartCoroutine(hide());
        }

        private void OnEnable()
        {
            // If the system is not instantiated when this enables, no handlers are attached, and
            // the icon ignores saves until it is disabled and enabled again.
            if ( BaseSingleton<MemCardSystem>.isInstantiated )
            {
                MemCardSystem memCard = BaseSingleton<MemCardSystem>.Instance;
                if ( memCard != null )
                {
                    memCard.e_OnPreSave += do_show;
                    memCard.e_OnPostSave += do_hide;
                }
            }
        }

        /// <summary>
        /// Mirrors the guards in OnEnable. Removing a handler that was never added has no effect on
        /// a C# event.
        /// </summary>
        private void OnDisable()
        {
            if ( BaseSingleton<MemCardSystem>.isInstantiated )
            {
                MemCardSystem memCard = BaseSingleton<MemCardSystem>.Instance;
                if ( memCard != null )
                {
                    memCard.e_OnPreSave -= do_show;
                    memCard.e_OnPostSave -= do_hide;
                }
            }
        }
    }
}
