/*
 * Drives a multiplayer lobby screen. mach_init registers named message handlers, so outside code
 * pushes lobby, event, tournament, setup and button-prompt data into serialized widgets, and it
 * answers requests for the selected track, the selected user and whether the Y prompt is visible.
 * The entry list lives in m_data_list, one row data element per slot, which the vertical menu
 * controller renders through a pool of instantiated row visuals. "SetUsers" builds that list and
 * "UpdateUsers" rewrites it in place; both sort and renumber the rows and pad them up to MAX_USERS
 * with AI personas or empty slots. "ActivateCompetitionDisplay" sets m_is_tournament, which
 * decides whether season points are shown and used for ordering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.GameState;
using DORNEMEX.Utility;
using DORNEMEX.TrackData;

namespace DORNEMEX.UI.Screens.Multiplayer_LobbyViewer
{
    /// <summary>
    /// Screen built on AMachScreen whose content changes arrive through the handlers registered in
    /// mach_init, plus the transition coroutines that defer to the entry list menu.
    /// </summary>
    public class Multiplayer_LobbyViewer : AMachScreen
    {

        // This class handles a basic Float based Data Element
        public class MachBasicFloatElement : AMachListDataElement {

            // Variable to hold our float
            private float m_float;

            // Initialization constructor
            public MachBasicFloatElement(float f)
            {
                // Keeps the single value that GetId and GetFloat both report.
                m_float = f;
            }

            // override the GetId()
            public override string GetId()
            {
                // The id is the float's string form, so two elements wrapping the same value share
                // an id.
                return m_float.ToString();
            }

            /// <summary>
            /// Overrides the base accessor so that a single percentage can be passed to
            /// m_setup_recommended_slider as a list data element.
            /// </summary>
            public override float GetFloat()
            {
                return m_float;
            }

        }

        #region Lobby Data Members

        /// <summary>
        /// Lobby-wide widgets; the icon objects below start hidden in setup_init_state and are then
        /// toggled by their own handlers.
        /// </summary>
        [Header("Lobby Settings")]

        [SerializeField]
        private Image m_league_logo;
        [SerializeField]
        private TextMeshProUGUI m_category_text;
        [SerializeField]
        private TextMeshProUGUI m_host_name;

        //list of icons showing advanced settings active with a disclosure
        [SerializeField]
        private GameObject m_advanced_display;
        [SerializeField]
        private GameObject m_custom_display;
        [SerializeField]
        private GameObject m_ai_display;
        [SerializeField]
        private GameObject m_damage_display;
        /// <summary>
        /// Gets the countdown text as supplied through "SetCountdownDisplay", with no formatting
        /// applied here.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI m_countdown_text;
        [SerializeField]
        private GameObject m_blank_display;

        #endregion

        #region Standard Race Data Members

        /// <summary>
        /// Widgets for non-competition races; m_regular_settings_displays are shown exactly when
        /// activate_competition_display hides the competition displays.
        /// </summary>
        [Header("Regular Race Display")]

        [SerializeField]
        private GameObject[] m_regular_settings_displays;

        [SerializeField]
        private Image[] m_track_logos;
        [SerializeField]
        private TextMeshProUGUI m_daytime_display;
        [SerializeField]
        private TextMeshProUGUI m_lap_display;
        [SerializeField]
        private TextMeshProUGUI m_lap_length_display;
        /// <summary>
        /// Every label in this array receives the same track name in set_event_display.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI[] m_track_text;
        [SerializeField]
        private TextMeshProUGUI m_length_wear_text;
        [SerializeField]
        private TextMeshProUGUI m_banking_text;
        [SerializeField]
        private Image m_banking_icon;
        [SerializeField]
        private Image m_trackmap;
        /// <summary>
        /// set_caution_display toggles this object and m_caution_activate_display together with the
        /// same flag.
        /// </summary>
        [SerializeField]
        private GameObject m_settings_display;
        [SerializeField]
        private GameObject m_caution_activate_display;
        /// <summary>
        /// Shows "joined / MAX_USERS", counting real users only, as written by
        /// set_player_count_display.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI m_player_count_text;

        /// <summary>
        /// Filled by "SetTrackButtons". Each item carries a TrackId payload, and its id is that
        /// TrackId's string form.
        /// </summary>
        [SerializeField]
        private SmallTrackHorizontalListController m_horizontal_track_controller;

        #endregion

        #region Tournament Data Members

        /// <summary>
        /// Tournament widgets, shown while the competition display is active and hidden otherwise.
        /// </summary>
        [Header("Tournament Race Display")]

        [SerializeField]
        private GameObject[] m_competition_displays;
        /// <summary>
        /// m_qualify_rank and m_no_qualify_rank are always set to opposite states by
        /// show_qualify_rank.
        /// </summary>
        [SerializeField]
        private GameObject m_qualify_rank;
        [SerializeField]
        private GameObject m_no_qualify_rank;
        [SerializeField]
        private TextMeshProUGUI m_round_title;
        [SerializeField]
        private TextMeshProUGUI m_competiton_countdown;
        [SerializeField]
        private TextMeshProUGUI m_personal_best_time;
        [SerializeField]
        private Image m_rs_class_image;
        [SerializeField]
        private TextMeshProUGUI m_rank_text;
        [SerializeField]
        private TournamentPositionDisplay m_tournament_position_display;

        #endregion

        #region Entry List Data Members

        [Header("Entry List")]

        [SerializeField]
        private MultiplayerEntryListVerticalMenuController m_vertical_user_menu;
        /// <summary>
        /// Each new row visual from m_entry_list_prefab is parented here by
        /// instantiate_vertical_button.
        /// </summary>
        [SerializeField]
        private Transform m_entry_list_attach_point;
        [SerializeField]
        private MultiplayerEntryListDriverRow m_entry_list_prefab;
        /// <summary>
        /// Left blank in tournament mode and set to "Pts" otherwise, by
        /// activate_competition_display.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI m_pts_header_text;
        [SerializeField]
        private GameObject[] m_race_mode_darkeners;
        [SerializeField]
        private GameObject[] m_entries_mode_darkeners;

        /// <summary>
        /// Starts true, so until "ActivateCompetitionDisplay" passes false every user row gets
        /// season points of -1 and ordering falls through to start positions.
        /// </summary>
        private bool m_is_tournament = true;

        /// <summary>
        /// Pool of row visuals handed to the vertical menu. check_visual_entry_size only adds to
        /// it, up to the smaller of MAX_USERS and MAX_DISPLAY.
        /// </summary>
        private List<MultiplayerEntryListDriverRow> m_entry_list_visual_elements = new List<MultiplayerEntryListDriverRow>();
        /// <summary>
        /// One data element per lobby slot: real users first, then AI personas or empty slots, up
        /// to MAX_USERS.
        /// </summary>
        private List<MultiplayerEntryListDriverRowDataElement> m_data_list = new List<MultiplayerEntryListDriverRowDataElement>();

        #endregion

        #region Button Display Data Members

        /// <summary>
        /// Each prompt is shown or hidden, and retitled, from a ButtonDisplayInfo by the matching
        /// set_*_button method.
        /// </summary>
        [Header("Button Prompts")]

        [SerializeField]
        private ButtonPrompt m_accept_button;
        [SerializeField]
        private ButtonPrompt m_user_accept_button;
        [SerializeField]
        private ButtonPrompt m_cancel_button;
        [SerializeField]
        private ButtonPrompt m_alt_1_button;
        [SerializeField]
        private ButtonPrompt m_alternate_alt_1_button;
        [SerializeField]
        private ButtonPrompt m_alt_2_button;
        [SerializeField]
        private ButtonPrompt m_scroll_up_down_button;

        /// <summary>
        /// These three prompts are toggled through ShowImageAndText rather than by activating their
        /// GameObjects.
        /// </summary>
        [SerializeField]
        private ButtonPrompt m_spectate_command_display;
        [SerializeField]
        private ButtonPrompt m_pause_command_display;
        [SerializeField]
        private ButtonPrompt m_unpause_command_display;

        #endregion

        #region Setup Data Members
        /// <summary>
        /// Three setup panels (recommended, custom race, custom qualify). The select_* methods set
        /// each panel's highlight, canvas alpha and text color.
        /// </summary>
        [Header("Setup Display")]

        [SerializeField]
        private GameObject m_setup_display;

        [SerializeField]
        private GameObject m_setup_display_custom_race;

        [SerializeField]
        private GameObject m_setup_display_custom_qualify;

        [SerializeField]
        private Image m_setup_highlight_recommended;

        [SerializeField]
        private Image m_setup_highlight_custom_race;

        [SerializeField]
        private Image m_setup_highlight_custom_qualify;

        [SerializeField]
        private CanvasGroup m_setup_canvasgroup_recommended;

        [SerializeField]
        private CanvasGroup m_setup_canvasgroup_custom_race;

        [SerializeField]
        private CanvasGroup m_setup_canvasgroup_custom_qualify;

        [SerializeField]
        private TextMeshProUGUI m_setup_display_recommended_text;

        [SerializeField]
        private TextMeshProUGUI m_setup_display_custom_race_text;

        [SerializeField]
        private TextMeshProUGUI m_setup_display_custom_qualify_text;

        /// <summary>
        /// Receives the recommended-setup percentage wrapped in a MachBasicFloatElement.
        /// </summary>
        [SerializeField]
        private MachVerticalList_Slider m_setup_recommended_slider;

        #endregion

        #region Misc. Data Members

        /// <summary>
        /// The affirmation graphic is optional, and every use of it checks for null first.
        /// </summary>
        [Header("Misc")]
        [SerializeField]
        private Graphic m_kiosk_affirm_participation;

        /// <summary>
        /// Shown only when the command line marks this client as a LAN kiosk client; see
        /// setup_kiosk_elements.
        /// </summary>
        [SerializeField]
        private Graphic m_kiosk_background;

        // Stores how many users the lobby holds
        private int MAX_USERS = 0;
        /// <summary>
        /// Caps how many row visuals are created. With MAX_USERS 16 the pool grows to 10 rows; with
        /// MAX_USERS 6 it grows to 6.
        /// </summary>
        private const int MAX_DISPLAY = 10;

        /// <summary>
        /// When true, slots beyond the real users are filled with AI personas instead of empty
        /// rows.
        /// </summary>
        private bool m_uses_ai = false;

        /// <summary>
        /// Latches to true once either set_uses_ai or set_advanced_display receives true; no shown
        /// code sets it back to false.
        /// </summary>
        private bool m_has_special_settings = false;

        #endregion

        #region Message Handler Methods

        #region Lobby Message Handler Methods
        /// <summary>
        /// Storing the count right away grows the row-visual pool. m_data_list is only padded to
        /// the new count the next time users are initialized or updated.
        /// </summary>
        private void set_max_users(int value)
        {
            MAX_USERS = value;
            check_visual_entry_size();
        }
    
        /// <summary>
        /// The flag is OR-ed into m_has_special_settings before the AI icon and m_uses_ai follow
        /// the new value.
        /// </summary>
        private void set_uses_ai( bool uses )
        {
            m_has_special_settings = m_has_special_settings || uses;
            m_ai_display.SetActive( uses );
            m_uses_ai = uses;
        }

        private void set_has_damage( bool has_damage )
        {
            m_damage_display.SetActive( has_damage );
        }

        #endregion

        #region Entry List Message Handlers
        /// <summary>
        /// Moves the entry-list selection by one row; the menu controller decides which rows it can
        /// land on.
        /// </summary>
        private void select_up()
        {
            m_vertical_user_menu.SelectUp();
        }

        private void select_down()
        {
            m_vertical_user_menu.SelectDown();
        }

        /// <summary>
        /// Jumps the selection up by the visible row count minus one. With 8 visible rows and the
        /// selection at index 10, the target is 10 - 7 = 3; from index 2 it would be -5, which is
        /// clamped to 0.
        /// </summary>
        private void page_up()
        {
            string selected_user = m_vertical_user_menu.GetCurrentSelectedID(); 

            int idx = m_data_list.FindIndex( (MultiplayerEntryListDriverRowDataElement x) => {
                    return x.GetId() == selected_user;
                });
            int new_idx = idx - (m_vertical_user_menu.GetVisibleListSize() - 1);

            if( new_idx < 0 )
            {
                new_idx = 0;
            }

            // Steps forward past rows that can't be selected, so the target becomes the first
            // selectable row at or after the jump point.
            while( !m_data_list[new_idx].IsSelectable() && new_idx < m_data_list.Count)
            {
                ++new_idx;
            }

            // The selection moves only if the target ended up strictly above the current row. If
            // skipping unselectable rows carried it back down, the selection stays put.
            if( new_idx < idx )
            {
                m_vertical_user_menu.SetSelectedById( m_data_list[new_idx].GetId() );
            }
        }

        /// <summary>
        /// Mirrors page_up. With 8 visible rows, the selection at 3 and 12 rows in total, the
        /// target is 3 + 7 = 10; from index 6 it would be 13, which is clamped to Count - 1 = 11.
        /// </summary>
        private void page_down()
        {
            string selected_user = m_vertical_user_menu.GetCurrentSelectedID(); 

            int idx = m_data_list.FindIndex( (MultiplayerEntryListDriverRowDataElement x) => {
                    return x.GetId() == selected_user;
                });
            int new_idx = idx + (m_vertical_user_menu.GetVisibleListSize() - 1);

            if( new_idx >= m_data_list.Count )
            {
                new_idx = m_data_list.Count-1;
            }

            // Steps back toward the top past unselectable rows. The selection changes only if the
            // result is still below the current row.
            while( !m_data_list[new_idx].IsSelectable() && new_idx > 0)
            {
                --new_idx;
            }

            if( new_idx > idx )
            {
                m_vertical_user_menu.SetSelectedById( m_data_list[new_idx].GetId() );
            }
        }
        #endregion

        #region Track Message Handler Methods

        /// <summary>
        /// Moves the track list selection; wrapping and limits are left to the horizontal
        /// controller.
        /// </summary>
        private void select_left()
        {
            m_horizontal_track_controller.SelectLeft();
        }

        private void select_right()
        {
            m_horizontal_track_controller.SelectRight();
        }

        private void show_qualify_rank( bool show )
        {
            m_qualify_rank.SetActive( show );
            m_no_qualify_rank.SetActive( !show );
        }

        /// <summary>
        /// Reads the TrackId payload that make_data_element attached to each track item.
        /// </summary>
        private TrackId get_selected_track()
        {
            return m_horizontal_track_controller.GetSelectedPayload<TrackId>();
        }

        private MachBasicImageListDataElement make_data_element( TrackButtonInfo track_button_info )
        {
            // The item id is TrackId.ToString(), which is the same string select_track later uses
            // to pick a track by id.
            MachBasicImageListDataElement item = new MachBasicImageListDataElement( track_button_info.trackLogo, track_button_info.trackId.ToString() );
            item.SetPayload<TrackId>( track_button_info.trackId );
            return item;
        }

        /// <summary>
        /// Builds one image item per track. When several entries are flagged isSelected the last
        /// one wins, and when none is flagged index 0 is used. The list must hold at least one
        /// entry, since items[selected] is read.
        /// </summary>
        private void initialize_track_buttons( List<TrackButtonInfo> list_of_track_infos )
        {
            List<MachBasicImageListDataElement> items = new List<MachBasicImageListDataElement>();
            int selected = 0;
            for( int i=0; i<list_of_track_infos.Count; ++i)
            {
                items.Add( make_data_element( list_of_track_infos[i] ) );
                if( list_of_track_infos[i].isSelected )
                {
                    selected = i;
                }
            }

            m_horizontal_track_controller.Initialize( items, items[selected].GetId(), m_anim_system );
        }

        #endregion

        #region Entry List Message Handler Methods
        private INetUser get_selected_payload()
        {
            return m_vertical_user_menu.GetSelectedPayload<INetUser>();
        }

        /// <summary>
        /// Matches the track by its string id, the same form given to each item in
        /// make_data_element.
        /// </summary>
        private void select_track( TrackId selected_track )
        {
            m_horizontal_track_controller.SetSelectedById( selected_track.ToString() );
        }

        /// <summary>
        /// A null or invalid persona id gives a null sprite; any other id is looked up in
        /// PersonaAssetWarehouse.
        /// </summary>
        private Sprite get_car_num_image(PersonaId p_id)
        {
            if(p_id == null || p_id == PersonaId.INVALID_PERSONA_ID )
            {
                return null;
            }
            else
            {
                return PersonaAssetWarehouse.GetCarNumberImageByPersonaId(p_id);
            }
        }

        /// <summary>
        /// Builds a row for a real user and attaches the INetUser as payload, so "GetSelectedUser"
        /// can return it. start_pos goes into the constructor twice and also forms the row id:
        /// start_pos 3 gives "03".
        /// </summary>
        private MultiplayerEntryListDriverRowDataElement make_data_element(INetUser user_info, int start_pos, int season_pts)
        {
            MultiplayerEntryListDriverRowDataElement item = new MultiplayerEntryListDriverRowDataElement
                                                         ( start_pos,
                                                           season_pts,
                                                           get_car_num_image(user_info.basePersonaId),
                                                           user_info.name,
                                                           user_info.isVerifiedUser,
                                                           user_info.bestLapTimeString, 
                                                           start_pos,
                                                           user_info.mpIdx,
                                                           convert_int_to_data_id(start_pos)
                                                         );
            item.SetPayload( user_info );

            return item;
        }
        /// <summary>
        /// Builds a row for an AI persona at the given slot. Without a live game connection it
        /// falls back to an empty-slot row that keeps the same formatted id.
        /// </summary>
        private MultiplayerEntryListDriverRowDataElement make_data_element(int persona_idx, int position)
        {
            INetGameConnection connection = get_connection();
            if( connection == null )
            {
                return make_data_element(convert_int_to_data_id( position ));
            }
            IPersona persona = connection.GetAIPersona( persona_idx );
            return new MultiplayerEntryListDriverRowDataElement
                                                         ( position,
                                                           get_car_num_image(persona.id),
                                                           persona.driverName,
                                                           convert_int_to_data_id( position )
                                                         );
        }

        /// <summary>
        /// Empty-slot row that carries only an id; the constant flags are passed to the constructor
        /// as they are.
        /// </summary>
        private MultiplayerEntryListDriverRowDataElement make_data_element( string id )
        {
            return new MultiplayerEntryListDriverRowDataElement( id, false, false, true );
        }

        /// <summary>
        /// Builds m_data_list from scratch. It adds real users up to MAX_USERS, sorts them,
        /// renumbers them, picks the local user as the selection, pads the list with AI or empty
        /// rows, and then hands everything to the menu controller.
        /// </summary>
        private void initialize_users( IList<INetUser> list_of_users )
        {
            // If "SetMaxUsersCount" has not supplied a positive capacity, the lobby size becomes
            // the number of users received.
            if( MAX_USERS <= 0 )
            {
                MAX_USERS = list_of_users.Count;
            }

            int user_position = 0;
            int selected_user_idx = -1;
            while( list_of_users != null && user_position < MAX_USERS && user_position < list_of_users.Count )
            {
                // In tournament mode every user gets -1 points, so sort_entry_list sees equal
                // points and orders rows by start position instead.
                int season_pts = m_is_tournament ? -1 : list_of_users[user_position].rollingPoints;
                m_data_list.Add( make_data_element( list_of_users[user_position], user_position, season_pts ) );

                // Remembers the local user's multiplayer index, not a list index, because the list
                // is sorted below.
                if( list_of_users[user_position].isLocalUser )
                {
                    selected_user_idx = list_of_users[user_position].mpIdx;
                }
                ++user_position;
            }

            // Counts real users only. With 5 joined and MAX_USERS 8 the text reads "5 / 8".
            set_player_count_display( user_position );

            // Sorting happens before padding, so only real users are reordered here.
            m_data_list.Sort( sort_entry_list );
            
            for( int i=0; i<m_data_list.Count; ++i )
            {
                // Renumbers each row's position and id to match its sorted place, giving ids "00",
                // "01", … in display order.
                m_data_list[i].SetPosition(i, convert_int_to_data_id( i ));
            }

            string user_id_selected = null;
            // Finds the local user's id again after the sort has moved rows.
            for( int i=0; i<m_data_list.Count; ++i )
            {
                if( selected_user_idx > -1 && m_data_list[i].GetMultiplayerIndex() == selected_user_idx )
                {
                    user_id_selected = m_data_list[i].GetId();
                }
            }
            
            // AI persona indices start at 0 for the first free slot. With 5 users and MAX_USERS 8,
            // personas 0, 1 and 2 fill slots 5, 6 and 7.
            int ai_persona_idx = 0;
            for( ; user_position < MAX_USERS; ++user_position )
            {
                if (m_uses_ai)
                {
                    m_data_list.Add(make_data_element(ai_persona_idx, user_position));
                    ++ai_persona_idx;
                }
                else
                {
                    m_data_list.Add( make_data_element( convert_int_to_data_id( user_position ) ) );
                }
            }

            // The visual pool must cover the rows before the menu is initialized with it.
            check_visual_entry_size();

            // If no local user was found, the first row is selected and made selectable so that
            // the menu starts with a valid selection.
            if( string.IsNullOrEmpty(user_id_selected) )
            {
                user_id_selected = m_data_list[0].GetId();
                m_data_list[0].SetIsSelectable(true);
            }

			m_vertical_user_menu.Initialize(m_data_list, m_entry_list_visual_elements, user_id_selected, m_anim_system);
        }

        /// <summary>
        /// Coroutine registered for "UpdateUsers". The first call builds the list through
        /// initialize_users; later calls overwrite existing rows in place by slot index, then
        /// re-sort and re-push every row to the menu.
        /// </summary>
        private IEnumerator update_users( UserUpdateData uud )
        {
            if( m_data_list.Count < 1 )
            {
                initialize_users( uud.userList );
                yield break;
            }

            // GetSelectedDataInt4 is treated as the selected row's multiplayer index. A negative
            // value is replaced by -99, so it only matches a row whose index is exactly -99.
            int selected_mp_idx = m_vertical_user_menu.GetSelectedDataInt4();
            if( selected_mp_idx < 0 )
            {
                selected_mp_idx = -99;
            }

            // If the selected user is not found anywhere, the selection defaults to row 0.
            int selected_idx = 0;

            int list_idx = 0;
            // Rows are rewritten in their current order. The selection match is checked before
            // each overwrite, so selected_idx first records where the selected user sat before
            // this update.
            while( uud.userList != null && list_idx < MAX_USERS && list_idx < uud.userList.Count )
            {
                if( m_data_list[list_idx].GetMultiplayerIndex() == selected_mp_idx )
                {
                    selected_idx = list_idx;
                }

                int season_pts = m_is_tournament ? -1 : uud.userList[list_idx].rollingPoints;
                
                m_data_list[list_idx].UpdateData( list_idx,
                                                  season_pts,
                                                  get_car_num_image(uud.userList[list_idx].basePersonaId),
                                                  uud.userList[list_idx].name,
                                                  uud.userList[list_idx].isVerifiedUser,
                                                  uud.userList[list_idx].bestLapTimeString,
                                                  list_idx,
                                                  uud.userList[list_idx].mpIdx );
                m_data_list[list_idx].SetPayload( uud.userList[list_idx] );
                // Chat state is updated only when activity data is present and
                // CryptoDLL.GetChatActivity returns true. The activity array is indexed by the
                // user's multiplayer index, not by the row.
                if( uud.chatActivity != null && CryptoDLL.GetChatActivity( uud.chatActivity ) )
                {
                    m_data_list[list_idx].SetChat( uud.chatActivity.activity[ uud.userList[list_idx].mpIdx ] != 0 );
                }

                ++list_idx;
            }
            set_player_count_display( list_idx );

            // Slots after the real users are refilled with AI personas from index 0, or emptied
            // when AI is off or there is no connection.
            int ai_persona_idx = 0;
            INetGameConnection connection = get_connection();
            for( ; list_idx < MAX_USERS; ++list_idx )
            {
                if( m_data_list[list_idx].GetMultiplayerIndex() == selected_mp_idx )
                {
                    selected_idx = list_idx;
                }

                if( m_uses_ai && connection != null )
                {
                    IPersona persona = connection.GetAIPersona( ai_persona_idx );
                    m_data_list[list_idx].UpdateData( list_idx,
                                                      get_car_num_image( persona.id ),
                                                      persona.driverName );
                    ++ai_persona_idx;
                }
                else
                {
                    m_data_list[list_idx].UpdateData( convert_int_to_data_id( list_idx ) );
                }
            }

            // Unlike initialize_users, this sort covers every row, padding included.
            m_data_list.Sort( sort_entry_list );

            for( int i=0; i<m_data_list.Count; ++i )
            {
                // Only rows with a non-null title are renumbered and can become the selection.
                // Other rows keep their position and id.
                if(m_data_list[i].GetTitle() != null)
                {
                    if( m_data_list[i].GetMultiplayerIndex() == selected_mp_idx )
                    {
                        selected_idx = i;
                    }
                    m_data_list[i].SetPosition(i, convert_int_to_data_id( i ));
                }
                // Forces the chosen row to be selectable so that the selection can land on it.
                if( selected_idx == i && !m_data_list[i].IsSelectable() )
                {
                    m_data_list[i].SetIsSelectable(true);
                }

                // Each row is pushed to the menu under the id of its sorted slot. Slot 4 updates
                // the element "04".
                m_vertical_user_menu.UpdateDataElement( convert_int_to_data_id(i), m_data_list[i]);
            }

            m_vertical_user_menu.UpdateControllerSelectableEdges();

            // Walks upward to the nearest selectable row before applying the selection.
            while( !m_data_list[selected_idx].IsSelectable() )
            {
                --selected_idx;
            }

            m_vertical_user_menu.SetSelectedById( m_data_list[selected_idx].GetId() );

            yield break;
        }
        #endregion

        #region Shared Message Handler Methods

        private void set_countdown_display( CountdownDisplayInfo display_info )
        {
            m_countdown_text.text = display_info.countdownText;
        }

        private void set_player_count_display( int current_total )
        {
            // String.Format produces "current / max", for example "5 / 8".
            m_player_count_text.text = String.Format("{0} / {1}", current_total, MAX_USERS);
        }

        private void set_league_logo( Sprite logo )
        {
            m_league_logo.sprite = logo;
        }

        private void set_track_category_display( string category_display_name )
        {
            m_category_text.text = category_display_name;
        }

        /// <summary>
        /// Unlike setup_kiosk_elements, this toggles only the affirmation graphic, and does nothing
        /// when it isn't assigned.
        /// </summary>
        private void activate_kiosk_affirmation_request( bool b )
        {
            if( m_kiosk_affirm_participation != null )
            {
                m_kiosk_affirm_participation.gameObject.SetActive( b );
            }
        }

        private void set_host_name( VerifiedNameInfo host_name )
        {
            m_host_name.text = host_name.name;
        }

        /// <summary>
        /// The flag is OR-ed into m_has_special_settings while the advanced icon follows the new
        /// value.
        /// </summary>
        private void set_advanced_display( bool is_advanced )
        {
            m_has_special_settings = m_has_special_settings || is_advanced;
            m_advanced_display.SetActive( is_advanced );
        }

        private void set_allows_custom_display(bool allow_custom)
        {
            m_custom_display.SetActive(allow_custom);
        }

        private void set_event_display( EventSettingsDisplayInfo event_display )
        {
            // We need to immediately resolve info off of the info specified by the settings--in case the user later clicks a track
            //  button, or chooses different settings; the event info should always reflect this.
            IEventInfo info = EventListUtil.GetEventInfo( event_display.eventId );

            // Only EventData.TimeOfDay.DAY shows "Day"; every other value shows "Night".
            m_daytime_display.text = info.timeOfDay == EventData.TimeOfDay.DAY ? "Day" : "Night";
            
            var length_info = TrackSettingsConfig.GetRaceLengthInfo( event_display.raceLength );
            // The lap count comes from the race length setting applied to this event, for example
            // "20 Laps".
            m_lap_display.text = string.Format("{0} Laps", length_info.GetLapCountForEvent( info ).GetMainEventLaps() );
            // The track length is shown as MakeFraction's text followed by " mile".
            m_lap_length_display.text = info.track.trackLength.MakeFraction() + " mile";

            foreach( TextMeshProUGUI tmp in m_track_text ) 
            {
                tmp.text = info.track.trackName;
            }
            
            // Looks up the same race length info again to show its displayText.
            var length_and_wear_info = TrackSettingsConfig.GetRaceLengthInfo( event_display.raceLength );
            m_length_wear_text.text = string.Format("{0}", length_and_wear_info.displayText);
            foreach( Image image in m_track_logos )
            {
                image.sprite = info.track.logoTexture;
            }

            var banking = info.track.trackBankingType;
            m_banking_text.text = string.Format("{0}", TrackDataUtil.GetTrackBankingTypeName( banking ));
            m_banking_icon.sprite = MachStyleSupplier.GetBankingSprite( banking );
            m_trackmap.sprite = info.track.trackMapData.GetSprite();
            // The damage icon follows the event settings, so it changes whenever a new event
            // display arrives.
            set_has_damage( event_display.hasDamage );
        }

        /// <summary>
        /// One flag drives both the caution indicator and the settings panel.
        /// </summary>
        private void set_caution_display( bool is_active )
        {
            m_caution_activate_display.SetActive( is_active );
            m_settings_display.SetActive( is_active );
        }

        #region Set Setup Message Handler Methods

        private void set_recommended_setups_name( string name )
        {
            m_setup_display_recommended_text.text = name;
        }

        private void set_custom_race_setup_name( string name)
        {
            m_setup_display_custom_race_text.text = name;
        }

        private void set_custom_qualify_setup_name( string name)
        {
            m_setup_display_custom_qualify_text.text = name;
        }

        /// <summary>
        /// Wraps the percentage so the slider can take it through its list data element interface.
        /// </summary>
        private void set_recommended_setup( float percentage )
        {
            m_setup_recommended_slider.SetData( new MachBasicFloatElement(percentage) );
        }

        /// <summary>
        /// Shows or hides the whole setup block, the same object that set_setup_enabled toggles.
        /// </summary>
        private void set_setup_active( bool is_active )
        {
            m_setup_display.SetActive( is_active );
        }

        private void set_setup_enabled( bool is_active )
        {
            m_setup_display.SetActive( is_active );
        }

        /// <summary>
        /// Both custom panels share one flag, so they are always shown or hidden together.
        /// </summary>
        private void set_custom_setup_enabled( bool is_active )
        {
            m_setup_display_custom_race.SetActive( is_active );
            m_setup_display_custom_qualify.SetActive( is_active );
        }

        #endregion

        #region Show Setup Message Handler Methods

        /// <summary>
        /// Selected means highlight shown, full canvas alpha and the selected text color.
        /// Unselected means highlight hidden, alpha 0.3 and the normal list text color.
        /// </summary>
        private void select_recommended_setups( bool selected )
        {
            m_setup_highlight_recommended.gameObject.SetActive( selected );

            m_setup_canvasgroup_recommended.alpha = selected ? 1.0f : 0.3f;

            m_setup_display_recommended_text.color = selected ? MachStyleSupplier.verticalListSelectedTextColor : MachStyleSupplier.verticalListTextColor;
        }

        /// <summary>
        /// Same treatment as select_recommended_setups, applied to the custom race panel.
        /// </summary>
        private void select_custom_race_setup( bool selected )
        {
            m_setup_highlight_custom_race.gameObject.SetActive( selected );

            m_setup_canvasgroup_custom_race.alpha = selected ? 1.0f : 0.3f;

            m_setup_display_custom_race_text.color = selected ? MachStyleSupplier.verticalListSelectedTextColor : MachStyleSupplier.verticalListTextColor;
        }

        /// <summary>
        /// Same treatment as select_recommended_setups, applied to the custom qualify panel.
        /// </summary>
        private void select_custom_qualify_setup( bool selected )
        {
            m_setup_highlight_custom_qualify.gameObject.SetActive( selected );

            m_setup_canvasgroup_custom_qualify.alpha = selected ? 1.0f : 0.3f;

            m_setup_display_custom_qualify_text.color = selected ? MachStyleSupplier.verticalListSelectedTextColor : MachStyleSupplier.verticalListTextColor;
        }
        #endregion

        #endregion

        #region Tournament Message Handler Methods

        private void set_round_title( string title )
        {
            m_round_title.text = title;
        }

        private void set_competition_countdown_text( string text )
        {
            m_competiton_countdown.text = text;
        }

        /// <summary>
        /// The time value is formatted by VSUtil.FormatRaceTime before it is shown.
        /// </summary>
        private void set_competition_best_time( double time )
        {
            m_personal_best_time.text = VSUtil.FormatRaceTime( time );
        }

        private void set_rs_class_image( TournamentClass t_class )
        {
            m_rs_class_image.sprite = MultiplayerUtil.RetrieveMultiplayerCompetitionClassLogo(t_class);
        }

        /// <summary>
        /// Expects at least two entries: a zero-based rank and a total. [2, 40] shows the ordinal
        /// of 3 followed by "/ 40", with the "/ 40" in 75% size, partly transparent rich text.
        /// </summary>
        private void set_competition_rank( List<int> rank_info )
        {
            m_rank_text.text = StringUtil.MakeOrdinalString(rank_info[0]+1) + "<size=75%><alpha=#aa> / "+rank_info[1]+"</size>";
        }

        /// <summary>
        /// The position panel is shown only when playerRank is at least 0 and bracketSize is
        /// positive, and it is filled only under that same condition.
        /// </summary>
        private void set_competiton_position_display( CompetitionPositionDisplayInfo display_info )
        {
            m_tournament_position_display.gameObject.SetActive( display_info.playerRank >= 0 && display_info.bracketSize > 0 );
            if( display_info.playerRank >= 0 && display_info.bracketSize > 0 )
            {
                Sprite class_img = MultiplayerUtil.RetrieveMultiplayerCompetitionClassLogo(display_info.rsClass);
                m_tournament_position_display.SetDisplay( class_img, display_info.leaderRaceTime, display_info.lastRaceTime, display_info.playerRank, display_info.bracketSize );
            }
        }

        #endregion

        #region Get Button Display Methods

        /// <summary>
        /// Every button prompt setter follows this pattern: the show flag activates the prompt and
        /// the title becomes its text.
        /// </summary>
        private void set_accept_button( ButtonDisplayInfo display_info )
        {
            m_accept_button.gameObject.SetActive( display_info.show );
            m_accept_button.SetButtonPromptText( display_info.title );
        }

        private void set_user_accept_button( ButtonDisplayInfo display_info )
        {
            m_user_accept_button.gameObject.SetActive( display_info.show );
            m_user_accept_button.SetButtonPromptText( display_info.title );
        }

        private void set_cancel_button( ButtonDisplayInfo display_info )
        {
            m_cancel_button.gameObject.SetActive( display_info.show );
            m_cancel_button.SetButtonPromptText( display_info.title );
        }

        private void set_alt_1_button( ButtonDisplayInfo display_info )
        {
            m_alt_1_button.gameObject.SetActive( display_info.show );
            m_alt_1_button.SetButtonPromptText( display_info.title );
        }

        private void set_alternate_alt_1_button( ButtonDisplayInfo display_info )
        {
            m_alternate_alt_1_button.gameObject.SetActive( display_info.show );
            m_alternate_alt_1_button.SetButtonPromptText( display_info.title );
        }

        private void set_alt_2_button( ButtonDisplayInfo display_info )
        {
            m_alt_2_button.gameObject.SetActive( display_info.show );
            m_alt_2_button.SetButtonPromptText( display_info.title );
        }

        private void set_up_down_button( ButtonDisplayInfo display_info )
        {
            m_scroll_up_down_button.gameObject.SetActive( display_info.show );
            m_scroll_up_down_button.SetButtonPromptText( display_info.title );
        }
        #endregion

        #region Activate Panel Message Handler Methods

        /// <summary>
        /// Answers the "IsYButtonVisible" request from the prompt's own active flag, ignoring
        /// whether its parents are active.
        /// </summary>
        private bool is_alt_2_visible()
        {
            return m_alt_2_button.gameObject.activeSelf;
        }

        /// <summary>
        /// Enables or disables input on the entry list menu controller.
        /// </summary>
        private void activate_entry_list( bool activate )
        {
            m_vertical_user_menu.SetEnabled( activate );
        }

        private void activate_track_controller( bool activate )
        {
            m_horizontal_track_controller.SetEnabled( activate );
        }

        private void activate_spectate_display( bool activate )
        {
            m_spectate_command_display.ShowImageAndText(activate);
        }

        private void activate_pause_display( bool activate )
        {
            m_pause_command_display.ShowImageAndText(activate);
        }

        private void activate_unpause_display( bool activate )
        {
            m_unpause_command_display.ShowImageAndText(activate);
        }

        private void activate_blank_display( bool activate )
        {
            m_blank_display.SetActive( activate );
        }

        private void activate_race_mode_display( bool activate )
        {
            foreach( GameObject gobj in m_race_mode_darkeners )
            {
                gobj.SetActive( activate );
            }
        }

        private void activate_entry_list_mode_display( bool activate )
        {
            foreach( GameObject gobj in m_entries_mode_darkeners )
            {
                gobj.SetActive( activate );
            }
        }

        /// <summary>
        /// Switches between tournament and regular layouts. m_is_tournament also changes how points
        /// are filled in the next user initialize or update.
        /// </summary>
        private void activate_competition_display( bool activate )
        {
            m_is_tournament = activate;

            // Tournament rows carry no season points, so the points column header is cleared.
            m_pts_header_text.text = activate ? "" : "Pts";

            foreach( GameObject gobj in m_competition_displays )
            {
                gobj.SetActive( activate );
            }
            foreach( GameObject gobj in m_regular_settings_displays )
            {
                gobj.SetActive( !activate );
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// The screen's transitions only animate the entry list menu and wait for it to finish.
        /// </summary>
        protected override IEnumerator mach_transition_on()
        {
            yield return m_vertical_user_menu.TransitionOn();
        }

        protected override IEnumerator mach_transition_off()
        {
            yield return m_vertical_user_menu.TransitionOff();
        }

        /// <summary>
        /// Shows the kiosk background, and the affirmation graphic if it exists, only on a LAN
        /// kiosk client, then resets five of the button prompts from a default ButtonDisplayInfo.
        /// </summary>
        private void setup_kiosk_elements()
        {
            bool b = PlatformProxy.platformFeatures.GetCommandLineParams().IsLANKioskClient();
            m_kiosk_background.gameObject.SetActive( b );

            if( m_kiosk_affirm_participation != null )
            {
                m_kiosk_affirm_participation.gameObject.SetActive( b );
            }

            // as a fallback, disable all the buttons
            ButtonDisplayInfo bdi = new ButtonDisplayInfo();
            set_accept_button( bdi ); 
            set_user_accept_button( bdi );
            set_cancel_button( bdi );
            set_alt_1_button( bdi );
            set_alt_2_button( bdi );
        }

        #region Initialization Methods
        /// <summary>
        /// Registers every message and request name this screen answers, applies the kiosk and
        /// initial visual state, and then wires the entry list menu to the animation system.
        /// </summary>
        protected override void mach_init()
        {
            #region Register Message Handlers

            // Register Button Got Methods
            m_msg_handler_registry.RegisterImmediateAction<ButtonDisplayInfo>( "SetAcceptButton", set_accept_button );
            // "SetBackButton", "SetXButton" and "SetYButton" map to the cancel, alt 1 and alt 2
            // prompts.
            m_msg_handler_registry.RegisterImmediateAction<ButtonDisplayInfo>( "SetUserAcceptButton", set_user_accept_button );
            m_msg_handler_registry.RegisterImmediateAction<ButtonDisplayInfo>( "SetBackButton", set_cancel_button );
            m_msg_handler_registry.RegisterImmediateAction<ButtonDisplayInfo>( "SetXButton", set_alt_1_button );
            m_msg_handler_registry.RegisterImmediateAction<ButtonDisplayInfo>( "SetAlternateXButton", set_alternate_alt_1_button );
            m_msg_handler_registry.RegisterImmediateAction<ButtonDisplayInfo>( "SetYButton", set_alt_2_button );
            m_msg_handler_registry.RegisterImmediateAction<ButtonDisplayInfo>( "SetUpDownButton", set_up_down_button );

            // Register Activate Message Handlers
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ActivateKioskAffirmationRequest", activate_kiosk_affirmation_request );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ActivateSpectateCommandDisplay", activate_spectate_display );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ActivatePauseTimerDisplay", activate_pause_display );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ActivateUnpauseTimerDisplay", activate_unpause_display );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ActivateBlankDisplay", activate_blank_display );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ActivateRaceModeDisplay", activate_race_mode_display );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ActivateEntryModeDisplay", activate_entry_list_mode_display );
            m_msg_handler_registry.RegisterImmediateAction<bool>("ActivateCompetitionDisplay", activate_competition_display);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ActivateUserList", activate_entry_list );
            m_msg_handler_registry.RegisterImmediateAction<bool>("ActivateTrackList", activate_track_controller );

            // Register Set Message Handlers for common UI elements
            m_msg_handler_registry.RegisterImmediateAction<CountdownDisplayInfo>( "SetCountdownDisplay", set_countdown_display );
            m_msg_handler_registry.RegisterImmediateAction<Sprite>("SetLeagueLogo", set_league_logo);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetCategoryDisplay", set_track_category_display);
            
            // Register Set Message Handlers for Lobby UI elements
            m_msg_handler_registry.RegisterImmediateAction<VerifiedNameInfo>( "SetHostName", set_host_name );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "SetAdvancedDisplay", set_advanced_display );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "SetCustomDisplay", set_allows_custom_display );
            // "SetUsesAI" should arrive before "SetUsers" or "UpdateUsers" for the empty slots to
            // be filled with AI personas.
            m_msg_handler_registry.RegisterImmediateAction<bool>( "SetUsesAI", set_uses_ai );

            // Track List Message Handlers
            m_msg_handler_registry.RegisterImmediateAction<List<TrackButtonInfo>>( "SetTrackButtons", initialize_track_buttons );
            m_msg_handler_registry.RegisterImmediateAction<TrackId>( "SetSelectedTrack", select_track );

            // User Entry List Message Handlers
            m_msg_handler_registry.RegisterImmediateAction<int>("SetMaxUsersCount", set_max_users);
            m_msg_handler_registry.RegisterImmediateAction<IList<INetUser>>("SetUsers", initialize_users);
            // Registered with RegisterAction rather than RegisterImmediateAction, because
            // update_users is a coroutine.
            m_msg_handler_registry.RegisterAction<UserUpdateData>("UpdateUsers", update_users);

            // Event List Message Handlers
            m_msg_handler_registry.RegisterImmediateAction<EventSettingsDisplayInfo>("SetEventDisplay", set_event_display );
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetCautionDisplay", set_caution_display );

            // Tournament Message Handlers
            m_msg_handler_registry.RegisterImmediateAction<string>("SetModeTitle", set_round_title);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetCompetitionCountdown", set_competition_countdown_text);
            m_msg_handler_registry.RegisterImmediateAction<double>("SetPersonalBest", set_competition_best_time);
            m_msg_handler_registry.RegisterImmediateAction<TournamentClass>("SetRSClass", set_rs_class_image);
            m_msg_handler_registry.RegisterImmediateAction<List<int>>("SetCompetitionRank", set_competition_rank);
            m_msg_handler_registry.RegisterImmediateAction<CompetitionPositionDisplayInfo>("SetCompetitonPositionDisplay", set_competiton_position_display );

            // Setup Message Handlers
            m_msg_handler_registry.RegisterImmediateAction<float>( "SetRecommendedSetup", set_recommended_setup );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ShowRecommendedSetups", select_recommended_setups );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ShowCustomRaceSetup", select_custom_race_setup );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ShowCustomQualifySetup", select_custom_qualify_setup );
            m_msg_handler_registry.RegisterImmediateAction<string>("SetRecommendedSetupsName", set_recommended_setups_name);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetCustomRaceSetupName", set_custom_race_setup_name);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetCustomQualifySetupName", set_custom_qualify_setup_name);
            m_msg_handler_registry.RegisterImmediateAction<bool>( "SetSetupActive", set_setup_active );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "SetSetupEnabled", set_setup_enabled );
            m_msg_handler_registry.RegisterImmediateAction<bool>( "SetCustomSetupEnabled", set_custom_setup_enabled );

            // Entry List Scroll Methods
            m_msg_handler_registry.RegisterImmediateAction( "SelectDown", select_down );
            m_msg_handler_registry.RegisterImmediateAction( "SelectUp", select_up );
            m_msg_handler_registry.RegisterImmediateAction( "PageDown", page_down );
            m_msg_handler_registry.RegisterImmediateAction( "PageUp", page_up );

            // Track List Scroll Methods
            m_msg_handler_registry.RegisterImmediateAction( "SelectLeft", select_left );
            m_msg_handler_registry.RegisterImmediateAction( "SelectRight", select_right );

            // Qualifying rank message handler methods
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowQualifyRank", show_qualify_rank );

            // Request Methods
            m_msg_handler_registry.RegisterRequest<TrackId>( "GetSelectedTrack", get_selected_track );
            m_msg_handler_registry.RegisterRequest<INetUser>( "GetSelectedUser", get_selected_payload );
            m_msg_handler_registry.RegisterRequest<bool>( "IsYButtonVisible", is_alt_2_visible );
            // Kiosk elements are set up before the initial state, and only after every handler has
            // been registered.
            setup_kiosk_elements();
            setup_init_state();

            // register ENTRY LIST Controllers with the AnimationSystem
            m_vertical_user_menu.InitializeAnimator( m_anim_system );
            #endregion
        }

        /// <summary>
        /// Clears the competition countdown, hides the spectate and pause prompts, and hides the
        /// four lobby setting icons.
        /// </summary>
        private void setup_init_state()
        {
            set_competition_countdown_text("");
            
            activate_spectate_display( false );
            activate_pause_display( false );
            activate_unpause_display( false );

            // Lobby Init
            m_advanced_display.SetActive( false );
            m_custom_display.SetActive( false );
            m_ai_display.SetActive( false );
            m_damage_display.SetActive( false );
        }

        /// <summary>
        /// SetParent keeps the world transform, so the row's local position and scale are reset
        /// afterwards to put it at the attach point's origin at unit scale.
        /// </summary>
        private MultiplayerEntryListDriverRow instantiate_vertical_button()
        {
            MultiplayerEntryListDriverRow temp = UnityEngine.Object.Instantiate( m_entry_list_prefab );
            temp.transform.SetParent( m_entry_list_attach_point );
            temp.transform.localPosition = Vector3.zero;
            temp.transform.localScale = Vector3.one;

            return temp;
        }

        /// <summary>
        /// Returns null when the game state has no net game model. Callers then use empty rows
        /// instead of AI personas.
        /// </summary>
        private static INetGameConnection get_connection()
        {
            INetGameModel game_model = GSProxy.gameState.GetNetGameModel();
            if( game_model == null )
            {
                return null;
            }
            return game_model.Connection();
        }

        /// <summary>
        /// Grows the visual pool to min(MAX_USERS, MAX_DISPLAY) rows and never shrinks it.
        /// MAX_USERS 12 with 4 existing rows adds 6; MAX_USERS 5 with 4 existing rows adds 1.
        /// </summary>
        private void check_visual_entry_size()
        {
            if( MAX_USERS >= MAX_DISPLAY )
            {
                if( m_entry_list_visual_elements.Count < MAX_DISPLAY )
                {
                    add_more_entry_list_visuals( (MAX_DISPLAY - m_entry_list_visual_elements.Count) );
                }
            }
            else if( m_entry_list_visual_elements.Count < MAX_USERS )
            {
                add_more_entry_list_visuals( (MAX_USERS - m_entry_list_visual_elements.Count) );
            }
        }

        /// <summary>
        /// Instantiates amount_to_add new rows; zero or a negative amount adds nothing.
        /// </summary>
        private void add_more_entry_list_visuals( int amount_to_add )
        {
            for( int i=0; i<amount_to_add; ++i )
            {
                m_entry_list_visual_elements.Add( instantiate_vertical_button() );
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Zero-pads to two digits, so 3 becomes "03" and 12 becomes "12". That keeps ids below 100
        /// in numeric order when sort_entry_list falls back to comparing ids.
        /// </summary>
        private string convert_int_to_data_id( int i )
        {
            return i.ToString("00");
        }

        /// <summary>
        /// Orders rows by season points, highest first. With a at 12 and b at 20 the result is 8,
        /// so b comes first.
        /// </summary>
        private int sort_entry_list(MultiplayerEntryListDriverRowDataElement a, MultiplayerEntryListDriverRowDataElement b)
        {
            int result = b.GetSeasonPoints() - a.GetSeasonPoints();
            if( result != 0)
            { 
                return result;
            }
            // On equal points, a row with a non-negative start position goes before a negative
            // one, and two non-negative positions sort ascending. Two different negative positions
            // fall through to the id comparison.
            if( a.GetStartPosition() != b.GetStartPosition() )
            {
                if( a.GetStartPosition() >= 0 || b.GetStartPosition() >= 0)
                {
                    if( a.GetStartPosition() < 0 ) 
                    {
                        return 1;
                    }
                    else if( b.GetStartPosition() < 0)
                    {
                        return -1;
                    }
                    else
                    {
                        return a.GetStartPosition() - b.GetStartPosition();
                    }
                }
            }
            // The final tie-break compares the zero-padded string ids.
            return String.Compare(a.GetId(), b.GetId());
        }

        #endregion
    }
}
