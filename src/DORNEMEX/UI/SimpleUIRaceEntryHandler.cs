/*
 * Keeps the race results passed to HandleResults in results, where the caller reads them after the
 * race.
 */
using UnityEngine;

namespace DORNEMEX.UI
{
public class SimpleUIRaceEntryHandler : IUIRaceEntryHandler
{
	public DORNEMEX.Game.RaceResultsHandler results        { get; set; }

	public void HandleResults(DORNEMEX.Game.RaceResultsHandler rh)
	{
		results = rh;
	}
}

}
