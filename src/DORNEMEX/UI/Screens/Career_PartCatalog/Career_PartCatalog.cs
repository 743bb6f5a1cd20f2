/*
 * Drives a part catalog screen that is controlled entirely through named messages registered in
 * mach_init, showing parts as a grid whose horizontal position follows the selected part's rank.
 * InitializeCatalog turns packets into grid elements, InitializeTabs builds one tab per rank, and
 * the Select messages move the selection; left and right also slide the grid and re-highlight the
 * rank tab. Several handlers depend on state left by earlier messages. SetInstalledPart must
 * arrive before InitializeCatalog or UpdateComparisonDisplay. SetWallet must come before
 * InitializeCatalog for the cost check to use the right amount. Every frame, Update eases the grid
 * toward the offset chosen by the last layout update.
 */
using MachUi = DORNEMEX.UI.MachUI;
using MachElements = DORNEMEX.UI.Elements.MachElements;
using ElementControllers = DORNEMEX.UI.ElementControllers.MachElementControllers;
using GameState = DORNEMEX.GameState;
using GameStateProxy = DORNEMEX.GameState.GSProxy;
using CareerProgress = DORNEMEX.Utility.CareerProgressUtil;
using StringUtil = DORNEMEX.Utility.StringUtil;
using Game = DORNEMEX.Game;
using AudioSystem = DORNEMEX.AudioSystem;


using TMPro;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace DORNEMEX.UI.Screens.Career_PartCatalog
{
	/// <summary>
	/// Pairs an ascending and a descending comparison for catalog elements with the id of a header
	/// row.
	/// </summary>
	public class CarPartSortPacket
	{
		public System.Comparison<MachElements.CarPartCatalogDataElement> sortAscending;
		public System.Comparison<MachElements.CarPartCatalogDataElement> sortDescending;
		public string selected_header_row_id;
	}

    public class Career_PartCatalog : MachUi.AMachScreen
    {
        /// <summary>
        /// Tab data and tab visuals are kept index-aligned: entry i in both lists stands for rank i
        /// + 1.
        /// </summary>
        private List<MachElements.MachBasicMenuDataElement> m_tab_menu_data = new List<MachElements.MachBasicMenuDataElement>();
        private List<MachElements.TabButton> m_tab_menu_visuals = new List<MachElements.TabButton>();

        [SerializeField]
        private TextMeshProUGUI m_title = null;
        [SerializeField]
        private MachElements.TabButton m_tab_prefab = null;
        [SerializeField]
        private Transform m_tab_attach_point = null;
        [SerializeField]
        private ElementControllers.MachElementControllers.CarPartGridMenuController m_car_part_grid_controller = null;
        [SerializeField]
        private RectTransform m_grid_moving_rect_transform = null;
        [SerializeField]
        private Image m_part_icon = null;
        [SerializeField]
        private TextMeshProUGUI m_performance_text = null;
        [SerializeField]
        private GameObject m_performance_uparrow = null;
        [SerializeField]
        private GameObject m_performance_downarrow = null;
        [SerializeField]
        private TextMeshProUGUI m_durability_text = null;
        [SerializeField]
        private GameObject m_durability_uparrow = null;
        [SerializeField]
        private GameObject m_durability_downarrow = null;
        [SerializeField]
        private TextMeshProUGUI m_condition_text = null;
        [SerializeField]
        private GameObject m_condition_uparrow = null;
        [SerializeField]
        private GameObject m_condition_downarrow = null;
        [SerializeField]
        private TextMeshProUGUI m_wallet_text = null;
        [SerializeField]
        private TextMeshProUGUI m_manager_discount = null;
        [SerializeField]
        private Elements.ButtonPrompt m_accept_button = null;
        [SerializeField]
        private Elements.ButtonPrompt m_alt2_button = null;
        [SerializeField]
        private Animator m_screen_animator = null;

        /// <summary>
        /// Part currently fitted, set by SetInstalledPart; it is the baseline for comparisons and
        /// picks the initial grid selection.
        /// </summary>
        GameState.CarPartDisplay m_installed_part = null;

        /// <summary>
        /// Last amount passed to SetWallet; compared against each part's cost when catalog elements
        /// are created.
        /// </summary>
        int m_wallet_amount = 0;

        /// <summary>
        /// Guards the on and off animations so each plays only when it actually changes the visible
        /// state.
        /// </summary>
        bool m_is_displayed;
        /// <summary>
        /// False until the first InitializeCatalog builds the grid; after that, catalog messages
        /// update existing elements instead of rebuilding.
        /// </summary>
        bool m_already_initialized = false;

        /// <summary>
        /// Zero-based rank the grid offset last reflected, kept so the UI sound plays only when the
        /// rank changes.
        /// </summary>
        int current_rank_displayed = 0;
        /// <summary>
        /// Target anchored x for the moving grid; Update eases toward it every frame.
        /// </summary>
        float goal_x = 0;

        const string ANIM_TRANSITION_ON = "ScreenTransitionOn";
        const string ANIM_TRANSITION_OFF = "ScreenTransitionOff";

        /// <summary>
        /// Registers every message this screen answers; the strings here are the names callers must
        /// send.
        /// </summary>
        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction( "UpdateComparisonDisplay", update_comparison_display );
            m_msg_handler_registry.RegisterImmediateAction<GameState.CarPartDisplay>( "SetInstalledPart", set_installed_part_display );
            m_msg_handler_registry.RegisterImmediateAction<List<CarPartCatalogPacket>>( "InitializeCatalog", initialize_catalog );
            m_msg_handler_registry.RegisterImmediateAction<string>( "InitializeTabs", initialize_tabs );
            // The only request registered: returns the packet attached to the currently selected
            // grid element.
            m_msg_handler_registry.RegisterRequest<CarPartCatalogPacket>( "GetSelectedPayload", get_selected_payload );

            m_msg_handler_registry.RegisterImmediateAction( "SelectDown", select_down );
            m_msg_handler_registry.RegisterImmediateAction( "SelectUp", select_up );
            m_msg_handler_registry.RegisterImmediateAction( "SelectLeft", select_left );
            m_msg_handler_registry.RegisterImmediateAction( "SelectRight", select_right );
            m_msg_handler_registry.RegisterImmediateAction<int>( "SetWallet", set_wallet_text );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "AllowAcceptButton", allow_accept_button );
            m_msg_handler_registry.RegisterImmediateAction<string>( "SetAcceptButton", set_accept_text );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ShowSellPartButton", show_sell_part_button );
            m_msg_handler_registry.RegisterImmediateAction<float>( "SetManagerDiscount", set_manager_discount );

            // These three handlers are coroutines, unlike the immediate actions above, so the
            // caller can wait on the grid interaction or animation.
            m_msg_handler_registry.RegisterAction( "OnInteract", on_interact );

            m_msg_handler_registry.RegisterAction( "AnimateOff", animate_off );
            m_msg_handler_registry.RegisterAction( "AnimateOn", animate_on );
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();

            // Marks the screen as shown so a later AnimateOn does nothing until AnimateOff has
            // run.
            m_is_displayed = true;
        }

        IEnumerator on_interact()
        {
			yield return m_car_part_grid_controller.Interact();
        }

        IEnumerator animate_off()
        {
            if( m_is_displayed )
            {
                yield return MachUi.AnimationHelper.MaybePlayAnimation( m_anim_system, m_screen_animator, ANIM_TRANSITION_OFF );

                m_is_displayed = false;
            }
        }

        IEnumerator animate_on()
        {
            if( !m_is_displayed )
            {
                yield return MachUi.AnimationHelper.MaybePlayAnimation( m_anim_system, m_screen_animator, ANIM_TRANSITION_ON );

                m_is_displayed = true;
            }
        }

        private void allow_accept_button( bool allow )
        {
            m_accept_button.SetGrayscale( !allow );
        }

        private void set_accept_text( string text )
        {
            m_accept_button.SetButtonPromptText( text );
        }

        private void show_sell_part_button( bool show )
        {
            m_alt2_button.gameObject.SetActive( show );
        }

        private void set_manager_discount( float discount )
        {
            // The label is hidden when the discount is effectively zero, but its text is written
            // either way.
            m_manager_discount.gameObject.SetActive( !Mathf.Approximately( discount, 0.0f ) );
            m_manager_discount.text = string.Format( "Manager Car Part Discount: {0}", StringUtil.MakePercentageString( discount ) );
        }

        void select_up()
        {
            m_car_part_grid_controller.SelectUp();
        }

        void select_down()
        {
            m_car_part_grid_controller.SelectDown();
        }

        void select_left()
        {
            m_car_part_grid_controller.SelectLeft();
            // Only horizontal moves recompute the grid offset and rank tab; vertical moves leave
            // both as they are.
            update_grid_layout();
        }

        void select_right()
        {
            m_car_part_grid_controller.SelectRight();
            update_grid_layout();
        }

        CarPartCatalogPacket get_selected_payload()
        {
            return m_car_part_grid_controller.GetSelectedPayload<CarPartCatalogPacket>();
        }

        void set_rank_tab()
        {
            // Tab i is highlighted when i + 1 equals the selected part's rank, so a rank-3 part
            // lights tab index 2 and deselects every other tab. Because it reads the grid's
            // selection, the grid must already be initialized.
            int rank = get_selected_payload().carPart.rank;
            for( int i = 0; i < m_tab_menu_data.Count; ++i )
            {
                int tab_number = i + 1;
                if( tab_number == rank )
                {
                    m_tab_menu_visuals[ i ].OnSelected();
                }
                else
                {
                    m_tab_menu_visuals[ i ].OnDeselected();
                }
            }
        }

        private void set_wallet_text( int amount )
        {
            // Stored for the cost check in create_car_catalog_data; elements built before this
            // call keep the result they were built with.
            m_wallet_amount = amount;
            m_wallet_text.text = StringUtil.MakeCashStringWithoutCurrencySymbol( amount );
        }

        private void set_installed_part_display( GameState.CarPartDisplay part )
        {
            m_installed_part = part;
            m_part_icon.sprite = part.icon;
        }

        private void update_comparison_display()
        {
            GameState.CarPartDisplay selected_display = get_selected_payload().carPart;

            // Differences are selected minus installed, so a positive value means the selected
            // part has more; durability 80 against 65 gives 15, shown as "15%" with the up arrow.
            int performance_value_change = selected_display.performanceSkillMax - m_installed_part.performanceSkillMax;
            int durability_value_change = selected_display.durability - m_installed_part.durability;
            int condition_value_change = selected_display.condition - m_installed_part.condition;

            if( selected_display.id != m_installed_part.id ) // Avoid displaying comparison if the parts are the same. No reason to compare to itself
            {
                // Only the magnitude is printed; the sign is shown by which arrow is activated
                // below.
                m_performance_text.text = Mathf.Abs( performance_value_change ).ToString();
                m_durability_text.text = Mathf.Abs( durability_value_change ).ToString() + "<size=50%>%</size>";
                m_condition_text.text = Mathf.Abs( condition_value_change ).ToString() + "<size=50%>%</size>";
            }
            else
            {
                m_performance_text.text = "<alpha=#60>--</color>";
                m_durability_text.text = "<alpha=#60>--</color>";
                m_condition_text.text = "<alpha=#60>--</color>";
                // Zeroing the changes hides both arrows for every stat when the selected part is
                // the installed one.
                performance_value_change = 0;
                durability_value_change = 0;
                condition_value_change = 0;
            }

            m_performance_uparrow.SetActive( performance_value_change > 0 );
            m_durability_uparrow.SetActive( durability_value_change > 0 );
            m_condition_uparrow.SetActive( condition_value_change > 0 );

            m_performance_downarrow.SetActive( performance_value_change < 0 );
            m_durability_downarrow.SetActive( durability_value_change < 0 );
            m_condition_downarrow.SetActive( condition_value_change < 0 );
        }

        private void update_grid( List<MachElements.CarPartCatalogDataElement> car_part_data_packets )
        {
            for( int i = 0; i < car_part_data_packets.Count; ++i )
            {
                // Elements are matched by id, so the ids produced in initialize_catalog have to
                // stay the same between calls.
                m_car_part_grid_controller.UpdateDataElement( car_part_data_packets[ i ].GetId(), car_part_data_packets[ i ] );
            }
        }

        void update_grid_layout()
        {
            // Part ranks start at 1, so the rank is shifted to zero-based before the offset is
            // computed.
            int current_rank = get_selected_payload().carPart.rank - 1;
            int rank_max = Game.TeamDataLibrary.GetPartRankMax( LeagueManager.GetCurrentLeagueId() );
            float offset = m_grid_moving_rect_transform.sizeDelta.x;
            // Slides the grid left by a fraction of its width equal to rank over rank count; with
            // width 1000, rank 3 and 4 ranks, current_rank is 2 and goal_x is -500.
            goal_x = -offset * ( (float)current_rank / (float)rank_max );

            // Compared before current_rank_displayed is updated, so the sound plays once per rank
            // change and not on every move within a rank.
            if( current_rank != current_rank_displayed )
            {
                AudioSystem.DORNEMEXAudio.PlayUISound( AudioSystem.UISound.Present );
            }

            set_rank_tab();

            current_rank_displayed = current_rank;
        }

        /// <summary>
        /// Builds one grid element per packet, in list order, using the list index as the element
        /// id.
        /// </summary>
        private void initialize_catalog( List<CarPartCatalogPacket> car_part_catalog_packets )
        {
            List<MachElements.CarPartCatalogDataElement> data = new List<MachElements.CarPartCatalogDataElement>();

            string initial_id_select = "";



            for( int i = 0; i < car_part_catalog_packets.Count; ++i )
            {
                CarPartCatalogPacket car_part_packet = car_part_catalog_packets[ i ];

                // Packets without a part still get a grid slot so positions line up; the
                // placeholder's part type is the list index cast to TeamDepartmentType.
                if( car_part_packet.carPart != null )
                {
                    MachElements.CarPartCatalogDataElement car_part_data_element = create_car_catalog_data( i, car_part_packet );

                    // Needs SetInstalledPart to have run first; the element matching the installed
                    // part becomes the initial selection.
                    if( car_part_packet.carPart.id == m_installed_part.id )
                    {
                        initial_id_select = car_part_data_element.GetId();
                    }

                    // Attaching the packet as payload is what lets get_selected_payload hand back
                    // the original packet later.
                    car_part_data_element.SetPayload<CarPartCatalogPacket>( car_part_packet );
                    data.Add( car_part_data_element );
                }
                else
                {
                    GameState.CarPartDisplay null_part = new GameState.CarPartDisplay();
                    null_part.partType = (GameState.TeamDepartmentType)i;

                    MachElements.CarPartCatalogDataElement dummy_data = new MachElements.CarPartCatalogDataElement( i, null_part, 0, true, false, 0.0f, 0, false, false, true );
                    // The placeholder keeps the original packet, whose carPart is null, as its
                    // payload.
                    dummy_data.SetPayload<CarPartCatalogPacket>( car_part_packet );
                    data.Add( dummy_data );
                }
            }

            if( m_already_initialized )
            {
                update_grid( data );
            }
            else
            {
                // With no installed match the selection falls back to the first element, so the
                // list is expected to hold at least one packet.
                string initial_grid_select = string.IsNullOrEmpty( initial_id_select ) ? data[ 0 ].GetId() : initial_id_select;
                m_car_part_grid_controller.Initialize( data, initial_grid_select, m_anim_system );

                m_already_initialized = true;
            }
            // Runs on both paths so goal_x and the rank tab follow the selection after every
            // catalog refresh.
            update_grid_layout();
        }

        private MachElements.CarPartCatalogDataElement create_car_catalog_data( int id, CarPartCatalogPacket car_part_packet )
        {
            // The fourth argument is true when cost is at most the wallet amount from the last
            // SetWallet; with 500 in the wallet, a 500 part passes and a 501 part does not.
            return new MachElements.CarPartCatalogDataElement( id, car_part_packet.carPart, car_part_packet.cost, car_part_packet.cost <= m_wallet_amount, car_part_packet.is_installed, car_part_packet.partDiscount, car_part_packet.savingsAmount, true, true, true );
        }

        // Initialize the tabs and instantiate them in a row
        // Take note that the indexes of the tab and the rank they represent have an off by one relation
        private void initialize_tabs( string dept_name )
        {
            // One tab per rank up to the league's maximum; each call appends to both tab lists
            // without clearing them.
            int rank_max = Game.TeamDataLibrary.GetPartRankMax( LeagueManager.GetCurrentLeagueId() );
            for( int i = 0; i < rank_max; ++i )
            {
                // The label uses the 1-based rank, while the tab id and payload use the 0-based
                // index.
                string friendly_name = CareerProgress.GetPartRankFriendlyName( i + 1 );
                m_tab_menu_data.Add( make_tab_data_element( i, i.ToString(), friendly_name ) );
                m_tab_menu_visuals.Add( instantiate_tab() );
                m_tab_menu_visuals[ i ].SetData( m_tab_menu_data[ i ] );
            }

            // Highlights the tab for the current selection, which requires the catalog grid to be
            // built already.
            set_rank_tab();

            m_title.text = string.Format( "{0} Inventory", dept_name );
        }

        MachElements.MachBasicMenuDataElement make_tab_data_element( int button_idx, string id, string label )
        {
            MachElements.MachBasicMenuDataElement tab = new MachElements.MachBasicMenuDataElement( id, label, true, true, true );
            tab.SetPayload<int>( button_idx );
            return tab;
        }

        MachElements.TabButton instantiate_tab()
        {
            // Position and scale are reset after parenting so the tab starts at the attach point
            // at unit scale.
            MachElements.TabButton tab = Instantiate( m_tab_prefab );
            tab.transform.SetParent( m_tab_attach_point );
            tab.transform.localPosition = Vector3.zero;
            tab.transform.localScale = Vector3.one;

            return tab;
        }

        /// <summary>
        /// Moves the grid's x a quarter of the remaining distance each frame and snaps once within
        /// 0.1; going from 0 toward -500, it reaches -125, then -218.75.
        /// </summary>
        void Update()
        {
            Vector2 stab_at_the_pos_rn = m_grid_moving_rect_transform.anchoredPosition;
            if( !Mathf.Approximately( stab_at_the_pos_rn.x, goal_x ) )
            {
                if( Mathf.Abs( stab_at_the_pos_rn.x - goal_x ) < 0.1f )
                    stab_at_the_pos_rn.x = goal_x;
                else
                    stab_at_the_pos_rn.x = Mathf.Lerp( stab_at_the_pos_rn.x, goal_x, 0.25f );

                m_grid_moving_rect_transform.anchoredPosition = stab_at_the_pos_rn;
            }
        }
    }
}
