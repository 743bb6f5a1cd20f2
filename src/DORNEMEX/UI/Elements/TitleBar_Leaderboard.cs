/*
 * Fills a leaderboard title bar in one of two modes: an accumulation title with a subtitle, or a
 * lap-time view with a track logo, name and stability subtitle. It also animates the bar's left
 * and right arrows. InitializeVisual must run before any arrow call, because it reads the
 * Animators from the two buttons and builds the arrow animation helpers that the other methods
 * use.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements
{
    public class TitleBar_Leaderboard : MonoBehaviour
    {

        [SerializeField]
        private GameObject[] m_lap_time_displays;

        [SerializeField]
        private GameObject m_accumulation_display;

        [SerializeField]
        private TextMeshProUGUI m_accumulation_title;

        [SerializeField]
        private TextMeshProUGUI m_accumulation_subtitle;

        [SerializeField]
        private Image m_logo;

        [SerializeField]
        private TextMeshProUGUI m_track_title;

        [SerializeField]
        private TextMeshProUGUI m_sub_category_title;

        protected DORNEMEXAnimationSystem m_anim_sys;

        [SerializeField]
        private GameObject m_left_button = null;

        [SerializeField]
        private GameObject m_right_button = null;

        /// <summary>
        /// Both Animators come from the button objects in InitializeVisual rather than from the
        /// inspector.
        /// </summary>
        private Animator m_decrement_arrow_anim;
        private Animator m_increment_arrow_anim;

        private DORNEMEX.UI.Elements.MachElements.ArrowAnims m_decrement_arrow;
        private DORNEMEX.UI.Elements.MachElements.ArrowAnims m_increment_arrow;

        /// <summary>
        /// Accumulation mode hides every lap-time display and shows the accumulation block.
        /// </summary>
        public void SetData(string accumulationTitle, string timeFrame, int pageNumber, int totalPages)
        {
            foreach (GameObject display in m_lap_time_displays)
            {
                display.SetActive(false);
            }

            m_accumulation_display.SetActive(true);

            m_accumulation_title.text = accumulationTitle;
            m_accumulation_subtitle.text = timeFrame;
        }

        /// <summary>
        /// Lap-time mode is the reverse of the accumulation overload: all lap-time displays are
        /// shown and the accumulation block is hidden.
        /// </summary>
        public void SetData(Sprite logo, string trackName, string timeFrame, int pageNumber, int totalPages, bool isSimPhysics)
        {
            foreach (GameObject display in m_lap_time_displays)
            {
                display.SetActive(true);
            }

            m_accumulation_display.SetActive(false);

            m_logo.sprite = logo;
            m_track_title.text = trackName;

            // The subtitle reads Stability Help Off when sim physics is on and On otherwise,
            // followed by the time frame, as in "Stability Help On - " plus the time frame.
            string subTitle = "Stability Help ";

            subTitle += isSimPhysics ? "Off " : "On ";

            subTitle += "- " + timeFrame;

            m_sub_category_title.text = subTitle;
        }

        public void DisplayArrows(bool show)
        {
            // Showing puts both arrows in their normal animation; hiding plays the turn-off
            // animation on both, never on just one.
            if (show)
            {
                m_decrement_arrow.NormalArrow();
                m_increment_arrow.NormalArrow();
            }
            else 
            {
                m_decrement_arrow.TurnOffArrow();
                m_increment_arrow.TurnOffArrow();
            }
        }

        /// <summary>
        /// Setup basic anims for Decrement/Increment
        /// </summary>
        public void InitializeVisual(DORNEMEXAnimationSystem anim_system)
        {
            m_anim_sys = anim_system;
            m_decrement_arrow_anim = m_left_button.GetComponent<Animator>();
            m_increment_arrow_anim = m_right_button.GetComponent<Animator>();

            m_decrement_arrow = new DORNEMEX.UI.Elements.MachElements.ArrowAnims(m_decrement_arrow_anim, m_anim_sys);
            m_increment_arrow = new DORNEMEX.UI.Elements.MachElements.ArrowAnims(m_increment_arrow_anim, m_anim_sys);
        }

        /// <summary>
        /// The left button is the decrement arrow and the right button is the increment arrow.
        /// </summary>
        public void PlayLeftArrow()
        {
            m_decrement_arrow.PressedArrow();
        } 

        public void PlayRightArrow()
        {
            m_increment_arrow.PressedArrow();
        }
    }
}
