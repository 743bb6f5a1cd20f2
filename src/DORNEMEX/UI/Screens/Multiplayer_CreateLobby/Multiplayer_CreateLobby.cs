/*
 * Builds and drives the lobby-creation settings screen, a vertical list of option rows that other
 * code controls entirely by named messages registered in mach_init. init_settings_controller fills
 * the list from an NGMSessionCreateParams; the set_* handlers later change a row's selection, the
 * get_* requests read a row's payload back, and refresh_track_categories, set_category_sub and
 * set_track_selection rebuild whole rows when the league or category changes. Every row is
 * addressed by its label string, and each choice by a string id, mostly an enum name or
 * bool.ToString(). So an id passed to a handler must match the label exactly, including the
 * leading spaces of "    Includes:" and "    Select:".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.UI.MachUI;
using DORNEMEX.NG;
using DORNEMEX.Utility;
using DORNEMEX.Types;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.GameData;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.EventData;
using DORNEMEX.GameState;


namespace DORNEMEX.UI.Screens.Multiplayer_CreateLobby
{
    /// <summary>
    /// Screen whose state is the settings list in m_settings_controller plus the transition flag
    /// below; show_menu and hide_menu toggle that flag.
    /// </summary>
    public class Multiplayer_CreateLobby : AMachScreen
    {

        /// <summary>
        /// Set true by show_menu and false by hide_menu; mach_transition_off runs the base
        /// transition-off only while it is true.
        /// </summary>
        bool m_needs_to_transition_out=true;



        // YESNO define this order of the elements in the list..
        //
        // We'll just use it for True/False.
        bool TRUE_AND_FALSE_FLIPPED=true;
        /// <summary>
        /// Passed to CreateBoolControlNodes for every bool row except "Allow Driving Aids", which
        /// alone uses the flipped order.
        /// </summary>
        bool TRUE_AND_FALSE_NOT_FLIPPED=false;

        #region String Labels

        /// <summary>
        /// List controller that owns every option row; all getters and setters on this screen go
        /// through it by row id.
        /// </summary>
        [UnityEngine.SerializeField] private MachBasicVerticalListController m_settings_controller;

        /// <summary>
        /// Entries may be null; switch_to_create_lobby_state skips those.
        /// </summary>
        [UnityEngine.SerializeField] private GameObject[] m_dialog_roots;
        /// <summary>
        /// Shown by switch_to_create_lobby_state once the dialog roots are hidden.
        /// </summary>
        [UnityEngine.SerializeField] private GameObject m_creating_root;

        string[] YESNO_LABELS = new string[]{"No", "Yes"};
        string[] ENABLED_LABELS = new string[]{"Disabled", "Enabled"};

        /// <summary>
        /// Indexed by a value's position in NetGameSessionType's value list, not by the value
        /// itself; see create_session_type_control_nodes, which skips some positions but still
        /// advances the index.
        /// </summary>
        string[] SESSION_TYPE_LABELS = new string[] { "INVALID", "Hosted", "Normal",  "No Rules", "Duel" };
        string[] PRIVACY_SETTINGS = new string[] { "Public", "Private" };
        string[] COMPETITION_SETTINGS = new string[] { "Regular", "Tournament" };


        bool m_allows_qualify_sessions = false;

        void select_up() 
        { 
            m_settings_controller.SelectUp();
        }

        void select_down() 
        { 
            m_settings_controller.SelectDown();
        }

        /// <summary>
        /// Run as a coroutine (registered with RegisterAction), so the left/right change can finish
        /// before the message counts as handled.
        /// </summary>
        IEnumerator select_left() 
        { 
           yield  return m_settings_controller.SelectLeft();
        }

        IEnumerator select_right() 
        { 
            yield return m_settings_controller.SelectRight();
        }


        /// <summary>
        /// Each typed getter reads the payload of the row's selected choice; the type must match
        /// what that row's nodes were built with, e.g. LeagueId for "Series" and a resourceId
        /// string for "Track Category".
        /// </summary>
        int get_payload_by_id(string id)
        {
            return m_settings_controller.GetPayloadById<int>(id);
        }

        bool get_bool_payload_by_id(string id)
        {
            return m_settings_controller.GetPayloadById<bool>(id);
        }

        LeagueId get_league_type(string id)
        {
            return m_settings_controller.GetPayloadById<LeagueId>(id);
        }

        NetGameSessionType get_lobby_type(string id)
        {
            return m_settings_controller.GetPayloadById<NetGameSessionType>(id);
        }

        string get_eventset_resource_id(string id)
        {
            return m_settings_controller.GetPayloadById<string>(id);
        }

        EventId get_event(string id)
        {
            return m_settings_controller.GetPayloadById<EventId>(id);
        }

        TrackSettingsConfig.RaceLengthType get_race_length(string id)
        {
            return m_settings_controller.GetPayloadById<TrackSettingsConfig.RaceLengthType>(id);
        }

        TrackSettingsConfig.WearFactorType get_tire_wear(string id)
        {
            return m_settings_controller.GetPayloadById<TrackSettingsConfig.WearFactorType>(id);
        }

        /// <summary>
        /// The "Flags" row stores a bool, so only two settings come back: false gives NO_FLAGS and
        /// true gives ALL_FLAGS.
        /// </summary>
        TrackSettingsConfig.FlagSettingsType get_flag_setting(string id)
        {
            bool flags_setting = m_settings_controller.GetPayloadById<bool>(id);
            return flags_setting==false?
                    TrackSettingsConfig.FlagSettingsType.NO_FLAGS:
                    TrackSettingsConfig.FlagSettingsType.ALL_FLAGS;
        }
        #endregion

        /// <summary>
        /// Builds every row in display order under two category headers and hands the list to the
        /// controller. Each row's initial selection is the id string of the matching default_lobby
        /// value, so the ids made here must match the ids the set_* handlers pass later.
        /// </summary>
        void init_settings_controller(NGMSessionCreateParams default_lobby)
        {
            List<MachVListSubDataElement> sub_data = new List<MachVListSubDataElement>();
            // Category headers take list slots, so sub_data[0] is this header and the first real
            // row is at index 1.
            sub_data.Add((MachVListSubDataElement)MachDataElementUtil.MakeVListCategory("LOBBY SETTINGS"));
            // The initial id is the bool's ToString(), "True" or "False"; set_privacy selects with
            // the same form.
            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Privacy Setting", 
                    MachDataElementUtil.CreateBoolControlNodes(PRIVACY_SETTINGS, TRUE_AND_FALSE_NOT_FLIPPED), 
                    default_lobby.isPrivate.ToString()));

            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Regular/Tournament", 
                    MachDataElementUtil.CreateBoolControlNodes(COMPETITION_SETTINGS, TRUE_AND_FALSE_NOT_FLIPPED), 
                    default_lobby.is_tournament_session.ToString()));


            List<MachVListBasicControlNode> league_option_nodes = new List<MachVListBasicControlNode>();

            // Only unlocked leagues become choices, with the node id taken from
            // LeagueId.ToString().
            LeagueManager.ForAllUnlockedLeagues((LeagueId league) => 
            {
                league_option_nodes.Add(make_control_node(league));
            });

            // A node is built only to get the id string of the default league; its label and
            // payload are not used.
            MachVListBasicControlNode initial_selected_league = make_control_node(default_lobby.league);
            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Series", league_option_nodes, initial_selected_league.id));


            // Lobby Type
            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Lobby Type", 
                    create_session_type_control_nodes(), 
                    default_lobby.session_type.ToString()));



            // Track categories come from the league data's multiplayerEventSets; each node's id
            // and payload is the set's resourceId, so the row is selected by
            // default_lobby.eventSetResourceId.
            MultiplayerEventSet[] event_sets = GameDataManager.GetLeagueData().multiplayerEventSets;

            List<MachVListBasicControlNode> track_category_nodes = new List<MachVListBasicControlNode>();

            for (int i = 0; i < event_sets.Length; ++i)
            {
                track_category_nodes.Add(make_control_node(event_sets[i]));
            }

            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Track Category",
                    track_category_nodes,
                    default_lobby.eventSetResourceId));




            // Populates the "extra info" under the track category: 
            IMultiplayerEventSet default_cat=MultiplayerUtil.FindEventSetGivenId( 
                                                default_lobby.eventSetResourceId, 
                                                default_lobby.league );


            // For a set locked to a single event the description becomes a single space, so the
            // info row shows nothing.
            string sets_description =  default_cat.ShouldLockToSingleEvent()?
                                        " ":default_cat.description;
            // Both bool choices carry the same text, so the row shows the description whichever
            // choice is selected; it is made read-only after Initialize.
            string[] sub_desc = new string[]{sets_description, sets_description};

            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("    Includes:", 
                    MachDataElementUtil.CreateBoolControlNodes( sub_desc, TRUE_AND_FALSE_NOT_FLIPPED), 
                    true.ToString()));
            // END sub-category list..





            // Track Select

            List<MachVListBasicControlNode> event_options_nodes = new List<MachVListBasicControlNode>();

            // The Select row lists only the unlocked events of the default category for the
            // default league.
            List<IEventInfo> event_list = MultiplayerUtil.GetUnlockedEventsInEventSet(
                                            default_lobby.league, 
                                            default_cat);

            // Sorting puts events of the same track and time of day next to each other, which the
            // " 2" suffix below relies on.
            event_list.Sort(compare_event_info);


            // Reads the first event before the loop, so the category must contain at least one
            // unlocked event.
            var last_time=event_list[0].timeOfDay;
            // Starts as null so the first entry never gets the " 2" suffix.
            TrackId last_track=null;


            for (int i = 0; i < event_list.Count; ++i)
            {
                string track_name = event_list[i].track.trackName + " - ";
                // A timeOfDay whose int value is 0 is labelled Day; any other value is labelled
                // Night.
                track_name += ((int)event_list[i].timeOfDay == 0)? "Day": "Night";

                // Two neighbours with the same track and time get distinct labels: a sorted run
                // A-Night, A-Night yields "A - Night" then "A - Night 2". A third in the run would
                // also read "A - Night 2".
                if(last_time == event_list[i].timeOfDay &&
                   last_track == event_list[i].track.id)
                {
                    track_name += " 2";
                }

                // Node id is the EventId's ToString(), which set_event_selection and
                // set_track_selection also use, with the EventId itself as payload.
                event_options_nodes.Add(new MachVListBasicControlNode(
                                                event_list[i].id.ToString(),
                                                track_name,
                                                event_list[i].id)
                                        );

                last_time=event_list[i].timeOfDay;
                last_track = event_list[i].track.id;
            }
            // ENDLIST



            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement( "    Select:", 
                    event_options_nodes, 
                    event_list[0].id.ToString()));





            sub_data.Add((MachVListSubDataElement)MachDataElementUtil.MakeVListCategory("RACE SETTINGS"));

            var race_lengths = TrackSettingsConfig.GetAvailableRaceLengths();

            var race_length_nodes = new List<MachVListBasicControlNode>();

            for (int i = 0; i < race_lengths.Count; ++i)
            {
                race_length_nodes.Add(make_control_node<TrackSettingsConfig.RaceLengthType>(race_lengths[i]));
            }


            // Reuses initial_selected_league only to hold the race length node whose id is the
            // initial selection.
            initial_selected_league = make_control_node(default_lobby.initial_cfg.raceLength);
            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Race Length", 
                    race_length_nodes, 
                    initial_selected_league.id));



            var wear_factors = TrackSettingsConfig.GetAvailableWearFactors();

            var wear_factors_nodes = new List<MachVListBasicControlNode>();

            for (int i = 0; i < wear_factors.Count; ++i)
            {
                wear_factors_nodes.Add(make_control_node<TrackSettingsConfig.WearFactorType>(wear_factors[i]));
            }


            // Same reuse of initial_selected_league, here for the default wear factor.
            initial_selected_league = make_control_node(default_lobby.initial_cfg.wearFactor);
            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Tire Wear / Fuel Consumption", 
                    wear_factors_nodes, 
                    initial_selected_league.id));



            var player_count = new List<int>();

            // Choices are 2 through 40 players, 39 entries; adjust_player_count_max relies on the
            // list starting at 2.
            for (int i = 2; i <= 40; i++)
            {
                player_count.Add(i);
            }

            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Max. Players", 
                    MachDataElementUtil.CreateControlNodes(player_count.ToArray()), 
                    default_lobby.maxPlayers.ToString()));


            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Voice (Max. 8 Players)", 
                    MachDataElementUtil.CreateBoolControlNodes(ENABLED_LABELS, TRUE_AND_FALSE_NOT_FLIPPED), 
                    default_lobby.enableChat.ToString()));


            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("AI Cars", 
                    MachDataElementUtil.CreateBoolControlNodes(ENABLED_LABELS, TRUE_AND_FALSE_NOT_FLIPPED), 
                    default_lobby.enableAI.ToString()));


            // Flags show Enabled only when the default is ALL_FLAGS; any other setting starts as
            // Disabled.
            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Flags", 
                    MachDataElementUtil.CreateBoolControlNodes(ENABLED_LABELS, TRUE_AND_FALSE_NOT_FLIPPED), 
                    (default_lobby.initial_cfg.flagSetting == TrackSettingsConfig.FlagSettingsType.ALL_FLAGS).ToString()));


            // Stages start enabled when the default config has at least one stage.
            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Stages", 
                    MachDataElementUtil.CreateBoolControlNodes(ENABLED_LABELS, TRUE_AND_FALSE_NOT_FLIPPED), 
                    (default_lobby.initial_cfg.stageCfg.stage_cnt > 0).ToString()));


            // The only row built with TRUE_AND_FALSE_FLIPPED; its selection is still
            // forceSimPhysics as a string.
            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Allow Driving Aids", 
                    MachDataElementUtil.CreateBoolControlNodes( YESNO_LABELS, TRUE_AND_FALSE_FLIPPED), 
                    default_lobby.forceSimPhysics.ToString()));


            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Allow Custom Setups", 
                    MachDataElementUtil.CreateBoolControlNodes(YESNO_LABELS, TRUE_AND_FALSE_NOT_FLIPPED), 
                    default_lobby.allowCustomSetups.ToString() ));

            // Damage is reduced to a bool through IsDamageEnabled, so the row keeps only on/off.
            sub_data.Add(MachDataElementUtil.MakeVListSubDataElement("Damage", 
                    MachDataElementUtil.CreateBoolControlNodes(MultiplayerUtil.DAMAGE_LABELS, TRUE_AND_FALSE_NOT_FLIPPED), 
                    MultiplayerUtil.IsDamageEnabled(default_lobby.initial_cfg.damageMode).ToString() ));






            // Index 1 skips the "LOBBY SETTINGS" header at index 0, so the cursor starts on the
            // Privacy Setting row.
            string initial_select_id = sub_data[1].GetId();

            m_settings_controller.Initialize(   sub_data, 
                                                initial_select_id,
                                                m_anim_system);

            // The info row is display-only; selectability is changed after Initialize, then the
            // edges are recomputed so navigation skips the row.
            m_settings_controller.SetIsSelectableById("    Includes:", false);
            m_settings_controller.SetIsEnabledById("    Includes:", false);
            m_settings_controller.UpdateControllerSelectableEdges();
        }

        /// <summary>
        /// Hides all non-null dialog roots and shows the creating root, changing the visible panel
        /// without touching the settings list.
        /// </summary>
        void switch_to_create_lobby_state()
        {

            for(int i=0; i<m_dialog_roots.Length; ++i)
            {
                if(m_dialog_roots[i]!=null)
                {
                    m_dialog_roots[i].SetActive(false);
                }
            }

            m_creating_root.SetActive(true);
        }

        void set_privacy(bool is_private)
        {
            m_settings_controller.SetSubControlSelectedById("Privacy Setting", 
                                                            is_private.ToString());
        }


        void set_competition(bool is_tournament)
        {
            m_settings_controller.SetSubControlSelectedById("Regular/Tournament", 
                                                            is_tournament.ToString());
        }


        /// <summary>
        /// Builds a league node only to obtain the id string that init_settings_controller gave
        /// that league.
        /// </summary>
        void set_league(LeagueId league_type)
        {   MachVListBasicControlNode initial_selected_ = make_control_node(league_type);
            m_settings_controller.SetSubControlSelectedById("Series", 
                                                            initial_selected_.id);

        }


        void set_lobby_type(NetGameSessionType lobby_type)
        {
            m_settings_controller.SetSubControlSelectedById("Lobby Type", lobby_type.ToString());
        }


        /// <summary>
        /// Selection is by resourceId, the same id make_control_node gives each event set.
        /// </summary>
        void set_eventset(IMultiplayerEventSet event_set)
        {
            var initial_selected = make_control_node(event_set);
            m_settings_controller.SetSubControlSelectedById("Track Category", initial_selected.id);
        }

        /// <summary>
        /// Rebuilds the category row from the current league data, keeping the selected resourceId
        /// if a set with it is still listed and falling back to the first set otherwise. The
        /// fallback reads event_sets[0], so the data must hold at least one set.
        /// </summary>
        void refresh_track_categories()
        {
            var track_category = get_eventset_resource_id("Track Category");
            MultiplayerEventSet[] event_sets = GameDataManager.GetLeagueData().multiplayerEventSets;

            List<MachVListBasicControlNode> track_category_nodes = new List<MachVListBasicControlNode>();

            bool found_desired_track_category=false;

            for (int i = 0; i < event_sets.Length; ++i)
            {
               track_category_nodes.Add(make_control_node(event_sets[i]));
               if(event_sets[i].resourceId == track_category)
               {
                  found_desired_track_category = true;
               }
            }
            string eventset_resource_id = 
                            found_desired_track_category? 
                                    track_category:     
                                    event_sets[0].resourceId;


            MachVListSubDataElement track_category_element = MachDataElementUtil.MakeVListSubDataElement("Track Category",
                                                    track_category_nodes,
                                                    eventset_resource_id);

            m_settings_controller.UpdateDataElement("Track Category", track_category_element);
        }


        /// <summary>
        /// Replaces the "    Includes:" row with one showing the new description. UpdateDataElement
        /// gives a fresh row, so it is made read-only again here.
        /// </summary>
        void set_category_sub(string description)
        {
            string[] sub_desc=new string[]{description, 
                                           description};

            MachVListSubDataElement sub = MachDataElementUtil.MakeVListSubDataElement("    Includes:", 
                    MachDataElementUtil.CreateBoolControlNodes( sub_desc, TRUE_AND_FALSE_NOT_FLIPPED), 
                    true.ToString());


            m_settings_controller.UpdateDataElement(sub.GetId(), sub);
            m_settings_controller.SetIsSelectableById("    Includes:", false);
            m_settings_controller.SetIsEnabledById("    Includes:", false);
        }

        /// <summary>
        /// Rebuilds the "    Select:" row for a new event list, labelling duplicates the same way
        /// as init_settings_controller. The current selection is kept when its EventId is still in
        /// the list, else the first sorted event is chosen; an empty list would fail at the first
        /// index.
        /// </summary>
        void set_track_selection(List<IEventInfo> event_list)
        {
            // Sorts a copy, so the caller's list keeps its own order.
            List<IEventInfo> sorted_events = new List<IEventInfo>(event_list);
            sorted_events.Sort(compare_event_info);

            // Read before the row is replaced, so it is the selection from the previous event
            // list.
            EventId current_event_setting=get_event("    Select:");

            List<MachVListBasicControlNode> event_options_nodes = new List<MachVListBasicControlNode>();

            var last_time=sorted_events[0].timeOfDay;
            TrackId last_track=null;

            bool current_is_valid=false;
            for (int i = 0; i < sorted_events.Count; ++i)
            {
                string track_name = sorted_events[i].track.trackName + " - ";
                track_name += ((int)sorted_events[i].timeOfDay == 0)? "Day": "Night";


                if(last_time == sorted_events[i].timeOfDay &&
                   last_track == sorted_events[i].track.id)
                {
                    track_name += " 2";
                }


                event_options_nodes.Add(new MachVListBasicControlNode(
                                                sorted_events[i].id.ToString(),
                                                track_name,
                                                sorted_events[i].id));



                if(sorted_events[i].id==current_event_setting)
                {
                   current_is_valid = true;
                }


                last_time=sorted_events[i].timeOfDay;
                last_track=sorted_events[i].track.id;
            }

            // Keeps the earlier pick only if it appears among the new events; otherwise falls back
            // to the first event after sorting.
            string current_setting=current_is_valid? current_event_setting.ToString():
                                                     sorted_events[0].id.ToString();

            MachVListSubDataElement element_id = MachDataElementUtil.MakeVListSubDataElement( "    Select:", 
                    event_options_nodes, 
                    current_setting);

            m_settings_controller.UpdateDataElement(element_id.GetId(), element_id);
        }



        void set_event_selection(EventId desired_event)
        {
            m_settings_controller.SetSubControlSelectedById("    Select:", desired_event.ToString());
        }

        /// <summary>
        /// The id comes from a node built through GetWearFactorInfo, matching the ids given to the
        /// wear factor row at init.
        /// </summary>
        void set_tire_wear(TrackSettingsConfig.WearFactorType tire_wear)
        {
            MachVListBasicControlNode intiial_ = make_control_node( TrackSettingsConfig.GetWearFactorInfo(tire_wear) );
            m_settings_controller.SetSubControlSelectedById("Tire Wear / Fuel Consumption", 
                                                                intiial_.id);
        }

        /// <summary>
        /// Same id scheme as set_tire_wear, through GetRaceLengthInfo.
        /// </summary>
        void set_race_length(TrackSettingsConfig.RaceLengthType race_length)
        {
            MachVListBasicControlNode initial_ = make_control_node(TrackSettingsConfig.GetRaceLengthInfo(race_length));
            m_settings_controller.SetSubControlSelectedById("Race Length", 
                                                            initial_.id);
        }

        void set_player_count(int player_count)
        {
            m_settings_controller.SetSubControlSelectedById("Max. Players", 
                                                            player_count.ToString());
        }

        /// <summary>
        /// The row begins at 2 players, so counts 2 through max_count make max_count - 1 choices;
        /// for example 8 gives 7 choices.
        /// </summary>
        void adjust_player_count_max(int max_count)
        {
            m_settings_controller.SetSubControlNumberOfChoices("Max. Players", max_count-1);
        }


        void set_chat(bool has_chat)
        {
            m_settings_controller.SetSubControlSelectedById("Voice (Max. 8 Players)", 
                                                            has_chat.ToString());
        }






        void set_ai(bool has_ai)
        {
            m_settings_controller.SetSubControlSelectedById("AI Cars", 
                                                            has_ai.ToString());
        }


        /// <summary>
        /// Any setting other than NO_FLAGS selects Enabled, matching the bool stored by the Flags
        /// row.
        /// </summary>
        void set_flags(TrackSettingsConfig.FlagSettingsType flag_setting)
        {
            bool has_flags = flag_setting != TrackSettingsConfig.FlagSettingsType.NO_FLAGS;

            m_settings_controller.SetSubControlSelectedById("Flags", 
                                                            has_flags.ToString());
        }



        void set_stages(bool has_stages)
        {
            m_settings_controller.SetSubControlSelectedById("Stages", 
                                                            has_stages.ToString());
        }




        void set_allow_driving_aids(bool allow_driving_aids)
        {
            m_settings_controller.SetSubControlSelectedById("Allow Driving Aids", 
                                                            allow_driving_aids.ToString());
        }


        void set_customs_allowed(bool allows_customs)
        {
            m_settings_controller.SetSubControlSelectedById("Allow Custom Setups", 
                                                            allows_customs.ToString());
        }

        void set_damage(bool enable_damage)
        {
            m_settings_controller.SetSubControlSelectedById("Damage", 
                                                            enable_damage.ToString());
        }





        bool is_option_selectable(string id)
        {
            return m_settings_controller.GetIsSelectableById(id);
        }

        bool is_option_visible(string id)
        {
            return m_settings_controller.GetIsVisibleById(id);
        }




        /// <summary>
        /// Clears both enabled and selectable so the row is greyed out and skipped by navigation.
        /// </summary>
        void set_as_disabled(string id)
        {
            m_settings_controller.SetIsEnabledById(id, false);
            m_settings_controller.SetIsSelectableById(id, false);
        }

        void set_as_enabled(string id)
        {
            m_settings_controller.SetIsEnabledById(id, true);
            m_settings_controller.SetIsSelectableById(id, true);
        }

        /// <summary>
        /// Makes the row visible first, then enabled and selectable.
        /// </summary>
        void set_as_visible(string id)
        {
            m_settings_controller.SetIsVisibleById(id, true);
            set_as_enabled(id);
        }

        /// <summary>
        /// Disables the row before hiding it, so a hidden row is never left selectable.
        /// </summary>
        void set_as_hidden(string id)
        {
            set_as_disabled(id);
            m_settings_controller.SetIsVisibleById(id, false);
        }


        /// <summary>
        /// Wires every message name to its handler; the names are the only interface other code
        /// uses, so renaming one breaks its sender. Immediate actions run at once, RegisterAction
        /// takes coroutines, and RegisterRequest returns a value for a string row id.
        /// </summary>
        protected override void mach_init()
        {

            #region Init Setup

            // The list is built only when InitializeButtons arrives with the session defaults; the
            // set_*, get_* and update handlers need the rows it creates.
            m_msg_handler_registry.RegisterImmediateAction<NGMSessionCreateParams>("InitializeButtons", init_settings_controller);

            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterAction("SelectRight", select_right);

            m_msg_handler_registry.RegisterAction("ShowMenu", show_menu);
            m_msg_handler_registry.RegisterAction("HideMenu", hide_menu);
            m_msg_handler_registry.RegisterImmediateAction("SwitchToCreateLobbyState", switch_to_create_lobby_state);

            #endregion


            m_msg_handler_registry.RegisterImmediateAction<bool>("SetPrivacy", set_privacy);
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetCompetition", set_competition);


            m_msg_handler_registry.RegisterImmediateAction<LeagueId>("SetLeague", set_league);
            m_msg_handler_registry.RegisterImmediateAction<NetGameSessionType>("SetLobbyType", set_lobby_type);
            m_msg_handler_registry.RegisterImmediateAction<IMultiplayerEventSet>("SetEventSet", set_eventset);
            m_msg_handler_registry.RegisterImmediateAction("RefreshTrackCategories", refresh_track_categories);

            m_msg_handler_registry.RegisterImmediateAction<string>("SetCategorySubDisplay", set_category_sub);
            m_msg_handler_registry.RegisterImmediateAction<List<IEventInfo>>("SetTrackSelection", set_track_selection);
            m_msg_handler_registry.RegisterImmediateAction<EventId>("SetEvent", set_event_selection);
            m_msg_handler_registry.RegisterImmediateAction<TrackSettingsConfig.WearFactorType>("SetTireWear", set_tire_wear);
            m_msg_handler_registry.RegisterImmediateAction<TrackSettingsConfig.RaceLengthType>("SetRaceLength", set_race_length);
            m_msg_handler_registry.RegisterImmediateAction<int>("SetPlayerCount", set_player_count);
            m_msg_handler_registry.RegisterImmediateAction<int>("AdjustMaxPlayerCount", adjust_player_count_max);

            m_msg_handler_registry.RegisterImmediateAction<bool>("SetVoiceChat", set_chat);
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetAI", set_ai);
            m_msg_handler_registry.RegisterImmediateAction<TrackSettingsConfig.FlagSettingsType>("SetFlags", set_flags);
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetStages", set_stages);
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetAllowDrivingAids", set_allow_driving_aids);
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetCustomsAllowed", set_customs_allowed);

            m_msg_handler_registry.RegisterImmediateAction<bool>("SetDamage", set_damage);


            m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsDisabled", set_as_disabled);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsEnabled", set_as_enabled);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsVisible", set_as_visible);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsHidden", set_as_hidden);

            // Bound to the controller's method directly, so it runs on the controller given in the
            // inspector.
            m_msg_handler_registry.RegisterImmediateAction("UpdateScrollBar", m_settings_controller.ResetScrollWindow);


            m_msg_handler_registry.RegisterRequest<string,bool>("IsOptionSelectable", is_option_selectable);
            m_msg_handler_registry.RegisterRequest<string,bool>("IsOptionVisible", is_option_visible);

            m_msg_handler_registry.RegisterRequest<string,int>("GetPayloadById", get_payload_by_id);
            m_msg_handler_registry.RegisterRequest<string,bool>("GetBoolPayloadById", get_bool_payload_by_id);
            
            m_msg_handler_registry.RegisterRequest<string,LeagueId>("GetLeagueById", get_league_type);
            m_msg_handler_registry.RegisterRequest<string,NetGameSessionType>("GetLobbyTypeById", get_lobby_type);
            m_msg_handler_registry.RegisterRequest<string,string>("GetTrackCategoryById", get_eventset_resource_id);
            m_msg_handler_registry.RegisterRequest<string,EventId>("GetEventIdById", get_event);
            m_msg_handler_registry.RegisterRequest<string,TrackSettingsConfig.RaceLengthType>("GetRacePayloadById", get_race_length);
            m_msg_handler_registry.RegisterRequest<string,TrackSettingsConfig.WearFactorType>("GetWearPayloadById", get_tire_wear);
            m_msg_handler_registry.RegisterRequest<string,TrackSettingsConfig.FlagSettingsType>("GetFlagSettingsById", get_flag_setting);




            // Makes the canvas group fully opaque at init.
            GetComponent<CanvasGroup>().alpha = 1f;
        }

        IEnumerator show_menu() 
        { 
            yield return base.mach_transition_on(); 
            m_needs_to_transition_out = true;
        }


        /// <summary>
        /// Clearing the flag after the transition makes a later mach_transition_off skip the base
        /// transition, so a hidden menu does not transition out a second time.
        /// </summary>
        IEnumerator hide_menu() 
        {   yield return base.mach_transition_off(); 
            m_needs_to_transition_out = false;
        }

        /// <summary>
        /// Runs the base transition-off only while the flag is set; otherwise this coroutine
        /// finishes without doing anything.
        /// </summary>
        protected override IEnumerator mach_transition_off()
        {
            if(m_needs_to_transition_out==true)
            {
                yield return base.mach_transition_off();
            }
        }


        #region Make Control Nodes Below..


        /// <summary>
        /// Node id is the enum value's ToString(), the label is its display text and the payload is
        /// the enum value itself; race length and wear factor rows are built this way.
        /// </summary>
        MachVListBasicControlNode make_control_node<T>(TrackSettingsConfig.EnumStringPair<T> p)
        {
            T t=p.t;
            return new MachVListBasicControlNode(t.ToString(), p.displayText, p.t);
        }

        MachVListBasicControlNode make_control_node(TrackSettingsConfig.WearFactorType wear_factor)
        {
            return make_control_node(TrackSettingsConfig.GetWearFactorInfo(wear_factor));
        }

        MachVListBasicControlNode make_control_node(TrackSettingsConfig.RaceLengthType race_length)
        {
            return make_control_node(TrackSettingsConfig.GetRaceLengthInfo(race_length));
        }


		MachVListBasicControlNode make_control_node(LeagueId league_type)
        {
            // Node id is LeagueId.ToString(), the label is the league's shortName, and the
            // LeagueId is the payload read by get_league_type.
            return new MachVListBasicControlNode(league_type.ToString(), LeagueManager.Instance.GetLeagueInfo(league_type).shortName, league_type);
        }


		MachVListBasicControlNode make_control_node(IMultiplayerEventSet event_set)
        {
            // The resourceId serves as both id and payload; setName is only the label.
            return new MachVListBasicControlNode(event_set.resourceId, event_set.setName, event_set.resourceId);
        }




        /// <summary>
        /// Offers every NetGameSessionType value except four, with each node's id being the enum
        /// name so that default_lobby.session_type.ToString() and set_lobby_type can select it.
        /// </summary>
        List<MachVListBasicControlNode> create_session_type_control_nodes()
        {
            
            List<MachVListBasicControlNode> session_type_nodes = new List<MachVListBasicControlNode>();

            var session_type_enum = typeof (NetGameSessionType);



            // GetValues and GetNames return the values and names in the same order, so
            // session_index points at the matching name for each value.
            var session_types = Enum.GetValues(session_type_enum);
            var session_type_names = Enum.GetNames(session_type_enum);

            int session_index=0;
            // The foreach casts each value to int, so the enum's values must fit an int.
            foreach (int vt in session_types)
            {
                // INVALID_SESSION, NORULES_TOURNAMENT, QUALIFY and UNKNOWN are never offered as lobby
                // types.
                switch(vt)
                {
                    case (int)NetGameSessionType.INVALID_SESSION: break;
                    case (int)NetGameSessionType.NORULES_TOURNAMENT: break;
                    case (int)NetGameSessionType.QUALIFY: break;
                    case (int)NetGameSessionType.UNKNOWN: break;
                    default:
                        session_type_nodes.Add( 
                                  new MachVListBasicControlNode(
                                  session_type_names[session_index], 
                                  SESSION_TYPE_LABELS[session_index],
                                  Enum.ToObject(session_type_enum, vt)) );
                   break;
                }
                // Advances for skipped values too, so SESSION_TYPE_LABELS must have an entry at
                // each offered value's position in the enum order.
                session_index++;

            }
            return session_type_nodes;
        }


#endregion

        /// <summary>
        /// Used as the sort comparison for both event rows, so both lists order events the same
        /// way.
        /// </summary>
        public int compare_event_info(IEventInfo a, IEventInfo b)
        {
            return MultiplayerRunner.CompareEventInfos(a,b);
        }
    }


    /// <summary>
    /// Carries a handler result through HandlerReturn with the flags accept and needs_to_drop_out
    /// and the session parameters in lobbyParams.
    /// </summary>
    public class Multiplayer_CreateLobbyReturn: HandlerReturn
    {
        public bool accept;
        public bool needs_to_drop_out;
        public NGMSessionCreateParams lobbyParams;

        /// <summary>
        /// The exit action is passed straight to the base HandlerReturn.
        /// </summary>
        public Multiplayer_CreateLobbyReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }
}
