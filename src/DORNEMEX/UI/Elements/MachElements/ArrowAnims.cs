using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{

    /// <summary>
    /// All of these systems come in pretty handy when there's systems that include arrows. This allows you to go native without deviating anywhere else
    /// and is ready to support multiple screen sizes
    /// </summary>
    public struct ArrowAnims
    {
        public DORNEMEXAnimator normal_anim;
        public DORNEMEXAnimator pressed_anim;
        public DORNEMEXAnimator pressed_and_turn_off_anim;
        public DORNEMEXAnimator turn_off_anim;

        private DORNEMEXAnimationSystem m_anim_sys;

        public ArrowAnims(Animator init_animator, DORNEMEXAnimationSystem anim_system)
        {
            m_anim_sys = anim_system;
            // All four animators wrap the same Animator, each under its own clip name.
            normal_anim = new DORNEMEXAnimator(init_animator, "HorizArrowMachNormal", false);
            pressed_anim = new DORNEMEXAnimator(init_animator, "HorizArrowMachPressed", false);
            pressed_and_turn_off_anim = new DORNEMEXAnimator(init_animator, "HorizArrowMachPressAndTurnOff", false);
            turn_off_anim = new DORNEMEXAnimator(init_animator, "HorizArrowMachTurnOff", false);
        }

        public void TurnOffArrow()
        {
            m_anim_sys.PlayDecoration(turn_off_anim);
        }

        public void NormalArrow()
        {
            m_anim_sys.PlayDecoration(normal_anim);
        }

        public void PressedArrow()
        {
            m_anim_sys.PlayDecoration(pressed_anim);
        }

        /// <summary>
        /// true means off and false means normal. Callers pass whether the index is at an edge.
        /// </summary>
        public void ToggleArrow(bool is_turned_off)
        {
            if (is_turned_off)
            {
                TurnOffArrow();
                return;
            }
            NormalArrow();
        }

        /// <summary>
        /// At an edge a single clip plays both the press and the turn off; otherwise only the press
        /// plays.
        /// </summary>
        public void PressAndPossiblyHide(bool is_at_edge)
        {
            m_anim_sys.PlayDecoration((is_at_edge ? pressed_and_turn_off_anim : pressed_anim));
        }
    }
}
