/*
 * Builds and runs the PC visual settings list. On init it reads the available resolutions, the
 * connected displays and the saved settings data, turns them into rows of a vertical list
 * controller, and saves a snapshot so later edits can be detected. After that, all work goes
 * through message handlers registered in mach_init: a screen handler uses them to move the
 * selection, read row payloads, apply presets and ask whether anything changed. The Quality row
 * drives four indented sub-rows, which setup_default_options locks and fills with preset values
 * unless the preset is CUSTOM. Row ids are the row titles, including the three leading spaces on
 * the sub-rows, so every lookup must use that exact text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;


namespace DORNEMEX.UI.Screens.Options_VisualSettingsPC
{
    public class Options_VisualSettingsPC : AMachScreen
    {
        /// <summary>
        /// Owns every row of the list; all reads and writes of row state below go through it by row
        /// id.
        /// </summary>
        [SerializeField] MachBasicVerticalListController m_visual_settings_controller = null;
        /// <summary>
        /// Shown only while the Screen Adjustment row is the selected row; setup_default_options
        /// switches it.
        /// </summary>
        [SerializeField] GameObject m_screen_corners = null;

        /// <summary>
        /// Filled from Screen.resolutions in init_settings_controller. The Resolution row's int
        /// payload is used as an index into this array, so the row and the array must keep the same
        /// order.
        /// </summary>
        Resolution[] m_resolutions;
        /// <summary>
        /// One "WIDTHxHEIGHT" label per m_resolutions entry at the same index, for example
        /// "1920x1080".
        /// </summary>
        string[] m_resolution_string_list;

        //Toggle Options
        string[] YESNO_LABELS =   new string[] { "No", "Yes" };
        /// <summary>
        /// Index 0 is the off label and index 1 the on label; the Antialiasing, Bloom and Replay
        /// Depth of Field rows use it.
        /// </summary>
        string[] ONOFF_LABELS =   new string[] { "Off", "On" };
        /// <summary>
        /// The VSync row is selected with settings_data.VSync.ToString(), and
        /// restore_default_settings selects "1".
        /// </summary>
        string[] VSYNC_LABELS =   new string[] { "Off", "Every V Blank", "Every Other V Blank" };
        /// <summary>
        /// One name per entry of Display.displays, in the same order, built in
        /// init_settings_controller.
        /// </summary>
        string[] m_display_list;

        void select_up()
        {
            m_visual_settings_controller.SelectUp();
        }

        void select_down()
        {
            m_visual_settings_controller.SelectDown();
        }

        /// <summary>
        /// Left and right change the value of the selected row and are coroutines. mach_init
        /// registers them as actions, while up and down are registered as immediate actions.
        /// </summary>
        IEnumerator select_left()
        {
            yield return m_visual_settings_controller.SelectLeft();
        }

        IEnumerator select_right()
        {
            yield return m_visual_settings_controller.SelectRight();
        }

        /// <summary>
        /// Reads the current value of row id as an int. The typed variants below read rows whose
        /// values carry enum or bool payloads, so the caller picks the variant that matches the
        /// row.
        /// </summary>
        int get_payload_by_id(string id)
        {
            return m_visual_settings_controller.GetPayloadById<int>(id);
        }

        DORNEMEX.GameState.Settings.DORNEMEXQualityLevel get_quality_payload_by_id(string id)
        {
            return m_visual_settings_controller.GetPayloadById<DORNEMEX.GameState.Settings.DORNEMEXQualityLevel>(id);
        }

        DORNEMEX.GameState.Settings.DORNEMEXShadowQuality get_shadow_quality_payload_by_id(string id)
        {
            return m_visual_settings_controller.GetPayloadById<DORNEMEX.GameState.Settings.DORNEMEXShadowQuality>(id);
        }

        bool get_bool_payload_by_id(string id)
        {
            return m_visual_settings_controller.GetPayloadById<bool>(id);
        }

		/// <summary>
		/// Resets only Screen Adjustment (to "60"), Quality (to MEDIUM) and VSync (to "1"), then
		/// reapplies the preset. With MEDIUM, the sub-rows become Antialiasing True, Bloom 1,
		/// Replay Depth of Field True and Shadow Quality MEDIUM. Resolution, Fullscreen and Screen
		/// Number keep their current values.
		/// </summary>
		IEnumerator restore_default_settings()
		{
			m_visual_settings_controller.SetSubControlSelectedById("Screen Adjustment", "60");
			m_visual_settings_controller.SetSubControlSelectedById("Quality", System.Enum.GetName(typeof(DORNEMEX.GameState.Settings.DORNEMEXQualityLevel), DORNEMEX.GameState.Settings.DORNEMEXQualityLevel.MEDIUM));
			m_visual_settings_controller.SetSubControlSelectedById("VSync", "1");
            setup_default_options();
			yield break;
		}

        /// <summary>
        /// Gives each label its array index as an int payload; for example {"Off", "On"} becomes
        /// (0, "Off") and (1, "On").
        /// </summary>
        List<MachVListBasicControlNode> create_control_nodes(string[] labels)
        {
            List<MachVListBasicControlNode> control_nodes = new List<MachVListBasicControlNode>();
            for (int idx = 0; idx < labels.Length; idx++)
            {
                control_nodes.Add(MachDataElementUtil.CreateControlNode<int>(idx, labels[idx]));
            }
            return control_nodes;
        }

        /// <summary>
        /// The payload is the running position, not the slider value: (10, 20, 5) gives (0,"10"),
        /// (1,"15"), (2,"20"). For the (0, 60, 1) call in init, the payload and the label match,
        /// giving 61 nodes. step_value must be positive, otherwise the loop never reaches
        /// max_value.
        /// </summary>
        List<MachVListBasicControlNode> create_slider_control_nodes(int min_value, int max_value, int step_value)
        {
            List<MachVListBasicControlNode> control_nodes = new List<MachVListBasicControlNode>();
            int i = 0;
            for (int slider_pos = min_value; slider_pos <= max_value; slider_pos += step_value)
            {
                control_nodes.Add(MachDataElementUtil.CreateControlNode<int>(i, slider_pos.ToString()));
                i++;
            }
            return control_nodes;
        }

        /// <summary>
        /// The title serves as both arguments, which makes the title the row id used by every *ById
        /// call.
        /// </summary>
        MachVListSubDataElement make_data_element<TPayload>(string title, List<MachVListBasicControlNode> values, string selected_id)
        {
            return new MachVListSubDataElement(title, title, values, selected_id);
        }

        MachVListCategory make_category(string title)
        {
            return new MachVListCategory(title, title);
        }

        /// <summary>
        /// Rounds the mapped value to the nearest whole number so it names one of the integer
        /// slider positions 0 to 60 built for the Screen Adjustment row.
        /// </summary>
        int convert_screenScaleFactor_to_slider(float screenScaleFactor)
        {
            return Mathf.RoundToInt(DORNEMEXMath.Map(0.85f, 1f, 0f, 60f, screenScaleFactor));
        }

        void set_as_selectable(string id)
        {
            m_visual_settings_controller.SetIsEnabledById(id, true);
            m_visual_settings_controller.SetIsSelectableById(id, true);
        }

        /// <summary>
        /// The row stays visible but cannot be reached or changed; set_hidden below also removes it
        /// from view.
        /// </summary>
        void set_as_not_selectable(string id)
        {
            m_visual_settings_controller.SetIsEnabledById(id, false);
            m_visual_settings_controller.SetIsSelectableById(id, false);
        }

        void set_hidden(string id)
        {
            m_visual_settings_controller.SetIsEnabledById(id, false);
            m_visual_settings_controller.SetIsSelectableById(id, false);
            m_visual_settings_controller.SetIsVisibleById(id, false);
        }

        /// <summary>
        /// Turns the Resolution row's payload into a pixel width by indexing m_resolutions. This
        /// works only after init_settings_controller has filled the array.
        /// </summary>
        int get_resolution_x()
        {
            int currres = get_payload_by_id("Resolution");
            return m_resolutions[currres].width;
        }

        int get_resolution_y()
        {
            int currres = get_payload_by_id("Resolution");
            return m_resolutions[currres].height;
		}

        /// <summary>
        /// Syncs dependent UI with the current selection. The corner markers follow the selected
        /// row, and a non-CUSTOM quality preset locks the four sub-rows and forces their values.
        /// Called from restore_default_settings and through the SetupDefaultOptions message.
        /// </summary>
        void setup_default_options()
        {
			if (m_visual_settings_controller.GetCurrentSelectedID() == "Screen Adjustment")
			{
				m_screen_corners.SetActive(true);
			}
			else
			{
				m_screen_corners.SetActive(false);
			}
			var quality = get_quality_payload_by_id("Quality");
			// CUSTOM is the only preset under which the sub-rows can be edited; their values are
			// left as they are.
			if (quality == DORNEMEX.GameState.Settings.DORNEMEXQualityLevel.CUSTOM)
			{
                set_as_selectable("   Antialiasing");
                set_as_selectable("   Bloom");
                set_as_selectable("   Replay Depth of Field");
                set_as_selectable("   Shadow Quality");
			}
			else
			{
                set_as_not_selectable("   Antialiasing");
                set_as_not_selectable("   Bloom");
                set_as_not_selectable("   Replay Depth of Field");
                set_as_not_selectable("   Shadow Quality");
				// LOW turns bloom and replay depth of field off. MEDIUM and HIGH differ only in
				// shadow quality. Antialiasing is on in all three. Any other value changes nothing
				// after the lock.
				switch (quality)
				{
					case DORNEMEX.GameState.Settings.DORNEMEXQualityLevel.LOW:
                        m_visual_settings_controller.SetSubControlSelectedById("   Antialiasing", "True");
                        m_visual_settings_controller.SetSubControlSelectedById("   Bloom", "0");
                        m_visual_settings_controller.SetSubControlSelectedById("   Replay Depth of Field", "False");
                        m_visual_settings_controller.SetSubControlSelectedById("   Shadow Quality", DORNEMEX.GameState.Settings.DORNEMEXShadowQuality.LOW.ToString());
						break;
					case DORNEMEX.GameState.Settings.DORNEMEXQualityLevel.MEDIUM:
                        m_visual_settings_controller.SetSubControlSelectedById("   Antialiasing", "True");
                        m_visual_settings_controller.SetSubControlSelectedById("   Bloom", "1");
                        m_visual_settings_controller.SetSubControlSelectedById("   Replay Depth of Field", "True");
                        m_visual_settings_controller.SetSubControlSelectedById("   Shadow Quality", DORNEMEX.GameState.Settings.DORNEMEXShadowQuality.MEDIUM.ToString());
						break;
					case DORNEMEX.GameState.Settings.DORNEMEXQualityLevel.HIGH:
                        m_visual_settings_controller.SetSubControlSelectedById("   Antialiasing", "True");
                        m_visual_settings_controller.SetSubControlSelectedById("   Bloom", "1");
                        m_visual_settings_controller.SetSubControlSelectedById("   Replay Depth of Field", "True");
                        m_visual_settings_controller.SetSubControlSelectedById("   Shadow Quality", DORNEMEX.GameState.Settings.DORNEMEXShadowQuality.HIGH.ToString());
						break;
				}
			}
		}

        /// <summary>
        /// Maps the stored int flags to the "True"/"False" ids of the bool rows. Only 0 gives
        /// "False", so 2 gives "True" as well.
        /// </summary>
        string convert_to_true_false_string(int val)
        {
            if (val == 0)
            {
                return "False";
            }
            else
            {
                return "True";
            }
        }

        /// <summary>
        /// Builds all rows, hands them to the controller, adjusts row visibility and then saves the
        /// snapshot. The order matters: the visibility calls need initialized rows, and the
        /// snapshot must come last so that HaveMadeChanges ignores the adjustments made here.
        /// </summary>
        void init_settings_controller()
        {
            List<MachVListSubDataElement> data_elements = new List<MachVListSubDataElement>();

            m_resolutions = Screen.resolutions;
            // Array.Resize on a null array creates a new one, so the first call works without a
            // prior allocation.
            System.Array.Resize<string>(ref m_resolution_string_list, m_resolutions.Length);
            for (int i = 0; i < m_resolutions.Length; i++)
            {
                var res = m_resolutions[i];
                m_resolution_string_list[i] = res.width.ToString() + "x" + res.height.ToString();
            }

            System.Array.Resize<string>(ref m_display_list, Display.displays.Length);

			// Index 0 is named "Primary" and index 1 "Secondary". Later indices get a one-based
			// ordinal, so index 2 passes 3 to MakeOrdinalString.
			for (int i = 0; i < Display.displays.Length; i++)
			{
				if (i == 0)
				{
					m_display_list[i] = "Primary";
				}
				else if (i == 1)
				{
					m_display_list[i] = "Secondary";
				}
				else
				{
					m_display_list[i] = DORNEMEX.Utility.StringUtil.MakeOrdinalString(i + 1);
				}
			}

            bool hasMultipleDisplays = m_display_list.Length > 1;

            // With no settings data, no rows are built and the controller is initialized with an
            // empty list.
            DORNEMEX.GameState.Settings.Data settings_data = DORNEMEX.GameState.GSProxy.playerState.GetSettingsData();
            if (settings_data != null)
            {

                // Finds the entry matching the current window size. There is no break, so the last
                // match wins if several entries share a size. With no match, the first entry is
                // selected.
                int currentres = 0;
                for (int i = 0; i < m_resolutions.Length; i++)
                {
                    var res = m_resolutions[i];
                    if (res.width == Screen.width && res.height == Screen.height)
                    {
                        currentres = i;
                    }
                }

                //End Resolution selection
                int current_monitor = PlayerPrefs.GetInt("UnitySelectMonitor");
                // PlayerPrefs.GetInt returns 0 when the key is absent. A stored index outside the
                // current display list, such as one for a display that is no longer connected,
                // falls back to the primary display.
                if (current_monitor < 0 || current_monitor >= m_display_list.Length)
                {
                    current_monitor = 0;
                }

                //create data_elements
                data_elements.Add((MachVListSubDataElement)MachDataElementUtil.MakeVListCategory("SCREEN"));
                // Selected values are passed as strings: index strings for the list rows,
                // "True"/"False" for the bool rows and enum names for the two quality rows.
                data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Resolution", MachDataElementUtil.CreateControlNodes(m_resolution_string_list), currentres.ToString()));
                data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Fullscreen", MachDataElementUtil.CreateBoolControlNodes(YESNO_LABELS), Screen.fullScreen.ToString()));
                data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("VSync", MachDataElementUtil.CreateControlNodes(VSYNC_LABELS), settings_data.VSync.ToString()));
                data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Screen Number", MachDataElementUtil.CreateControlNodes(m_display_list), current_monitor.ToString()));
                // The saved scale factor is converted to a slider position so it matches one of
                // the "0" to "60" nodes.
                data_elements.Add(make_data_element<int>("Screen Adjustment", create_slider_control_nodes(0, 60, 1), convert_screenScaleFactor_to_slider(settings_data.screenScaleFactor).ToString()));
                data_elements.Add((MachVListSubDataElement)MachDataElementUtil.MakeVListCategory("QUALITY"));
                data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Quality", MachDataElementUtil.CreateControlNodes(typeof(DORNEMEX.GameState.Settings.DORNEMEXQualityLevel)), System.Enum.GetName(typeof(DORNEMEX.GameState.Settings.DORNEMEXQualityLevel), settings_data.graphicQuality)));
                // Antialiasing and replay depth of field are stored as ints but shown as bool
                // rows, so they pass through convert_to_true_false_string. Bloom stays an int row
                // and uses its plain number.
                data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("   Antialiasing", MachDataElementUtil.CreateBoolControlNodes(ONOFF_LABELS), convert_to_true_false_string(settings_data.antialiasing)));
                data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("   Bloom", MachDataElementUtil.CreateControlNodes(ONOFF_LABELS), settings_data.bloom.ToString()));
                data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("   Replay Depth of Field", MachDataElementUtil.CreateBoolControlNodes(ONOFF_LABELS), convert_to_true_false_string(settings_data.replayDepthOfFieldEnabled)));
                data_elements.Add(MachDataElementUtil.MakeVListSubDataElement("   Shadow Quality", MachDataElementUtil.CreateControlNodes(typeof(DORNEMEX.GameState.Settings.DORNEMEXShadowQuality)), settings_data.shadowQuality.ToString()));
            }

            // Starts with the Resolution row selected. This call must come before the row
            // adjustments below because they address rows by id.
            m_visual_settings_controller.Initialize(data_elements, "Resolution", m_anim_system);

            //Disable the GUI from appearing if there is only one display
            if (!hasMultipleDisplays)
            {
				// With a single display, the Screen Number row stays visible but is disabled.
				set_as_not_selectable("Screen Number");
            }
            // The Screen Adjustment row is built with its value but hidden at once;
            // restore_default_settings still writes to it.
            set_hidden("Screen Adjustment");
            // Everything up to here becomes the baseline that have_made_changes compares against.
            m_visual_settings_controller.SaveSnapshot();
        }

        //used to check whether or not any changes have been made from the base setup
        bool have_made_changes()
        {
            return m_visual_settings_controller.ChangedFromSnapshot();
        }

        /// <summary>
        /// Builds the rows first, then exposes this screen's operations under the message names its
        /// handler uses. Calls made before mach_init find no registered names.
        /// </summary>
        protected override void mach_init()
        {
            init_settings_controller();
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterAction("SelectRight", select_right);

            // Request handlers return the current value of a row, typed by the caller's choice of
            // message name.
            m_msg_handler_registry.RegisterRequest<string, int>("GetPayloadById", get_payload_by_id);
            m_msg_handler_registry.RegisterRequest<string, DORNEMEX.GameState.Settings.DORNEMEXQualityLevel>("GetQualityLevelPayloadById", get_quality_payload_by_id);
            m_msg_handler_registry.RegisterRequest<string, DORNEMEX.GameState.Settings.DORNEMEXShadowQuality>("GetShadowQualityPayloadById", get_shadow_quality_payload_by_id);
            m_msg_handler_registry.RegisterRequest<string, bool>("GetBoolPayloadById", get_bool_payload_by_id);

            m_msg_handler_registry.RegisterAction("SetDefaults", restore_default_settings);
			m_msg_handler_registry.RegisterImmediateAction<string>("SetAsSeletable", set_as_selectable);
			m_msg_handler_registry.RegisterImmediateAction<string>("SetAsNotSeletable", set_as_not_selectable);
			m_msg_handler_registry.RegisterImmediateAction("SetupDefaultOptions", setup_default_options);
            // Both resolution requests index m_resolutions with the Resolution row's payload.
            m_msg_handler_registry.RegisterRequest<int>("GetResolutionX", get_resolution_x);
            m_msg_handler_registry.RegisterRequest<int>("GetResolutionY", get_resolution_y);
            m_msg_handler_registry.RegisterRequest<bool>("HaveMadeChanges", have_made_changes);
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return m_visual_settings_controller.TransitionOn();
        }

        protected override IEnumerator mach_transition_off()
        {
            yield return m_visual_settings_controller.TransitionOff();
        }
    }

	/// <summary>
	/// Return object for this screen: a selection of EXIT or NONE on top of the base handler
	/// action.
	/// </summary>
	public class Options_VisualSettingsPCReturn : MachUI.HandlerReturn
    {
        public enum ReturnValue
        {
            EXIT,
            NONE
        };

        public ReturnValue selection;

        public Options_VisualSettingsPCReturn(MachUI.HandlerAction action_to_exit) : base(action_to_exit) { }
    }
}
