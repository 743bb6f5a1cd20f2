/*
 * Displays two text assets in two text bodies and lets the player scroll them. At init the screen
 * copies the texts and registers named scroll actions. Each frame the handler polls player 0's
 * scroll buttons and calls those actions by name through DoAction, so the action strings must
 * match on both sides. Cancel sets an HA_BACK return and ends the loop. Transitions run the base
 * animation first and then the screen's own animator state.
 */
using System.Collections;

using DORNEMEX.Input;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.Types;

using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Options_HeatFormatRules
{
    public class Options_HeatFormatRules : AMachScreen
    {
        [SerializeField]
        private TextAsset m_doc_1;
        [SerializeField]
        private TextAsset m_doc_2;
        [SerializeField]
        private TextMeshProUGUI m_cur_body_1;
        [SerializeField]
        private TextMeshProUGUI m_cur_body_2;

        [SerializeField]
        private MachTextScroller m_scroller;

        [SerializeField]
        private Animator m_anim;
        private const string ANIM_TRANSITION_ON = "TransitionOn";
        private const string ANIM_TRANSITION_OFF = "TransitionOff";

        /// <summary>
        /// Registered as the "ScrollDown" action; the scroll happens at once and the coroutine ends
        /// without waiting a frame.
        /// </summary>
        private IEnumerator scroll_down()
        {
            m_scroller.ScrollDown();

            yield break;
        }

        private IEnumerator scroll_up()
        {
            m_scroller.ScrollUp();

            yield break;
        }

        //-----------------------------------------------
        protected override void mach_init()
        {
            // The text is copied verbatim, with no line filtering.
            m_cur_body_1.text = m_doc_1.text;
            m_cur_body_2.text = m_doc_2.text;

            m_msg_handler_registry.RegisterAction( "ScrollDown", scroll_down );
            m_msg_handler_registry.RegisterAction( "ScrollUp", scroll_up );
            m_scroller.Initialize( m_anim_system );
        }

        //-----------------------------------------------
        protected override IEnumerator mach_transition_on()
        {
            //standard animation
            yield return base.mach_transition_on();

            // This starts only after the base transition has finished, and the same false flag
            // goes to both the wrapper and PlayTransition.
            DORNEMEXAnimator anim = new DORNEMEXAnimator( m_anim, ANIM_TRANSITION_ON, false );
            yield return m_anim_system.PlayTransition( anim, false );
        }

        //-----------------------------------------------
        protected override IEnumerator mach_transition_off()
        {
            yield return base.mach_transition_off();

            DORNEMEXAnimator anim = new DORNEMEXAnimator( m_anim, ANIM_TRANSITION_OFF, false );
            yield return m_anim_system.PlayTransition( anim, false );
        }
    }

    //-----------------------------------------------
    public class Options_HeatFormatRulesReturn : HandlerReturn
    {
        public Options_HeatFormatRulesReturn( HandlerAction action_to_exit ) : base( action_to_exit )
        {
        }
    }

    public class Options_HeatFormatRulesHandler : AMachScreenHandler< Options_HeatFormatRulesReturn >
    {
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;

            // Only player 0's controls are read, so scrolling follows the first player's device
            // alone.
            IPlayerControls pc = InputSys.Global().GetPlayerControls( 0 );

            while( !should_exit )
            {
                // update_yield receives this by ref; when it comes back true, the extra frame wait
                // at the bottom of the loop is skipped.
                bool did_yield = false;

                // Down wins when both scroll buttons are pressed in the same frame, because up is
                // only checked in the else branch.
                if( pc.ButtonDown( GameDigitalControlType.UI_SCROLL_DOWN ) )
                {
                    yield return update_yield( m_screen.DoAction( "ScrollDown" ), ref did_yield );
                }
                else if( pc.ButtonDown( GameDigitalControlType.UI_SCROLL_UP ) )
                {
                    yield return update_yield( m_screen.DoAction( "ScrollUp" ), ref did_yield );
                }

                // Cancel is still checked on a frame that scrolled; the loop then ends with
                // HA_BACK as the return value.
                if( m_input_state.CANCEL_BTN )
                {
                    SetReturnValue( new Options_HeatFormatRulesReturn( HandlerAction.HA_BACK ) );
                    should_exit = true;
                }

                // Without this yield, a frame with no input would spin the loop without ever
                // handing control back to Unity.
                if( !did_yield ) { yield return null; }
            }
        }

        // -----------------------------------------------------
        public Options_HeatFormatRulesHandler()
            : base( typeof( Options_HeatFormatRules ).ToString(), HandlerAction.HA_PRESENT )
        {
        }

        //-----------------------------------------------
        protected override string get_tab_name()
        {
            return "Race Format";
        }

        // -----------------------------------------------------
        public override Options_HeatFormatRulesReturn GetExitValue()
        {
            // This builds HA_EXIT, while the cancel path in mach_update sets HA_BACK.
            return new Options_HeatFormatRulesReturn( HandlerAction.HA_EXIT );
        }
    }
}
