namespace DORNEMEX.UI.Elements.MachElements
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// One leaderboard row. The driver name is passed to the base constructor, as the sort labels
	/// are for header items.
	/// </summary>
	public class CareerStatsDataElement : MachBasicMenuDataElement
	{
		public int pos { get; private set; }
		public string driverName { get; private set; }
		public Sprite driverIconImage { get; private set; }
		public int points { get; private set; }
		public int poles { get; private set; }
		public int top20s { get; private set; }
		public int top10s { get; private set; }
		public int top5s { get; private set; }
		public int wins { get; private set; }
		public int average_finish { get; private set; }
		public bool isPlayer { get; private set; }
		public int races { get; private set; }

		public CareerStatsDataElement(string driver_name, Sprite driver_number, int _pos, int _points, int _poles, int _top20s, int _top10s, int _top5s, int _wins, int _average_finish, bool _is_player) :
			base(driver_name)
		{
			driverName = driver_name;
			driverIconImage = driver_number;
			pos = _pos;
			points = _points;
			poles = _poles;
			top20s = _top20s;
			top10s = _top10s;
			top5s = _top5s;
			wins = _wins;
			average_finish = _average_finish;
			isPlayer = _is_player;
			// -1 marks races as not available for current-season rows.
			races = -1;
		}

		//one more constructor for historic data to work with the stats screen
		public CareerStatsDataElement(string driver_name, Sprite driver_number, int _pos, int _wins, int _average_finish, int _poles, int _top20s, int _top10s, int _top5s, int _races, bool _is_player)
			: base(driver_name)
		{
			driverName = driver_name;
			driverIconImage = driver_number;
			pos = _pos;
			wins = _wins;
			average_finish = _average_finish;
			poles = _poles;
			top20s = _top20s;
			top10s = _top10s;
			top5s = _top5s;
			races = _races;
			isPlayer = _is_player;
			// -1 marks points as not available for historic rows.
			points = -1;
		}
	}
}
