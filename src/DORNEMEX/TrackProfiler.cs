/*
 * Measures track frame times under one of three policies chosen in StartRace: pausing at race
 * start, timing each event first paused and then unpaused, or recording a frame-time histogram
 * through DORNEMEXProfiler for a quick race. Start subscribes the matching per-frame handler. The
 * per-event mode advances a state machine one step per update, using the measure_mspf coroutine
 * and m_measuring_frames to tell when a measurement has finished. Rows go to a tab-separated log
 * in the temporary ProfileData directory, so InitProfileLog must run before any row is logged.
 */
using UnityEngine;
using DORNEMEX.Debug;
using System.Collections;
using System.IO;
using DORNEMEX.EventData;

namespace DORNEMEX
{

public class TrackProfiler : Types.MonoSingleton<TrackProfiler>
{
	private static void init_log(string name)
	{
		var locator = PlatformProxy.platformFeatures.GetLocalStorage().GetLocator(LocalStorageType.TEMP);
		if (locator == null)
			return;

		string dir = locator.GetSubdir("ProfileData");
		if (dir == null)
			return;

		// If the storage locator or directory is missing, g_log is left as it was.
		g_log = FileLoggerAndRotator.CreateLog(Path.Combine(dir, name), false);
	}

	public static void InitProfileLog()
	{
		init_log("track_timings");
		g_log.Log(LogLevel.Report, null, "ID\tName\tPause State\tTime of Day\tAverage\tMin\tMax");
	}

	public static void NotifyProfilingComplete()
	{
		var locator = PlatformProxy.platformFeatures.GetLocalStorage().GetLocator(LocalStorageType.TEMP);
		if (locator == null)
			return;

		string dir = locator.GetSubdir("ProfileData");
		if (dir == null)
			return;

		// An empty marker file beside the log signals that profiling finished.
		File.Create(Path.Combine(dir, "track_timings.success")).Close();
		g_profiling_complete = true;
	}

	public static bool ProfilingIsComplete()
	{
		return g_profiling_complete;
	}

	public void StartRace()
	{
		if (Policy.ProfileRaceStart()) {
			DORNEMEXPauseController.GetGlobal().Pause();
		} else if (Policy.ProfileEachEvent()) {
			m_profile_state = ProfileState.START_PROFILING;
		} else if (Policy.ProfileQuickrace()) {
			m_profiler = new DORNEMEXProfiler("race_frame_times", 10_000_000L, 50_000_000L, 50_000L, true);
			m_profile_state = ProfileState.START_HISTOGRAM;
		}
	}

	public void EndRace()
	{
		if (Policy.ProfileQuickrace() && m_profiler != null) {
			// Leaving the histogram states first keeps histogram_update from restarting the
			// profiler around the dump.
			m_profile_state = ProfileState.NOT_PROFILING;
			m_profiler.Dump();
		}
	}

	private IEnumerator measure_mspf()
	{
		// Discard refresh delays, frame rate initialization, etc.
		m_measuring_frames = true;

		for (int count = 0; count < FRAMES_TO_WAIT; count++) {
			yield return null;
		}

		// Measure only the min, max, and average:
		float min = float.MaxValue;
		float max = float.MinValue;
		float acc = 0.0f;

		for (int count = 0; count < FRAMES_TO_COUNT; count++) {
			// Each sample spans one yield, the real time from one frame to the next.
			float t0 = Time.realtimeSinceStartup;
			yield return null;
			float t1 = Time.realtimeSinceStartup;
			float elapsed = t1 - t0;
			acc += elapsed;
			if (elapsed < min) min = elapsed;
			if (elapsed > max) max = elapsed;
		}

		m_min_ms = 1000.0f * min;
		m_max_ms = 1000.0f * max;
		// For example, 60 frames summing to 1.0 s give an average of about 16.67 ms.
		m_average_ms = 1000.0f * acc / FRAMES_TO_COUNT;

		m_measuring_frames = false;
	}

	private void log_stats(bool paused)
	{
		var info = DORNEMEXOptionsHub.GetGlobal().GetEventInfo();
		string id = info.id.ToString();
		string name = info.resourceId;
		string ps = paused ? "Paused" : "Unpaused";
		TimeOfDay tod = TimeOfDayToggle.GetGlobal().GetCurrentTimeOfDay();

		// The row follows the column order of the header written by InitProfileLog, with times to
		// two decimals.
		g_log.Log(LogLevel.Report, null, "{0}\t{1}\t{2}\t{3}\t{4:0.00}\t{5:0.00}\t{6:0.00}", id, name, ps, tod, m_average_ms, m_min_ms, m_max_ms);
	}

	private void profile_each_event_update()
	{
		switch (m_profile_state) {
		case ProfileState.NOT_PROFILING:
			break;

		case ProfileState.START_PROFILING:
			DORNEMEXPauseController.GetGlobal().Pause();
			// StartCoroutine runs measure_mspf up to its first yield at once, so
			// m_measuring_frames is already true when the next update checks it.
			StartCoroutine(measure_mspf());
			m_profile_state = ProfileState.COUNT_PAUSED;
			break;

		case ProfileState.COUNT_PAUSED:
			if (!m_measuring_frames) {
				log_stats(true);
				DORNEMEXPauseController.GetGlobal().Unpause();
				StartCoroutine(measure_mspf());
				m_profile_state = ProfileState.COUNT_UNPAUSED;
			}
			break;

		case ProfileState.COUNT_UNPAUSED:
			if (!m_measuring_frames) {
				log_stats(false);
				m_profile_state = ProfileState.NOT_PROFILING;

				if (Policy.ProfileEachEvent()) {
					// Anther script initiated a necessary delay in starting
					// the race, so we exit the contest to avoid infinite
					// looping:
					Overlay.OverlayHelper.LeaveContest();
					// And just in case our event refused to even show a FRE
					// to exit, kill the black screen blocking the app:
					TrackSupport.DORNEMEXRaceMessageRelayer.Instance.KillBlackScreen();
				}
			}
			break;
		}
	}

	private void histogram_update()
	{
		// Stopping and restarting on each update makes every Stop close the interval opened by the
		// previous update's Start.
		if (m_profile_state == ProfileState.CONTINUE_HISTOGRAM) {
			m_profiler.Stop();
			m_profiler.Start();
		} else if (m_profile_state == ProfileState.START_HISTOGRAM) {
			m_profiler.Start();
			m_profile_state = ProfileState.CONTINUE_HISTOGRAM;
		}
	}

	void Start()
	{
		// Only one handler is added, with per-event profiling taking precedence as it does in
		// StartRace.
		if (Policy.ProfileEachEvent()) {
			TrackSupport.DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate += profile_each_event_update;
		} else if (Policy.ProfileQuickrace()) {
			TrackSupport.DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate += histogram_update;
		}
	}

	private enum ProfileState
	{
		NOT_PROFILING,
		START_PROFILING,
		COUNT_PAUSED,
		COUNT_UNPAUSED,
		START_HISTOGRAM,
		CONTINUE_HISTOGRAM
	}

	/// <summary>
	/// Sixty warm-up frames are skipped, then sixty are timed.
	/// </summary>
	private static readonly int FRAMES_TO_WAIT = 60;
	private static readonly int FRAMES_TO_COUNT = 60;
	private static ILogHandler g_log;
	private static bool g_profiling_complete = false;
	private ProfileState m_profile_state;
	private bool m_measuring_frames;
	private float m_min_ms;
	private float m_max_ms;
	private float m_average_ms;
	private DORNEMEXProfiler m_profiler;
}

}
