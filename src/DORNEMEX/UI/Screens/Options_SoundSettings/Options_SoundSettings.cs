/*
 * Builds the sound options list from the player's saved settings, the jingle and announcer players
 * and the platform's speaker capabilities, then answers named requests with each row's current
 * value. mach_init must create the SliderHelper before init_settings_controller, because the list
 * includes sliders made by m_sh.MakeSlider. The navigation actions move the controller's selection
 * and then refresh the help panel from help_dict. "SetDefaults" writes values from default
 * settings back into the same rows through the same ids. Update shows the jingle test icon on
 * every frame that a jingle is playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Options_SoundSettings
{
    // ================================================================================
    // OPTIONS_SOUNDSETTINGS SCREEN HANDLER
    // ================================================================================
    public class Options_SoundSettingsReturn : HandlerReturn
    {
        public enum ReturnValue : int
        {
            EXIT,
            NONE,
        }

        public ReturnValue selection;

        public Options_SoundSettingsReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    // ================================================================================
    // OPTIONS_SOUNDSETTINGS SCREEN VIEW
    // ================================================================================
    public class Options_SoundSettings : AMachScreen
    {
        /// <summary>
        /// Chooses which MachVListSubDataElement constructor make_data_element uses. DISABLED
        /// passes three false flags to the long constructor.
        /// </summary>
        enum DataElementState : int { ENABLED, DISABLED };

        [SerializeField] private MachBasicVerticalListController m_sound_settings_controller = null;
        [SerializeField] private GameObject m_jingle_test_icon = null;
        [SerializeField] private Elements.ButtonPrompt m_preview_button = null;
        [SerializeField] private Elements.MachElements.HelpText m_help_text = null;
        [SerializeField, TextArea] private string m_jingle_help = null;
        [SerializeField, TextArea] private string m_spotter_help = null;

        /// <summary>
        /// Maps a row id to its help text. mach_init adds only the jingle select and announcer
        /// rows, so every other row shows no help.
        /// </summary>
        private LiteDictionary<string, string> help_dict = new LiteDictionary<string, string>();

        private SliderHelper m_sh;

        /// <summary>
        /// Each id is both the row title and the key used by GetPayloadById and
        /// SetSubControlSelectedById, so renaming one changes the label and every lookup together.
        /// </summary>
        private const string MUSIC_ID = "Music Volume";
        private const string RACE_MUSIC_ID = "Race Music";
        private const string EFFECTS_ID = "Effects Volume";
        private const string SPOTTER_VOL_ID = "Announcer Volume";
        private const string JINGLE_VOL_ID = "Win Music Volume";
        private const string JINGLE_SELECT_ID = "Win Music";
        private const string SPOTTER_ID = "Announcer";
        private const string SPOTTER_OUT_ID = "Announcer Output";

        private const string CROWD_LEVEL_ID = "Crowd Level";
        private const string WALL_REVERB_ID = "Wall Reverb";
        private const string BASS_BOOST_ID = "Bass Boost";

        /// <summary>
        /// The step for the volume rows: create_slider_control_nodes(0, 100, 10) yields 11 nodes
        /// labelled "0" through "100".
        /// </summary>
        private const int COUNT_BY_TENS = 10;

        /// <summary>
        /// Returns false, so the Victory Anthem category and both jingle rows are built disabled.
        /// </summary>
        private static bool are_jingle_controls_enabled()
        {
            return false;
        }

        /// <summary>
        /// Returns false, so the announcer selection row is built disabled.
        /// </summary>
        private static bool are_multiple_announcers_available()
        {
            return false;
        }

        /// <summary>
        /// The name is used as label, id and selected id for the output row. Any value not listed
        /// here gives an empty string.
        /// </summary>
        private static string get_spotter_output_name(GameState.Settings.SpeakerOutput output)
        {
            switch (output)
            {
                case GameState.Settings.SpeakerOutput.CONTROLLER: return "Wireless Controller";
                case GameState.Settings.SpeakerOutput.SPEAKERS: return "Speakers";
                case GameState.Settings.SpeakerOutput.HEADPHONES: return "Headphones";
                default: return "";
            }
        }

        /// <summary>
        /// The help text is refreshed after the move, so it describes the newly selected row.
        /// </summary>
        private void select_up()
        {
            m_sound_settings_controller.SelectUp();
            update_help_text();
        }

        private void select_down()
        {
            m_sound_settings_controller.SelectDown();
            update_help_text();
        }

        /// <summary>
        /// Runs as a coroutine. The help text is updated only once the controller's SelectLeft has
        /// finished.
        /// </summary>
        private IEnumerator select_left()
        {
            yield return m_sound_settings_controller.SelectLeft();
            update_help_text();
        }

        private IEnumerator select_right()
        {
            yield return m_sound_settings_controller.SelectRight();
            update_help_text();
        }

        /// <summary>
        /// Reads the row's payload as an int. The music, race music, effects, announcer and win
        /// music volume requests all go through here.
        /// </summary>
        private int get_volume(string id)
        {
            return m_sound_settings_controller.GetPayloadById<int>(id);
        }

        private int get_music_volume()
        {
            return get_volume(MUSIC_ID);
        }

        private int get_race_music_volume()
        {
            return get_volume(RACE_MUSIC_ID);
        }

        private int get_effects_volume()
        {
            return get_volume(EFFECTS_ID);
        }

        private int get_spotter_volume()
        {
            return get_volume(SPOTTER_VOL_ID);
        }

        /// <summary>
        /// Crowd level and wall reverb are read through the SliderHelper rather than as a raw
        /// payload, because those rows were built by m_sh.
        /// </summary>
        private float get_crowd_level()
        {
            return m_sh.GetValFromController(m_sound_settings_controller, CROWD_LEVEL_ID);
        }

        private float get_wall_reverb()
        {
            return m_sh.GetValFromController(m_sound_settings_controller, WALL_REVERB_ID);
        }

        private bool get_bass_boost()
        {
            return m_sound_settings_controller.GetPayloadById<bool>(BASS_BOOST_ID);
        }

        private int get_jingle_volume()
        {
            return get_volume(JINGLE_VOL_ID);
        }

        private string get_jingle_name()
        {
            return m_sound_settings_controller.GetPayloadById<string>(JINGLE_SELECT_ID);
        }

        private string get_spotter()
        {
            return m_sound_settings_controller.GetPayloadById<string>(SPOTTER_ID);
        }

        private GameState.Settings.SpeakerOutput get_spotter_output()
        {
            return m_sound_settings_controller.GetPayloadById<GameState.Settings.SpeakerOutput>(SPOTTER_OUT_ID);
        }

        /// <summary>
        /// Builds defaults for the player's current experience setting and selects each row by the
        /// text of its value, for example musicVolume 70 selects "70". The win music row takes the
        /// jingle the player currently has selected rather than a default. The announcer selection
        /// row is left as it is.
        /// </summary>
        private IEnumerator restore_default_settings()
        {
            GameState.Settings.Data default_settings = GameState.Settings.Defaults.MakeDefaults(GSProxy.playerState.GetSettingsData().experience);
            m_sound_settings_controller.SetSubControlSelectedById(MUSIC_ID, default_settings.musicVolume.ToString());
            m_sound_settings_controller.SetSubControlSelectedById(RACE_MUSIC_ID, default_settings.raceMusicVolume.ToString());
            m_sound_settings_controller.SetSubControlSelectedById(EFFECTS_ID, default_settings.sfxVolume.ToString());
            m_sound_settings_controller.SetSubControlSelectedById(SPOTTER_VOL_ID, default_settings.spotterVolume.ToString());
            m_sound_settings_controller.SetSubControlSelectedById(JINGLE_VOL_ID, default_settings.jingleVolume.ToString());
            m_sound_settings_controller.SetSubControlSelectedById(JINGLE_SELECT_ID, DORNEMEX.AudioSystem.DORNEMEXAudio.jinglePlayer.GetSelectedPlayerJingle());
            m_sound_settings_controller.SetSubControlSelectedById(SPOTTER_OUT_ID, get_spotter_output_name(default_settings.spotterOutput));

            //These helper sliders get initialized with their backing data, so we need to update the base data here.
            m_sh.SetValInController(m_sound_settings_controller, CROWD_LEVEL_ID, default_settings.sfx_crowdLevel);
            // Written through the helper for the same reason as in init_settings_controller.
            m_sh.SetValInController(m_sound_settings_controller, WALL_REVERB_ID, default_settings.sfx_wallReverb);

            // The bool is selected by its ToString text, "True" or "False".
            m_sound_settings_controller.SetSubControlSelectedById(BASS_BOOST_ID, default_settings.sfx_bassBoost.ToString());

            // Nothing here waits. It is a coroutine only so it can be registered with
            // RegisterAction.
            yield break;
        }

        /// <summary>
        /// A preview is allowed only while the win music selection row has focus. The preview
        /// button's visibility follows the same test.
        /// </summary>
        private bool should_allow_preview()
        {
            return m_sound_settings_controller.GetCurrentSelectedID() == JINGLE_SELECT_ID;
        }

        private void show_hide_preview_button()
        {
            m_preview_button.gameObject.SetActive(should_allow_preview());
        }

        /// <summary>
        /// Each jingle's id is passed as the first and third arguments and its name as the second.
        /// </summary>
        private List<MachVListBasicControlNode> create_jingle_control_nodes(List<AudioSystem.JingleFontendInfo> jingles)
        {
            return jingles.ConvertAll<MachVListBasicControlNode>(x => new MachVListBasicControlNode(x.id,x.name,x.id));
        }

        private List<MachVListBasicControlNode> create_spotter_control_nodes(List<string> spotters)
        {
            return spotters.ConvertAll<MachVListBasicControlNode>(x => new MachVListBasicControlNode(x, x, x));
        }

        /// <summary>
        /// An output is listed only when all of its bits are set in the capability mask. For
        /// example, caps of SPEAKERS|HEADPHONES list those two and skip CONTROLLER. An enum member
        /// with no bits set would always pass this test.
        /// </summary>
        private List<MachVListBasicControlNode> create_spotter_output_control_nodes()
        {
            List<MachVListBasicControlNode> nodes = new List<MachVListBasicControlNode>();
            GameState.Settings.SpeakerOutput supported = PlatformProxy.platformUserFeatures.GetControllerAudio().GetCaps();
            foreach (GameState.Settings.SpeakerOutput entry in Enum.GetValues(typeof(GameState.Settings.SpeakerOutput)))
            {
                if ((supported & entry) == entry)
                {
                    string name = get_spotter_output_name(entry);
                    nodes.Add(new MachVListBasicControlNode(name, name, entry));
                }
            }
            return nodes;
        }

        /// <summary>
        /// The loop includes max_value, and index counts from 0. For example, (0, 100, 10) gives
        /// indices 0 to 10 with labels "0" to "100". step_value must be positive or the loop never
        /// ends.
        /// </summary>
        private List<MachVListBasicControlNode> create_slider_control_nodes(int min_value, int max_value, int step_value)
        {
            List<MachVListBasicControlNode> nodes = new List<MachVListBasicControlNode>();
            int index = 0;
            for(int i = min_value; i <= max_value; i += step_value)
            {
                nodes.Add(MachDataElementUtil.CreateControlNode<int>(index,i.ToString()));
                ++index;
            }
            return nodes;
        }

        /// <summary>
        /// Defines the two float sliders, each using its id for both of the first two arguments and
        /// passing 0, 1 and 0.1.
        /// </summary>
        private static SliderHelper create_slider_helper()
        {
            return new SliderHelper(
                    new List<SliderHelper.SliderDef>() {
                        new SliderHelper.SliderDef(CROWD_LEVEL_ID, CROWD_LEVEL_ID, 0, 1f, 0.1f),
                        new SliderHelper.SliderDef(WALL_REVERB_ID, WALL_REVERB_ID, 0, 1f, 0.1f),
                    }
                );
        }

        private MachVListSubDataElement make_data_element(string title, List<MachVListBasicControlNode> values, string selected_id, DataElementState state = DataElementState.ENABLED)
        {
            if (state != DataElementState.ENABLED)
                return new MachVListSubDataElement(title, title, values, false, false, false, selected_id);
            return new MachVListSubDataElement(title, title, values, selected_id);
        }

        /// <summary>
        /// Counts the supported outputs with the same bitmask test as
        /// create_spotter_output_control_nodes. The output row is enabled only if more than one
        /// output passes. For example, caps holding only SPEAKERS give a count of 1, so the row is
        /// disabled. The order of the list is the display order, and MUSIC_ID is selected first.
        /// </summary>
        private void init_settings_controller()
        {
            GameState.Settings.Data settings = DORNEMEX.GameState.GSProxy.playerState.GetSettingsData();

            List<AudioSystem.JingleFontendInfo> jingles = DORNEMEX.AudioSystem.DORNEMEXAudio.jinglePlayer.GetAllJingles();
            List<string> spotters = DORNEMEX.AudioSystem.DORNEMEXAudio.spotterPlayer.GetAllSpotters();

            GameState.Settings.SpeakerOutput supported = PlatformProxy.platformUserFeatures.GetControllerAudio().GetCaps();
            int output_count = 0;
			foreach (GameState.Settings.SpeakerOutput entry in Enum.GetValues(typeof(GameState.Settings.SpeakerOutput)))
            {
                if ((supported & entry) == entry) output_count++;
            }
            DataElementState spotter_out_state = output_count > 1 ? DataElementState.ENABLED : DataElementState.DISABLED;

            string[] present_labels = { "Off", "On" };

			bool jingle_ctrls_enabled = are_jingle_controls_enabled();
			DataElementState jingle_ctrls_state = jingle_ctrls_enabled ? DataElementState.ENABLED : DataElementState.DISABLED;

			DataElementState announcer_state = are_multiple_announcers_available() ? DataElementState.ENABLED : DataElementState.DISABLED;

            List<MachVListSubDataElement> ae = new List<MachVListSubDataElement>
            {
                MachDataElementUtil.MakeVListCategory("AUDIO"),
                make_data_element(MUSIC_ID, create_slider_control_nodes(0,100,COUNT_BY_TENS), settings.musicVolume.ToString()),
                make_data_element(EFFECTS_ID, create_slider_control_nodes(0,100,COUNT_BY_TENS), settings.sfxVolume.ToString()),

                new MachVListCategory("Victory Anthem ID", JINGLE_SELECT_ID, jingle_ctrls_enabled, jingle_ctrls_enabled, jingle_ctrls_enabled),
                make_data_element(JINGLE_SELECT_ID, create_jingle_control_nodes(jingles), DORNEMEX.AudioSystem.DORNEMEXAudio.jinglePlayer.GetSelectedPlayerJingle(), jingle_ctrls_state),
                make_data_element(JINGLE_VOL_ID, create_slider_control_nodes(0,100,COUNT_BY_TENS), settings.jingleVolume.ToString(),jingle_ctrls_state),

                MachDataElementUtil.MakeVListCategory("Announcer ID", SPOTTER_ID),
                make_data_element(SPOTTER_ID, create_spotter_control_nodes(spotters), DORNEMEX.AudioSystem.DORNEMEXAudio.spotterPlayer.GetCurrentSpotter(), announcer_state),
                make_data_element(SPOTTER_VOL_ID, create_slider_control_nodes(0,100,COUNT_BY_TENS), settings.spotterVolume.ToString()),
                make_data_element(SPOTTER_OUT_ID, create_spotter_output_control_nodes(), get_spotter_output_name(settings.spotterOutput), spotter_out_state),

				MachDataElementUtil.MakeVListCategory("In-Game Effects ID", "In-Game Effects"),
                make_data_element(RACE_MUSIC_ID, create_slider_control_nodes(0,100,COUNT_BY_TENS), settings.raceMusicVolume.ToString()),

                m_sh.MakeSlider(CROWD_LEVEL_ID),
                m_sh.MakeSlider(WALL_REVERB_ID),
                make_data_element(BASS_BOOST_ID, MachDataElementUtil.CreateBoolControlNodes(present_labels, false), settings.sfx_bassBoost.ToString())
            };
			// The helper sliders start from their own backing data, so the saved values are
			// written into them only after the controller is initialised.
			m_sound_settings_controller.Initialize(ae, MUSIC_ID, m_anim_system);

			//These helper sliders get initialized with their backing data, so we need to update the ui after their creation.
			m_sh.SetValInController(m_sound_settings_controller, CROWD_LEVEL_ID, settings.sfx_crowdLevel);
            m_sh.SetValInController(m_sound_settings_controller, WALL_REVERB_ID, settings.sfx_wallReverb);
        }

        /// <summary>
        /// m_sh must exist before init_settings_controller runs. help_dict is filled before the
        /// final update_help_text, so the first selection shows the correct help.
        /// </summary>
        protected override void mach_init()
        {
            m_sh = create_slider_helper();
            init_settings_controller();

            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterAction("SelectRight", select_right);

            m_msg_handler_registry.RegisterRequest<int>("GetMusicVolume", get_music_volume);
            m_msg_handler_registry.RegisterRequest<int>("GetRaceMusicVolume", get_race_music_volume);
            m_msg_handler_registry.RegisterRequest<int>("GetEffectsVolume", get_effects_volume);
            m_msg_handler_registry.RegisterRequest<int>("GetSpotterVolume", get_spotter_volume);
            m_msg_handler_registry.RegisterRequest<int>("GetJingleVolume", get_jingle_volume);
            m_msg_handler_registry.RegisterRequest<string>("GetJingleName", get_jingle_name);
            m_msg_handler_registry.RegisterRequest<string>("GetSpotter", get_spotter);
            m_msg_handler_registry.RegisterRequest<GameState.Settings.SpeakerOutput>("GetSpotterOutput", get_spotter_output);

            m_msg_handler_registry.RegisterRequest<float>("GetCrowdLevel", get_crowd_level);
            m_msg_handler_registry.RegisterRequest<float>("GetWallReverb", get_wall_reverb);
            m_msg_handler_registry.RegisterRequest<bool>("GetBassBoost", get_bass_boost);

            m_msg_handler_registry.RegisterImmediateAction("ShowHidePreviewButton", show_hide_preview_button);
            m_msg_handler_registry.RegisterRequest<bool>("AllowPreviewJingle", should_allow_preview);

            // Registered as a coroutine action, unlike the immediate selection actions.
            m_msg_handler_registry.RegisterAction("SetDefaults", restore_default_settings);
     
            help_dict.Add(JINGLE_SELECT_ID, m_jingle_help);
            help_dict.Add(SPOTTER_ID, m_spotter_help);

            update_help_text();
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return m_sound_settings_controller.TransitionOn();
        }

        protected override IEnumerator mach_transition_off()
        {
            yield return m_sound_settings_controller.TransitionOff();
        }

        /// <summary>
        /// Runs every frame, so the icon tracks the jingle player's playing state.
        /// </summary>
        void Update()
        {
            m_jingle_test_icon.gameObject.SetActive(DORNEMEX.AudioSystem.DORNEMEXAudio.jinglePlayer.IsPlaying());
        }

        private string get_current_menu_selection()
        {
            return m_sound_settings_controller.GetCurrentSelectedID();
        }

        /// <summary>
        /// When the selected id has no entry, should_display is false and the title is empty. When
        /// text exists, the title is "About " plus the id, for example "About Announcer".
        /// </summary>
        private void update_help_text()
        {
            string key = get_current_menu_selection();
            string display_text;
            bool should_display = help_dict.TryGetValue(key, out display_text);

            m_help_text.SetDisplay(should_display, string.IsNullOrEmpty(display_text) ? "" : "About " + key, display_text, m_anim_system);
        }
    }
}
