/*
 * Shows two legal texts and lets the player scroll them, hiding lines tagged for DLC that is not
 * available. At init each asset is filtered line by line: get_visible_text reads the lines,
 * get_line_text strips a leading bracketed tag, and is_vis_code_visible decides whether the line
 * stays. The handler polls player 0's scroll buttons and calls the registered actions by name.
 * Cancel clears input and returns HA_BACK. Transitions play the base animation and then the
 * screen's animator state.
 */
using System.Collections;
using System;
using System.IO;

using DORNEMEX.Input;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.Types;

using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Options_Legal
{
    public class Options_Legal : AMachScreen
    {
        [SerializeField]
        private TextAsset m_legal1_document;
        [SerializeField]
        private TextAsset m_legal2_document;
        [SerializeField]
        private TextMeshProUGUI m_cur_legal1_body;
        [SerializeField]
        private TextMeshProUGUI m_cur_legal2_body;

        [SerializeField]
        private MachTextScroller m_legal_scroller;

        [SerializeField]
        private Animator m_anim;
        private const string ANIM_TRANSITION_ON = "TransitionOn";
        private const string ANIM_TRANSITION_OFF = "TransitionOff";

        private IEnumerator scroll_legal_down()
        {
            m_legal_scroller.ScrollDown();

            yield break;
        }

        private IEnumerator scroll_legal_up()
        {
            m_legal_scroller.ScrollUp();

            yield break;
        }

        /// <summary>
        /// Takes a tag body without brackets, such as DLC:pack:2, and splits it on colons. Only the
        /// DLC kind with exactly three parts is checked, here IsAvailable("pack", "2"). Any other
        /// kind or part count returns false, which hides the line.
        /// </summary>
        private static bool is_vis_code_visible( string vis_code )
        {
            string[] split = vis_code.Split( ':' );

            switch( split[0] )
            {
                case "DLC":
                {
                    if( split.Length == 3 )
                    {
                        string dlc_code = split[1];
                        string version = split[2];

                        return BaseSingleton< DLCUnlockManager >.Instance.IsAvailable( dlc_code, version );
                    }
                    break;
                }
            }

            return false;
        }

        private static string get_line_text( string line )
        {
            string text = line;

            if( line.StartsWith( "[" ) )
            {
                // The count of 2 splits at the first ']' only, so later brackets survive:
                // "[DLC:pack:2] Hello [x]" gives "[DLC:pack:2" and " Hello [x]".
                string[] split_line = line.Split( new char[]{ ']' }, 2 );

                // A line that starts with '[' but has no ']' fails this test and is kept whole,
                // bracket included.
                if( split_line.Length == 2 )
                {
                    // The text after the tag is kept as is, including any leading space.
                    text = split_line[1];

                    // Trim removes the '[' left on the first part; a hidden line returns null,
                    // which the caller drops.
                    if( !is_vis_code_visible( split_line[0].Trim( new char[]{ '[', ']' } ) ) )
                    {
                        return null;
                    }
                }
            }

            return text;
        }

        private static string get_visible_text( string raw_text )
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder( 1024 );

            using( StringReader stringReader = new StringReader( raw_text ) )
            {
                string line = stringReader.ReadLine();

                while( line != null )
                {
                    string text = get_line_text( line );

                    if( text != null )
                    {
                        // AppendLine adds Environment.NewLine after every kept line, so the result
                        // ends with a line break and uses the platform's line endings.
                        builder.AppendLine( text );
                    }

                    line = stringReader.ReadLine();
                }
            }

            return builder.ToString();
        }

        //-----------------------------------------------
        protected override void mach_init()
        {
            // Filtering runs here only, so the shown text reflects DLC availability at init time.
            m_cur_legal1_body.text = get_visible_text( m_legal1_document.text );
            m_cur_legal2_body.text = get_visible_text( m_legal2_document.text );

            m_msg_handler_registry.RegisterAction( "ScrollLegalDown", scroll_legal_down );
            m_msg_handler_registry.RegisterAction( "ScrollLegalUp", scroll_legal_up );
            m_legal_scroller.Initialize( m_anim_system );
        }

        //-----------------------------------------------
        protected override IEnumerator mach_transition_on()
        {
            //standard animation
            yield return base.mach_transition_on();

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
    public class Options_LegalReturn : HandlerReturn
    {
        public Options_LegalReturn( HandlerAction action_to_exit ) : base( action_to_exit )
        {
        }
    }

    public class Options_LegalHandler : AMachScreenHandler< Options_LegalReturn >
    {
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;

            IPlayerControls pc = InputSys.Global().GetPlayerControls( 0 );

            while( !should_exit )
            {
                // Down takes precedence when both scroll buttons are pressed in one frame.
                if( pc.ButtonDown( GameDigitalControlType.UI_SCROLL_DOWN ) )
                {
                    yield return m_screen.DoAction( "ScrollLegalDown" );
                }
                else if( pc.ButtonDown( GameDigitalControlType.UI_SCROLL_UP ) )
                {
                    yield return m_screen.DoAction( "ScrollLegalUp" );
                }

                if( m_input_state.CANCEL_BTN )
                {
                    ClearInput();
                    SetReturnValue( new Options_LegalReturn( HandlerAction.HA_BACK ) );

                    should_exit = true;
                }

                // This yield runs on every pass, even after a scroll action has already yielded,
                // so each scroll waits at least one extra frame.
                yield return null;
            }
        }

        // -----------------------------------------------------
        public Options_LegalHandler()
            : base( typeof( Options_Legal ).ToString(), HandlerAction.HA_PRESENT )
        {
        }

        //-----------------------------------------------
        protected override string get_tab_name()
        {
            return "Legal";
        }

        // -----------------------------------------------------
        public override Options_LegalReturn GetExitValue()
        {
            return new Options_LegalReturn( HandlerAction.HA_EXIT );
        }
    }
}
