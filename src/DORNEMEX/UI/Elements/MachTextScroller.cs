/*
 * Scrolls a tall content object vertically inside a fixed frame by offsetting its local y from the
 * position captured in Start, and mirrors the visible window onto a list scroll bar. ScrollUp and
 * ScrollDown move by speed times the frame's delta time, so callers invoke them every frame while
 * input is held. The offset is clamped between zero and the amount by which the content overflows
 * the frame. The scroll bar is only refreshed in Update once Initialize has supplied an animation
 * system. ArrowAnims pairs the arrow press and turn-off animations with a small state machine.
 */
namespace DORNEMEX.UI.Elements
{
    using UnityEngine;

    using Utility;

    using DORNEMEX.Input;
    using DORNEMEX.UI.Elements.MachElements;
    using DORNEMEX.AudioSystem;

    using TMPro;

    using UnityEngine.UI;

    using UnityEngine.EventSystems;

    public class MachTextScroller : MonoBehaviour
    {
        [SerializeField]
        private float scroll_speed = 1.0f; // Our speed (pixels/sec)

        [SerializeField]
        GameObject scrolling_object;

        [SerializeField]
        private MachElements.MachListScrollBar m_scroll_bar;

        [SerializeField]
        private RectTransform frame_rt; // Our actual screen display

        [SerializeField]
        private RectTransform scrolling_object_rt; // The text we scroll within our display

        private DORNEMEXAnimationSystem m_anim_sys = null;

        private float m_orig_pos_y;

        private float get_min_scroll()
        {
            return 0.0f;
        }

        private float get_max_scroll()
        {
            // How many pixels can we scroll up or down

            // The difference between the actual scrollable text versus our frame is how far we can scroll.

            float max_scroll = scrolling_object_rt.rect.height - frame_rt.rect.height;
            // Content shorter than the frame gives a negative difference, so the clamp keeps the
            // range at zero and scrolling does nothing.
            return DORNEMEXMath.Max(get_min_scroll(), max_scroll);
        }

        private float get_scroll()
        {
            return (scrolling_object.transform.localPosition.y - m_orig_pos_y);
        }

        private void set_scroll(float f)
        {
            var new_pos = scrolling_object.transform.localPosition;
            new_pos.y = m_orig_pos_y + f;
            scrolling_object.transform.localPosition = new_pos;
        }

        public void Initialize(DORNEMEXAnimationSystem anim_sys)
        {
            m_anim_sys = anim_sys;
        }

        private void Start()
        {
            // Start records the resting position. Every scroll value is an offset from it, and
            // ResetPos returns the content here.
            m_orig_pos_y = scrolling_object.transform.localPosition.y;
        }

        void update_slider()
        {
            // Example: a frame of 200 and content of 800, scrolled by 300, gives portion 0.25 and
            // val 0.375, so the bar spans 0.375 to 0.625.
            var portion_for_display = UnityEngine.Mathf.Min(1.0f, frame_rt.rect.height / scrolling_object_rt.rect.height);
            var val = get_scroll() / scrolling_object_rt.rect.height;

            // Content that fits inside the frame gives a portion of 1 and hides the bar.
            if(!are_equal(portion_for_display, 1.0f))
            {
                m_scroll_bar.setSliderPos(val, val + portion_for_display);
                m_scroll_bar.setVisible(true);
            }
            else
            {
                m_scroll_bar.setVisible(false);
            }
        }

        private void Update()
        {
            if (m_anim_sys == null)
            {
                return;
            }

            update_slider();
        }

        static bool are_equal(float a, float b)
        {
            return UnityEngine.Mathf.Approximately(a, b);
        }

        void scroll(float amount)
        {
            var prev_scroll_y = get_scroll();
            // Example: with a speed of 1 at 60 frames a second, one call moves the content by
            // about 0.0167.
            var temp_scroll_amount = prev_scroll_y + amount * Time.deltaTime;
            temp_scroll_amount = DORNEMEXMath.Bound(temp_scroll_amount, get_min_scroll(), get_max_scroll());

            // When the clamp leaves the offset unchanged at either end, nothing is written to the
            // transform.
            if (are_equal(temp_scroll_amount, prev_scroll_y))
            {
                return;
            }

            set_scroll(temp_scroll_amount);
        }

        public void ScrollDown()
        {
            // A positive offset raises the content's y, bringing lower text into view.
            scroll(scroll_speed);
        }

        public void ScrollUp()
        {
            scroll(-scroll_speed);
        }

        public void ResetPos()
        {
            set_scroll(0.0f);
        }

        /// <summary>
        /// Tracks which arrow animation should show. Update wants TurnedOff at a scroll extent and
        /// Ready elsewhere, and plays the matching animation only when that differs from the last
        /// one started. Because this is a struct, it must be updated where it is stored and not
        /// through a copy.
        /// </summary>
        struct ArrowAnims
        {
            enum State { Unknown, TurnedOff, Ready, Pressed };
            DORNEMEXAnimator normal_anim;
            DORNEMEXAnimator pressed_anim;
            DORNEMEXAnimator pressed_and_turn_off_anim;
            DORNEMEXAnimator turn_off_anim;
            DORNEMEXAnimationSystem anim_sys;

            State desired_state;
            State actual_state;

            public ArrowAnims(Animator init_animator, DORNEMEXAnimationSystem sys)
            {
                normal_anim = new DORNEMEXAnimator(init_animator, "HorizArrowMachNormal", false);
                pressed_anim = new DORNEMEXAnimator(init_animator, "HorizArrowMachPressed", false);
                pressed_and_turn_off_anim = new DORNEMEXAnimator(init_animator, "HorizArrowMachPressAndTurnOff", false);
                turn_off_anim = new DORNEMEXAnimator(init_animator, "HorizArrowMachTurnOff", false);
                anim_sys = sys;

                desired_state = State.Unknown;
                actual_state = State.Unknown;
            }

            public void Reset()
            {
                // Unknown matches no desired state, so the next Update always replays an
                // animation.
                actual_state = State.Unknown;
            }

            public void Press()
            {
                // Marking the state Pressed makes the next Update differ, so it replays the normal
                // or turn-off animation once the press animation ends.
                actual_state = State.Pressed;
                if (anim_sys.IsDecorationPlaying(pressed_anim))
                {
                    return;
                }

                anim_sys.PlayDecoration(pressed_anim);
            }

            public void Update(bool is_at_extent)
            {
                desired_state = is_at_extent ? State.TurnedOff : State.Ready;

                if (desired_state == actual_state)
                {
                    return;
                }

                // Don't drop anything if someone's pressing the button
                if (anim_sys.IsDecorationPlaying(pressed_anim) || anim_sys.IsDecorationPlaying(pressed_and_turn_off_anim))
                {
                    return;
                }

                if(desired_state == State.TurnedOff)
                {
                    anim_sys.PlayDecoration(turn_off_anim);
                }
                else
                {
                    anim_sys.PlayDecoration(normal_anim);
                }

                // actual_state only advances once an animation has started, so a change held back
                // by a running press is retried on the next Update.
                actual_state = desired_state;
            }
        }

    }
}
