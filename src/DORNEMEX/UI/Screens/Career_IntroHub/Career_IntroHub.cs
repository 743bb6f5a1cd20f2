/*
 * Presents the career intro hub: a grid of option cards plus a header that shows either a custom
 * start in a given league or a full career. Career_IntroHubHandler builds two card items in
 * mach_init and sends them, together with its league, through the "InitializeButtons" message. The
 * Career_IntroHub screen turns these into grid data elements and answers the navigation,
 * interaction and "GetSelection" messages. The handler's mach_update polls input each frame and
 * exits with a Career_IntroHubReturn carrying the chosen ReturnValue, or EXIT on cancel.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Types;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.Career_IntroHub
{
    /// <summary>
    /// Screen side of the hub; each private method is reached through a message name registered in
    /// mach_init.
    /// </summary>
    public class Career_IntroHub : AMachScreen
    {
        [SerializeField] GridMenuController m_grid_controller;

        /// <summary>
        /// Every image in this array receives the same league logo sprite.
        /// </summary>
        [SerializeField] Image[] m_series_start_logos;
        [SerializeField] TextMeshProUGUI m_start_type_text;
        [SerializeField] GameObject m_starting_series_label;
        [SerializeField] TextMeshProUGUI m_starting_series_text;

        // handlers button down events.
        private void select_up()
        {
            m_grid_controller.SelectUp();
        }

        private void select_down()
        {
            m_grid_controller.SelectDown();
        }

        private void select_left()
        {
            m_grid_controller.SelectLeft();
        }

        private void select_right()
        {
            m_grid_controller.SelectRight();
        }

        /// <summary>
        /// Returns the ReturnValue payload attached to the highlighted card.
        /// </summary>
        private Career_IntroHubReturn.ReturnValue get_selection()
        {
            return m_grid_controller.GetSelectedPayload<Career_IntroHubReturn.ReturnValue>();
        }

        /// <summary>
        /// The transitions are delegated to the grid, so the screen animates in and out with its
        /// cards.
        /// </summary>
        protected override IEnumerator mach_transition_on()
        {
            yield return m_grid_controller.TransitionOn();
        }

        protected override IEnumerator mach_transition_off()
        {
            yield return m_grid_controller.TransitionOff();
        }

        private IEnumerator on_interact()
        {
            yield return m_grid_controller.Interact();
        }

        BasicTitleSubTitleDataElement make_intro_card( string label, string sublabel, Career_IntroHubReturn.ReturnValue payload)
        {
            var parse_btn = new BasicTitleSubTitleDataElement( label, sublabel );
            parse_btn.SetPayload( payload );
            return parse_btn;
        }
        /// <summary>
        /// Expects at least one intro item, because the default selection is read from the first
        /// card.
        /// </summary>
        private void init_buttons(IntroInitParams init_params)
        {
            var league_id = init_params.league;
            // LeagueId.Invalid means no league was chosen, which selects the full-career layout.
            bool has_league = (league_id != LeagueId.Invalid);
            Sprite league_image = (!has_league) ? null : DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league_id).logo;
            foreach (var slogop in m_series_start_logos)
            {
                slogop.sprite = league_image; //If no league will be null sprite and show the default logo
            }
            
            // With a league, the header reads "Custom Start" and shows that league's short name;
            // without one, it reads "Full Career" and the series label and text are hidden.
            bool left_on = has_league;
            m_start_type_text.text = left_on ? "Custom Start" : "Full Career";
            m_starting_series_label.SetActive( left_on );
            m_starting_series_text.gameObject.SetActive( left_on );
            m_starting_series_text.text = left_on ? DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league_id).shortName : "";

            List<BasicTitleSubTitleDataElement> buttons = new List<BasicTitleSubTitleDataElement>();
            for (int x = 0; x < init_params.introItems.Count; x++)
            {
                buttons.Add( make_intro_card( init_params.introItems[x].label, init_params.introItems[x].sublabel, init_params.introItems[x].payload ) );
            }

            int default_option_index = 0; // we always default to the first option.

            // The grid selects its default by the card's id, not by its index.
            var default_option = buttons[default_option_index].GetId();
            
            m_grid_controller.Initialize(buttons, default_option, m_anim_system);
        }

        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<IntroInitParams >( "InitializeButtons", init_buttons );

            m_msg_handler_registry.RegisterImmediateAction( "SelectUp", select_up );
            m_msg_handler_registry.RegisterImmediateAction( "SelectDown", select_down );
            m_msg_handler_registry.RegisterImmediateAction( "SelectLeft", select_left );
            m_msg_handler_registry.RegisterImmediateAction( "SelectRight", select_right );
            m_msg_handler_registry.RegisterAction( "OnInteract", on_interact );
            m_msg_handler_registry.RegisterRequest<Career_IntroHubReturn.ReturnValue>( "GetSelection", get_selection );
        }
    }

    public struct IntroInitParams
    {
        public List<IntroItem> introItems;
        public LeagueId league;

        public IntroInitParams(List<IntroItem> intro_items, LeagueId l)
        {
            introItems = intro_items;
            league = l;
        }
    }

    public struct IntroItem
    {
        public Career_IntroHubReturn.ReturnValue payload;
        public string label;
        public string sublabel;

        public IntroItem(Career_IntroHubReturn.ReturnValue p, string _label, string _sublabel)
        {
            payload = p;
            label = _label;
            sublabel = _sublabel;
        }
    }

    public class Career_IntroHubReturn : HandlerReturn
    {
        /// <summary>
        /// START is the enum's default value, so a return whose selection was never set reads as
        /// START.
        /// </summary>
        public enum ReturnValue
        {
            START,
            OPTIONS,
            EXIT
        }

        public ReturnValue selection;
        public Career_IntroHubReturn( HandlerAction action_to_exit ) : base( action_to_exit ){}
    }

    /// <summary>
    /// Logic side of the hub; the league passed to the constructor decides which header the screen
    /// shows.
    /// </summary>
    public class Career_IntroHubHandler :  AMachScreenHandler<Career_IntroHubReturn>
    {
        private LeagueId m_league;
        protected override void mach_init()
        {
            // The START item is added first, so it is the default selection; both subtitles are
            // empty.
            List<IntroItem> intro_items = new List<IntroItem>();
            intro_items.Add(new IntroItem(Career_IntroHubReturn.ReturnValue.START,
                "Start My Career",
                ""));

            intro_items.Add(new IntroItem(Career_IntroHubReturn.ReturnValue.OPTIONS,
                "Career Options",
                "" ));

            IntroInitParams ip = new IntroInitParams(intro_items, m_league );
            m_screen.DoImmediateAction(
                "InitializeButtons",
                ip
            );
        }

        protected override IEnumerator mach_update()
        {
            // A local flag, despite the member-style prefix; each exit branch sets it to end the
            // loop.
            bool m_should_exit = false;
            while ( !m_should_exit )
            {
                // handle inputs.
                if ( m_input_state.LEFT )
                {
                    // The direction checks are separate ifs, so several directions pressed in the
                    // same frame are all applied, in the order left, right, up, down.
                    m_screen.DoImmediateAction( "SelectLeft" );
                }
                if ( m_input_state.RIGHT )
                {
                    m_screen.DoImmediateAction( "SelectRight" );
                }
                if ( m_input_state.UP )
                {
                    m_screen.DoImmediateAction("SelectUp");
                }
                if ( m_input_state.DOWN )
                {
                    m_screen.DoImmediateAction("SelectDown");
                }
                if ( m_input_state.CANCEL_BTN )
                {
                    // Cancel reports HA_BACK with EXIT as its selection.
                    var ret_val = new Career_IntroHubReturn( HandlerAction.HA_BACK );
                    ret_val.selection = Career_IntroHubReturn.ReturnValue.EXIT;

                    SetReturnValue( ret_val );

                    m_should_exit = true;
                }
                // Checked after cancel, so if both buttons are down in the same frame, accept's
                // return value replaces cancel's and the result is HA_ACCEPT.
                if ( m_input_state.ACCEPT_BTN )
                {
                    var ret_val = new Career_IntroHubReturn( HandlerAction.HA_ACCEPT );
                    ret_val.selection = m_screen.GetValue<Career_IntroHubReturn.ReturnValue>(
                        "GetSelection" );

                    SetReturnValue( ret_val );

                    m_should_exit = true;
                }
                    
                // Even on the exiting pass, one frame passes before the coroutine ends.
                yield return null;
            }
        } // mach_update()

        /// <summary>
        /// Returns HA_EXIT with its selection left at the default, START.
        /// </summary>
        public override Career_IntroHubReturn GetExitValue()
        {
            return new Career_IntroHubReturn( HandlerAction.HA_EXIT );
        }

        /// <summary>
        /// Stores the league for mach_init to send with the intro items.
        /// </summary>
        public Career_IntroHubHandler(LeagueId league)
            : base( typeof( Career_IntroHub ).ToString(), HandlerAction.HA_PRESENT )
        {
            m_league = league;
        } // Career_IntroHubHandler()

        private ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }
    } // Career_IntroHubHandler
}
