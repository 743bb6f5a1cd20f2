/*
 * Adds a factory for past-season leaderboard rows. It calls the shared constructor and then fills
 * the properties that only this path sets: the icon, the top-20, top-10 and top-5 counts, the
 * average finish and the race count.
 */
namespace DORNEMEX.UI.Elements.MachElements
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// One leaderboard row.
	/// </summary>
	public partial class CareerStatsDataElement
	{
		public Sprite driverIconImage { get; private set; }
		public int top20s { get; private set; }
		public int top10s { get; private set; }
		public int top5s { get; private set; }
		public int average_finish { get; private set; }
		public int races { get; private set; }

		// historic rows, for the stats screen
		public static CareerStatsDataElement Historic(string driver_name, Sprite driver_number, int _pos, int _wins, int _average_finish, int _poles, int _top20s, int _top10s, int _top5s, int _races, bool _is_player)
		{
			// The current-season path in Career_Stats passes points in the slot that gets -1 here.
			// The parameters are also reordered to match the constructor: wins moves after the
			// top-5 count, ahead of the average finish.
			CareerStatsDataElement e = new CareerStatsDataElement(driver_name, driver_number, _pos, -1, _poles, _top20s, _top10s, _top5s, _wins, _average_finish, _is_player);
			e.driverIconImage = driver_number;
			e.top20s = _top20s;
			e.top10s = _top10s;
			e.top5s = _top5s;
			e.average_finish = _average_finish;
			e.races = _races;
			return e;
		}
	}
}
