namespace DORNEMEX.Debug
{
  /// <summary>
  /// Report, Warning and Panic go to the game's own output. The Unity-prefixed levels route through
  /// Unity's logger instead.
  /// </summary>
  public enum LogLevel // lower letter color code of log message in editor console.
  {
    Report,
    Warning,
    Panic,
    /// <summary>
    /// These types are for "wrapping" standard unity logs. Used for when you want unity's "turned off" machinery, for example, as opposed to plain writing to standard output.
    /// </summary>
    UnityReport,
    UnityWarning,
    UnityPanic
  };
}
