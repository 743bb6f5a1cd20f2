using System.Diagnostics;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DORNEMEX.Types;

namespace DORNEMEX.Globals
{
public class ErrorHandler : MonoPersistentSingleton<ErrorHandler>
{
	/// <summary>
	/// Never cleared. Any error or exception logged once makes the app quit on the next Update.
	/// </summary>
	static bool m_has_error;

	private void Abend()
	{
		Application.Quit();
	}

	/// <summary>
	/// May run on any thread, so it only sets the flag, and Update quits on the main thread.
	/// </summary>
	private static void OnLog(string message, string stack_trace, LogType log_type)
	{
		if(log_type == LogType.Error || log_type == LogType.Exception)
			m_has_error = true;
	}

	[Conditional("ENABLE_ERROR_HANDLER")]
	void OnEnable()
	{
#if ENABLE_ERROR_HANDLER
		Application.logMessageReceivedThreaded += OnLog;
#endif
	}

	[Conditional("ENABLE_ERROR_HANDLER")]
	void OnDisable()
	{
		Application.logMessageReceivedThreaded -= OnLog;
	}

	[Conditional("ENABLE_ERROR_HANDLER")]
	void Update()
	{
		if(m_has_error)
			Abend();
	}
}
}
