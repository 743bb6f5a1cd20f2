/*
 * Drives the multiplayer lobby list screen. All of its behavior is reached through named messages
 * registered in mach_init: an outside handler pushes in data such as lobbies, page info, the
 * player's class, disabled-state text and button visibility, and pulls the highlighted lobby back
 * out with GetSelectedPayload. SetLobbies turns each INetLobby into a row data element that
 * carries icon flags, titles and the lobby itself as payload, then fills a fixed page of ten rows.
 * The player's class per league, stored by SetPlayerClass, is read while rows are built, so it
 * must arrive before SetLobbies for the lock icons to reflect it. Multiplayer_LobbySelectReturn
 * carries the outcome flags when the screen's handler exits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Multiplayer_LobbyViewer;
using DORNEMEX.Utility;
using TMPro;
using UnityEngine;


namespace DORNEMEX.UI.Screens.Multiplayer_LobbySelect
{
    public class Multiplayer_LobbySelect : AMachScreen
    {
        [SerializeField]
        private MultiplayerLobbyVerticalMenuController m_vertical_menu = null;
        [SerializeField]
        private TextMeshProUGUI m_page_title_bar_text = null;
        [SerializeField]
        private GameObject m_left_bumper_image = null;
        [SerializeField]
        private GameObject m_right_bumper_image = null;
        [SerializeField]
        private GameObject m_capsule_background = null;
        [SerializeField] 
        private ButtonPrompt m_accept_button = null;
        [SerializeField] 
        private ButtonPrompt m_refresh_button = null;
        [SerializeField]
        private Animator m_anim = null;
        
        /// <summary>
        /// Fixed row count per page: lobbies past the tenth are dropped, and shorter lists are
        /// padded with empty rows up to ten.
        /// </summary>
        private const int MAX_LOBBIES = 10;
        /// <summary>
        /// Holds the player's class for each league. It starts as a fresh bundle in mach_init and
        /// is replaced by SetPlayerClass, and each lobby's class is compared against it to decide
        /// the lock icon.
        /// </summary>
        private LeagueBundle<TournamentClass> m_player_rs_class;

        private void select_up()
        {
            m_vertical_menu.SelectUp();
        }
        private void select_down()
        {
            m_vertical_menu.SelectDown();
        }
            
        private IEnumerator on_interact()
        {
            yield break;
        }

        /// <summary>
        /// Returns the payload attached in make_data_element, so the handler gets the INetLobby
        /// behind the highlighted row.
        /// </summary>
        private INetLobby get_selected_payload()
        {
            return m_vertical_menu.GetSelectedPayload<INetLobby>();
        }

        /// <summary>
        /// Builds one visible row from a lobby by deriving the icon flags, league logo, competition
        /// route icon and title before passing everything to the row constructor; the lobby id
        /// string becomes the row id.
        /// </summary>
        private MultiplayerLobbyListRowDataElement make_data_element(INetLobby lobby_info)
        {
            // this is for icons
            bool chat_is_on = lobby_info.enableChat;
            bool ai_is_on = lobby_info.enableAI;
            bool flags_are_all_the_same = (lobby_info.flagSetting == TrackSettingsConfig.FlagSettingsType.ALL_FLAGS);
            bool this_is_a_stage_race = lobby_info.stageCfg.stage_cnt > 1;
            // True when the handler judges the user's driving aids settings incompatible with this
            // lobby's.
            bool driving_aids_dont_match = !Multiplayer_LobbySelectHandler.UserHasCompatibleDrivingAidsSettings(lobby_info);
        
            // A lobby with no valid class (Invalid or _Delimiter) shows a dash, and because of the
            // check below it never gets a route icon or a lock.
            bool display_dash = 
                lobby_info.tournamentClass == TournamentClass.Invalid ||
                lobby_info.tournamentClass == TournamentClass._Delimiter;
            bool display_lock = false;
            bool display_damage = MultiplayerUtil.IsDamageEnabled(lobby_info.damageMode);
            
            // This is for the league logo
            var l_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(lobby_info.league);
            Sprite league_icon = l_info.logo;

            // this is for competition route icons
            Sprite comp_route_icon = null;
            
            // The route icon and lock apply only to classes ordered before Eighth in the enum. The
            // lock shows when the class stored for this lobby's league in m_player_rs_class
            // differs from the lobby's class.
            if (!display_dash && lobby_info.tournamentClass < TournamentClass.Eighth)
            {
                comp_route_icon = MultiplayerUtil.RetrieveMultiplayerCompetitionClassLogo(lobby_info.tournamentClass);
                display_lock = m_player_rs_class.GetByLeague(lobby_info.league) != lobby_info.tournamentClass;
            }

            // this is for title
            string lobby_type_title = MultiplayerUtil.ConvertLobbyTypeIntoString(lobby_info.sessionType);
            
            // With the future year enabled, the lobby's game year is appended, giving a title of
            // the form "<session type> <short year>".
            if (GameYearManager.FutureYearIsEnabled())
            {
                lobby_type_title = $"{lobby_type_title} {GameYearManager.GetYearShortDisplayString(lobby_info.gameYear)}";
            }

            MultiplayerLobbyListRowDataElement data_element =
                new MultiplayerLobbyListRowDataElement(league_icon,
                    comp_route_icon, 
                    lobby_type_title, 
                    display_dash,
                    display_lock,
                    lobby_info.friendlyStatus,
                    MultiplayerUtil.FindEventSetGivenId(lobby_info.eventSetResourceId, lobby_info.league).setName,
                    lobby_info.friendlyTrackName,
                    TrackSettingsConfig.GetRaceLengthInfo(lobby_info.raceLength).displayText,
                    (int)lobby_info.wearFactor,
                    lobby_info.curPlayers,
                    lobby_info.maxPlayers,
                    lobby_info.masterName,
                    lobby_info.masterIsVerified,
                    chat_is_on,
                    ai_is_on,
                    lobby_info.forceSimPhysics,
                    lobby_info.allowCustomSetups,
                    display_damage,
                    driving_aids_dont_match,
                    flags_are_all_the_same,
                    this_is_a_stage_race,
                    lobby_info.id.ToString());
            // Attaching the lobby here is what lets GetSelectedPayload hand it back later.
            data_element.SetPayload(lobby_info);

            return data_element;
        }

        /// <summary>
        /// Padding row used to fill the page up to MAX_LOBBIES; no payload is set on it here.
        /// </summary>
        private MultiplayerLobbyListRowDataElement make_data_element()
        {
            return new MultiplayerLobbyListRowDataElement(false, false, true);
        }

        /// <summary>
        /// A null or empty list only disables the menu; otherwise the menu is enabled and rebuilt
        /// from scratch. For example, 3 lobbies give three data rows plus 7 padding rows, and 14
        /// lobbies give the first 10 only.
        /// </summary>
        private void initialize_lobbies(IList<INetLobby> list_of_lobbies)
        {
            if (list_of_lobbies != null && list_of_lobbies.Count > 0)
            {
                m_vertical_menu.SetEnabled(true);
                List<MultiplayerLobbyListRowDataElement> transformed = new List<MultiplayerLobbyListRowDataElement>();

                int lobby_index = 0;
                while (lobby_index < MAX_LOBBIES && lobby_index < list_of_lobbies.Count)
                {
                    transformed.Add(make_data_element(list_of_lobbies[lobby_index]));
                    ++lobby_index;
                }
                while (lobby_index < MAX_LOBBIES)
                {
                    transformed.Add(make_data_element());
                    ++lobby_index;
                }

                // Because the list is non-empty on this path, row 0 always comes from a real
                // lobby, so the menu starts on it.
                string first_element_id = transformed[0].GetId();
                m_vertical_menu.Initialize(transformed, first_element_id, m_anim_system);
            }
            else
            {
                m_vertical_menu.SetEnabled(false);
            }
        }

        /// <summary>
        /// The capsule background and title text are shown or hidden together, while each bumper
        /// image follows its own flag. A pageCount of 2 displays "Page 2".
        /// </summary>
        private void set_page_title(PageDisplayInfo pdi)
        {
            m_capsule_background.SetActive(pdi.showDisplay);
            m_page_title_bar_text.gameObject.SetActive(pdi.showDisplay);
            m_page_title_bar_text.text = "Page " + pdi.pageCount;
            m_left_bumper_image.SetActive(pdi.showLeftBumper);
            m_right_bumper_image.SetActive(pdi.showRightBumper);
        }
        
        /// <summary>
        /// Update(0) makes the animator apply the InitAlt state at once rather than on its next
        /// update, before the CanvasGroup is made fully opaque. The call needs a CanvasGroup on
        /// this same object.
        /// </summary>
        private void enable_alternate_transition_on()
        {
            m_anim.Play("InitAlt");
            m_anim.Update(0);

            GetComponent<CanvasGroup>().alpha = 1;
        }

        private void set_lobby_disable_title(string display_text)
        {
            m_vertical_menu.SetDisabledTitle(display_text);
        }
        
        private void set_lobby_disable_subtitle(string display_text)
        {
            m_vertical_menu.SetDisabledSubtitle(display_text);
        }
        
        private void show_lobby_disable_icon(bool show)
        {
            m_vertical_menu.ShowDisabledIcon(show);
        }

        private void show_accept_button(bool is_visible)
        {
            m_accept_button.gameObject.SetActive(is_visible);
        }

        private void show_refresh_button(bool is_visible)
        {
            m_refresh_button.gameObject.SetActive(is_visible);
        }

        /// <summary>
        /// Rows that are already built keep their lock state until SetLobbies runs again, because
        /// the lock flag is computed only when a row is made.
        /// </summary>
        private void set_player_rs_class(LeagueBundle<TournamentClass> rs_class)
        {
            m_player_rs_class = rs_class;
        }

        /// <summary>
        /// Registers every message this screen answers. Most are immediate actions taking at most
        /// one argument. OnInteract is registered with RegisterAction using a coroutine method, and
        /// GetSelectedPayload is registered with RegisterRequest because it returns the selected
        /// lobby.
        /// </summary>
        protected override void mach_init()
        {
            // Reset to an empty bundle so lock checks have something to read before SetPlayerClass
            // arrives.
            m_player_rs_class = new LeagueBundle<TournamentClass>();
            m_msg_handler_registry.RegisterImmediateAction<string>("SetDisabledTitle", set_lobby_disable_title);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetDisabledSubtitle", set_lobby_disable_subtitle);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowDisabledIcon", show_lobby_disable_icon);
            m_msg_handler_registry.RegisterImmediateAction("PresentAlternate", enable_alternate_transition_on);
            m_msg_handler_registry.RegisterImmediateAction<IList<INetLobby>>("SetLobbies", initialize_lobbies);
            m_msg_handler_registry.RegisterImmediateAction<PageDisplayInfo>("SetPageDisplay", set_page_title);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowRefreshButton", show_refresh_button);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowAcceptButton", show_accept_button);
            m_msg_handler_registry.RegisterImmediateAction<LeagueBundle<TournamentClass>>("SetPlayerClass", set_player_rs_class);
            
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
            m_msg_handler_registry.RegisterRequest<INetLobby>("GetSelectedPayload", get_selected_payload);
        }
    }
    
    /// <summary>
    /// Exit result of the lobby select handler: flags for creating, joining or dropping out and for
    /// a competition lobby, plus the exit action passed to the base.
    /// </summary>
    public class Multiplayer_LobbySelectReturn : HandlerReturn
    {
        public bool create_lobby;
        public bool joined_lobby;
        public bool drop_out;

        public bool is_competition;

        public Multiplayer_LobbySelectReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }
}
