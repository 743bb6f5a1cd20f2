/*
 * Keeps one shared static event id that callers set, read and clear to null.
 */
using UnityEngine;
using DORNEMEX;

public class TweetHelper
{
	static EventId m_last_event;

	public static void ClearEvent()
	{
		m_last_event = null;
	}

	public static void SetLastEvent(EventId ev_id)
	{
		m_last_event = ev_id;
	}

	public static EventId GetLastEvent()
	{
		return m_last_event;
	}
}
