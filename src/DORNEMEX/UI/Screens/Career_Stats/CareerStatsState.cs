/*
 * The career stats screen. It registers the named actions that Career_StatsHandler calls, turns
 * StatPackets into CareerStatsDataElement rows, creates the row panels once, and keeps the rows
 * sorted by the selected header column. Each header element carries a StatSortPacket with an
 * ascending and a descending comparer. update_menus sorts with one of them and re-initializes the
 * vertical list. The current-season headers include POINTS and the historic headers include RACES,
 * but neither list has both. Every comparer falls back to the row position when the compared
 * values tie.
 */
namespace DORNEMEX.UI.Screens.Career_Stats
{
	using System.Collections.Generic;
	using DORNEMEX.UI.ElementControllers.MachElementControllers;
	using DORNEMEX.UI.Elements;
	using DORNEMEX.UI.Elements.MachElements;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class Career_Stats : MachUI.AMachScreen
	{
		/// <summary>
		/// Written by set_stats_type and read by set_leaderboard to choose the row factory, so the
		/// type must be set before the rows arrive.
		/// </summary>
		private SeasonStatsType m_stats_type;
		/// <summary>
		/// Each label is at once the header text, the switch key in create_stats_sort_data_element
		/// and the word shown in the subtitle.
		/// </summary>
		private const string SORT_BY_POS = "POSITION";
		private const string SORT_BY_RACES = "RACES";
		private const string SORT_BY_POINTS = "POINTS";
		private const string SORT_BY_WINS = "WINS";
		private const string SORT_BY_TOP5 = "TOP 5s";
		private const string SORT_BY_TOP10 = "TOP 10s";
		private const string SORT_BY_TOP20 = "TOP 20s";
		private const string SORT_BY_POLES = "POLES";
		private const string SORT_BY_AVERAGE_FINISH = "AVERAGE FINISH";

		private const int DEFAULT_SORT_COLUMN_IDX = 0;

		/// <summary>
		/// Selects the first element, POSITION, so switching lists always resets the sort column.
		/// </summary>
		private void init_current_header_list()
		{
			List<MachBasicMenuDataElement> menu_element = create_stats_current_sort_data();

			string id = menu_element[0].GetId();
			m_header_menu.Initialize(menu_element, id, m_anim_system);
		}

		private void init_historic_header_list()
		{
			List<MachBasicMenuDataElement> menu_element = create_stats_historic_sort_data();

			string id = menu_element[0].GetId();
			m_header_menu.Initialize(menu_element, id, m_anim_system);
		}

		/// <summary>
		/// The generic types must match what the handler sends: int for the title, bool for the
		/// prompt, Sprite for the logo, List&lt;StatPacket&gt; for the rows and SeasonStatsType for
		/// the kind. The current headers are installed before any data arrives.
		/// </summary>
		protected override void mach_init()
		{
			m_msg_handler_registry.RegisterImmediateAction<int>("SetTitle",
				set_title);
			m_msg_handler_registry.RegisterImmediateAction<bool>("ShowAlt1Button",
				show_alt1_button);
			m_msg_handler_registry.RegisterImmediateAction<Sprite>("SetSeriesLogo",
				set_logo);
			m_msg_handler_registry.RegisterImmediateAction<List<StatPacket>>("SetLeaderboard",
				set_leaderboard);
			m_msg_handler_registry.RegisterImmediateAction("SelectUp",
				select_up);
			m_msg_handler_registry.RegisterImmediateAction("SelectDown",
				select_down);
			m_msg_handler_registry.RegisterImmediateAction("SelectSortLeft",
				select_sort_left);
			m_msg_handler_registry.RegisterImmediateAction("SelectSortRight",
				select_sort_right);
			m_msg_handler_registry.RegisterImmediateAction("ToggleSortDirection",
				toggle_sort_direction);
			m_msg_handler_registry.RegisterImmediateAction<SeasonStatsType>("SetStatsType",
				set_stats_type);

			init_current_header_list();
		}

		void select_up()
		{
			m_list_controller.ShiftWindowUp();
		}

		void select_down()
		{
			m_list_controller.ShiftWindowDown();
		}

		/// <summary>
		/// Shows the number it is given as is. The handler passes the global season index, so index
		/// 3 shows "Season 3 Stats".
		/// </summary>
		void set_title(int season_count)
		{
			m_title.text = $"Season {season_count} Stats";
		}

		void set_logo(Sprite logo)
		{
			m_series_logo.sprite = logo;
		}

		void show_alt1_button(bool show)
		{
			m_alt1_button.ShowImageAndText(show);
		}

		/// <summary>
		/// Every call rebuilds the header list, even for the same type. A value other than CURRENT
		/// or HISTORIC stores the type but leaves the headers unchanged.
		/// </summary>
		void set_stats_type(SeasonStatsType type)
		{
			m_stats_type = type;

			switch (type)
			{
				case SeasonStatsType.CURRENT:
					init_current_header_list();
					break;
				case SeasonStatsType.HISTORIC:
					init_historic_header_list();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// The row position comes from the packet's order, and points are filled only on this path.
		/// </summary>
		private CareerStatsDataElement make_new_current_season_data_element(StatPacket stats, int pos)
		{
			return new CareerStatsDataElement(
				stats.driverName,
				stats.driverNumber,
				pos,
				stats.points,
				stats.poles,
				stats.top20s,
				stats.top10s,
				stats.top5s,
				stats.wins,
				stats.averageFinish,
				stats.isPlayer);
		}

		private CareerStatsDataElement make_new_historic_season_data_element(StatPacket stats, int pos)
		{
			return CareerStatsDataElement.Historic(
				stats.driverName,
				stats.driverNumber,
				pos,
				stats.wins,
				stats.averageFinish,
				stats.poles,
				stats.top20s,
				stats.top10s,
				stats.top5s,
				stats.races,
				stats.isPlayer);
		}

		private List<CareerStatsDataElement> m_data_list = new List<CareerStatsDataElement>();
		private List<LeagueStatsPanel> m_visual_list = new List<LeagueStatsPanel>();

		/// <summary>
		/// Rows are numbered i + 1 in the incoming order, and each keeps its StatPacket as its
		/// payload for the comparers. player_pos_idx ends at the last player row, or 0 when no row
		/// is a player.
		/// </summary>
		void set_leaderboard(List<StatPacket> stat_packet)
		{
			m_data_list.Clear();

			int player_pos_idx = 0;

			for( int i = 0; i < stat_packet.Count; i++)
			{
				CareerStatsDataElement data = null;
				switch (m_stats_type)
				{
					case SeasonStatsType.CURRENT:
						data = make_new_current_season_data_element(stat_packet[i], i + 1);
						break;
					case SeasonStatsType.HISTORIC:
						data = make_new_historic_season_data_element(stat_packet[i], i + 1);
						break;
					default:
						break;
				}
				m_data_list.Add(data);
				data.SetPayload(stat_packet[i]);
				if (stat_packet[i].isPlayer)
				{
					player_pos_idx = i;
				}
			}

			// Panels are created only on the first call, one per visible list slot, and odd slots
			// get the alternate background. Later seasons reuse them.
			if(m_visual_list.Count < 1)
			{
				int max_visual_rows = m_list_controller.GetVisibleListSize();
				for ( int i = 0; i < max_visual_rows; i++)
				{
					LeagueStatsPanel elem = instantiate_row();

					elem.showAlternatingBackground(i % 2 == 1);

					m_visual_list.Add(elem);
				}
			}

			// Needs at least one packet, because index 0 of an empty list throws.
			string profile_item_to_select = m_data_list[player_pos_idx].GetId();

			m_list_controller.Initialize(m_data_list, m_visual_list, profile_item_to_select, m_anim_system);
			// update_menus then sorts again and re-initializes the list with the first sorted row
			// selected.
			update_menus();
		}

		/// <summary>
		/// SetParent keeps the world position by default, so the local position and scale are reset
		/// afterwards to place the row at the attach point at unit scale.
		/// </summary>
		LeagueStatsPanel instantiate_row()
		{
			LeagueStatsPanel elm = Instantiate(m_row_prefab);
			elm.transform.SetParent(m_button_attach_point);
			elm.transform.localPosition = Vector3.zero;
			elm.transform.localScale = Vector3.one;
			return elm;
		}

		/// <summary>
		/// Example: with the POSITION column selected and m_is_ascending false, the rows sort by
		/// position from highest to lowest, the last-place row is selected, and the subtitle reads
		/// "Sorted by position" in lowercase.
		/// </summary>
		private void update_menus()
		{
			StatSortPacket packet = m_header_menu.GetSelectedPayload<StatSortPacket>();
			var sort_function = m_is_ascending ? packet.sortAscending : packet.sortDescending;
			m_data_list.Sort(sort_function);

			string profile_item_to_select = m_data_list[0].GetId();
			m_list_controller.Initialize(m_data_list, m_visual_list, profile_item_to_select, m_anim_system);

			m_subtitle.text = $"Sorted by <lowercase>{packet.selected_header_row_id}</lowercase>";
			m_alt2_button.SetButtonPromptText(m_is_ascending ? "Sort Ascending" : "Sort Descending");
		}

		[SerializeField] private CareerStatsVerticalListController m_list_controller = null;
		[SerializeField] private SortableTableHeaderHorizontalListController m_header_menu = null;
		[SerializeField] private Transform m_button_attach_point = null;
		[SerializeField] private LeagueStatsPanel m_row_prefab = null;
		[SerializeField] private TextMeshProUGUI m_title = null;
		[SerializeField] private TextMeshProUGUI m_subtitle = null;
		[SerializeField] private Image m_series_logo = null;
		[SerializeField] private ButtonPrompt m_alt1_button = null;
		[SerializeField] private ButtonPrompt m_alt2_button = null;

		/// <summary>
		/// Starts ascending. ToggleSortDirection flips it, and the value persists across season and
		/// column changes.
		/// </summary>
		bool m_is_ascending = true;

		/// <summary>
		/// The order here sets the left-to-right order of the current-season headers.
		/// </summary>
		private static List<MachBasicMenuDataElement> create_stats_current_sort_data()
		{
			return new List<MachBasicMenuDataElement>()
			{
				create_stats_sort_data_element(SORT_BY_POS),
				create_stats_sort_data_element(SORT_BY_POINTS),
				create_stats_sort_data_element(SORT_BY_WINS),
				create_stats_sort_data_element(SORT_BY_TOP5),
				create_stats_sort_data_element(SORT_BY_TOP10),
				create_stats_sort_data_element(SORT_BY_TOP20),
				create_stats_sort_data_element(SORT_BY_POLES),
				create_stats_sort_data_element(SORT_BY_AVERAGE_FINISH)
			};
		}

		private static List<MachBasicMenuDataElement> create_stats_historic_sort_data()
		{
			return new List<MachBasicMenuDataElement>()
			{
				create_stats_sort_data_element(SORT_BY_POS),
				create_stats_sort_data_element(SORT_BY_WINS),
				create_stats_sort_data_element(SORT_BY_TOP5),
				create_stats_sort_data_element(SORT_BY_TOP10),
				create_stats_sort_data_element(SORT_BY_TOP20),
				create_stats_sort_data_element(SORT_BY_POLES),
				create_stats_sort_data_element(SORT_BY_AVERAGE_FINISH),
				create_stats_sort_data_element(SORT_BY_RACES)
			};
		}

		/// <summary>
		/// A label matching no case leaves both comparers unset in the packet.
		/// </summary>
		private static MachBasicMenuDataElement create_stats_sort_data_element(string sort_label)
		{
			var data = new MachBasicMenuDataElement(sort_label);

			var packet = new StatSortPacket();
			packet.selected_header_row_id = sort_label;

			switch (sort_label)
			{
				case SORT_BY_POS:
					packet.sortAscending = sort_by_pos_ascending;
					packet.sortDescending = sort_by_pos_descending;
					break;
				case SORT_BY_RACES:
					packet.sortAscending = sort_by_races_ascending;
					packet.sortDescending = sort_by_races_descending;
					break;
				case SORT_BY_POINTS:
					packet.sortAscending = sort_by_points_ascending;
					packet.sortDescending = sort_by_points_descending;
					break;
				case SORT_BY_WINS:
					packet.sortAscending = sort_by_wins_ascending;
					packet.sortDescending = sort_by_wins_descending;
					break;
				case SORT_BY_TOP5:
					packet.sortAscending = sort_by_top5s_ascending;
					packet.sortDescending = sort_by_top5s_descending;
					break;
				case SORT_BY_TOP10:
					packet.sortAscending = sort_by_top10s_ascending;
					packet.sortDescending = sort_by_top10s_descending;
					break;
				case SORT_BY_TOP20:
					packet.sortAscending = sort_by_top20s_ascending;
					packet.sortDescending = sort_by_top20s_descending;
					break;
				case SORT_BY_POLES:
					packet.sortAscending = sort_by_poles_ascending;
					packet.sortDescending = sort_by_poles_descending;
					break;
				case SORT_BY_AVERAGE_FINISH:
					packet.sortAscending = sort_by_average_finish_ascending;
					packet.sortDescending = sort_by_average_finish_descending;
					break;
				default:
					break;
			}

			data.SetPayload(packet);

			return data;
		}

		void select_sort_right()
		{
			m_header_menu.SelectRight();
			update_menus();
		}

		void select_sort_left()
		{
			m_header_menu.SelectLeft();
			update_menus();
		}

		void toggle_sort_direction()
		{
			m_is_ascending = !m_is_ascending;
			update_menus();
		}

		/// <summary>
		/// Position is the tie-breaker every other comparer uses, so each sort is fully ordered
		/// whenever positions are distinct.
		/// </summary>
		private static int sort_by_pos_ascending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			return sort_by_pos(a.pos, b.pos);
		}

		private static int sort_by_pos_descending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			return sort_by_pos(b.pos, a.pos);
		}

		/// <summary>
		/// The count helpers return b minus a, so the ascending variant puts larger counts first.
		/// Example: 12 races against 8 gives 8 - 12 = -4, so the 12-race row comes first. Ties fall
		/// back to position, lowest first. The descending variant swaps both comparisons. The
		/// points, wins, top-N and poles comparers follow the same pattern.
		/// </summary>
		private static int sort_by_races_ascending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.races != stats_b.races)
			{
				return sort_by_races(stats_a, stats_b);
			}
			else
			{
				return sort_by_pos(a.pos, b.pos);
			}
		}

		private static int sort_by_races_descending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.races != stats_b.races)
			{
				return sort_by_races(stats_b, stats_a);
			}
			else
			{
				return sort_by_pos(b.pos, a.pos);
			}
		}

		private static int sort_by_points_ascending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.points != stats_b.points)
			{
				return sort_by_points(stats_a, stats_b);
			}

			return sort_by_pos(a.pos, b.pos);
		}

		private static int sort_by_points_descending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.points != stats_b.points)
			{
				return sort_by_points(stats_b, stats_a);
			}

			return sort_by_pos(b.pos, a.pos);
		}

		private static int sort_by_wins_ascending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.wins != stats_b.wins)
			{
				return sort_by_wins(stats_a, stats_b);
			}

			return sort_by_pos(a.pos, b.pos);
		}

		private static int sort_by_wins_descending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.wins != stats_b.wins)
			{
				return sort_by_wins(stats_b, stats_a);
			}

			return sort_by_pos(b.pos, a.pos);
		}

		private static int sort_by_top20s_ascending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.top20s != stats_b.top20s)
			{
				return sort_by_top20s(stats_a, stats_b);
			}

			return sort_by_pos(a.pos, b.pos);
		}

		private static int sort_by_top20s_descending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.top20s != stats_b.top20s)
			{
				return sort_by_top20s(stats_b, stats_a);
			}

			return sort_by_pos(b.pos, a.pos);
		}

		private static int sort_by_top10s_ascending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.top10s != stats_b.top10s)
			{
				return sort_by_top10s(stats_a, stats_b);
			}

			return sort_by_pos(a.pos, b.pos);
		}

		private static int sort_by_top10s_descending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.top10s != stats_b.top10s)
			{
				return sort_by_top10s(stats_b, stats_a);
			}

			return sort_by_pos(b.pos, a.pos);
		}

		private static int sort_by_top5s_ascending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.top5s != stats_b.top5s)
			{
				return sort_by_top5s(stats_a, stats_b);
			}

			return sort_by_pos(a.pos, b.pos);
		}

		private static int sort_by_top5s_descending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.top5s != stats_b.top5s)
			{
				return sort_by_top5s(stats_b, stats_a);
			}

			return sort_by_pos(b.pos, a.pos);
		}

		/// <summary>
		/// Ascending puts smaller positive averages first and non-positive ones last. Because
		/// descending swaps the arguments, it puts non-positive averages first.
		/// </summary>
		private static int sort_by_average_finish_ascending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.averageFinish != stats_b.averageFinish)
			{
				return sort_by_average_finish(stats_a, stats_b);
			}

			return sort_by_pos(a.pos, b.pos);
		}

		private static int sort_by_average_finish_descending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.averageFinish != stats_b.averageFinish)
			{
				return sort_by_average_finish(stats_b, stats_a);
			}

			return sort_by_pos(b.pos, a.pos);
		}

		private static int sort_by_poles_ascending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.poles != stats_b.poles)
			{
				return sort_by_poles(stats_a, stats_b);
			}

			return sort_by_pos(a.pos, b.pos);
		}

		private static int sort_by_poles_descending(
			CareerStatsDataElement a,
			CareerStatsDataElement b)
		{
			var stats_a = a.GetPayload<StatPacket>();
			var stats_b = b.GetPayload<StatPacket>();

			if (stats_a.poles != stats_b.poles)
			{
				return sort_by_poles(stats_b, stats_a);
			}

			return sort_by_pos(b.pos, a.pos);
		}

		/// <summary>
		/// Plain subtraction gives a negative result when a_pos is smaller, so lower positions sort
		/// first.
		/// </summary>
		private static int sort_by_pos(
			int a_pos,
			int b_pos)
		{
			return a_pos - b_pos;
		}

		private static int sort_by_races(
			StatPacket a,
			StatPacket b)
		{
			return  b.races - a.races;
		}

		private static int sort_by_wins(
			StatPacket a,
			StatPacket b)
		{
			return b.wins - a.wins;
		}

		private static int sort_by_points(
			StatPacket a,
			StatPacket b)
		{
			return  b.points - a.points;
		}

		private static int sort_by_poles(
			StatPacket a,
			StatPacket b)
		{
			return  b.poles - a.poles;
		}

		/// <summary>
		/// Treats values of 0 or less as having no average. Example: 3 against 7 gives -4, so 3
		/// comes first. -1 against 5 gives 1, so the -1 row comes after the 5 row. Two non-positive
		/// values compare equal, which leaves the caller's position tie-break to order them.
		/// </summary>
		private static int sort_by_average_finish(
			StatPacket a,
			StatPacket b)
		{
			if (a.averageFinish <= 0 && b.averageFinish <= 0)
			{
				return 0;
			}
			if (a.averageFinish <= 0)
			{
				return 1;
			}
			if (b.averageFinish <= 0)
			{
				return -1;
			}
			return a.averageFinish - b.averageFinish;
		}

		private static int sort_by_top5s(
			StatPacket a,
			StatPacket b)
		{
			return b.top5s - a.top5s;
		}

		private static int sort_by_top10s(
			StatPacket a,
			StatPacket b)
		{
			return  b.top10s - a.top10s;
		}

		private static int sort_by_top20s(
			StatPacket a,
			StatPacket b)
		{
			return  b.top20s - a.top20s;
		}

		/// <summary>
		/// Both transitions hand off entirely to the vertical list's own animations.
		/// </summary>
		protected override System.Collections.IEnumerator mach_transition_on()
		{
			yield return m_list_controller.TransitionOn();
		}

		protected override System.Collections.IEnumerator mach_transition_off()
		{
			yield return m_list_controller.TransitionOff();
		}
	}

	/// <summary>
	/// Carries one driver's season values as a value type. -1 marks data that is not available:
	/// races in current rows, points in historic rows, and the average finish when a driver has no
	/// races. Note the constructor order: points, poles, top 20s, top 10s, top 5s, wins, average
	/// finish, races.
	/// </summary>
	public struct StatPacket
	{
		public StatPacket(string _driver_name, Sprite _driver_number, int _points, int _poles, int _top20, int _top10, int _top5, int _wins, int _average_finish, int _races, bool _is_player)
		{
			driverName = _driver_name;
			driverNumber = _driver_number;
			points = _points;
			poles = _poles;
			top20s = _top20;
			top10s = _top10;
			top5s = _top5;
			wins = _wins;
			averageFinish = _average_finish;
			races = _races;
			isPlayer = _is_player;
		}

		public string driverName;
		public Sprite driverNumber;
		public int points;
		public int poles;
		public int top20s;
		public int top10s;
		public int top5s;
		public int wins;
		public int averageFinish;
		public int races;
		public bool isPlayer;
	}
}
