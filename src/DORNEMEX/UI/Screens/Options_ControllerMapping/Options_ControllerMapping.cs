/*
 * Lets each of two players see and rebind their PC controls. Options_ControllerMapping builds a
 * fixed list of menu, driving and replay controls with headings. Each control row lists the
 * devices and inputs bound to it. Rows are identified by their index in get_disp_mappings. Each
 * row carries a ControlType payload whose dig or ana field is the control, with -1 meaning that
 * kind is unused; headings have both negative. Options_ControllerMappingHandler loads mappings,
 * then sends SetPlayer, which builds the list on first use. It opens a button or axis popup for
 * the selected row and asks UpdateMappingElement to refresh that row. On cancel it saves or
 * reloads both players' mappings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.GameState;
using UnityEngine;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.Input;
using System.Linq;
using TMPro;
using System.Text;
using DORNEMEX.Platform.PC;

namespace DORNEMEX.UI.Screens.Options_ControllerMapping
{
    public class Options_ControllerMapping : AMachScreen
    {
        [SerializeField] TextMeshProUGUI m_title;
        [SerializeField] ControllerMappingVerticalMenuController m_vertical_menu;
        [SerializeField] ControllerMappingButton m_button_prefab;
        [SerializeField] Transform m_button_attach_point;
        /// <summary>
        /// Pooled buttons, only as many as the menu shows at once. The data elements below hold one
        /// entry per list row.
        /// </summary>
        List<ControllerMappingButton> m_visual_elements = new List<ControllerMappingButton>();
        List<BasicTitleSubTitleBoolDataElement> m_data_elements = new List<BasicTitleSubTitleBoolDataElement>();
        /// <summary>
        /// The index of the player whose virtual controller is shown, set by the SetPlayer message.
        /// </summary>
        int m_player_idx;


        /// <summary>
        /// Pairs a control's ControlType with the display name shown as the row title.
        /// </summary>
        class ListElem
        {
            public ControlType type;
            public string name;
            public ListElem( ControlType _type, string _name )
            {
                type = _type;
                name = _name;
            }
        };

        /// <summary>
        /// A heading has -1 in both fields, which is how initialize_mapping_controller,
        /// update_mapping_controller and the handler tell it apart from a control row.
        /// </summary>
        static ListElem heading( string title )
        {
            return new ListElem(new ControlType(-1, -1), title);
        }
        /// <summary>
        /// The digital slot is set and the analog slot is -1. The row title is the input system's
        /// name for that digital control.
        /// </summary>
        static ListElem dig_ctl( IInputSystem iis, DORNEMEX.Input.ControllerDigitalControlType t )
        {
            return new ListElem(new ControlType(t, -1), iis.GetDigitalControlName(t));
        }
        static ListElem ana_ctl( IInputSystem iis, DORNEMEX.Input.ControllerAnalogControlType t )
        {
            return new ListElem(new ControlType(-1, t), iis.GetAnalogControlName(t));
        }

        /// <summary>
        /// Builds a new array on each call. A row's position in it is also its element id, used by
        /// UpdateDataElement and by update_single_element's search. The order must therefore stay
        /// the same between calls, or bindings would be written onto the wrong rows.
        /// </summary>
        ListElem[] get_disp_mappings()
        {
            IInputSystem iis = InputSys.Global();

            return new ListElem[] {
                heading( "MENUS" ),
                dig_ctl( iis, ControllerDigitalControlType.UI_ACCEPT ),
                dig_ctl( iis, ControllerDigitalControlType.UI_CANCEL ),
                dig_ctl( iis, ControllerDigitalControlType.UI_ALT1 ),
                dig_ctl( iis, ControllerDigitalControlType.UI_ALT2 ),
                dig_ctl( iis, ControllerDigitalControlType.UI_START ),
                dig_ctl( iis, ControllerDigitalControlType.UI_NEXT_PAGE ),
                dig_ctl( iis, ControllerDigitalControlType.UI_PREV_PAGE ), 
                dig_ctl( iis, ControllerDigitalControlType.DPAD_UP ),
                dig_ctl( iis, ControllerDigitalControlType.DPAD_DOWN ),
                dig_ctl( iis, ControllerDigitalControlType.DPAD_LEFT ),
                dig_ctl( iis, ControllerDigitalControlType.DPAD_RIGHT ),
                ana_ctl( iis, ControllerAnalogControlType.UI_UPDOWN ),
                ana_ctl( iis, ControllerAnalogControlType.UI_LEFTRIGHT ),
                ana_ctl( iis, ControllerAnalogControlType.UI_SCROLL ),
                ana_ctl( iis, ControllerAnalogControlType.UI_ROTATE_LEFT_RIGHT ),
                ana_ctl( iis, ControllerAnalogControlType.UI_ZOOM_IN_OUT ),

                heading( "DRIVING" ),
                ana_ctl( iis, ControllerAnalogControlType.STEERING ),
                ana_ctl( iis, ControllerAnalogControlType.R_TRIGGER ),
                ana_ctl( iis, ControllerAnalogControlType.L_TRIGGER ),
                ana_ctl( iis, ControllerAnalogControlType.CLUTCH_PEDAL ),
                ana_ctl( iis, ControllerAnalogControlType.LOOK_LEFT_RIGHT ),
                ana_ctl( iis, ControllerAnalogControlType.LOOK_FWD_BACK ),
                dig_ctl( iis, ControllerDigitalControlType.DIG_STEER_LEFT ),
                dig_ctl( iis, ControllerDigitalControlType.DIG_STEER_RIGHT ),
                dig_ctl( iis, ControllerDigitalControlType.DIG_THROTTLE ),
                dig_ctl( iis, ControllerDigitalControlType.DIG_BRAKE ),
                dig_ctl( iis, ControllerDigitalControlType.DIG_CLUTCH ),
                dig_ctl( iis, ControllerDigitalControlType.DIG_LOOK_LEFT ),
                dig_ctl( iis, ControllerDigitalControlType.DIG_LOOK_RIGHT ),
                dig_ctl( iis, ControllerDigitalControlType.DIG_LOOK_FWD ),
                dig_ctl( iis, ControllerDigitalControlType.DIG_LOOK_BACK ),
                dig_ctl( iis, ControllerDigitalControlType.SHIFT_UP ),
                dig_ctl( iis, ControllerDigitalControlType.SHIFT_DOWN ),
                dig_ctl( iis, ControllerDigitalControlType.SHIFT_R ),
                dig_ctl( iis, ControllerDigitalControlType.SHIFT_1 ),
                dig_ctl( iis, ControllerDigitalControlType.SHIFT_2 ),
                dig_ctl( iis, ControllerDigitalControlType.SHIFT_3 ),
                dig_ctl( iis, ControllerDigitalControlType.SHIFT_4),
                dig_ctl( iis, ControllerDigitalControlType.TOGGLE_MIRROR ),
                dig_ctl( iis, ControllerDigitalControlType.CHANGE_VIEW ),
                dig_ctl( iis, ControllerDigitalControlType.RACE_INFO ),
                dig_ctl( iis, ControllerDigitalControlType.CAR_INFO ),
                dig_ctl( iis, ControllerDigitalControlType.PAUSE ),
                dig_ctl( iis, ControllerDigitalControlType.HELP ),

                heading( "REPLAY" ),
                // button replays
                ana_ctl( iis, ControllerAnalogControlType.REPLAY_SHUTTLE ),
                dig_ctl( iis, ControllerDigitalControlType.DIG_REPLAY_SHUTTLE_LEFT ),
                dig_ctl( iis, ControllerDigitalControlType.DIG_REPLAY_SHUTTLE_RIGHT ),
                dig_ctl( iis, ControllerDigitalControlType.REPLAY_PAUSE ),
                dig_ctl( iis, ControllerDigitalControlType.REPLAY_FF ),
                dig_ctl( iis, ControllerDigitalControlType.REPLAY_REW ),
                dig_ctl( iis, ControllerDigitalControlType.REPLAY_CHANGE_VIEW ),
                dig_ctl( iis, ControllerDigitalControlType.REPLAY_TOGGLE_OVERLAYS ),
                dig_ctl( iis, ControllerDigitalControlType.REPLAY_TOGGLE_MUSIC ),
            };
        }

        void select_up() { m_vertical_menu.SelectUp(); }
        void select_down() { m_vertical_menu.SelectDown(); }

        void set_title( string title_text )
        {
            m_title.text = title_text;
        }

        ControlType get_selected_payload()
        {
            return m_vertical_menu.GetSelectedPayload<ControlType>();
        }

        /// <summary>
        /// A new button from the prefab, parented under the attach point with local position and
        /// scale reset. This puts it in place even if the prefab's own transform differs.
        /// </summary>
        ControllerMappingButton instantiate_vertical_button()
        {
            var vb = GameObject.Instantiate( m_button_prefab );
            vb.InitVisuals();
            vb.transform.SetParent( m_button_attach_point );
            vb.transform.localPosition = Vector3.zero;
            vb.transform.localScale = Vector3.one;
            return vb;
        }

        /// <summary>
        /// Used for control rows; body_text is the comma-separated binding list built by
        /// update_element.
        /// </summary>
        BasicTitleSubTitleBoolDataElement make_data_element( string title, string body_text, int id, ControlType payload )
        {
            BasicTitleSubTitleBoolDataElement element = new BasicTitleSubTitleBoolDataElement( title, body_text, id );
            element.SetPayload( payload );
            return element;
        }

        /// <summary>
        /// Used for heading rows; it takes only a title, with no binding text.
        /// </summary>
        BasicTitleSubTitleBoolDataElement make_data_element( string title, ControlType payload, int id )
        {
            BasicTitleSubTitleBoolDataElement element = new BasicTitleSubTitleBoolDataElement( title, id, true, false, true );
            element.SetPayload( payload );
            return element;
        }

        /// <summary>
        /// Creates min(row count, visible list size) buttons. The 56 rows here with a visible size
        /// of 10 would give 10 buttons for the menu to reuse. Each row's data element gets its
        /// array index as id. Focus goes to the first control row, which is UI_ACCEPT at index 1,
        /// since index 0 is the MENUS heading.
        /// </summary>
        void initialize_mapping_controller( ListElem[] list_els )
        {
            int numVisualElements = list_els.Length < m_vertical_menu.GetVisibleListSize() ? list_els.Length : m_vertical_menu.GetVisibleListSize();
            for( int i = 0; i < numVisualElements; i++ )
            {
                m_visual_elements.Add( instantiate_vertical_button() );
            }

            string first_focus_id = null;
            for( int i = 0; i < list_els.Length;++i )
            {
                ListElem e = list_els[i];
                BasicTitleSubTitleBoolDataElement el;
                if( (e.type.dig < 0) && (e.type.ana < 0) )
                {
                    el = make_data_element( e.name, e.type, i );
                }
                else
                {
                    el = make_data_element( e.name, "", i, e.type );
                    if( first_focus_id == null )
                    {
                        first_focus_id = el.GetId();
                    }
                }
                m_data_elements.Add( el );
            }

            m_vertical_menu.Initialize( m_data_elements, m_visual_elements, first_focus_id, m_anim_system );
        }

        /// <summary>
        /// Names shorter than 20 characters are returned as is. Longer ones keep their first 17
        /// characters plus "...", giving 20 in total. A 25-character name has 5 removed for the
        /// limit and 3 more to make room for the ellipsis.
        /// </summary>
        string truncate_dev_name( string dev_name )
        {
            const int max_name_length = 20;
            const string ellipsis = "...";

            if( dev_name.Length < max_name_length )
            {
                return dev_name;
            }

            int num_remove_chars = dev_name.Length - max_name_length;

            return dev_name.Remove( dev_name.Length - (num_remove_chars + ellipsis.Length) ) + ellipsis;
        }

        /// <summary>
        /// Each binding is written as "&lt;device&gt; &lt;control&gt;", and bindings after the
        /// first are preceded by ", ".
        /// </summary>
        void append_control_to_stringbuilder( StringBuilder sb, string controller, string control )
        {
            const string separator = ", ";
            if( sb.Length > 0 )
            {
                sb.Append( separator );
            }

            sb.Append( String.Format( "{0} {1}", truncate_dev_name( controller ), control ) );
        }

        /// <summary>
        /// Returns null when the platform features are not the PC kind. Otherwise it returns the
        /// current player's virtual controller.
        /// </summary>
        IVirtualPCController get_virt_controller()
        {
            IPCPlatformFeatures platformFeats = PlatformProxy.platformFeatures as IPCPlatformFeatures;
            if( platformFeats == null ) return null;

            PCControllerManager conMan = platformFeats.GetPCControllerManager();
            IVirtualPCController vcon = conMan.GetVirtualController( m_player_idx );

            return vcon;
        }

        /// <summary>
        /// Collects every mapping whose virtual control matches the row and joins them in list
        /// order. A control bound on two devices therefore shows both. The digital branch wins when
        /// dig is set. A row with no matches gets an empty body. The row's element is then replaced
        /// by id.
        /// </summary>
        void update_element( ListElem e, int id, IList<IInputMapping<ControllerDigitalControlType>> dig_mappings, IList<IInputMapping<ControllerAnalogControlType>> ana_mappings )
        {
            StringBuilder sb = new StringBuilder();
            if( e.type.dig >= 0 )
            {
                for( int j = 0; j < dig_mappings.Count; ++j )
                {
                    IInputMapping<ControllerDigitalControlType> m = dig_mappings[j];
                    if( m.GetVirtualControl() == e.type.dig )
                    {
                        append_control_to_stringbuilder( sb, m.GetControllerName(), m.GetControlName() );
                    }
                }
            }
            else if( e.type.ana >= 0 )
            {
                for( int j = 0; j < ana_mappings.Count; ++j )
                {
                    IInputMapping<ControllerAnalogControlType> m = ana_mappings[j];
                    if( m.GetVirtualControl() == e.type.ana )
                    {
                        append_control_to_stringbuilder( sb, m.GetControllerName(), m.GetControlName() );
                    }
                }
            }

            m_vertical_menu.UpdateDataElement( id.ToString(), make_data_element( e.name, sb.ToString(), id, e.type ) );
        }

        /// <summary>
        /// The list is built only once, when no buttons exist yet. Calling this again only
        /// refreshes bindings. Without a virtual controller the rows keep their names but no
        /// binding text.
        /// </summary>
        void update_mapping_controller()
        {
            ListElem[] disp_mappings = get_disp_mappings();
            if( m_visual_elements.Count <= 0 )
            {
                initialize_mapping_controller( disp_mappings );
            }
            
            IVirtualPCController vcon = get_virt_controller();
            if( vcon == null )
            {
                return;
            }

            IList<IInputMapping<ControllerDigitalControlType>> dig_mappings = vcon.GetDigitalMappings();
            IList<IInputMapping<ControllerAnalogControlType>> ana_mappings = vcon.GetAnalogMappings();

            // Now assign mappings to the disp_mappings list
            for (int i = 0; i < disp_mappings.Length; ++i )
            {
                ListElem e = disp_mappings[i];
                // Heading rows are skipped, so only control rows are refreshed with binding text.
                if( (e.type.dig >= 0) || (e.type.ana >= 0) )
                {
                    update_element( e, i, dig_mappings, ana_mappings );
                }
            }
        }

        /// <summary>
        /// Refreshes one row instead of the whole list. It finds the row's index by matching the
        /// ControlType against a fresh get_disp_mappings array.
        /// </summary>
        void update_single_element( ControlType type )
        {
            IVirtualPCController vcon = get_virt_controller();
            if( vcon == null )
            {
                return;
            }
            ListElem[] disp_mappings = get_disp_mappings();

            int id = Array.FindIndex( disp_mappings, x => x.type == type );
            ListElem elem = disp_mappings[id];
            if( elem != null )
            {
                update_element( elem, id, vcon.GetDigitalMappings(), vcon.GetAnalogMappings() );
            }
        }

        /// <summary>
        /// The title is 1-based, so index 0 shows "Player 1 Controls". The whole list is then
        /// refreshed from that player's mappings.
        /// </summary>
        void set_player( int player_idx )
        {
            m_player_idx = player_idx;
            set_title( string.Format( "Player {0} Controls", player_idx + 1 ) );
            update_mapping_controller();
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return m_vertical_menu.TransitionOn();
        }

        // Animation
        protected override IEnumerator mach_transition_off()
        {
            yield return m_vertical_menu.TransitionOff();
        }

        /// <summary>
        /// RefreshList redoes every row. UpdateMappingElement redoes one row after a remap or
        /// clear.
        /// </summary>
        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<string>( "SetTitle", ( str => { set_title( str ); } ) );
            m_msg_handler_registry.RegisterImmediateAction( "SelectDown", ( () => { select_down(); } ) );
            m_msg_handler_registry.RegisterImmediateAction( "SelectUp", ( () => { select_up(); } ) );
            m_msg_handler_registry.RegisterRequest<ControlType>( "GetSelectedPayload", ( () => get_selected_payload() ) );
            m_msg_handler_registry.RegisterImmediateAction<ControlType>( "UpdateMappingElement", ( con => { update_single_element( con ); } ) );
            // Messages from the controller
            m_msg_handler_registry.RegisterImmediateAction<int>( "SetPlayer", ( i => set_player( i ) ) );
            m_msg_handler_registry.RegisterImmediateAction( "RefreshList", ( () => update_mapping_controller() ) );
        }
    }

    public class Options_ControllerMappingReturn : HandlerReturn
    {
        public enum STATE
        {
            NONE
        }

        public STATE next_state;
        public Options_ControllerMappingReturn( HandlerAction action_to_exit ) : base( action_to_exit )
        {

        }
    }

    public class Options_ControllerMappingHandler : AMachScreenHandler<Options_ControllerMappingReturn>
    {
        /// <summary>
        /// Cycles between 0 and 1 through ALT2. It also picks which virtual controller the popups
        /// and clears act on.
        /// </summary>
        int m_current_player = 0;
        const int MAX_PLAYER_COUNT = 2;
        /// <summary>
        /// Stays null on platforms whose features are not the PC kind. The save, cancel and clear
        /// paths check for this.
        /// </summary>
        PCControllerManager m_pc_con_man = null;
        IVirtualPCController m_vcon = null;
        bool m_subscreen_popup_up;
        /// <summary>
        /// Set after any remap popup has run, whether or not a binding actually changed, and
        /// reported through changes_were_made.
        /// </summary>
        bool m_changes_were_possibly_made;

        /// <summary>
        /// Writes both players' mappings, then has each controller resolve its active devices.
        /// </summary>
        protected override IEnumerator save_changes( bool save )
        {
            if( m_pc_con_man == null ) yield break;
            for( int i = 0; i < MAX_PLAYER_COUNT; ++i )
            {
                IVirtualPCController vcon = m_pc_con_man.GetVirtualController( i );
                vcon.SaveMappings();
                vcon.ResolveActiveDevices();
            }
            yield break;
        }

        /// <summary>
        /// Reloads both players' mappings, replacing edits made since they were last loaded or
        /// saved.
        /// </summary>
        protected override IEnumerator cancel_changes( bool save )
        {
            if( m_pc_con_man == null ) yield break;
            for( int i = 0; i < MAX_PLAYER_COUNT; ++i )
            {
                IVirtualPCController vcon = m_pc_con_man.GetVirtualController( i );
                vcon.LoadMappings();
            }
            yield break;
        }

        protected override string get_tab_name()
        {
            return "Input Mapping";
        }

        protected override bool changes_were_made()
        {
            return m_changes_were_possibly_made;
        }

        protected override bool subscreen_popup_is_up()
        {
            return m_subscreen_popup_up;
        }

        protected override void mach_init()
        {
            // Base init runs first. Devices are rescanned and both players' mappings loaded before
            // SetPlayer, so the first list shows stored bindings.
            base.mach_init();

            IPCPlatformFeatures platformFeats = PlatformProxy.platformFeatures as IPCPlatformFeatures;
            if( platformFeats != null )
            {
                m_pc_con_man = platformFeats.GetPCControllerManager();
                m_pc_con_man.RescanDirectInputDevices();

                for( int idx = 0; idx < MAX_PLAYER_COUNT; ++idx )
                {
                    var vcon = m_pc_con_man.GetVirtualController( idx );
                    if( vcon != null )
                    {
                        vcon.LoadMappings();
                    }
                }
            }
            // Runs on every platform, so the screen still builds its list when no PC controller
            // manager exists.
            set_current_player( 0 );
        }

        /// <summary>
        /// Updates the cached virtual controller before telling the screen, so later clears and
        /// popups act on the newly shown player.
        /// </summary>
        void set_current_player( int player_idx )
        {
            m_current_player = player_idx;
            if( m_pc_con_man != null )
            {
                m_vcon = m_pc_con_man.GetVirtualController( m_current_player );
            }
            m_screen.DoImmediateAction( "SetPlayer", m_current_player );
        }

        /// <summary>
        /// Removes every binding of the selected control for the current player, then refreshes
        /// that row. A heading's payload matches neither branch, so nothing is cleared.
        /// </summary>
        void clear_control( ControlType c )
        {
            if( m_vcon != null )
            {
                if( c.dig >= 0 )
                {
                    m_vcon.ClearDigitalMappingsForControl( c.dig );
                }
                else if( c.ana >= 0 )
                {
                    m_vcon.ClearAnalogMappingsForControl( c.ana );
                }
            }
            m_screen.DoImmediateAction<ControlType>( "UpdateMappingElement", c );
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();
        }

        protected override IEnumerator mach_update()
        {
            bool should_exit = false;
            while( !should_exit )
            {
                // update_yield records whether the nested screen took a frame. The closing yield
                // null is skipped when it did, so a loop pass waits at most one extra frame.
                bool did_yield = false;    // sub state machine can end without yielding, so we have to account for it

                // NOTE: This only applies to tools builds.
                if( !Policy.IsReleaseBuild() && InputSys.Global().Debug_GetKeyHit( DORNEMEX.Input.DORNEMEXKeyCode.F3 ) )
                {
                    m_pc_con_man.GetVirtualController( 0 ).SaveStandardProductMappings();
                }

                // Accept is ignored when headless. The popup type follows the control kind, with
                // the button popup for digital and the axis popup for analog. The player index is
                // passed so the popup binds to the right controller.
                if( !Policy.IsHeadless() && m_input_state.ACCEPT_BTN )
                {
                    ControlType control = m_screen.GetValue<ControlType>( "GetSelectedPayload" );
                    m_subscreen_popup_up = true;
                    // Pop up the screen that says push button for <control>/B go back
                    if( control.dig >= 0 )
                    {
                        Screens.Popups.Options_MapButton_Popup.Options_MapButton_PopupHandler digPopup = new Screens.Popups.Options_MapButton_Popup.Options_MapButton_PopupHandler( HandlerAction.HA_ACCEPT, control.dig, m_current_player );
                        yield return update_yield( MachUIWindowManager.DoScreen( digPopup, null ), ref did_yield );
                    }
                    else if( control.ana >= 0 )
                    {
                        Screens.Popups.Options_MapAxis_Popup.Options_MapAxis_PopupHandler axisPopup = new Screens.Popups.Options_MapAxis_Popup.Options_MapAxis_PopupHandler( HandlerAction.HA_ACCEPT, control.ana, m_current_player );
                        yield return update_yield( MachUIWindowManager.DoScreen( axisPopup, null ), ref did_yield );
                    }
                    m_subscreen_popup_up = false;

                    m_changes_were_possibly_made = true;
                    // The row is refreshed after the popup closes, so new bindings show at once.
                    m_screen.DoImmediateAction<ControlType>( "UpdateMappingElement", control );
                }
                else if( m_input_state.CANCEL_BTN )
                {
                    Popups.BasicPopup.BasicPopupHandler popupHandler = new Popups.BasicPopup.BasicPopupHandler( HandlerAction.HA_BACK );
                    yield return update_yield( MachUIWindowManager.DoScreen( popupHandler, null ), ref did_yield );    // not included in "don't interrupt check"
                    // Yes saves both players and no reloads them. Either way the handler exits
                    // with HA_CONFIRM.
                    if( popupHandler.GetReturnValue().Accepted() )
                    {
                        yield return save_changes( true );
                    }
                    else
                    {
                        yield return cancel_changes( true );
                    }
                    SetReturnValue( new Options_ControllerMappingReturn( HandlerAction.HA_CONFIRM ) );
                    should_exit = true;
                }
                else if( m_input_state.UP )
                {
                    m_screen.DoImmediateAction( "SelectUp" );
                }
                else if( m_input_state.DOWN )
                {
                    m_screen.DoImmediateAction( "SelectDown" );
                }
                else if( m_input_state.ALT2_BTN )
                {
                    // With two players, 0 goes to 1 and 1 wraps back to 0.
                    set_current_player( (m_current_player + 1) % MAX_PLAYER_COUNT );
                    play_sound( HandlerAction.HA_OPTION );
                }
                else if( m_input_state.ALT1_BTN )
                {
                    ControlType c = m_screen.GetValue<ControlType>( "GetSelectedPayload" );
                    clear_control( c );
                    play_sound( HandlerAction.HA_OPTION );
                }

                if( !did_yield )
                {
                    yield return null;
                }
            }            
        }

        public override Options_ControllerMappingReturn GetExitValue()
        {
            return new Options_ControllerMappingReturn( HandlerAction.HA_EXIT );
        }

        /// <summary>
        /// Names the screen to show after the Options_ControllerMapping type's full name and enters
        /// with HA_PRESENT.
        /// </summary>
        public Options_ControllerMappingHandler() : base( typeof( Options_ControllerMapping ).ToString(), HandlerAction.HA_PRESENT )
        {

        }
    }
}
