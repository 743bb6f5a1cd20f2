/*
 * Log sink: structured entries, C-style formatted entries with a Unity context object, and Close.
 */
using UnityEngine;

namespace DORNEMEX.Debug
{
  public interface ILogHandler
  {
    void LogStructured(LogLevel l, string message, LogFields fields);
    void Log(LogLevel l, Object context, string fmt, params object[] args);

    void Close();
  }
}
