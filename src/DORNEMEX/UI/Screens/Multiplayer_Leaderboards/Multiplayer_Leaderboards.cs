/*
 * Drives a multiplayer leaderboard screen that shows two vertical lists: a settings list with
 * Timeframe, Category, Series and Track options, and a ten-row leaderboard list. mach_init maps
 * named messages to handler methods. Setters choose options by id, and requests read the selected
 * payloads back, so the caller can build a search from them. The leaderboard rows are created on
 * the first SetLeaderboards or DisplayWaiting message and are then rewritten in place.
 * EnableLeaderboardUserSelection hands input to one list at a time, and row payloads carry
 * platform user ids that GetSelectedUser returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Multiplayer_Home;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.Multiplayer_Leaderboards
{
	public class Multiplayer_Leaderboards : AMachScreen
	{
		#region Inspector

		#region Header
		[SerializeField] private Image       m_title_track_image;  // image in the title header
		[SerializeField] private GameObject  m_title_image_object; // parent game object of the title track image

		/// <summary>
		/// Holds four sub-lists with the ids "Timeframe", "Category", "Series" and "Track". Every
		/// setter, getter and enable/visibility handler below addresses options through these ids.
		/// </summary>
		[SerializeField] private MachBasicVerticalListController m_leaderboard_settings_controller;
		[SerializeField] private TextMeshProUGUI                 m_leaderboard_style_title_bar; // time frame category
		[SerializeField] private TextMeshProUGUI	             m_leaderboard_track_name;      // track name displayed below the header
		#endregion

		#region LeaderboardDisplay
		[SerializeField] private TextMeshProUGUI                               m_results_title_bar;      // laps, races, wins
		[SerializeField] private MachGlobalLeaderboardVerticalMenuController    m_leaderboard_controller; // controller for the leaderboard rows
		[SerializeField] private TextMeshProUGUI                                m_personal_best_display;  // time display below leaderboard
		[SerializeField] private GameObject                                     m_wait_display;           // wait display game object
		/// <summary>
		/// activate_leaderboard_display switches all of these objects on or off together with one
		/// flag.
		/// </summary>
		[SerializeField] private GameObject[]                                   m_non_leaderboard_faders; // array of objects (e.g. sprites) to fade when leaderboard is selected
		#endregion

		#region Footer
		[SerializeField] private ButtonPrompt m_alt1_button;  // change user
		[SerializeField] private ButtonPrompt m_accept_button;
		[SerializeField] private ButtonPrompt m_back_button;
		#endregion

		#endregion Inspector

		/// <summary>
		/// Handlers must be registered here before any message can reach them. The method ends by
		/// building the settings list, which reads LeagueManager.Instance, so the league data must
		/// already be available when the screen initializes.
		/// </summary>
		protected override void mach_init()
		{
			m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayUserButton",            show_user_button);
			m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayAcceptButton",          show_accept_button);
			m_msg_handler_registry.RegisterImmediateAction<string>("SetAcceptButtonText",        set_accept_text);
			m_msg_handler_registry.RegisterImmediateAction<string>("SetBackButtonText",          set_back_text);
            m_msg_handler_registry.RegisterImmediateAction<Sprite>("SetTitleTrackImage",         set_title_track_image);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetTitleTimeAndCategoryframe", set_title_timeframe_and_category);
			m_msg_handler_registry.RegisterImmediateAction<string>("SetTitleTrackName",			 set_title_track_name);
			m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayTitleImage",		     show_title_image);
			m_msg_handler_registry.RegisterImmediateAction<LeaderboardSearchParams.LeaderboardType>("SetLeaderboardDisplay", set_leaderboard_display);
			m_msg_handler_registry.RegisterImmediateAction<LeaderboardEntryInfo>("SetLeaderboards", update_leaderboards );
			m_msg_handler_registry.RegisterImmediateAction<float>("SetPersonalBest",		     set_pb_display);
			m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayWaiting",				 display_waiting_display);
			m_msg_handler_registry.RegisterImmediateAction<bool>("ActivateLeaderboardDisplay",   activate_leaderboard_display);
            m_msg_handler_registry.RegisterImmediateAction<bool>("EnableLeaderboardUserSelection", enable_leaderboard_controller);
			m_msg_handler_registry.RegisterImmediateAction<LeaderboardSearchParams.LeaderboardType>("SetLeaderboardType", set_leaderboard_type);
			m_msg_handler_registry.RegisterImmediateAction<LeagueId>("SetSeriesType", set_series);
			m_msg_handler_registry.RegisterImmediateAction<TrackId>("SetTrack", set_track);
			m_msg_handler_registry.RegisterImmediateAction<List<ITrackInfo>>("SetTrackOptions", set_track_options);
			m_msg_handler_registry.RegisterImmediateAction<LeaderboardHelper.Kind>("SetTimeframe", set_timeframe);
			m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsDisabled", set_as_disabled);
			m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsEnabled", set_as_enabled);
			m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsVisible", set_as_visible);
			m_msg_handler_registry.RegisterImmediateAction<string>("SetOptionAsHidden", set_as_hidden);

			// ScrollUp/ScrollDown move the highlight in the leaderboard rows. SelectUp/SelectDown
			// move it in the settings list instead.
			m_msg_handler_registry.RegisterImmediateAction("ScrollUp", scroll_up);
			m_msg_handler_registry.RegisterImmediateAction("ScrollDown", scroll_down);
			m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
			m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
			// These two use RegisterAction rather than RegisterImmediateAction because their
			// handlers are IEnumerators that yield the settings controller's left/right step.
			m_msg_handler_registry.RegisterAction("SelectLeft", select_left);
			m_msg_handler_registry.RegisterAction("SelectRight", select_right);


			// Requests return a value to the sender. GetSelectedUser yields the highlighted row's
			// platform user id, or an empty string on a blank row.
			m_msg_handler_registry.RegisterRequest<string>("GetSelectedUser", get_user);
			m_msg_handler_registry.RegisterRequest<string, bool>("IsOptionSelectable", is_option_selectable);
			m_msg_handler_registry.RegisterRequest<LeaderboardSearchParams.LeaderboardType>("GetLeaderboardTypePayload", get_leaderboard_type);
			m_msg_handler_registry.RegisterRequest<LeaderboardHelper.Kind>("GetTimeframePayload", get_timeframe);
			m_msg_handler_registry.RegisterRequest<LeagueId>("GetSeriesTypePayload", get_series);
			m_msg_handler_registry.RegisterRequest<TrackId>("GetTrackIdPayload", get_track_id);

			init_leaderboard_settings_controller();
		}

		#region Button Prompt Handlers
		private void scroll_down()
		{
			m_leaderboard_controller.SelectDown();
		}

		private void scroll_up()
		{
			m_leaderboard_controller.SelectUp();
		}

		private void show_user_button(bool show)
		{
			m_alt1_button.gameObject.SetActive(show);
		}

		private void show_accept_button(bool show)
		{
			m_accept_button.gameObject.SetActive(show);
		}

		private void  set_accept_text(string title)
		{
			m_accept_button.SetButtonPromptText(title);
		}

		private void set_back_text(string title)
		{
			m_back_button.SetButtonPromptText(title);
		}
		#endregion

		#region Header Handlers
		private void set_title_timeframe_and_category(string type_of_leaderboard)
		{
			m_leaderboard_style_title_bar.text = type_of_leaderboard;
		}

		private void set_title_track_name(string type_of_leaderboard)
		{
			// A null or empty name hides the label. The text is assigned either way, so the label
			// holds the empty value until it is shown again.
			if ((type_of_leaderboard == null) || (type_of_leaderboard == ""))
			{
				m_leaderboard_track_name.gameObject.SetActive(false);
			}
			else
			{
				m_leaderboard_track_name.gameObject.SetActive(true);
			}
			m_leaderboard_track_name.text = type_of_leaderboard;
		}

		private void set_title_track_image(Sprite image)
		{
			m_title_track_image.sprite = image;
		}

		private void show_title_image(bool show)
		{
			m_title_image_object.SetActive(show);
		}
		#endregion

		#region LeaderboardDisplay Handlers

		private string get_user()
		{
			return m_leaderboard_controller.GetSelectedPayload<string>();
		}		

		private void activate_leaderboard_display(bool activate)
		{
			// Passing true activates every object in the array and false deactivates them. Only
			// SetActive is called, and no fade is applied here.
			foreach (var item in m_non_leaderboard_faders)
			{
				item.SetActive(activate);
			}

		}

        /// <summary>
        /// The two controllers are made mutually exclusive: enabling the leaderboard rows disables
        /// the settings list, and disabling the rows enables it.
        /// </summary>
        private void enable_leaderboard_controller(bool enable)
        {
            m_leaderboard_controller.SetEnabled(enable);
			m_leaderboard_settings_controller.SetEnabled(!enable);
        }

		/// <summary>
		/// Builds a filled row for time boards: the value is formatted by VSUtil.FormatLapTime, and
		/// the payload is the entry's platform user id so GetSelectedUser can return it.
		/// </summary>
		private MachMultiplayerGlobalLeaderboardRowDataElement make_lap_leaderboard_data_element(WebAPI.Responses.LeaderboardEntry entry, int pos)
		{
			var data_element = new MachMultiplayerGlobalLeaderboardRowDataElement(pos,
			                                                                      entry.display_name,
			                                                                      entry.is_verified_user,
			                                                                      VSUtil.FormatLapTime(entry.val),
			                                                                      convert_int_to_data_id(pos));
			data_element.SetPayload(entry.platform_user_id);
			
			return data_element;
		}

		private MachMultiplayerGlobalLeaderboardRowDataElement make_count_leaderboard_data_element(WebAPI.Responses.LeaderboardEntry entry, int pos)
		{
			// FloorToInt rounds down, so a stored 12.9 shows as "12" and -0.5 would show as "-1".
			var value = Mathf.FloorToInt(entry.val);
			var data_element = new MachMultiplayerGlobalLeaderboardRowDataElement(pos,
			                                                                      entry.display_name,
			                                                                      entry.is_verified_user,
			                                                                      value.ToString(),
			                                                                      convert_int_to_data_id(pos));
			data_element.SetPayload(entry.platform_user_id);
			
			return data_element;
		}

		/// <summary>
		/// Placeholder row with no player data. Its empty-string payload is what GetSelectedUser
		/// returns when the highlight rests on it.
		/// </summary>
		private MachMultiplayerGlobalLeaderboardRowDataElement make_leaderboard_data_element(int pos)
		{
			var data_element = new MachMultiplayerGlobalLeaderboardRowDataElement(pos, convert_int_to_data_id(pos));
			data_element.SetPayload(string.Empty);

			return data_element;
		}

		/// <summary>
		/// Must run only while m_data_list is empty, because it appends rows. It always produces
		/// exactly NUM_LEADERBOARD_ENTRIES rows: with 3 entries, rows 0–2 are filled and rows 3–9
		/// are blank. Entries past the tenth are ignored, and a null entryList gives ten blank
		/// rows.
		/// </summary>
		private void initialize_leaderboards(LeaderboardEntryInfo entry_info)
		{
            var i = 0;
			if (entry_info.entryList != null)
			{
				while (i < NUM_LEADERBOARD_ENTRIES && i < entry_info.entryList.Length)
				{
					// The board type is checked on every row. FASTESTLAP formats the value as a
					// lap time, and every other type shows it as a whole-number count.
					if (entry_info.boardType == LeaderboardSearchParams.LeaderboardType.FASTESTLAP)
					{
						m_data_list.Add(make_lap_leaderboard_data_element(entry_info.entryList[i], i));
					}
					else
					{
						m_data_list.Add(make_count_leaderboard_data_element(entry_info.entryList[i], i));
					}
					i++;
				}
			}

			while (i < NUM_LEADERBOARD_ENTRIES)
			{
				m_data_list.Add(make_leaderboard_data_element(i));
                i++;
			}

			// Index zero will always be selected by default, make it selectable
			if (!m_data_list[0].IsSelectable()) m_data_list[0].SetSelectable(true);

			// The controller is handed the same row objects that m_data_list keeps. Later updates
			// change those objects and push them back by their "00"-style ids.
			m_leaderboard_controller.Initialize(m_data_list, m_data_list[0].GetId(), m_anim_system);
		}

		/// <summary>
		/// Once rows exist they are reused rather than rebuilt, so the controller keeps its ten
		/// elements and their ids.
		/// </summary>
		private void update_leaderboards(LeaderboardEntryInfo entry_info)
		{
            // Initialize the leaderboard if there is nothing in our list.
			if (m_data_list.Count < 1)
			{
				initialize_leaderboards(entry_info);
                return;
			}
            
            var i = 0;
			// A null entryList skips straight to the blanking loop and clears all ten rows.
			while (entry_info.entryList != null && i < NUM_LEADERBOARD_ENTRIES && i < entry_info.entryList.Length)
			{
				if (entry_info.boardType == LeaderboardSearchParams.LeaderboardType.FASTESTLAP)
				{
					m_data_list[i].UpdateData(i, entry_info.entryList[i].display_name,
											  entry_info.entryList[i].is_verified_user,
											  VSUtil.FormatLapTime(entry_info.entryList[i].val));
				}
				else
				{
					m_data_list[i].UpdateData(i, entry_info.entryList[i].display_name,
											  entry_info.entryList[i].is_verified_user,
											  Mathf.FloorToInt(entry_info.entryList[i].val).ToString());
				}

                // Rows holding real entries become selectable, and each gets the new user id as
                // its payload, replacing any id left from an earlier board.
                m_data_list[i].SetSelectable(true);
                m_data_list[i].SetPayload(entry_info.entryList[i].platform_user_id);

				m_leaderboard_controller.UpdateDataElement(convert_int_to_data_id(i), m_data_list[i]);
                i++;
			}

			// Clears the rest: with 4 entries, rows 4–9 get blank data, empty payloads and no
			// selectability, except row 0 when the list is empty.
			while (i < NUM_LEADERBOARD_ENTRIES)
			{
				m_data_list[i].UpdateData(i);
				m_data_list[i].SetPayload(string.Empty);
				m_data_list[i].SetSelectable(false);
                // Index 0 is always selected
                if (i == 0)
                {
                    m_data_list[i].SetSelectable(true);
                }
				m_leaderboard_controller.UpdateDataElement(convert_int_to_data_id(i), m_data_list[i]);
                i++;
			}

            // Called once after all rows have changed, so the controller can account for the new
            // set of selectable rows.
            m_leaderboard_controller.UpdateControllerSelectableEdges();

		}

		/// <summary>
		/// Showing the wait display blanks all ten rows. Hiding it does not restore them, so they
		/// stay blank until the next SetLeaderboards.
		/// </summary>
		private void display_waiting_display(bool display)
		{
			// Initialize leaderboard if necessary
			if (display && (m_data_list.Count < 1))
			{
				// Creates the ten rows first so the loop below has elements to blank.
				initialize_leaderboards(new LeaderboardEntryInfo());
			}

			if (display)
			{
				for (var i = 0; i < NUM_LEADERBOARD_ENTRIES; i++)
				{
					m_data_list[i].SetAsBlank();
					m_leaderboard_controller.UpdateDataElement(convert_int_to_data_id(i), m_data_list[i]);
				}   
			}

			m_wait_display.SetActive(display);
		}
		/// <summary>
		/// Only the three listed types set a heading. Any other value leaves the previous heading
		/// in place.
		/// </summary>
		private void set_leaderboard_display(LeaderboardSearchParams.LeaderboardType board_type)
		{
			switch (board_type)
			{
				case LeaderboardSearchParams.LeaderboardType.FASTESTLAP:
					m_results_title_bar.text = "Lap Time";
					break;

				case LeaderboardSearchParams.LeaderboardType.RACES:
					m_results_title_bar.text = "Races";
					break;

				case LeaderboardSearchParams.LeaderboardType.WINS:
					m_results_title_bar.text = "Wins";
					break;
			}
		}

		/// <summary>
		/// A negative time hides the line. A time from 0 up to just under 1 shows "Personal Best:
		/// ---", and a time of 1 or more is formatted as a lap time.
		/// </summary>
		private void set_pb_display(float time)
		{
			if (time < 0.0f)
			{
				m_personal_best_display.gameObject.SetActive(false);
				return;
			}

			m_personal_best_display.gameObject.SetActive(true);

			string pb_string = "Personal Best: ";
			if (time < 1.0f) //detect zero and display 3 ---'s
			{
				pb_string += "---";
			}
			else
			{
				pb_string += VSUtil.FormatLapTime(time);
			}
			m_personal_best_display.text = pb_string;
		}
		#endregion

        #region Utilities

		/// <summary>
		/// Pads to two digits, so 3 becomes "03" and 9 becomes "09". All ten row ids therefore have
		/// the same width.
		/// </summary>
		private static string convert_int_to_data_id(int i)
		{// up to 99 elements
		    return i.ToString("00");
		}
		#endregion Utilities

		#region Setting Selectors

		private void select_up()
		{
			m_leaderboard_settings_controller.SelectUp();
		}

		private void select_down()
		{
			m_leaderboard_settings_controller.SelectDown();
		}

		/// <summary>
		/// Yields whatever the controller returns, so a caller running this as a coroutine waits on
		/// the controller's left step.
		/// </summary>
		private IEnumerator select_left()
		{
			yield return m_leaderboard_settings_controller.SelectLeft();
		}

		private IEnumerator select_right()
		{
			yield return m_leaderboard_settings_controller.SelectRight();
		}

		/// <summary>
		/// Each getter returns the payload of the option currently selected in the named sub-list.
		/// That payload is the third argument given to the option's MachVListBasicControlNode.
		/// </summary>
		private LeaderboardSearchParams.LeaderboardType get_leaderboard_type()
		{
			return m_leaderboard_settings_controller.GetPayloadById<LeaderboardSearchParams.LeaderboardType>("Category");
		}

		private LeaderboardHelper.Kind get_timeframe()
		{
			return m_leaderboard_settings_controller.GetPayloadById<LeaderboardHelper.Kind>("Timeframe");
		}

		private LeagueId get_series()
		{
			return m_leaderboard_settings_controller.GetPayloadById<LeagueId>("Series");
        }

		private TrackId get_track_id()
		{
			return m_leaderboard_settings_controller.GetPayloadById<TrackId>("Track");
		}

		/// <summary>
		/// Builds the four sub-lists in the order Timeframe, Category, Series, Track and focuses
		/// the first one. The defaults are Daily, the first available board type, the default
		/// league and the alphabetically first track. The Category and Track lists must be
		/// non-empty, because index 0 is read from each.
		/// </summary>
		private void init_leaderboard_settings_controller()
		{
			string single_id;

			var sub_elements = new List<MachVListSubDataElement>();

			// Time span
			var timeframe_option_nodes = new List<MachVListBasicControlNode>();
			timeframe_option_nodes.Add(make_control_node(LeaderboardHelper.Kind.Daily));
			timeframe_option_nodes.Add(make_control_node(LeaderboardHelper.Kind.Weekly));
			timeframe_option_nodes.Add(make_control_node(LeaderboardHelper.Kind.AllTime));

			// A fresh node is built only to get its id. Ids come from the value's ToString, so the
			// fresh node matches the node already in the list.
			var default_node = make_control_node(LeaderboardHelper.Kind.Daily);
			sub_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Timeframe", timeframe_option_nodes, default_node.id));

			// Board type
			var lb_type_options = LeaderboardSearchParams.GetAvailableLeaderboardTypes();
			var lb_type_option_nodes = new List<MachVListBasicControlNode>();
			for (var i = 0; i < lb_type_options.Count; i++)
			{
				lb_type_option_nodes.Add(make_control_node(lb_type_options[i]));
			}

			default_node = make_control_node(lb_type_options[0]);
			sub_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Category", lb_type_option_nodes, default_node.id));

			// Series
			var series_option_nodes = new List<MachVListBasicControlNode>();
			// Only unlocked leagues become Series options.
			LeagueManager.ForAllUnlockedLeagues(league => series_option_nodes.Add(make_control_node(league)));

			default_node = make_control_node(LeagueManager.Instance.GetDefaultLeagueId());
			sub_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Series", series_option_nodes, default_node.id));

			// Track
			var tracks = LeagueManager.Instance.GetCurrentLeagueDataProvider().eventList;
			var track_container = new List<ITrackInfo>();
			for(var i = 0; i < tracks.Count; i++)
			{
				var event_info = tracks[i];
				
				if (EventUtil.IsEventAvailableToPurchase(event_info) && !track_container.Contains(event_info.track))
				{
					track_container.Add(event_info.track);
				}				
			}
			// Sorts the tracks by name with string.Compare, and that order also decides the
			// default track.
			track_container.Sort(compare_track_info);

			var track_option_nodes = new List<MachVListBasicControlNode>();
			for (var i = 0; i < track_container.Count; i++)
			{
				track_option_nodes.Add(new MachVListBasicControlNode(track_container[i].id.ToString(), track_container[i].trackName, track_container[i].id));
			}

			default_node = new MachVListBasicControlNode(track_container[0].id.ToString(), track_container[0].trackName, track_container[0].id);
			sub_elements.Add(MachDataElementUtil.MakeVListSubDataElement("Track", track_option_nodes, default_node.id));

			single_id = sub_elements[0].GetId();
			m_leaderboard_settings_controller.Initialize(sub_elements, single_id, m_anim_system);
		}

		/// <summary>
		/// Each setter rebuilds the node for the requested value only to derive its id, then
		/// selects the option with that id. A value not in the list has no matching option to
		/// select.
		/// </summary>
		private void set_leaderboard_type(LeaderboardSearchParams.LeaderboardType board_type)
		{
			var sub_node = make_control_node(LeaderboardSearchParams.GetLeaderboardTypeInfo(board_type));
			m_leaderboard_settings_controller.SetSubControlSelectedById("Category", sub_node.id);
		}

		private void set_series(LeagueId series_type)
		{
			var sub_node = make_control_node(series_type);
			m_leaderboard_settings_controller.SetSubControlSelectedById("Series", sub_node.id);
		}

		private void set_track(TrackId track)
		{
			// Looks the track up in the current league's track list to rebuild the same id-based
			// node. The id is the track id's ToString, which matches the id used when the options
			// were built.
			var track_info = LeagueManager.Instance.GetCurrentLeagueDataProvider().trackList.GetById(track);
			var sub_node = new MachVListBasicControlNode(track_info.id.ToString(), track_info.trackName, track_info.id);
			m_leaderboard_settings_controller.SetSubControlSelectedById("Track", sub_node.id);
		}

		private void set_track_options(List<ITrackInfo> track_options)
		{
			var track_option_nodes = new List<MachVListBasicControlNode>();
			for (var i = 0; i < track_options.Count; i++)
			{
				track_option_nodes.Add(new MachVListBasicControlNode(track_options[i].id.ToString(), track_options[i].trackName, track_options[i].id));
			}

			// Replaces the whole Track sub-list, and its first option becomes the default. The
			// passed list must hold at least one track.
			var vlist_sub_element = MachDataElementUtil.MakeVListSubDataElement("Track", track_option_nodes, track_option_nodes[0].id); 
			m_leaderboard_settings_controller.UpdateDataElement("Track", vlist_sub_element);
		}

		private void set_timeframe(LeaderboardHelper.Kind kind)
		{
			var sub_node = make_control_node(kind);
			m_leaderboard_settings_controller.SetSubControlSelectedById("Timeframe", sub_node.id);
		}

		private bool is_option_selectable(string id)
		{
			return m_leaderboard_settings_controller.GetIsSelectableById(id);
		}

		/// <summary>
		/// The id names a settings option such as "Track". Disabling also makes the option
		/// unselectable, so the settings list's up/down navigation can no longer land on it.
		/// </summary>
		private void set_as_disabled(string id)
		{
			m_leaderboard_settings_controller.SetIsEnabledById(id, false);
			m_leaderboard_settings_controller.SetIsSelectableById(id, false);
		}

		private void set_as_enabled(string id)
		{
			m_leaderboard_settings_controller.SetIsEnabledById(id, true);
			m_leaderboard_settings_controller.SetIsSelectableById(id, true);
		}

		/// <summary>
		/// Shows the option and then enables it. set_as_hidden reverses this, disabling the option
		/// before hiding it, so a hidden option is never left selectable.
		/// </summary>
		private void set_as_visible(string id)
		{
			m_leaderboard_settings_controller.SetIsVisibleById(id, true);
			set_as_enabled(id);
		}

		private void set_as_hidden(string id)
		{
			set_as_disabled(id);
			m_leaderboard_settings_controller.SetIsVisibleById(id, false);
		}

		/// <summary>
		/// Turns an enum/text pair into an option: the id is the value's ToString, the label is
		/// displayText and the payload is the value itself.
		/// </summary>
		public static MachVListBasicControlNode make_control_node<T>(TrackSettingsConfig.EnumStringPair<T> p)
		{
			var val = p.t;
			return new MachVListBasicControlNode(val.ToString(), p.displayText, p.t);
		}

		// These (below) could go in a utility class but for right now they are used only here
		private MachVListBasicControlNode make_control_node(LeaderboardSearchParams.LeaderboardType board_type)
		{
			return make_control_node(LeaderboardSearchParams.GetLeaderboardTypeInfo(board_type));
		}

		private MachVListBasicControlNode make_control_node(LeagueId league_type)
		{
			return new MachVListBasicControlNode(league_type.ToString(), LeagueManager.Instance.GetLeagueInfo(league_type).shortName, league_type);
		}

		private MachVListBasicControlNode make_control_node(LeaderboardHelper.Kind kind)
		{
			return new MachVListBasicControlNode(kind.ToString(), LeaderboardHelper.GetKindPublicString(kind), kind);
		}

		/// <summary>
		/// Orders tracks by trackName with string.Compare's culture-sensitive comparison.
		/// </summary>
		private int compare_track_info(ITrackInfo a, ITrackInfo b)
		{
			return string.Compare(a.trackName, b.trackName);
		}

		#endregion Setting Selectors


        /// <summary>
        /// Fixed number of leaderboard rows. Every build, update and blank loop runs exactly this
        /// many times, and the two-digit row ids cover it.
        /// </summary>
        private const int NUM_LEADERBOARD_ENTRIES = 10;
        private List<MachMultiplayerGlobalLeaderboardRowDataElement> m_data_list = new List<MachMultiplayerGlobalLeaderboardRowDataElement>();
    }

	/// <summary>
	/// Return object for this screen's handler action. It adds a drop_out flag to the base
	/// HandlerReturn.
	/// </summary>
	public class Multiplayer_LeaderboardsReturn : HandlerReturn
	{
		public bool drop_out;
		
		public Multiplayer_LeaderboardsReturn(HandlerAction action_to_exit) : base(action_to_exit)
		{
		}
	}
}
