/*
 * Shows a tutorial as a sequence of pages, each a GameObject with an Animator. The "SetDisplay"
 * action plays the current page's transition off, if any, then plays the requested page's
 * background and panel transitions on. "GetDisplayCount" reports how many pages there are, so the
 * handler knows when to stop.
 */
using DORNEMEX.UI.MachUI;
using UnityEngine;
using System.Collections;
using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.Screens.Popups.TutorialScreens
{
    public class BaseTutorialScreen : AMachScreen
    {
        [SerializeField] private GameObject[] m_displays;
        protected override void mach_init()
        {
            base.mach_init();
            m_msg_handler_registry.RegisterAction<int>("SetDisplay", set_display );
            m_msg_handler_registry.RegisterRequest<int>("GetDisplayCount", get_page_count );
        }

        /// <summary>
        /// The index of the page now showing, or -1 when none is shown. set_display updates it
        /// after both transitions have finished.
        /// </summary>
        int current_index = -1;

        private int get_page_count()
        {
            return m_displays.Length;
        }

        /// <summary>
        /// An index of -1 only hides the current page, which the handler uses when closing. The off
        /// transition can't be skipped, but the on transitions can.
        /// </summary>
        private IEnumerator set_display( int screen_index )
        {
            const bool IS_NOT_LOOPING = false;
            const bool CAN_SKIP = true;
            const bool CANT_SKIP = false;

            if(current_index != -1 )
            {
                DORNEMEXAnimator anim_off = new DORNEMEXAnimator(m_displays[current_index].GetComponent<Animator>(), "VisualTransitionOff", IS_NOT_LOOPING);
                DORNEMEXAudio.PlayUISound(UISound.Unpresent);
                yield return m_anim_system.PlayTransition(anim_off, CANT_SKIP);
            }
            
            // Any index other than -1 must fall within m_displays, since it is used directly as an
            // array index.
            if ( screen_index != -1 )
            {
                Animator anim = m_displays[screen_index].GetComponent<Animator>();
                DORNEMEXAnimator anim_on = new DORNEMEXAnimator(anim, "BackgroundTransitionOn", IS_NOT_LOOPING);
                DORNEMEXAnimator panel_trans_on = new DORNEMEXAnimator(anim, "PanelTransitionOn", IS_NOT_LOOPING);
                yield return m_anim_system.PlayTransition(anim_on, CAN_SKIP);
                DORNEMEXAudio.PlayUISound(UISound.Present);
                yield return m_anim_system.PlayTransition(panel_trans_on, CAN_SKIP);
            }

            current_index = screen_index;
        }
    }
}
