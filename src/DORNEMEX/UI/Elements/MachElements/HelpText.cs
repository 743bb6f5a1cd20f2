/*
 * Shows or hides an animated help panel with a title and body text. It plays Appear or Disappear
 * through an animation system passed in by the caller, and tracks visibility so an animation plays
 * only when visibility changes.
 */
using UnityEngine;
using TMPro;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class HelpText : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_about_title;
        [SerializeField] private TextMeshProUGUI m_help_text;
        [SerializeField] private Animator m_anim;

        bool is_visible;
        bool IS_NOT_LOOPING = false;

        public void SetDisplay(bool show, string _title, string _main_text, DORNEMEXAnimationSystem anim_system)
        {
            // An empty title or body forces the panel hidden. Texts are only written when showing,
            // so a hide keeps the old text for the disappear animation.
            if( _title == "" || _main_text == "" )
            {
                show = false;
            }

            if( show )
            {
                if( _title != "" )
                {
                    m_about_title.text = _title;
                }
                if( _main_text != "" )
                {
                    m_help_text.text = _main_text;
                }
            }          
            
            if( show != is_visible )
            {
                show_display(show, anim_system);
            }
        }

        private void show_display(bool show, DORNEMEXAnimationSystem anim_system)
        {
            DORNEMEXAnimator anim_controller = new DORNEMEXAnimator(m_anim, show ? "Appear" : "Disappear", IS_NOT_LOOPING);
            anim_system.PlayDecoration(anim_controller);
            is_visible = show;
        }
    }
}
