/*
 * Converts a finishing position into points from an editable list, with an option to give a flat
 * amount in events that are not the main event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "New Points Schedule.asset", menuName = "DORNEMEX/Season/Points Schedule")]
public class PointsSchedule : ScriptableObject
{
	[SerializeField]
	private List<int> m_pointsSchedule = new List<int>();

	[SerializeField]
	private bool m_onlyUseScheduleForMainEvent;

	[SerializeField]	/// Points used for events that are not the main event
	private int m_nonMainEventPoints;

	/// <summary>
	/// pos indexes the list directly, and positions past its end reuse the last entry: with [25,
	/// 20, 15], pos 0 gives 25 and pos 7 gives 15. The list must hold at least one entry.
	/// </summary>
	public int GetPointsForResult(int pos, bool in_main_event)
	{
		if (m_onlyUseScheduleForMainEvent && !in_main_event) { return m_nonMainEventPoints; }
		if (pos < m_pointsSchedule.Count) { return m_pointsSchedule[pos]; }
		return m_pointsSchedule[m_pointsSchedule.Count - 1];
	}
}
