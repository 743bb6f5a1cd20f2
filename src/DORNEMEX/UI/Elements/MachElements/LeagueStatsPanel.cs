/*
 * A single stats row panel. Show and Hide change only the CanvasGroup alpha between 1 and 0, so
 * the GameObject stays active while the panel is hidden. The read-only properties hand out the
 * row's text fields so callers can fill them in.
 */
namespace DORNEMEX.UI.Elements.MachElements
{
	using DORNEMEX.UI.MachUI;
	using System.Collections.Generic;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public partial class LeagueStatsPanel
	{
		/// <summary>
		/// m_canvas must be assigned in the inspector, because Show and Hide dereference it without
		/// a null check.
		/// </summary>
		public void Show()
		{
			m_canvas.alpha = 1;
		}

		public void Hide()
		{
			m_canvas.alpha = 0;
		}

		private List<TextMeshProUGUI> m_stats = new List<TextMeshProUGUI>();
		private List<Animatable> m_animatables = new List<Animatable>();

		[SerializeField]
		CanvasGroup m_canvas = null;

		[SerializeField]
		public Image m_driver_img = null;

		[SerializeField]
		public int m_max_character_length = 11;

		[SerializeField]
		TextMeshProUGUI[] m_character_spaces = null;

		[SerializeField]
		TextMeshProUGUI m_pole_positions = null;

		[SerializeField]
		TextMeshProUGUI m_top_5 = null;

		[SerializeField]
		TextMeshProUGUI m_top_10 = null;

		[SerializeField]
		TextMeshProUGUI m_top_20 = null;

		[SerializeField]
		TextMeshProUGUI m_avg_finish = null;

		/// <summary>
		/// Each property returns the serialized reference itself, so text a caller writes through
		/// it lands directly on the row's labels.
		/// </summary>
		public TextMeshProUGUI pos { get { return m_pos; } }
		public TextMeshProUGUI driverName { get { return m_driver_name; } }
		public TextMeshProUGUI wins { get { return m_wins; } }
		public TextMeshProUGUI polePositions { get { return m_pole_positions; } }
		public TextMeshProUGUI top5 { get { return m_top_5; } }
		public TextMeshProUGUI top10 { get { return m_top_10; } }
		public TextMeshProUGUI top20 { get { return m_top_20; } }
		public TextMeshProUGUI points { get { return m_points; } }
		public TextMeshProUGUI averageFinish { get { return m_avg_finish; } }

	}
}
