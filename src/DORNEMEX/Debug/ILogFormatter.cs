using UnityEngine;

namespace DORNEMEX.Debug
{
  /// <summary>
  /// Turns a log call into the final text; a handler decides where that text goes.
  /// </summary>
  public interface ILogFormatter
  {
    /// <summary>
    /// Structured logging. Should be the most common type.
    /// </summary>
    /// <param name="l">Message log level.</param>
    /// <param name="message">Message text.</param>
    /// <param name="fields">Associated data.</param>
    /// <returns></returns>
    string FormatStructured(LogLevel l, string message, LogFields fields);

    /// <summary>
    /// C-style formatting string. Intended for "quick and dirty" logs.
    /// Do not use for production code. Really, don't.
    /// </summary>
    /// <param name="l">Message log level.</param>
    /// <param name="context">Unity object associated with the called context.</param>
    /// <param name="fmt">Send this as the first argument (in place of C Variadic) to do either global or dev logging.</param>
    /// <param name="args">For every format string specifier "%s" provide a matching argument after fmt.</param>
    /// <returns></returns>
    string Format(LogLevel l, Object context, string fmt, params object[] args);
  }
}
