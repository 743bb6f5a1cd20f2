/*
 * Formatting helpers for race times, time limits, gaps and ordinals, plus a recursive named-child
 * component lookup and helpers that pick the first focus or player car from a results list.
 */
using UnityEngine;
using DORNEMEX.ResultsDisplay;

public static class VSUtil
{
	public const string EMPTY_TIME_STRING = "---";
	public const float AHEAD_BEHIND_LAP_THRESHOLD = -0.5f;
	
	/// <summary>
	/// Performs a depth-first, pre-order search that checks the node itself before its children. A
	/// name match without the component keeps searching deeper, and the method returns null when
	/// nothing matches.
	/// </summary>
	public static T find_child_component<T>(Transform t, string s) where T : Component
	{
		if (t.gameObject.name == s)
		{
			T attempt = t.GetComponent<T>();
			if (attempt != null)
				return attempt;
		}
		int child_count = t.childCount;
		for (int i = 0; i < child_count; ++i)
		{
			T cand = find_child_component<T>(t.GetChild(i), s);
			if (cand != null)
				return cand;
		}
		return null;
	}
	
	public static T FindChildComponent<T>(GameObject g, string s) where T : Component
	{
		T res = find_child_component<T>(g.transform, s);
		return res;
	}
	
	public static T FindOptionalChildComponent<T>(GameObject g, string s) where T : Component
	{return find_child_component<T>(g.transform, s);}
	
	/// <summary>
	/// Values strictly between 0.01 and 99 are shown as seconds, so 3.46 ahead gives "+3.5". Values
	/// below -0.5 are shown as laps: -2.3 truncates to 2, giving "+2L" when ahead. Anything else,
	/// such as 0 or 150, gives an empty string.
	/// </summary>
	public static string FormatAheadBehindTime(bool is_ahead, float f)
	{
		char sign = is_ahead ? '+' : '-';
		if (f > 0.01f && f < 99f)
			return string.Format("{0}{1:F1}", sign, f);  // assume is time
		// assume is laps
		if (f < AHEAD_BEHIND_LAP_THRESHOLD)
			return string.Format("{0}{1:F0}L", sign, (int) -(int)f);
		return "";
	}
	
	public static string FormatTimeLimit(float time)
	{
		// Negative times clamp to zero, and fractions round up, so 59.2 becomes 60 and formats as
		// "1:00".
		time = DORNEMEXMath.Max(0f, time);
		int time_ceil = Mathf.CeilToInt(time);
		int minutes = time_ceil / 60;
		int seconds = time_ceil % 60;
		return $"{minutes}:{seconds:00}";
	}
	
	/// <summary>
	/// For example, 83.456 gives "1:23.456", while 9.5 gives "09.500" with no minutes field. Zero
	/// or negative input returns empty_string.
	/// </summary>
	private static string format_lap_time(float time, string empty_string)
	{
		if (time <= 0.0f)
			return empty_string;
		int minutes = (int)(time / 60f);
		float seconds = time % 60f;
		return minutes >= 1 ? $"{minutes}:{seconds:00.000}" : $"{seconds:00.000}";
	}
	
	/// <summary>
	/// Times under one second count as empty as well.
	/// </summary>
	public static string FormatLapTime(this float time, string empty_string)
	{return time < 1f ? empty_string : format_lap_time(time, empty_string);}
	
	public static string FormatLapTime(float time)
	{return time < 1f ? "--:--.---" : format_lap_time(time, "--:--.---");}
	
	public static string FormatElapsedLapTime(float time)
	{	return format_lap_time(time, "--:--.---");	}

	private static string format_race_time(float time)
	{
		return format_lap_time(time, "--:--.---");
	}
	
	public static string FormatRaceTime(float time)
	{return format_race_time(time);}
	
	public static string FormatRaceTime(double time)
	{return format_race_time((float) time);}
	
	public static string FormatBehindTime(float time, string empty_string)
	{
		if (time <= 0.0f)
			return empty_string;
		int minutes = (int)(time / 60f);
		float seconds = time % 60f;
		// Unlike lap times, seconds under a minute are not zero-padded, so 5.25 gives "+5.250".
		return minutes >= 1 ? $"+{minutes}:{seconds:00.000}" : $"+{seconds:0.000}";
	}

	public static string FormatPitTime(float time, string empty_string)
	{
		if (time <= 0.0f)
			return empty_string;
		int minutes = (int)(time / 60f);
		float seconds = time % 60f;
		return minutes >= 1 ? $"{minutes}:{seconds:00.0}" : $"{seconds:0.0}";
	}

	/// <summary>
	/// Works on the value mod 100, so 112 gives "th", 101 gives "st" and 23 gives "rd".
	/// </summary>
	private static string get_ordinal_suffix(int q)
	{
		q %= 100;
		if (q >= 11 && q <= 19)
			return "th";
		int last_digit = q % 10;
		if (last_digit == 1)
			return "st";
		if (last_digit == 2)
			return "nd";
		if (last_digit == 3)
			return "rd";
		return "th";
	}
	
	public static string GetOrdinalSuffix(int q)
	{return get_ordinal_suffix(q);}
	
	public static string FormatOrdinal(this int q)
	// CALLCHECK: OK. Callers use absolute place, not relative/focused place.
	{return $"{q}<sup>{get_ordinal_suffix(q)}</sup>";}
	
	public static bool ShouldUseMonoFontForAheadBehind(float ahead_behind)
	{return ahead_behind >= AHEAD_BEHIND_LAP_THRESHOLD;}

	/// <summary>
	/// Returns the first focus car in list order, or 0 when there is none, which cannot be told
	/// apart from car 0.
	/// </summary>
	public static int GetLeadmostFocusCar(ContestResult[] l)
	{
		DORNEMEXGameMaster m = DORNEMEXGameMaster.GetGlobal();
		for (int i = 0; i < l.Length; ++i)
		{
			if (m.IsFocusCar(l[i].car))
				return l[i].car;
		}
		return 0;
	}

	public static int GetLeadmostPlayerCar(ContestResult[] l)
	{
		DORNEMEXGameMaster m = DORNEMEXGameMaster.GetGlobal();
		for (int i = 0; i < l.Length; ++i)
		{
			if (m.IsPlayerCar(l[i].car))
				return l[i].car;
		}
		return 0;
	}
}
