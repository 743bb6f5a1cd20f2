using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.UI.MachUI
{
    /// <summary>
    /// A piece of UI animated by one animator state, which can be put back to the state's first
    /// frame.
    /// </summary>
    public class Animatable : MonoBehaviour
    {
        private const int BASE_LAYER = 0;

        [SerializeField] private Animator m_animator = null;
        [SerializeField] private string m_state_name = "";

        public void SkipToStart()
        {
            // As with DORNEMEXAnimator.SkipToEnd, only an active, enabled animator is moved, and
            // Update(0) applies the pose now.
            if (m_animator != null && m_animator.isActiveAndEnabled)
            {
                m_animator.Play(m_state_name, BASE_LAYER, 0.0f);
                m_animator.Update(0.0f);
            }
        }

        public static void SkipToStart(IEnumerable<Animatable> animatables)
        {
            if (animatables == null)
            {
                return;
            }
            foreach (Animatable animatable in animatables)
            {
                if (animatable != null)
                {
                    animatable.SkipToStart();
                }
            }
        }
    }
}
