/*
 * Implements a demo track-selection screen and its handler. The screen registers a "SetTracks"
 * action that labels up to three buttons from its DemoInfo entries, and a "GetDemoInfo" request
 * that returns an entry by index. The handler runs SetTracks before the transition-on animation,
 * then polls input each frame. Accept, ALT1 or ALT2 picks index 0, 1 or 2 and returns that
 * DemoInfo with HA_ACCEPT. Cancel returns HA_BACK with please_quit set.
 */
using System.Collections;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Common_Demo
{
    public class Common_Demo : AMachScreen
    {
        // Inspector fields
        [SerializeField] private DemoInfo[] m_demo_info_options;
        [SerializeField] private ButtonPrompt[] m_track_buttons;

        // Animator and animation constants
        [SerializeField] private Animator m_anim;
        private const string ANIM_TRANSITION_ON = "TransitionOn";
        private const string ANIM_TRANSITION_OFF = "TransitionOff";

        //
        // setup buttons for each track
        //
        private void set_track_buttons()
        {
            string[] idx = new string[] { "90", "95", "100" };
            // The loop runs over every DemoInfo entry, but only the first three have a suffix in
            // idx, so later entries leave their buttons unchanged.
            for (int i = 0; i < m_demo_info_options.Length; ++i)
            {
                DemoInfo track = (i < m_demo_info_options.Length) ? m_demo_info_options[i] : null;
                // For example, i = 1 with trackName "Oval" gives the label "Oval (95)". Past the
                // end of idx, kwh is "" and the entry is skipped.
                string kwh = (i < idx.Length) ? idx[i] : "";
                if (track != null && kwh != "")
                {
                    // If there are fewer buttons than entries, or a button slot is null, the entry
                    // is passed over without error.
                    if (i < m_track_buttons.Length && m_track_buttons[i] != null)
                    {
                        m_track_buttons[i].SetButtonPromptText(track.eventInfo.track.trackName + " (" + kwh + ")");
                    }
                }
            }
        }

        //
        // helper function for setup
        //
        private DemoInfo get_demo_info(int button_idx)
        {
            // button_idx comes from the handler as 0, 1 or 2, so the array needs at least as many
            // entries as reachable buttons.
            return m_demo_info_options[button_idx];
        }

        //
        // Called immediately when an MVC UI object is acquired
        //
        protected override void mach_init()
        {
            // These string keys must match the ones the handler passes to DoImmediateAction and
            // GetValue.
            m_msg_handler_registry.RegisterImmediateAction("SetTracks", set_track_buttons);
            m_msg_handler_registry.RegisterRequest<int, DemoInfo>("GetDemoInfo", get_demo_info);
        }

        //
        // Called after mach_init() to play any transition-on animations
        //
        protected override IEnumerator mach_transition_on()
        {
            DORNEMEXAnimator transitionOnAnimation = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON, false);
            yield return m_anim_system.PlayTransition(transitionOnAnimation, false);
        }

        //
        // Called after the handler returns to play any transition-off animations
        //
        protected override IEnumerator mach_transition_off()
        {
            DORNEMEXAnimator transitionOffAnimation = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF, false);
            yield return m_anim_system.PlayTransition(transitionOffAnimation, false);
        }
    }

    public class Common_DemoReturn : HandlerReturn
    {
        public Common_DemoReturn(HandlerAction action_to_exit) : base(action_to_exit) {}

        public bool     please_quit;
        public DemoInfo demo_info;
    }

    public class Common_DemoHandler : AMachScreenHandler<Common_DemoReturn>
    {
        /// <summary>
        /// The screen is identified by its full type name string.
        /// </summary>
        public Common_DemoHandler() : base(typeof(Common_Demo).ToString(), HandlerAction.HA_PRESENT) { }

        private bool m_should_exit = false;

        protected override IEnumerator mach_transition_on()
        {
            // Labels are set before the base transition plays, so the buttons show track text
            // while animating on.
            m_screen.DoImmediateAction("SetTracks");
            yield return base.mach_transition_on();
        }

        protected override IEnumerator mach_update()
        {
            while (!m_should_exit)
            {
                if (m_input_state.ACCEPT_BTN || m_input_state.ALT1_BTN || m_input_state.ALT2_BTN)
                {
                    int button_idx = 0;
                    // ALT1 is checked before ALT2, so if both are held, index 1 wins. ACCEPT alone
                    // maps to 0.
                    if (m_input_state.ALT1_BTN)
                        button_idx = 1;
                    else if (m_input_state.ALT2_BTN)
                        button_idx = 2;

                    ClearInput();

                    Common_DemoReturn ret = new Common_DemoReturn(HandlerAction.HA_ACCEPT);
                    ret.please_quit = false;
                    ret.demo_info = m_screen.GetValue<int, DemoInfo>("GetDemoInfo", button_idx);
                    SetReturnValue(ret);
                    m_should_exit = true;
                    // Only the accept path skips the transition-off animation. Cancel still plays
                    // it.
                    m_screen.SetSkipTransitionOff(true);
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    ClearInput();
                    Common_DemoReturn ret = new Common_DemoReturn(HandlerAction.HA_BACK);
                    ret.please_quit = true;
                    SetReturnValue(ret);
                    m_should_exit = true;
                }
                else
                {
                    // The coroutine yields one frame only when nothing was pressed. After an exit
                    // flag is set, the loop ends without yielding again.
                    yield return null;
                }
            }
        }

        public override Common_DemoReturn GetExitValue()
        {
            // The returned object keeps its field defaults: please_quit is false and demo_info is
            // null.
            return new Common_DemoReturn(HandlerAction.HA_EXIT);
        }
    }
}
