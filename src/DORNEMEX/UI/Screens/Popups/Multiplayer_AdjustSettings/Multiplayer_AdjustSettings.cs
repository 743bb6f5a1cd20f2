/*
 * Shows the lobby's multiplayer race settings as a vertical list of five options: race length,
 * tire wear, flags, stages and damage. The screen holds no game state of its own. The handler
 * drives it entirely through named messages registered in mach_init: it sends settings in, moves
 * the selection, enables, disables or hides options, and reads payloads back by option id. Option
 * ids are written here as literal strings and must stay equal to
 * Multiplayer_AdjustSettingsConstants, which the handler uses. The handler triggers the show and
 * hide animations around its confirmation popup, and m_needs_to_transition_out records whether the
 * screen is still shown so that closing does not animate it out a second time.
 */
namespace DORNEMEX.UI.Screens.Popups.Multiplayer_AdjustSettings
{
    using DORNEMEX.UI.ElementControllers.MachElementControllers;
    using DORNEMEX.UI.Elements.MachElements;
    using DORNEMEX.UI.MachUI;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    
    public class Multiplayer_AdjustSettings : AMachScreen
    {
        /// <summary>
        /// True while the menu is on screen. hide_menu clears it, show_menu sets it again, and
        /// mach_transition_off reads it.
        /// </summary>
        private bool m_needs_to_transition_out = true;

        [SerializeField]
        private GameObject m_header_title;
        [SerializeField]
        private MachBasicVerticalListController m_settings_controller;
        [SerializeField]
        private Animator m_anim;
        private bool m_allows_qualify_sessions;

        /// <summary>
        /// Index 0 labels the false choice and index 1 the true one, since set_flag_option and
        /// set_stage_option index the array by the bool.
        /// </summary>
        private string[] YESNO_LABELS = new string[]
            {
                "Disabled",
                "Enabled"
            };

        void select_up()
        {
            m_settings_controller.SelectUp();
        }

        void select_down()
        {
            m_settings_controller.SelectDown();
        }

        System.Collections.IEnumerator select_left()
        {
            yield return m_settings_controller.SelectLeft();
        }

        System.Collections.IEnumerator select_right()
        {
            yield return m_settings_controller.SelectRight();
        }

        /// <summary>
        /// Each getter returns the payload stored on the selected node of the option with the given
        /// id; for enum options, that is the enum value placed there by make_control_node.
        /// </summary>
        TrackSettingsConfig.RaceLengthType get_race_length(string id)
        {
            return m_settings_controller.GetPayloadById<TrackSettingsConfig.RaceLengthType>(id);
        }

        TrackSettingsConfig.WearFactorType get_tire_wear(string id)
        {
            return m_settings_controller.GetPayloadById<TrackSettingsConfig.WearFactorType>(id);
        }

        bool get_bool_option_by_id(string id)
        {
            return m_settings_controller.GetPayloadById<bool>(id);
        }

        /// <summary>
        /// Builds the option list from the given settings. Every setter and getter below finds
        /// options by the ids created here, so the handler sends InitializeButtons before using any
        /// of them.
        /// </summary>
        void init_settings_controller(PartialTrackSettings trackSettings)
        {
            string selected_button_id;
            List<MachVListSubDataElement> sub_elements = new List<MachVListSubDataElement>();
            //RaceLength
            IList<TrackSettingsConfig.RaceLengthInfo> race_infos = TrackSettingsConfig.GetAvailableRaceLengths();            
            List<MachVListBasicControlNode> race_length_node = new List<MachVListBasicControlNode>();

            for (int i = 0; i < race_infos.Count; ++i)
            {
                // Every available race length becomes a node whose id is its enum name.
                race_length_node.Add(make_control_node(race_infos[i]));
            }
            // A node is built for the current length only to read its id. That id equals the id of
            // the matching node in the list, because both come from the enum name.
            MachVListBasicControlNode idNode = make_control_node(trackSettings.length);
            sub_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Race Length", race_length_node, idNode.id));

            //WearFactor
            IList<TrackSettingsConfig.WearFactorInfo> wear_infos = TrackSettingsConfig.GetAvailableWearFactors();
            List<MachVListBasicControlNode> wear_nodes = new List<MachVListBasicControlNode>();

            for (int i = 0; i < wear_infos.Count; ++i)
            {
                wear_nodes.Add(make_control_node(wear_infos[i]));
            }
            idNode = make_control_node(trackSettings.wear);
            sub_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Tire Wear / Fuel Consumption", wear_nodes, idNode.id));
            
            //Flag-Mode
            bool flag = (trackSettings.flag != TrackSettingsConfig.FlagSettingsType.NO_FLAGS);
            // Bool options choose their selected entry by bool.ToString(), which is "True" or
            // "False".
            sub_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Flags Enabled", MachDataElementUtil.CreateBoolControlNodes(YESNO_LABELS), flag.ToString()));
            sub_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Stages Enabled", MachDataElementUtil.CreateBoolControlNodes(YESNO_LABELS), trackSettings.stage.ToString()));

            // Damage is reduced to on or off through MultiplayerUtil and is labelled with
            // DAMAGE_LABELS rather than YESNO_LABELS.
            bool is_damage = DORNEMEX.Utility.MultiplayerUtil.IsDamageEnabled(trackSettings.damage);
            sub_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Damage", MachDataElementUtil.CreateBoolControlNodes(DORNEMEX.Utility.MultiplayerUtil.DAMAGE_LABELS), is_damage.ToString()));

            //Start with race length
            selected_button_id = sub_elements[0].GetId();
            m_settings_controller.Initialize(sub_elements, selected_button_id, m_anim_system);
        }

        void set_tire_wear(TrackSettingsConfig.WearFactorType tire_wear)
        {
            // Like init_settings_controller, each setter builds a node for the value only to get
            // its id, then selects the entry with that id in the option.
            MachVListBasicControlNode idNode = make_control_node(TrackSettingsConfig.GetWearFactorInfo(tire_wear));
            m_settings_controller.SetSubControlSelectedById("Tire Wear / Fuel Consumption", idNode.id);
        }

        void set_race_length(TrackSettingsConfig.RaceLengthType race_length)
        {
            MachVListBasicControlNode idNode = make_control_node(TrackSettingsConfig.GetRaceLengthInfo(race_length));
            m_settings_controller.SetSubControlSelectedById("Race Length", idNode.id);
        }

        void set_flag_option(bool is_enabled)
        {
            // The label is picked by the bool (false gives index 0), and only the node's id is
            // used.
            MachVListBasicControlNode idNode = MachDataElementUtil.CreateControlNode(is_enabled, this.YESNO_LABELS[is_enabled ? 1 : 0]);
            m_settings_controller.SetSubControlSelectedById("Flags Enabled", idNode.id);
        }

        void set_stage_option(bool is_enabled)
        {
            MachVListBasicControlNode idNode = MachDataElementUtil.CreateControlNode(is_enabled, this.YESNO_LABELS[is_enabled ? 1 : 0]);
            m_settings_controller.SetSubControlSelectedById("Stages Enabled", idNode.id);
        }
        void set_damage_option(bool is_enabled)
        {
            MachVListBasicControlNode idNode = MachDataElementUtil.CreateControlNode(is_enabled, DORNEMEX.Utility.MultiplayerUtil.DAMAGE_LABELS[is_enabled ? 1 : 0]);
            m_settings_controller.SetSubControlSelectedById("Damage", idNode.id);
        }


        void set_track_settings_header(string title)
        {
            m_settings_controller.SetTitle(title);
        }

        void set_title_name(string title)
        {
            // Passing true also searches inactive children, so the header text is found even when
            // its child object is disabled.
            TextMeshProUGUI componentInChild = this.m_header_title.GetComponentInChildren<TextMeshProUGUI>(true);
            componentInChild.text = title;
            // The list's own title is set to the same string.
            set_track_settings_header(title);
        }

        bool is_option_selectable(string id)
        {
            return m_settings_controller.GetIsSelectableById(id);
        }

        /// <summary>
        /// Disabling an option also makes it unselectable; set_as_enabled undoes both.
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
        /// Showing an option also enables it, and hiding disables it first, so a hidden option is
        /// also unselectable.
        /// </summary>
        void set_as_visible(string id)
        {
            m_settings_controller.SetIsVisibleById(id, true);
            this.set_as_enabled(id);
        }

        void set_as_hidden(string id)
        {
            this.set_as_disabled(id);
            m_settings_controller.SetIsVisibleById(id, false);
        }

        /// <summary>
        /// Registers every message the handler uses. Immediate actions run at once, actions return
        /// coroutines the caller can wait on, and requests return values.
        /// </summary>
        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<PartialTrackSettings>("InitializeButtons", init_settings_controller);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetTitle", set_title_name);
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterAction("ShowMenu", show_menu);
            m_msg_handler_registry.RegisterAction("HideMenu", hide_menu);

            m_msg_handler_registry.RegisterImmediateAction<TrackSettingsConfig.WearFactorType>("SetTireWear", set_tire_wear);
            m_msg_handler_registry.RegisterImmediateAction<TrackSettingsConfig.RaceLengthType>("SetRaceLength", set_race_length);
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetFlagOption", set_flag_option);
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetStageOption", set_stage_option);
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetDamageOption", set_damage_option);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsDisabled", set_as_disabled);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsEnabled", set_as_enabled);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsVisible", set_as_visible);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsHidden", set_as_hidden);

            m_msg_handler_registry.RegisterRequest<string, bool>("IsOptionSelectable", is_option_selectable);
            m_msg_handler_registry.RegisterRequest<string, TrackSettingsConfig.RaceLengthType>("GetRacePayloadById", get_race_length);
            m_msg_handler_registry.RegisterRequest<string, TrackSettingsConfig.WearFactorType>("GetWearPayloadById", get_tire_wear);
            m_msg_handler_registry.RegisterRequest<string, bool>("GetBoolPayloadById", get_bool_option_by_id);
        }
        
        System.Collections.IEnumerator show_menu()
        {
            // Plays the animator's on-transition, then the base screen transition, and only
            // afterwards marks the menu as shown.
            DORNEMEXAnimator showAnim = new DORNEMEXAnimator(m_anim, "ScreenTransitionOn");
            yield return m_anim_system.PlayTransition(showAnim);
            yield return base.mach_transition_on();
            this.m_needs_to_transition_out = true;
        }

        System.Collections.IEnumerator hide_menu()
        {
            // After this animation the screen counts as already hidden.
            DORNEMEXAnimator showAnim = new DORNEMEXAnimator(m_anim, "ScreenTransitionOff");
            yield return m_anim_system.PlayTransition(showAnim);
            this.m_needs_to_transition_out = false;
        }
        
        //for the screen to be instantly visible when we create the data in the handler
        protected override System.Collections.IEnumerator mach_transition_off()
        {
            // If hide_menu has already played the off animation, the base off transition is
            // skipped so the screen closes without animating again.
            if (this.m_needs_to_transition_out)
            {
                yield return base.mach_transition_off();
            }
        }

        /// <summary>
        /// The node id is the enum value's name, the display text comes from the pair, and the
        /// payload is the enum value itself, which the GetPayloadById requests later return.
        /// </summary>
        public static MachVListBasicControlNode make_control_node<T>(TrackSettingsConfig.EnumStringPair<T> p)
        {
            T genericTypeCheck = p.t;
            return new MachVListBasicControlNode(genericTypeCheck.ToString(), p.displayText, p.t);
        }

        /// <summary>
        /// These overloads look up the info pair for a single value, so they give the same id as
        /// the list entry for that value.
        /// </summary>
        public static MachVListBasicControlNode make_control_node(TrackSettingsConfig.WearFactorType wear_factor)
        {
            return make_control_node<TrackSettingsConfig.WearFactorType>(TrackSettingsConfig.GetWearFactorInfo(wear_factor));
        }

        public static MachVListBasicControlNode make_control_node(TrackSettingsConfig.RaceLengthType race_length)
        {
            return make_control_node<TrackSettingsConfig.RaceLengthType>(TrackSettingsConfig.GetRaceLengthInfo(race_length));
        }
    }
}
