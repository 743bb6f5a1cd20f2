/*
 * Value snapshot of championship progress: event, place, points, finish flag, season.
 */
namespace DORNEMEX
{
	public struct ChampionshipPeekStats
	{
		public int currentEvent;
		public int eventCount;
		public int currentPlace;
		public int currentPoints;
		public bool isSeasonFinished;
	    public ISeasonInfo seasonInfo;
	}
}
