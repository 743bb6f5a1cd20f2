/*
 * Shows and hides a letterbox by moving its Animator between the Idle and On states and switching
 * the game object's active flag around that animation. StartTransition raises ActiveEvent first.
 * It then either switches at once, or yields every frame until the target state is reached. It
 * activates the object before opening so the animator can run, and deactivates it only after the
 * closing animation reaches Idle.
 */
using UnityEngine;
using System.Collections;
using DORNEMEX;

namespace DORNEMEX.RaceUI
{
    public class DORNEMEXLetterbox : VisualComponent
    {
        public Animator animator;
        public event System.Action<bool> ActiveEvent;

        private bool is_current_state(string name)
        {
            return animator.GetCurrentAnimatorStateInfo(0).IsName(name);
        }

        public override IEnumerator StartTransition(Overlay.Vis v, Overlay.TransitionType tt)
        {
            var shouldOpen = v == Overlay.Vis.On;
            var instant = tt == Overlay.TransitionType.Instant;
            if (ActiveEvent != null)
                ActiveEvent(shouldOpen);
            if (instant)
            {
                gameObject.SetActive(shouldOpen);
                // Yields once after SetActive before playing On. When closing instantly nothing is
                // played, because the object is already inactive.
                yield return this;
                if (shouldOpen) animator.Play("On");
            }
            else
            {
                if (shouldOpen) gameObject.SetActive(true);
                yield return this;
                var state_name = shouldOpen ? "On" : "Idle";
                // A trigger is set only while the animator rests in the opposite state, so frames
                // spent mid-animation just wait.
                while (!is_current_state(state_name))
                {
                    if (shouldOpen)
                    {
                        if (is_current_state("Idle"))
                        {
                            animator.SetTrigger("transitionOn");
                        }
                    }
                    else
                    {
                        if (is_current_state("On"))
                        {
                            animator.SetTrigger("transitionOff");
                        }
                    }
                    yield return this;
                }
                if (!shouldOpen) gameObject.SetActive(false);
            }
        }
    }
}
