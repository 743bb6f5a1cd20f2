/*
 * Holds lap counts for three race kinds; SetAll gives all three the same count.
 */
using DORNEMEX;

namespace DORNEMEX
{
	public struct LapCounts
	{
		public int heat;
		public int bMain;
		public int mainEvent;

		public void SetAll( int laps )
		{
			heat = laps;
			bMain = laps;
			mainEvent = laps;
		}

		public int GetMainEventLaps()
		{
			return mainEvent;
		}
	}
}
