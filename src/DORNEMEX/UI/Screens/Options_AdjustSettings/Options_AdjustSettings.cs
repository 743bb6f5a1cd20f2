/*
 * Builds and runs a scrolling settings list that a calling screen drives only through named
 * messages. The caller first sends "InitializeButtons", which runs init_settings_controller: it
 * reads the stored player and track settings, builds one row per option with the current value
 * selected, hides rows that policy keeps from the user, and fills the help lookup. After that, the
 * "Set…" messages move row selections by building the same node ids the list was built with. The
 * "Get…" requests read the selected payloads back, and get_gamesettings gathers all of them into
 * one GameSettings. m_settings_controller is the shared state behind every handler, and each
 * handler finds its row by a fixed string id, so those ids must match across building, setting,
 * reading and the help lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.Utility;
using TMPro;
using DamageSettings = DORNEMEX.TrackSettingsConfig.DamageSettings;
using RaceLengthType = DORNEMEX.TrackSettingsConfig.RaceLengthType;
using WearFactorType = DORNEMEX.TrackSettingsConfig.WearFactorType;
using FlagSettingsType = DORNEMEX.TrackSettingsConfig.FlagSettingsType;
using EnableStagesType = DORNEMEX.TrackSettingsConfig.EnableStagesType;

namespace DORNEMEX.UI.Screens.Options_AdjustSettings
{
    /// <summary>
    /// The screen stores no option values of its own. Each value lives as the selected node of a
    /// row in m_settings_controller and is read back from there on request.
    /// </summary>
    public class Options_AdjustSettings : AMachScreen
    {
        /* in the case of AI Factor, be sure to use the string id AI Difficulty           */
        /* in the case of custom difficulty, the string id for access is Custom Difficulty*/

        const string AI_FACTOR_LABEL = "AI Difficulty";
        const string CAREER_AI_FACTOR_LABEL = "Career AI Difficulty";
        /// <summary>
        /// This is the display label of the Custom Difficulty row, and its leading spaces are part
        /// of the text shown. The row id stays "Custom Difficulty", and that id is the one setters,
        /// getters and help lookup use.
        /// </summary>
        const string AI_CUSTOM_LABEL = "    Custom Difficulty";
        /// <summary>
        /// This text is written into the title bar's text component, but only when the screen is
        /// put into the STANDALONE context.
        /// </summary>
        const string STANDALONE_TITLE = "SETTINGS";

        /// <summary>
        /// Created in mach_init with one slider definition, for "Car Shake Effect". It builds that
        /// row, sets its value and reads it back, so mach_init must run before
        /// init_settings_controller or get_gamesettings.
        /// </summary>
        SliderHelper m_sh; 

        /// <summary>
        /// The list holds every row. mach_init binds its ResetScrollWindow to a message at
        /// registration time, so this serialized reference must already be assigned when mach_init
        /// runs.
        /// </summary>
        [SerializeField]
        MachBasicVerticalListController m_settings_controller;

        /// <summary>
        /// Turned on at the start of mach_transition_on and turned off in mach_transition_off.
        /// </summary>
        [SerializeField]
        GameObject m_button_prompt_controller;

        /// <summary>
        /// The accept button is the only one of the three prompts checked for null before use.
        /// show_back_button, show_default_button and set_defalut_button dereference the other two
        /// directly, so those must be assigned.
        /// </summary>
        [SerializeField]
        ButtonPrompt m_accept_button;

        [SerializeField]
        ButtonPrompt m_back_button;

        [SerializeField]
        ButtonPrompt m_default_button;

        /// <summary>
        /// m_standalone_parent, m_standalone_rect_xf and m_standalone_bg are read only in
        /// set_screen_context. The list is moved under m_standalone_parent and given
        /// m_standalone_rect_xf's layout values.
        /// </summary>
        [SerializeField]
        RectTransform m_standalone_parent;
        
        [SerializeField]
        RectTransform m_standalone_rect_xf;
        
        [SerializeField]
        Image m_standalone_bg;

        /// <summary>
        /// Shown with STANDALONE_TITLE written into its first TextMeshProUGUI child in standalone
        /// context, and hidden in every other context.
        /// </summary>
        [SerializeField]
        GameObject m_standalone_title_bar; 
      
        [SerializeField]
        HelpText m_help_text;
        /// <summary>
        /// Each help string below is entered into help_dict under a row id in
        /// init_settings_controller. The AI factor entry takes the career string instead when
        /// career mode is active at that moment.
        /// </summary>
        [SerializeField,TextArea]
        string m_ai_factor_help;
        [SerializeField,TextArea]
        string m_career_ai_factor_help;

        [SerializeField,TextArea]
        string m_ai_custom_help;
        [SerializeField,TextArea]
        string m_difficulty_preset_help;
        [SerializeField,TextArea]
        string m_damage_help;
        [SerializeField,TextArea]
        string m_tire_wear_help;
        [SerializeField,TextArea]
        string m_player_wear_help;
        [SerializeField,TextArea]
        string m_player_grip_help;
        [SerializeField,TextArea]
        string m_race_length_help;
        [SerializeField,TextArea]
        string m_flag_help;
        [SerializeField,TextArea]
        string m_transmission_help;
        [SerializeField,TextArea]
        string m_antilock_brakes_help;
        [SerializeField,TextArea]
        string m_split_screen_help;
        [SerializeField,TextArea]
        string m_championship_mode_help;
        [SerializeField,TextArea]
        string m_career_mode_help;
        [SerializeField,TextArea]
        string m_qualify_settings_help;
        [SerializeField,TextArea]
        string m_enable_stages_help;
        [SerializeField,TextArea]
        string m_carhat_help;
        [SerializeField,TextArea]
        string m_shake_amt_help;

        /// <summary>
        /// Starts true. show_menu sets it true after transitioning on, and hide_menu sets it false
        /// after transitioning off, so a second hide skips the transition work in
        /// mach_transition_off.
        /// </summary>
        bool m_needs_to_transition_out = true;

        // maps menu arguments to help text.
        LiteDictionary<string,string> help_dict = 
            new LiteDictionary<string, string>();

        #region messages
        /// <summary>
        /// The help panel is refreshed after every move, so it always describes the row that is
        /// selected now.
        /// </summary>
        void select_up()
        {
            m_settings_controller.SelectUp();
            update_help_text();
        }

        void select_down()
        {
            m_settings_controller.SelectDown();
            update_help_text();
        }

        /// <summary>
        /// This is a coroutine registered with RegisterAction. It waits for the controller's left
        /// step to finish before it refreshes the help. That order matters for the Custom
        /// Difficulty medal line, which is worked out from the value just chosen.
        /// </summary>
        IEnumerator select_left()
        {
            yield return m_settings_controller.SelectLeft();
            update_help_text();
        }

        IEnumerator select_right()
        {
            yield return m_settings_controller.SelectRight();
            update_help_text();
        }
        #endregion

        /// <summary>
        /// T must match the payload type stored in the row's nodes, for example Experience for
        /// "Difficulty Preset" and int for "Custom Difficulty".
        /// </summary>
        T get_payload<T>(string id)
        {
            return m_settings_controller.GetPayloadById<T>(id);
        }

        /// <summary>
        /// Registered as the "GetPayloadById" request. It only fits rows whose node payloads are
        /// ints.
        /// </summary>
        int get_int_payload_by_id(string id)
        {
            return m_settings_controller.GetPayloadById<int>(id);
        }

        bool get_bool_payload_by_id(string id)
        {
            return m_settings_controller.GetPayloadById<bool>(id);
        }

        /// <summary>
        /// Each typed getter here fixes T to one enum type so that it can be registered as a
        /// request with that concrete return type in mach_init.
        /// </summary>
        TrackSettingsConfig.RaceLengthType get_race_length(string id)
        {
            return m_settings_controller.GetPayloadById<TrackSettingsConfig.RaceLengthType>(id);
        }

        TrackSettingsConfig.WearFactorType get_tire_wear(string id)
        {
            return m_settings_controller.GetPayloadById<TrackSettingsConfig.WearFactorType>(id);
        }

        PhysType.PlayerTireWear get_player_wear(string id)
        {
            return m_settings_controller.GetPayloadById<PhysType.PlayerTireWear>(id);
        }

        PhysType.PlayerTireWearGripFalloff get_player_grip(string id)
        {
            return m_settings_controller.GetPayloadById<PhysType.PlayerTireWearGripFalloff>(id);
        }

        TrackSettingsConfig.FlagSettingsType get_flags(string id)
        {
            return m_settings_controller.GetPayloadById<TrackSettingsConfig.FlagSettingsType>(id);
        }

        TrackSettingsConfig.EnableStagesType get_enable_stages(string id)
        {
            return m_settings_controller.GetPayloadById<TrackSettingsConfig.EnableStagesType>(id);
        }

        /// <summary>
        /// Reads the selected value of the Custom Difficulty row. get_extra_text uses it to work
        /// out the medal level shown in the help.
        /// </summary>
        int get_ai_custom()
        {
            return get_int_payload_by_id("Custom Difficulty");
        }

        DORNEMEX.GameState.Settings.Experience get_difficulty_preset()
        {
            return m_settings_controller.GetPayloadById<DORNEMEX.GameState.Settings.Experience>("Difficulty Preset");
        }

        TrackSettingsConfig.DamageSettings get_damage(string id)
        {
            return m_settings_controller.GetPayloadById<TrackSettingsConfig.DamageSettings>(id);
        }

        TrackSettingsConfig.AIFactorType get_ai_factor(string id)
        {
            return m_settings_controller.GetPayloadById<TrackSettingsConfig.AIFactorType>(id);
        }

        #region requests

        /// <summary>
        /// One getter serves all three qualify rows; the caller passes the row id to choose which
        /// one.
        /// </summary>
        DORNEMEX.GameState.Settings.PQRSetting get_mode_setting(string id)
        {
            return m_settings_controller.GetPayloadById<PQRSetting>(id);
        }

        /// <summary>
        /// Builds the result from the current row selections, not from saved data, so it reflects
        /// unsaved changes made on this screen. Each id string must equal the id the row was built
        /// with.
        /// </summary>
        GameSettings get_gamesettings()
        {
            GameSettings gs = new GameSettings();
            gs.experience = get_payload<Experience>("Difficulty Preset");
            gs.damage = get_payload<DamageSettings>("Damage");
            gs.racePQR = get_payload<PQRSetting>("Quick Race Qualify Setting");
            gs.championshipPQR = get_payload<PQRSetting>("Championship Mode Qualify Setting");
            gs.careerPQR = get_payload<PQRSetting>("Career Mode Qualify Setting");
            gs.carHats = get_payload<CarHatSetting>("Car Identifiers");
            gs.automaticTransmission = get_payload<bool>("Transmission");
            gs.absBraking = get_payload<PhysType.ABSBraking>("Brake Smoothing");
            gs.raceLength = get_payload<RaceLengthType>("Race Length");
            gs.wearFactor = get_payload<WearFactorType>("Tire Wear / Fuel Consumption");
            gs.playerTireWear = get_payload<PhysType.PlayerTireWear>("Player Tire Wear Rate");
            gs.playerGrip = get_payload<PhysType.PlayerTireWearGripFalloff>("Player Tire Grip Falloff");
            gs.flagSettings = get_payload<FlagSettingsType>("Flags");
            gs.stages = get_payload<EnableStagesType>("Stages");
            gs.aiFactor = get_payload<TrackSettingsConfig.AIFactorType>(AI_FACTOR_LABEL);
            // customAI always carries a number that matches aiFactor. With CUSTOM it is the Custom
            // Difficulty row's selection. With any other factor it is that factor's own info
            // value, and the Custom Difficulty row is ignored.
            if (gs.aiFactor == TrackSettingsConfig.AIFactorType.CUSTOM) {
                gs.customAI = get_payload<int>("Custom Difficulty");
            } else {
                gs.customAI =  TrackSettingsConfig.GetAIFactorInfo(gs.aiFactor).value;
            }
            // The slider value is read through the helper rather than through a typed payload
            // getter.
            gs.shakeAmt = m_sh.GetValFromController(m_settings_controller, "Car Shake Effect");
            return gs;
        }

        #endregion


        /// <summary>
        /// Copies the layout fields of src onto dst. In RectTransform, anchoredPosition, offsetMin,
        /// offsetMax and sizeDelta depend on one another and on the anchors, so where their effects
        /// overlap, the later assignments set the final layout.
        /// </summary>
        static void copy_rect_xf(ref RectTransform dst, RectTransform src)
        {
            dst.anchoredPosition = src.anchoredPosition;
            dst.anchorMax = src.anchorMax;
            dst.anchorMin = src.anchorMin;
            dst.offsetMax = src.offsetMax;
            dst.offsetMin = src.offsetMin;
            dst.pivot     = src.pivot;
            dst.sizeDelta = src.sizeDelta;
        }

        /// <summary>
        /// Only STANDALONE reparents the list and shows the background and title bar. Every other
        /// context only hides the background and title bar; it does not move the list back to its
        /// previous parent.
        /// </summary>
        void set_screen_context(SettingsScreenContext ctxt)
        {
            switch (ctxt)
            {
                case SettingsScreenContext.STANDALONE: {
                    
                    // change parenting and rect xform values 
                    if (m_standalone_rect_xf != null)
                    {
                        var rxf = m_settings_controller.GetComponent<RectTransform>();
                        // The template's values are copied right after reparenting, so the layout
                        // under the new parent comes from m_standalone_rect_xf and not from where
                        // the list was before.
                        rxf.SetParent(m_standalone_parent);
                        copy_rect_xf(ref rxf, m_standalone_rect_xf);
                    }

                    // show the background required on standalone screen
                    if (m_standalone_bg != null)
                    {
                        m_standalone_bg.enabled = true;
                    }

                    if (m_standalone_title_bar != null)
                    {
                        // show title bar for standalone
                        m_standalone_title_bar.SetActive(true);
                        var tx = m_standalone_title_bar.GetComponentInChildren<TextMeshProUGUI>();
                        if (tx != null)
                        {
                            tx.text = STANDALONE_TITLE;
                            // This break leaves the switch early once the title is set. Without
                            // it, control reaches the break at the end of the case with the same
                            // result.
                            break;
                        }
                    }

                    break;
                }

                default: {
                    // hide back ground for regular use
                    if (m_standalone_bg != null)
                    {
                        m_standalone_bg.enabled = false; 
                    }

                    // hide header too for regular use
                    if (m_standalone_title_bar != null)
                    {
                        m_standalone_title_bar.SetActive(false);
                    }

                    break;
                }

            }
        }

        /// Converts a percent (0.0 - 1.0) lying on a 5% step into its percent_step value
        /// valid percent_step values are 0, 5, 10 ... 100; any other percent gives "0"
        string convert_percent_to_percent_step(float percent)
        {
            // Steps i from 0 to 20 and compares i*0.05 with the input within float tolerance. For
            // example, 0.35 matches at i = 7 and gives "35". Exact equality would miss such values
            // because 0.05 times 7 in float is not exactly 0.35.
            for (int i = 0; i <= 20; i++) {
                if (Mathf.Approximately((((float)i)*0.05f), percent) == true) {
                    return (i * 5).ToString();
                }
            }
            return "0";
        }

        /// <summary>
        /// Rows are added in display order, with a category header before each group. Each row is
        /// given an id, the option nodes and the id of the node to select. The list is then
        /// initialized, the policy-gated rows are hidden, and the help lookup is filled, all in
        /// that order.
        /// </summary>
        void init_settings_controller(ButtonInitializationSettings buttonSettings)
        {
            List<MachVListSubDataElement> settings_data = new List<MachVListSubDataElement>();

            DORNEMEX.GameState.Settings.Data settings = GSProxy.playerState.GetSettingsData();
            DORNEMEX.GameState.TrackSettings.Data track_settings = GSProxy.gameState.GetTrackSettingsData();

            settings_data.Add( MachDataElementUtil.MakeVListCategory("ALL MODES"));

            // The stored preset is selected through its enum name. That is the same form
            // create_difficulty_nodes uses for its node ids.
            settings_data.Add( MachDataElementUtil.MakeVListSubDataElement("Difficulty Preset","Difficulty Preset",
                create_difficulty_nodes(),
                settings.experience.ToString()) );

            // Sets the reset prompt text to the stored preset before the user changes anything.
            set_defalut_button(settings.experience);

            // Transmission and brake smoothing are read from the first entry of perPlayerSettings
            // only.
            DORNEMEX.GameState.Settings.PerPlayerSettings ps = settings.perPlayerSettings[0];
                
            settings_data.Add( MachDataElementUtil.MakeVListSubDataElement("Transmission",
                MachDataElementUtil.CreateBoolControlNodes(
                    Options_AdjustSettingsConstants.TRANSMISSION_LABELS,true),
                ps.automaticTransmission.ToString()));

            settings_data.Add( MachDataElementUtil.MakeVListSubDataElement("Brake Smoothing",
                MachDataElementUtil.CreateControlNodes(typeof(PhysType.ABSBraking),
                    Options_AdjustSettingsConstants.ANTILOCK_BRAKES_LABELS),
                ps.absBraking.ToString()));

            // The two car identifier nodes use their enum names as ids. A null selection is
            // passed, so which node starts selected is left to the controller until set_carhats is
            // called.
            List<MachVListBasicControlNode> carhats = new List<MachVListBasicControlNode>();
            carhats.Add(make_control_node(CarHatSetting.OFF,Options_AdjustSettingsConstants.CARHAT_LABEL_OFF));
            carhats.Add(make_control_node(CarHatSetting.SIMPLE,Options_AdjustSettingsConstants.CARHAT_LABEL_SIMPLE));

            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement("Car Identifiers",carhats,null));

            // Only the slider row is added here. Its value is set after Initialize, once the
            // controller holds the rows.
            settings_data.Add(m_sh.MakeSlider("Car Shake Effect"));

            settings_data.Add( MachDataElementUtil.MakeVListCategory("RACE SETTINGS"));

            // Every available AI factor is offered, except CUSTOM while career mode is active.
            List<MachVListBasicControlNode> aif = new List<MachVListBasicControlNode>();
            var aifs = TrackSettingsConfig.GetAvailableAIFactors();
            for (int i=0; i < aifs.Count; i++)
            {
                bool eligible_for_list = true;
                   if (GSProxy.IsCareerMode() && aifs[i].t == TrackSettingsConfig.AIFactorType.CUSTOM) {
                       eligible_for_list = false;
                   }

                     if (eligible_for_list) { 
                       aif.Add(make_control_node(aifs[i]));
                   }
            }

            // The selected id is built through the same make_control_node path as the list nodes,
            // so the stored factor's id matches one of them. In career mode with a stored CUSTOM
            // factor, that id is not in the list.
            MachVListBasicControlNode vc = make_control_node(track_settings.aiFactor);

            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement(AI_FACTOR_LABEL,AI_FACTOR_LABEL,aif,vc.id));
            // The selected id is the stored integer as text; for example, a custom_ai of 75 gives
            // "75". The AI_CUSTOM_PAYLOADS nodes must use matching ids for the value to show as
            // selected.
            string selected_custom_ai_str = track_settings.custom_ai.ToString();
            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement("Custom Difficulty",AI_CUSTOM_LABEL,
                MachDataElementUtil.CreateControlNodes<int>(Options_AdjustSettingsConstants.AI_CUSTOM_PAYLOADS),selected_custom_ai_str));

            // In career mode the NO_DAMAGE node is removed. RemoveAt needs that node to be present
            // in the list, because an index of -1 would throw.
            var damages = MachDataElementUtil.CreateControlNodes(typeof(DamageSettings),Options_AdjustSettingsConstants.DAMAGE_LABELS);
            if (GSProxy.IsCareerMode())
            {
                int index = damages.FindIndex(p => (DamageSettings)p.payload == TrackSettingsConfig.DamageSettings.NO_DAMAGE);
                damages.RemoveAt(index);
            }
            // If the stored damage is not in the list, FindIndex returns -1. For example,
            // NO_DAMAGE in career mode gives -1, which is clamped to 0, so the first remaining
            // node is selected.
            int list_index = damages.FindIndex(p => (DamageSettings)p.payload == track_settings.damage);
            list_index = DORNEMEXMath.iMax(0,list_index);
            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement("Damage",damages,damages[list_index].id));

            var available_race_lengths = TrackSettingsConfig.GetAvailableRaceLengths();
            List<MachVListBasicControlNode> race_length_data = new List<MachVListBasicControlNode>();
            for (int i=0; i < available_race_lengths.Count; i++)
            {
                // Outside career every length is offered. In career only LENGTH_2 and longer are
                // offered, compared by enum order.
                if (!GSProxy.IsCareerMode() || (GSProxy.IsCareerMode() && available_race_lengths[i].t >= RaceLengthType.LENGTH_2))
                {
                    race_length_data.Add(make_control_node(available_race_lengths[i]));
                }
            }
            vc = make_control_node(track_settings.raceLength);

            // A stored length below LENGTH_2 is not in the career list, so the selection is
            // replaced with the id built from LENGTH_2.
            if (GSProxy.IsCareerMode() && track_settings.raceLength < RaceLengthType.LENGTH_2)
            {
                vc = make_control_node(RaceLengthType.LENGTH_2);
            }
            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement("Race Length",race_length_data,vc.id));

            // All wear factors are offered in every mode, and the stored one is selected through
            // its generated id.
            var available_wear_factors = TrackSettingsConfig.GetAvailableWearFactors();
            List<MachVListBasicControlNode> wear_data = new List<MachVListBasicControlNode>();
            for (int i=0; i < available_wear_factors.Count; i++)
            {
                wear_data.Add(make_control_node(available_wear_factors[i]));
            }
            vc = make_control_node(track_settings.wearFactor);
            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement("Tire Wear / Fuel Consumption",wear_data,vc.id));

            // The enum-based rows select their stored value by enum name. That is the same id form
            // make_control_node uses for these two types.
            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement("Player Tire Wear Rate",
                MachDataElementUtil.CreateControlNodes(typeof(PhysType.PlayerTireWear),
                    Options_AdjustSettingsConstants.PLAYER_WEAR_LABELS), track_settings.playerTireWear.ToString()));
            
            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement("Player Tire Grip Falloff",
                MachDataElementUtil.CreateControlNodes(typeof(PhysType.PlayerTireWearGripFalloff),
                    Options_AdjustSettingsConstants.PLAYER_GRIP_LABELS), track_settings.playerTireWearGripFalloff.ToString()));

            // Flags and stages follow the wear pattern: every available entry is offered, and the
            // stored value is selected by its generated id.
            var available_flag = TrackSettingsConfig.GetAvailableFlagSettings();
            List<MachVListBasicControlNode> flag_data = new List<MachVListBasicControlNode>();
            for (int i=0; i < available_flag.Count; i++)
            {
                flag_data.Add(make_control_node(available_flag[i]));
            }
            vc = make_control_node(track_settings.flag);

            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement("Flags",flag_data,vc.id));

            var available_enable_stages = TrackSettingsConfig.GetAvailableEnableStages();
            List<MachVListBasicControlNode> enable_stages_data = new List<MachVListBasicControlNode>();
            for (int i=0; i < available_enable_stages.Count; i++)
            {
                enable_stages_data.Add(make_control_node(available_enable_stages[i]));
            }
            vc = make_control_node(track_settings.enableStages);

            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement("Stages",enable_stages_data,vc.id));


            // When affectsAllModes is false, all three qualify rows show the label "Qualify
            // Setting". They keep their distinct ids, so reads, writes and help text still target
            // the right row.
            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement("Quick Race Qualify Setting",buttonSettings.affectsAllModes?"Quick Race Qualify Setting":"Qualify Setting",
                create_session_nodes(),
                GameSettings.DetermineAppropriateSession(settings.racePracticeQualify)) );

            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement("Championship Mode Qualify Setting",buttonSettings.affectsAllModes?"Championship Mode Qualify Setting":"Qualify Setting",
                create_session_nodes(),
                GameSettings.DetermineAppropriateSession(settings.championshipPracticeQualify)) );

            settings_data.Add(MachDataElementUtil.MakeVListSubDataElement("Career Mode Qualify Setting",buttonSettings.affectsAllModes?"Career Mode Qualify Setting":"Qualify Setting",
                create_session_nodes(),
                GameSettings.DetermineAppropriateSession(settings.careerPracticeQualify)) );

            // Index 0 is the "ALL MODES" category header, so index 1 is the Difficulty Preset row,
            // which becomes the starting selection.
            string last_select = ((IMachMenuButtonDisplayable)settings_data[1]).GetId();

            // m_anim_system is inherited from the screen base, and the list uses it for its own
            // animation.
            m_settings_controller.Initialize(settings_data,last_select,m_anim_system);

            m_sh.SetValInController(m_settings_controller,"Car Shake Effect",settings.shakeAmt);

            // A policy-hidden row is turned off in three ways — disabled, unselectable and
            // invisible — so navigation cannot land on it.
            if (Policy.IsTransmissionPresentedAsUserFacingOption() == false) {
                m_settings_controller.SetIsEnabledById("Transmission", false);
                m_settings_controller.SetIsSelectableById("Transmission", false);
                m_settings_controller.SetIsVisibleById("Transmission", false);
            }

            if (Policy.IsBrakeSmoothingPresentedAsUserFacingOption() == false) {
                m_settings_controller.SetIsEnabledById("Brake Smoothing", false);
                m_settings_controller.SetIsSelectableById("Brake Smoothing", false);
                m_settings_controller.SetIsVisibleById("Brake Smoothing", false);
            }

            // The career or non-career AI help text is chosen once, at the time the list is built.
            help_dict.Add(AI_FACTOR_LABEL,GSProxy.IsCareerMode()?m_career_ai_factor_help:m_ai_factor_help);
            help_dict.Add("Custom Difficulty",m_ai_custom_help);
            help_dict.Add("Difficulty Preset",m_difficulty_preset_help);
            help_dict.Add("Damage",m_damage_help);
            help_dict.Add("Tire Wear / Fuel Consumption",m_tire_wear_help);
            help_dict.Add("Player Tire Wear Rate",m_player_wear_help);
            help_dict.Add("Player Tire Grip Falloff",m_player_grip_help);
            help_dict.Add("Race Length",m_race_length_help);
            help_dict.Add("Flags",m_flag_help); 
            help_dict.Add("Transmission",m_transmission_help);
            help_dict.Add("Brake Smoothing",m_antilock_brakes_help);
            help_dict.Add("Split Screen Sessions",m_split_screen_help);
            help_dict.Add("Championship Mode Qualify Setting",m_championship_mode_help);
            help_dict.Add("Career Mode Qualify Setting",m_career_mode_help);
            help_dict.Add("Quick Race Qualify Setting",m_qualify_settings_help);
            help_dict.Add("Stages",m_enable_stages_help);
            help_dict.Add("Car Identifiers",m_carhat_help);
            help_dict.Add("Car Shake Effect",m_shake_amt_help);

            // Shows the help for the starting selection, the Difficulty Preset row.
            update_help_text();
        }

        /// <summary>
        /// Applies every field through its own setter. set_difficulty_preset runs first and also
        /// resets the default-button text. set_ai_level sets the Custom Difficulty row from
        /// customAI whatever the factor, and set_ai_factor then selects the factor itself.
        /// </summary>
        void set_gamesettings(GameSettings gs)
        {
            set_difficulty_preset(gs.experience);
            set_damage(gs.damage);
            set_race_mode(gs.racePQR);
            set_championship_mode(gs.championshipPQR);
            set_career_mode(gs.careerPQR);
            set_carhats(gs.carHats);
            set_transmission(gs.automaticTransmission);
            set_abs(gs.absBraking);
            set_ai_level(gs.customAI);
            set_race_length(gs.raceLength);
            set_tire_wear(gs.wearFactor);
            set_player_tire_wear(gs.playerTireWear);
            set_player_tire_grip(gs.playerGrip);
            set_flags(gs.flagSettings);
            set_enable_stages(gs.stages);
            set_ai_factor(gs.aiFactor);
            set_shake_amt(gs.shakeAmt);
        }

        /// <summary>
        /// Builds a node from the factor's info only to get its id. The node is not added to the
        /// list.
        /// </summary>
        void set_ai_factor(TrackSettingsConfig.AIFactorType factor)
        {
            MachVListBasicControlNode n = make_control_node(TrackSettingsConfig.GetAIFactorInfo(factor));
            m_settings_controller.SetSubControlSelectedById(AI_FACTOR_LABEL,n.id);

        }
        /// <summary>
        /// The id is the level as text; for example, 50 gives "50". A level with no matching node
        /// leaves the outcome to the controller.
        /// </summary>
        void set_ai_level(int ai_level)
        {
            MachVListBasicControlNode n = MachDataElementUtil.CreateControlNode(ai_level,ai_level.ToString());
            m_settings_controller.SetSubControlSelectedById("Custom Difficulty",n.id);
        }

        void set_difficulty_preset(DORNEMEX.GameState.Settings.Experience experience)
        {
            m_settings_controller.SetSubControlSelectedById("Difficulty Preset",experience.ToString());
            set_defalut_button(experience);
        }

        /// <summary>
        /// In career mode NO_DAMAGE is not in the list, so it is mapped to LIGHT_DAMAGE before the
        /// row is selected.
        /// </summary>
        void set_damage(TrackSettingsConfig.DamageSettings damage_setting)
        {
            if (GSProxy.IsCareerMode() && damage_setting == TrackSettingsConfig.DamageSettings.NO_DAMAGE)
            {
                damage_setting = TrackSettingsConfig.DamageSettings.LIGHT_DAMAGE;
            }
            // The label array is indexed by the enum's integer value, so DAMAGE_LABELS must list
            // labels in enum order. Only the node's id is used for the selection.
            int damage_label_index = (int) damage_setting; // yes, this is a coincidence 
            MachVListBasicControlNode n = MachDataElementUtil.CreateControlNode(damage_setting,
                Options_AdjustSettingsConstants.DAMAGE_LABELS[damage_label_index]);
            m_settings_controller.SetSubControlSelectedById("Damage",n.id);
        }

        /// <summary>
        /// Like the other enum setters, this builds the id through the same path
        /// init_settings_controller used, so the ids match the list's nodes.
        /// </summary>
        void set_tire_wear(TrackSettingsConfig.WearFactorType tire_wear)
        {
            MachVListBasicControlNode n = make_control_node(TrackSettingsConfig.GetWearFactorInfo(tire_wear));
            m_settings_controller.SetSubControlSelectedById("Tire Wear / Fuel Consumption",n.id);
        }
        void set_player_tire_wear(PhysType.PlayerTireWear player_tire_wear)
        {
            MachVListBasicControlNode n = make_control_node(player_tire_wear);
            m_settings_controller.SetSubControlSelectedById("Player Tire Wear Rate",n.id);
        }
        void set_player_tire_grip(PhysType.PlayerTireWearGripFalloff player_tire_grip)
        {
            MachVListBasicControlNode n = make_control_node(player_tire_grip);
            m_settings_controller.SetSubControlSelectedById("Player Tire Grip Falloff",n.id);
        }


        void set_race_length(TrackSettingsConfig.RaceLengthType race_length)
        {
            MachVListBasicControlNode n = make_control_node(TrackSettingsConfig.GetRaceLengthInfo(race_length));
            m_settings_controller.SetSubControlSelectedById("Race Length",n.id);
        }

        void set_flags(TrackSettingsConfig.FlagSettingsType flag_setting)
        {
            MachVListBasicControlNode n = make_control_node(TrackSettingsConfig.GetFlagSettingsInfo(flag_setting));
            m_settings_controller.SetSubControlSelectedById("Flags",n.id);
        }

        void set_enable_stages(TrackSettingsConfig.EnableStagesType t)
        {
            MachVListBasicControlNode n = make_control_node(TrackSettingsConfig.GetEnableStagesInfo(t));
            m_settings_controller.SetSubControlSelectedById("Stages",n.id);
        }

        /// <summary>
        /// The label is PHYSICS_LABELS[0] for automatic and PHYSICS_LABELS[1] otherwise. Only the
        /// node's id is used for the selection.
        /// </summary>
        void set_transmission(bool uses_automatic)
        {
            MachVListBasicControlNode n = MachDataElementUtil.CreateControlNode<bool>(uses_automatic,uses_automatic?Options_AdjustSettingsConstants.PHYSICS_LABELS[(int)0]:Options_AdjustSettingsConstants.PHYSICS_LABELS[(int)1]);
            m_settings_controller.SetSubControlSelectedById("Transmission",n.id);
        }

        /// <summary>
        /// Brake smoothing and car identifiers are selected directly by enum name, the id form
        /// their nodes were created with.
        /// </summary>
        void set_abs(PhysType.ABSBraking abs)
        {
            m_settings_controller.SetSubControlSelectedById("Brake Smoothing",abs.ToString());
        }

        void set_carhats(CarHatSetting carhats)
        {
            m_settings_controller.SetSubControlSelectedById("Car Identifiers",carhats.ToString());
        }

        /// <summary>
        /// Here the label array is indexed by the enum's integer value, while create_session_nodes
        /// indexes it by the enum's declaration position. The three qualify setters differ only in
        /// the target row id.
        /// </summary>
        void set_race_mode(PQRSetting mode)
        {
            MachVListBasicControlNode n = MachDataElementUtil.CreateControlNode(mode,Options_AdjustSettingsConstants.SESSION_SETTINGS_LABELS[(int)mode]);
            m_settings_controller.SetSubControlSelectedById("Quick Race Qualify Setting",n.id);
        }
        void set_championship_mode(PQRSetting mode)
        {
            MachVListBasicControlNode n = MachDataElementUtil.CreateControlNode(mode,Options_AdjustSettingsConstants.SESSION_SETTINGS_LABELS[(int)mode]);
            m_settings_controller.SetSubControlSelectedById("Championship Mode Qualify Setting",n.id);
        }
        void set_career_mode(PQRSetting mode)
        {
            MachVListBasicControlNode n = MachDataElementUtil.CreateControlNode(mode,Options_AdjustSettingsConstants.SESSION_SETTINGS_LABELS[(int)mode]);
            m_settings_controller.SetSubControlSelectedById("Career Mode Qualify Setting",n.id);
        }
        /// <summary>
        /// Goes through the slider helper rather than SetSubControlSelectedById.
        /// </summary>
        void set_shake_amt(float shake)
        {
            m_sh.SetValInController(m_settings_controller, "Car Shake Effect", shake);
        }

        /// <summary>
        /// Replaces the "RACE SETTINGS" category element with a new one under the same id that
        /// carries the given title.
        /// </summary>
        void set_title_name(string title)
        {
            MachVListCategory cat = MachDataElementUtil.MakeVListCategory("RACE SETTINGS",title);
            m_settings_controller.UpdateDataElement("RACE SETTINGS",cat);
        }

        #region option utils
        bool is_option_selectable(string id)
        {
            return m_settings_controller.GetIsSelectableById(id);
        }

        /// <summary>
        /// A disabled row is neither enabled nor selectable but stays visible.
        /// </summary>
        void set_as_disabled(string id)
        {
            m_settings_controller.SetIsEnabledById(id,false);
            m_settings_controller.SetIsSelectableById(id,false);
        }
        void set_as_enabled(string id)
        {
            m_settings_controller.SetIsEnabledById(id,true);
            m_settings_controller.SetIsSelectableById(id,true);
        }

        /// <summary>
        /// Shows the row first and then enables it, so a row made visible can also be selected.
        /// </summary>
        void set_as_visible(string id)
        {
            m_settings_controller.SetIsVisibleById(id,true);
            set_as_enabled(id);
        }

        /// <summary>
        /// Disables the row before hiding it, so a hidden row can never be selected.
        /// </summary>
        void set_as_hidden(string id)
        {
            set_as_disabled(id);
            m_settings_controller.SetIsVisibleById(id,false);
        }

        void show_accept_button(bool show)
        {
            if (m_accept_button != null) {
                m_accept_button.gameObject.SetActive(show);
            }
        }

        void show_back_button(bool show)
        {
            m_back_button.gameObject.SetActive(show);
        }
        void show_default_button(bool show)
        {
            m_default_button.gameObject.SetActive(show);
        }


        /// <summary>
        /// The prompt is built from the enum member's name; for example, a member named X gives
        /// "Reset to X Preset Defaults".
        /// </summary>
        void set_defalut_button(Experience preset_selected) {
            string button_text = System.Enum.GetName(typeof (Experience), preset_selected);
            m_default_button.SetButtonPromptText("Reset to "+button_text+" Preset Defaults");
        }

        /// <summary>
        /// Hides the preset row and then resets the scroll window, so the list lays itself out
        /// without that row.
        /// </summary>
        void remove_presets()
        {
            set_as_hidden("Difficulty Preset");
            m_settings_controller.ResetScrollWindow();
        }

        #endregion

        #region HelpText

        /// <summary>
        /// Adds extra text only while the Custom Difficulty row is selected. It turns CUSTOM plus
        /// the chosen level into a trophy difficulty level, looks up that level's display text, and
        /// writes a medal sentence using the indefinite article for that text. Any other row gets
        /// an empty string.
        /// </summary>
        string get_extra_text()
        {
            string current = get_current_menu_selection();
            if (current == "Custom Difficulty") {
                var fl = TrackSettingsConfig.GetAIFactorInfo(TrackSettingsConfig.GetTrophyDifficultyLevel(TrackSettingsConfig.AIFactorType.CUSTOM,get_ai_custom()));
                return string.Format("\n\n" +
                    "Currently eligible for {0} <style=\"Accent\">{1} difficulty</style> medal.", 
                    fl.displayText.GetIndefiniteArticle(),
                      fl.displayText);
            }
            return "";
        }

        /// <summary>
        /// A missing key gives found = false and a null help string. Since C# treats null as empty
        /// when concatenating, the body becomes just the extra text, and the "About" header appears
        /// only when the help is non-empty.
        /// </summary>
        void update_help_text()
        {
            string current = get_current_menu_selection();
            string help;
            bool found = help_dict.TryGetValue(current,out help);
            m_help_text.SetDisplay(found, String.IsNullOrEmpty(help)?"":"About "+current.ToString(),
                help+get_extra_text(),
                m_anim_system);
        }
        #endregion

        /// <summary>
        /// Must run before any message arrives, because it creates m_sh and binds every message
        /// name to its handler.
        /// </summary>
        protected override void mach_init()
        {           
            m_sh = new SliderHelper(new List<SliderHelper.SliderDef>
            {
                (new SliderHelper.SliderDef("Car Shake Effect","Car Shake Effect",0f,1f,0.1f)),
            });


            // The immediate actions below run straight away. The coroutine handlers — SelectLeft,
            // SelectRight, ShowMenu and HideMenu — are registered with RegisterAction because they
            // return IEnumerator.
            m_msg_handler_registry.RegisterImmediateAction<SettingsScreenContext>("SetScreenContext", set_screen_context);

            m_msg_handler_registry.RegisterImmediateAction<ButtonInitializationSettings>("InitializeButtons",
                init_settings_controller);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetTitle", set_title_name);
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterAction("ShowMenu", show_menu);
            m_msg_handler_registry.RegisterAction("HideMenu", hide_menu);
            m_msg_handler_registry.RegisterImmediateAction<TrackSettingsConfig.AIFactorType>("SetAIFactor",set_ai_factor);
            m_msg_handler_registry.RegisterImmediateAction<int>("SetAILevel",set_ai_level);
            m_msg_handler_registry.RegisterImmediateAction<DamageSettings>("SetDamage",set_damage);
            m_msg_handler_registry.RegisterImmediateAction<TrackSettingsConfig.WearFactorType>("SetTireWear",set_tire_wear);
            m_msg_handler_registry.RegisterImmediateAction<PhysType.PlayerTireWear>("SetPlayerWear",set_player_tire_wear);
            m_msg_handler_registry.RegisterImmediateAction<PhysType.PlayerTireWearGripFalloff>("SetPlayerGrip",set_player_tire_grip);
            m_msg_handler_registry.RegisterImmediateAction<RaceLengthType>("SetRaceLength",set_race_length);
            m_msg_handler_registry.RegisterImmediateAction<FlagSettingsType>("SetFlags",set_flags);
            m_msg_handler_registry.RegisterImmediateAction<EnableStagesType>("SetEnableStages", set_enable_stages);
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetTransmission",set_transmission);
            m_msg_handler_registry.RegisterImmediateAction<PQRSetting>("SetRaceMode",set_race_mode);
            m_msg_handler_registry.RegisterImmediateAction<PQRSetting>("SetChampionshipMode",set_championship_mode);
            m_msg_handler_registry.RegisterImmediateAction<PQRSetting>("SetCareerMode",set_career_mode);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsDisabled",set_as_disabled);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsEnabled",set_as_enabled);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsVisible",set_as_visible);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsHidden",set_as_hidden);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowAcceptButton",show_accept_button);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowBackButton",show_back_button);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowDefaultButton",show_default_button);
            m_msg_handler_registry.RegisterImmediateAction<Experience>("SetDefaultButton", set_defalut_button);
            m_msg_handler_registry.RegisterImmediateAction("RemovePresets", remove_presets);

            m_msg_handler_registry.RegisterImmediateAction<GameSettings>("SetGameSettings",set_gamesettings);
            m_msg_handler_registry.RegisterImmediateAction<Experience>("SetDifficultyPreset",set_difficulty_preset);
            // The method group is captured when this line runs, which is why m_settings_controller
            // must already be assigned.
            m_msg_handler_registry.RegisterImmediateAction("UpdateScrollWindow",m_settings_controller.ResetScrollWindow);

            #region Queries
            // Each request maps a message name to a typed getter. Most take a row id, while
            // "GetDifficultyPreset", "GetGameSettings" and "CurrentSelection" take no argument.
            m_msg_handler_registry.RegisterRequest<string,bool>("IsOptionSelectable",is_option_selectable);
            m_msg_handler_registry.RegisterRequest<string,int>("GetPayloadById",get_int_payload_by_id);
            m_msg_handler_registry.RegisterRequest<string,bool>("GetBoolPayloadById",get_bool_payload_by_id);
            m_msg_handler_registry.RegisterRequest<Experience>("GetDifficultyPreset",get_difficulty_preset);
            m_msg_handler_registry.RegisterRequest<string,DamageSettings>("GetDamagePayloadById",get_damage);
            m_msg_handler_registry.RegisterRequest<string,RaceLengthType>("GetRacePayloadById",get_race_length);
            m_msg_handler_registry.RegisterRequest<string,WearFactorType>("GetWearPayloadById",get_tire_wear);
            m_msg_handler_registry.RegisterRequest<string,PhysType.PlayerTireWear>("GetPlayerWearPayloadById",get_player_wear);
            m_msg_handler_registry.RegisterRequest<string,PhysType.PlayerTireWearGripFalloff>("GetPlayerGripPayloadById",get_player_grip);
            m_msg_handler_registry.RegisterRequest<string,FlagSettingsType>("GetFlagPayloadById",get_flags);
            m_msg_handler_registry.RegisterRequest<string,EnableStagesType>("GetEnableStages",get_enable_stages);
            m_msg_handler_registry.RegisterRequest<string,TrackSettingsConfig.AIFactorType>("GetAIFactor",get_ai_factor);
            m_msg_handler_registry.RegisterRequest<string,PQRSetting>("GetModeSetting",get_mode_setting);
            m_msg_handler_registry.RegisterRequest<GameSettings>("GetGameSettings",get_gamesettings);
            m_msg_handler_registry.RegisterRequest<string>("CurrentSelection",get_current_menu_selection);   
            #endregion
        }

        /// <summary>
        /// The returned id serves both as the key into help_dict and as the text of the "About"
        /// header.
        /// </summary>
        string get_current_menu_selection()
        {
            return m_settings_controller.GetCurrentSelectedID();
        }


        /// <summary>
        /// show_menu and hide_menu wrap the transitions and record whether the screen is on, which
        /// mach_transition_off checks.
        /// </summary>
        IEnumerator show_menu()
        {
            yield return mach_transition_on();
            m_needs_to_transition_out = true;
        }

        IEnumerator hide_menu()
        {
            yield return mach_transition_off();
            m_needs_to_transition_out = false;
        }

        protected override IEnumerator mach_transition_on()
        {
            m_button_prompt_controller.SetActive(true);
            yield return m_settings_controller.TransitionOn();
        }

        /// <summary>
        /// Does nothing when the screen was already hidden through hide_menu, so the prompts and
        /// list are not turned off twice.
        /// </summary>
        protected override IEnumerator mach_transition_off()
        {
            if (m_needs_to_transition_out)
            {
                m_button_prompt_controller.SetActive(false);
                yield return m_settings_controller.TransitionOff();
            }
        }

    #region MachVListControlNode creation and conversion
    /// <summary>
    /// Both id and label are the percent as text, and the payload is the raw fraction. For example,
    /// 0.5 gives id "50" and payload 0.5.
    /// </summary>
    public static MachVListBasicControlNode make_percent_control_node(float percent)
    {
        string p = (percent*100f).ToString();
        return new MachVListBasicControlNode(p,p,percent);
    }
    /// <summary>
    /// Both info overloads take the id from GetId, the label from displayText and the payload from
    /// t. Every enum-to-node overload below ends in one of them, so ids match between list building
    /// and setters.
    /// </summary>
    public static MachVListBasicControlNode make_control_node<T>(TrackSettingsConfig.EnumStringPair<T> p)
    {
        return new MachVListBasicControlNode(p.GetId(),p.displayText,p.t);
    }

    public static MachVListBasicControlNode make_control_node<T>(TrackSettingsConfig.EnumStringIntSet<T> p)
    {
        return new MachVListBasicControlNode(p.GetId(),p.displayText,p.t);
    }

    public static MachVListBasicControlNode make_control_node(CarHatSetting ch, string label)
    {
        return new MachVListBasicControlNode(ch.ToString(),label,ch);
    }

    public static MachVListBasicControlNode make_control_node(TrackSettingsConfig.AIFactorType ai_factor)
    {
        return make_control_node(TrackSettingsConfig.GetAIFactorInfo(ai_factor));
    }

    public static MachVListBasicControlNode make_control_node(TrackSettingsConfig.WearFactorType wear_factor)
    {
        return make_control_node(TrackSettingsConfig.GetWearFactorInfo(wear_factor));
    }

    /// <summary>
    /// The id is the enum name, the same form init_settings_controller passes as the selected id
    /// through ToString. The label is taken from the array by the enum's integer value.
    /// </summary>
    public static MachVListBasicControlNode make_control_node(PhysType.PlayerTireWear player_wear)
    {
        string _wear = "Unknown";
        _wear = Options_AdjustSettingsConstants.PLAYER_WEAR_LABELS[(int)player_wear];
        return new MachVListBasicControlNode(player_wear.ToString(), _wear, player_wear);
    }

    public static MachVListBasicControlNode make_control_node(PhysType.PlayerTireWearGripFalloff player_grip)
    {
        string _grip = "Unknown";
        _grip = Options_AdjustSettingsConstants.PLAYER_GRIP_LABELS[(int)player_grip];
        return new MachVListBasicControlNode(player_grip.ToString(), _grip, player_grip);
    }

    public static MachVListBasicControlNode make_control_node(TrackSettingsConfig.RaceLengthType race_length)
    {
        return make_control_node(TrackSettingsConfig.GetRaceLengthInfo(race_length));
    }

    public static MachVListBasicControlNode make_control_node(TrackSettingsConfig.FlagSettingsType flag_settings)
    {
        return make_control_node(TrackSettingsConfig.GetFlagSettingsInfo(flag_settings));
    }

    public static MachVListBasicControlNode make_control_node(TrackSettingsConfig.EnableStagesType t)
    {
        return make_control_node(TrackSettingsConfig.GetEnableStagesInfo(t));
    }

    /// <summary>
    /// Enum.GetValues and Enum.GetNames return entries in the same value order, so names[i] belongs
    /// to the i-th value. Each node uses that name as both its id and its label.
    /// </summary>
    List<MachVListBasicControlNode> create_difficulty_nodes()
    {
        List<MachVListBasicControlNode> difficulty_nodes = new List<MachVListBasicControlNode>();

        var e = typeof(DORNEMEX.GameState.Settings.Experience);
        var values = Enum.GetValues(e);
        string[] names = Enum.GetNames(e);
        int enum_index = 0;

        foreach (var experience in values)
        {
            var exp_value = (DORNEMEX.GameState.Settings.Experience)experience;
            difficulty_nodes.Add(new MachVListBasicControlNode(names[enum_index],names[enum_index],exp_value));
            enum_index++;
        }

        return difficulty_nodes;
    }

    /// <summary>
    /// Only RACE_ONLY and PRACTICE_QUICK_QUALIFY are offered. enum_index advances for every value,
    /// including those skipped, so the label index is the value's position in the full enum; for
    /// example, a value declared third uses label 2.
    /// </summary>
    List<MachVListBasicControlNode> create_session_nodes()
    {
        List<MachVListBasicControlNode> session_nodes = new List<MachVListBasicControlNode>();

        var e = typeof(DORNEMEX.GameState.Settings.PQRSetting);
        var values = Enum.GetValues(e);
        string[] names = Enum.GetNames(e);
        int enum_index = 0;

        foreach (var session in values)
        {
            var s = (DORNEMEX.GameState.Settings.PQRSetting)session;

            if (s == DORNEMEX.GameState.Settings.PQRSetting.RACE_ONLY ||
                s == DORNEMEX.GameState.Settings.PQRSetting.PRACTICE_QUICK_QUALIFY)
            {
                session_nodes.Add(new MachVListBasicControlNode(names[enum_index],
                  Options_AdjustSettingsConstants.SESSION_SETTINGS_LABELS[enum_index],
                  s));
            }
            enum_index++;
        }

        return session_nodes;
    }
    #endregion
    }
}
