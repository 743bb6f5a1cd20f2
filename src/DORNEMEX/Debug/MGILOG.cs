using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Security; // to be able to suppress or provide attributes to unmanaged code



namespace DORNEMEX.Debug
{
    /// <summary>
    /// Add throws ArgumentException on a duplicate key. GetList returns the live dictionary, not a
    /// copy.
    /// </summary>
    public class LogFields
    {
        public LogFields() { m_f = new Dictionary<string, object>(); }

        public LogFields Add(string k, object v) { m_f.Add(k, v); return this; }

        public Dictionary<string, object> GetList() { return m_f; }

        private Dictionary<string, object> m_f;
    }


    /// <summary>
    /// Levels from the Unity console get the same prefixes as the matching local levels.
    /// </summary>
    internal class HumanReadableFormatter: ILogFormatter
    {
        private static string prefix(LogLevel l)
        {
            switch (l)
            {
                case LogLevel.Report: return "";
                case LogLevel.Warning: return "[WARNING]: ";
                case LogLevel.Panic: return "[ERROR]: ";

                case LogLevel.UnityReport: return "";
                case LogLevel.UnityWarning: return "[WARNING]: ";
                case LogLevel.UnityPanic: return "[ERROR]: ";
            };

            return "";
        }

        /// <summary>
        /// A null fields adds nothing. Each pair is appended as " key=value", for example "
        /// Version=1.2".
        /// </summary>
        public static void AddFields(StringBuilder sb, LogFields fields)
        {
            if (fields != null)
            {
                foreach (var kv in fields.GetList())
                {
                    sb.AppendFormat(" {0}={1}", kv.Key, kv.Value);
                }
            }
        }

        string ILogFormatter.FormatStructured(LogLevel level, string message, LogFields fields)
        {
            var sb = new StringBuilder();
            sb.Append(prefix(level));
            sb.Append(message);
            AddFields(sb, fields);
            return sb.ToString();
        }

        /// <summary>
        /// The context is ignored. fmt must be a valid composite format for args.
        /// </summary>
        string ILogFormatter.Format(LogLevel l, UnityEngine.Object context, string fmt, params object[] args)
        {
            var sb = new StringBuilder();
            sb.Append(prefix(l));
            sb.AppendFormat(fmt, args);
            return sb.ToString();
        }
    };



    // A stream based log handler. This is a plain log handler that also tees
    // to a pair of provided streams. Whether to use stdin/stdout/stderr or
    // filthy files is up to the caller, this handles both just fine.
    public class StreamLog: ILogHandler
    {
        public StreamLog(StreamWriter w, ILogFormatter fmt)
        {
            m_streamwriter = w;
            m_fmt = fmt;
        }

        void ILogHandler.LogStructured(LogLevel l, string message, LogFields fields)
        {
            // After Close the writer is null, and messages are dropped silently.
            if (m_streamwriter == null) { return; }
            m_streamwriter.WriteLine(m_fmt.FormatStructured(l, message, fields));
            // Flushing after every line keeps the stream complete at any moment, at the cost of
            // one write per message.
            m_streamwriter.Flush();
        }

        void ILogHandler.Log(LogLevel l, UnityEngine.Object context, string fmt, params object[] args)
        {
            if (m_streamwriter==null) { return;  }
            m_streamwriter.WriteLine(m_fmt.Format(l, context, fmt, args));
            m_streamwriter.Flush();
        }

        void ILogHandler.Close()
        {
            // Close must run only once; a second call finds the writer null.
            m_streamwriter.Close();
            m_streamwriter = null; // just in case there's an update that works while ending the game correctly.
        }

        StreamWriter m_streamwriter;
        ILogFormatter m_fmt;
    }



    // FileLog opens and closes the file on every log. Plenty slower,
    // fewer file open/close issues.
    public class FileLog: ILogHandler
    {
        public FileLog(string filename, ILogFormatter fmt)
        {
            // Deleting here makes each FileLog start with an empty file. Every later write
            // appends.
            if ( File.Exists(filename) )
            {
                File.Delete(filename);
            }
            m_filename = filename;
            m_fmt = fmt;
        }

        void ILogHandler.LogStructured(LogLevel l, string message, LogFields fields)
        {
            string s = m_fmt.FormatStructured(l, message, fields);
            // The file is reopened for every message. An open failure throws out to the caller of
            // Log.
            using (StreamWriter w = new StreamWriter(m_filename, true))
            {
                w.WriteLine(s);
            }
        }

        void ILogHandler.Log(LogLevel l, UnityEngine.Object context, string fmt, params object[] args)
        {
            string s = m_fmt.Format(l, context, fmt, args);
            using (StreamWriter w = new StreamWriter(m_filename, true))
            {
                w.WriteLine(s);
            }
        }

        void ILogHandler.Close() { }

        ILogFormatter m_fmt;
        string m_filename;
    }



    // A log hanlder to send logs to unity's debugger which is based in an output
    // window, or pipes the logs to the unity's log file if assigned to one in
    // the SettingsSystem.
    public class UnityLog: ILogHandler
    {
        // convenience functions
        delegate void unity_context_log_f(UnityEngine.Object context, string fmt, params object[] args);
        delegate void unity_nocontext_log_f(string fmt, params object[] args);
        
        /// <summary>
        /// This relies on UnityReport through UnityPanic being declared contiguously in LogLevel.
        /// </summary>
        private static bool is_apparently_unity_log(LogLevel l){
            if ((l >= LogLevel.UnityReport) && (l <= LogLevel.UnityPanic))
            { return true; }
            return false;
        }

        private static unity_nocontext_log_f get_nocontext_log_f(LogLevel l)
        {
            switch (l)
            {
                case LogLevel.Report:
                    return UnityEngine.Debug.LogFormat;
                case LogLevel.Warning:
                    return UnityEngine.Debug.LogWarningFormat;
                case LogLevel.Panic:
                    return UnityEngine.Debug.LogErrorFormat;
                // Any level without its own case goes to the console as an error.
                default:
                    return UnityEngine.Debug.LogErrorFormat;
            }
        }

        private static unity_context_log_f get_context_log_f(LogLevel l)
        {
            switch (l)
            {
                case LogLevel.Report:
                    return UnityEngine.Debug.LogFormat;
                case LogLevel.Warning:
                    return UnityEngine.Debug.LogWarningFormat;
                case LogLevel.Panic:
                    return UnityEngine.Debug.LogErrorFormat;
                default:
                    return UnityEngine.Debug.LogErrorFormat;
            }
        }

        void ILogHandler.LogStructured(LogLevel l, string message, LogFields fields)
        {
            // Messages that came from the Unity console are dropped here so they are not echoed
            // back into it.
            if (is_apparently_unity_log(l))
            {
                return;
            }
            var sb = new StringBuilder();
            sb.Append(message);
            HumanReadableFormatter.AddFields(sb, fields);
            // The built text is passed as the argument of a plain format, so a brace in the message
            // or a field value is written as it is.
            get_nocontext_log_f(l)("{0}", sb.ToString());
        }

        void ILogHandler.Log(LogLevel l, UnityEngine.Object context, string fmt, params object[] args)
        {
            if (is_apparently_unity_log(l))
            {
                return;
            }

            if ( context == null )
            {
                get_nocontext_log_f(l)(fmt, args);
            }
            else
            {
                get_context_log_f(l)(context, fmt, args);
            }
        }

        void ILogHandler.Close() { /* no need to do anything. */ }
    }



    // Multi logger. Calls all its constituent loggers with all messages, and
    // closes them when its closed.
    public class MultiLog : ILogHandler
    {
        /// <summary>
        /// Handlers are called in the order added. An exception from one skips the rest. Adding a
        /// handler twice makes it log twice, and Remove drops only the first occurrence.
        /// </summary>
        public MultiLog() { m_list = new List<ILogHandler>(); }

        public void Add(ILogHandler h) { m_list.Add(h); }

        public void Remove(ILogHandler h) { m_list.Remove(h); }

        public void LogStructured(LogLevel l, string message, LogFields fields)
        {
            for (int i = 0; i < m_list.Count; ++i)
            {
                m_list[i].LogStructured(l, message, fields);
            }
        }

        public void Log(LogLevel l, UnityEngine.Object context, string fmt, params object[] args)
        {
            for (int i=0; i<m_list.Count; ++i){
                m_list[i].Log(l, context, fmt, args);
            }
        }

        /// <summary>
        /// Closed handlers stay in the list and still receive later messages.
        /// </summary>
        public void Close()
        {
            for (int i = 0; i < m_list.Count; ++i) {
                m_list[i].Close();
            }
        }

        private List<ILogHandler> m_list;
    }



    // A memory stream logger. Doesn't log to file, just to memory and closes
    // it when its closed.
    internal class MemoryStreamLog : ILogHandler
    {
        public MemoryStreamLog(ILogFormatter fmt)
        {
            // The initial capacity is 1 MiB. The stream grows beyond that as needed.
            m_mstream = new MemoryStream(1024 * 1024); // in bytes
            // StreamLog flushes after each message, so m_mstream always holds every line for
            // CopyToFile.
            m_log = new StreamLog(new StreamWriter(m_mstream), fmt);
        }

        void ILogHandler.LogStructured(LogLevel l, string message, LogFields fields)
        {
            m_log.LogStructured(l, message, fields);
        }

        void ILogHandler.Log(LogLevel l, UnityEngine.Object context, string fmt, params object[] args)
        {
            m_log.Log(l, context, fmt, args);
        }

        void ILogHandler.Close()
        {
            m_log.Close();
        }

        /// <summary>
        /// Close also closes m_mstream, and WriteTo then throws ObjectDisposedException. Copy
        /// before LogEnd. FileMode.Create overwrites an existing file.
        /// </summary>
        public void CopyToFile(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                m_mstream.WriteTo(fs);
            }
        }


        // Members
        //

        private ILogHandler m_log;
        private MemoryStream m_mstream;
    };
    
    
    
    // A log handler that sends formatted messages to the native debug log.
    internal class DORNEMEXLog: ILogHandler
    {
        // Public so that a console log can tee off of it.
        [SuppressUnmanagedCodeSecurity, DllImport("crypto", EntryPoint = "DebugLog")]
        static public extern void DebugLog(string s);

        public DORNEMEXLog(ILogFormatter fmt)
        {
            m_fmt = fmt;
        }

        void ILogHandler.LogStructured(LogLevel l, string message, LogFields fields)
        {
            // Each message is one native call. If the native library cannot be loaded, the first
            // log throws.
            DebugLog(m_fmt.FormatStructured(l, message, fields));
        }

        void ILogHandler.Log(LogLevel l, UnityEngine.Object context, string fmt, params object[] args)
        {
            DebugLog(m_fmt.Format(l, context, fmt, args));
        }

        void ILogHandler.Close() {}

        private ILogFormatter m_fmt;
    };



    // Sets up the file log and logrotates logs if required. The caller of this class should
    // take care to Close() the log object.
    internal class FileLoggerAndRotator
    {
        /// <summary>
        /// Renames "x.log" to "x.log.bak", replacing an older backup. A missing file counts as
        /// success. Any IO error returns false so the caller picks a unique name.
        /// </summary>
        private static bool move_old_log_file_to_backup_location(string filename)
        {
            string bkupfilename = filename + ".bak";
            if ( File.Exists(filename) == false )
            {
                return true;
            }
            try
            {
                if ( File.Exists(bkupfilename) )
                {
                    File.Delete(bkupfilename);
                }
                File.Move(filename, bkupfilename);
                File.Delete(filename);
            }
            catch ( Exception ex )
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Returns the process id in decimal, or a random value as 8 hex digits if the id is
        /// unavailable, for example 255 becomes "000000FF".
        /// </summary>
        private static string get_unique_suffix()
        {
            int id;
            try
            {
                id = System.Diagnostics.Process.GetCurrentProcess().Id;
                return id.ToString();
            }
            catch ( Exception e ){}
            id = new System.Random().Next();
            return id.ToString("X8");
        }



        public static ILogHandler CreateLog(string fullpath)
        { 
            return CreateLog(fullpath, true);
        }



        static T run_exclusive_func<T>(System.Func<T> f)
        {
            return f();
        }
        
        
        /// <summary>
        /// keep_open true holds the file open in a StreamLog; false gives a FileLog that reopens it
        /// per message.
        /// </summary>
        public static ILogHandler CreateLog(string fullpath, bool keep_open)
        {
            return run_exclusive_func<ILogHandler>( () => 
            {
                if (!move_old_log_file_to_backup_location(fullpath) )
                {
                    // fullpath is captured and reassigned inside the lambda. Example: "game.log"
                    // with process 4312 becomes "game.log.4312".
                    fullpath = fullpath + "." + get_unique_suffix();
                }
                
                ILogFormatter fmt = new HumanReadableFormatter();
                
                if (keep_open)
                { 
                    // false truncates any existing file.
                    return new StreamLog(new StreamWriter(fullpath, false), fmt);
                }
                return new FileLog(fullpath, fmt);
            });
        }


        private ILogHandler m_log;
    }



    // Writes the application startup header to a log. This should be called
    // just once at the beginning of the log.
    internal class HeaderWriter
    {
        /// <summary>
        /// Example: product "My Game" becomes "unMy_Game". A null or empty name becomes "unapp".
        /// </summary>
        public static string get_programname()
        {
            string name = DORNEMEX.Util.GetShortProductName();
            if (name == null){ name = ""; }
            if (name == "" ){ name = "app"; }
            return get_plat_prefix() + remove_whitespace(name);
        }

        public static string get_username()
        {
            // Environment variable names are case-sensitive outside Windows, so this lookup can
            // miss there and fall back to the fabricated name.
            string username = System.Environment.GetEnvironmentVariable("username");
            if ( username != null && username != "" )
            {
                return remove_whitespace(username);
            }
            else
            {
                // Cached in a static field, so every header in one process shows the same
                // fabricated name.
                if ( g_fabricated_username == null || g_fabricated_username == "" )
                {
                    g_fabricated_username = make_unique_username();
                }
                return g_fabricated_username;
            }
        }

        public static string get_hostname()
        {
            if ( g_hostname == null || g_hostname == "" )
            {
                string hn = System.Environment.GetEnvironmentVariable("computername");
                if ( hn == null ){ hn = ""; }
                hn = remove_whitespace(hn);
                // A random suffix is added once per process, for example "PC01" becomes
                // "PC01un0A1B2C3D". An unset variable leaves only the suffix.
                g_hostname = hn + make_unique_run_identifier();
            }
            return g_hostname;
        }

        private static System.DateTime get_build_date_time()
        {
            // this build timestamp SHOULD BE (tm) generated by the build processes.
            return DORNEMEX.Version.GetBuildDateTime();
        }

        private static string get_plat_prefix()
        {
            return "un";
        }

        private static string make_unique_username()
        {
            System.Random rand = new System.Random();
            int num = rand.Next();
            return "u" + num.ToString("X8");
        }

        private static string make_unique_run_identifier()
        {
            System.Random rand = new System.Random();
            int num = rand.Next();
            return get_plat_prefix() + num.ToString("X8");
        }

        private static string remove_whitespace(string s)
        {
            // Only spaces and tabs are replaced. Other whitespace is kept.
            s = s.Replace(' ', '_');
            s = s.Replace('\t', '_');
            return s;
        }

        // write header to generate the log. This should be called JUST ONCE
        // at the beginning of the log.
        public static void WriteHeader(ILogHandler lh)
        {
            // The header is framed by divider lines. "o" writes both timestamps in round-trip ISO
            // 8601 form.
            var div = "===========================================================================";

            lh.Log(LogLevel.Report, null, "{0}", div);
            lh.LogStructured(LogLevel.Report, "Application Startup", new LogFields()
                                                                    .Add("ProductName", DORNEMEX.Util.GetProductName())
                                                                    .Add("Version", UnityEngine.Application.version)
                                                                    .Add("UnityVersion", UnityEngine.Application.unityVersion)
                                                                    .Add("BuildDateTime", get_build_date_time().ToString("o"))
                                                                    .Add("Platform", UnityEngine.Application.platform)
                                                                    .Add("Username", get_username())
                                                                    .Add("Hostname", get_hostname())
                                                                    .Add("VideoDevice", UnityEngine.SystemInfo.graphicsDeviceName)
                                                                    .Add("ProcessorType", UnityEngine.SystemInfo.processorType)
                                                                    .Add("InvocationTime", DateTime.Now.ToString("o")));
            lh.Log(LogLevel.Report, null, "{0}", div);
        }


        // data members
        private static string g_fabricated_username;
        private static string g_hostname;
    }



    // Central logger. By default it forwards to Unity's console through UnityLog.
    //
    // This is meant to be in the loop at all times. It will never be destroyed.
    // This also may get called prior to any Initializer related scripts executing as this potentitally
    // may be invoked by any other script behavior there may/may not be in the editor/game as well.
    public class Log : DORNEMEX.Types.LazySingleton<Log>
    {
        ///////////////////////////////////////////////////////////////////////////////////////////////
        // private workers
        private static string get_fullpath_in_tempdir(string filename)
        {
            // If "temp" is unset, Path.Combine gets null and throws ArgumentNullException.
            return System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("temp"), filename);
        }

        private static string get_fullpath_in_temporary_storage_dir(string filename)
        {
            // Falls back to the "temp" directory when there is no locator or no subdirectory.
            LocalStorageLocator locator = PlatformProxy.platformFeatures.GetLocalStorage().GetLocator(LocalStorageType.TEMP);
            if (locator == null)
            {
                return get_fullpath_in_tempdir(filename);
            }

            string dir = locator.GetSubdir("dornemex-log");
            if (dir == null)
            {
                return get_fullpath_in_tempdir(filename);
            }
            return System.IO.Path.Combine(dir, filename);
        }

        /// <summary>
        /// Both switches return false, so the constructor installs only UnityLog.
        /// </summary>
        private static bool should_log_to_file()
        {
            return false;
        } 

        private static bool should_log_to_stdout()
        {
            return false;
        }

        private static ILogHandler get_handler()
        {
            // Every static logging method goes through the handler of this single instance.
            return DORNEMEX.Types.LazySingleton<Log>.Instance.m_handler;
        }

        private static ILogHandler write_header(ILogHandler h)
        {
            HeaderWriter.WriteHeader(h);
            return h;
        }

        private static string get_log_filename()
        {
            return DORNEMEX.Util.GetShortProductName() + ".log";
        }

        private static ILogHandler make_console_file_log()
        {
            return write_header(FileLoggerAndRotator.CreateLog(get_fullpath_in_temporary_storage_dir(get_log_filename())));
        }

        private static ILogHandler make_default_file_log()
        {
            // The --dornemex-logfile argument overrides the default path and is used as given.
            var fname = CommandLineArgumentHelper.GetArgParameter("--dornemex-logfile");
            var fpath = get_fullpath_in_tempdir(get_log_filename());
            fname = (fname == null ) ? fpath : fname;

            return write_header(FileLoggerAndRotator.CreateLog(fname));
        }

        // private shortcuts to ease implementation of static methods

        private static bool should_record_unity_log(UnityEngine.LogType log_type)
        {
            // Only errors, asserts and exceptions are recorded. Warnings and plain logs are
            // dropped.
            switch (log_type)
            {
                case UnityEngine.LogType.Error:
                    return true;

                case UnityEngine.LogType.Assert:
                    return true;

                case UnityEngine.LogType.Exception:
                    return true;

                default:
                    return false;
            };
        }

        private static LogLevel convert_unity_logtype(UnityEngine.LogType log_type)
        {
            switch (log_type)
            {
                case UnityEngine.LogType.Assert:
                    return LogLevel.UnityPanic;

                case UnityEngine.LogType.Error:
                    return LogLevel.UnityPanic;

                case UnityEngine.LogType.Warning:
                    return LogLevel.UnityWarning;

                case UnityEngine.LogType.Log:
                    return LogLevel.UnityReport;

                case UnityEngine.LogType.Exception:
                    return LogLevel.UnityPanic;

                default:
                    return LogLevel.UnityPanic;
            };
        }


        // public methods

        public Log()
            : base(DORNEMEX.Types.BaseSingleton<Log>.BaseSingletonFlags.NONE)
        {
            // this is a good side effect of using a generic log.
            // do initial basic configuration
            var ml = new MultiLog();

            // log to stdout always configurable.
            if (should_log_to_stdout())
            {
                ml.Add(new DORNEMEXLog(new HumanReadableFormatter()));
            }
            else {
                // The native log and UnityLog are mutually exclusive here.
                ml.Add(new UnityLog());
            }

            // add a file log, always configurable
            if (should_log_to_file())
            {
                ml.Add(make_default_file_log());
            }

            // install this base configuration
            m_handler = ml; 
        }

        // console file log. This should only be used for shot error logs
        // as it is only flushed on error.
        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public void StartConsoleFileLog(){
        }

        /////////////////////////////////////////////////////////////////////////////////////////
        // memory log

        // call this on multiplayer start.
        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public void CreateMemoryLog()
        {
            // Later calls reuse the first memory log. It is never removed from the handler.
            if ( m_memory_log == null )
            {
                m_memory_log = new MemoryStreamLog(new HumanReadableFormatter());
                m_handler.Add(m_memory_log);
            }
        }

        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public void CopyMemoryLogToFile(string fname)
        {
            if (m_memory_log != null)
            {
                m_memory_log.CopyToFile(fname);
            }
        }

        ///////////////////////////////////////////////////////////////////////////////////
        // end of game tasks

        public void LogEnd()
        {
            // This closes every handler, including the memory log. Call it once, and only after
            // any CopyMemoryLogToFile.
            m_handler.Close();
        }

        ///////////////////////////////////////////////////////////////////////////////////
        // conventiency functions to be externally called.

        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public void NotifyEnterMultiplayer()
        {
        }



        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public void NotifyLeaveMultiplayer()
        {
        }


        // unity logs
        // @note: all messages to be shown in unity window need to be distinguished from these
        // function calls because when unity window receives these from Debug.Log() in its log
        // as well it will go into indefinitely looping back calling each other again and again.
        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public static void NotifyUnityLog(string message, string stack_trace, UnityEngine.LogType log_type)
        {
            if (!should_record_unity_log(log_type)) { return; }
            var level = convert_unity_logtype(log_type);

            // A null trace adds no fields; an empty trace is still added.
            LogFields fields = (stack_trace==null) ? null : 
                                    new LogFields().Add("stack_trace", stack_trace);

            // These levels are Unity* levels, which UnityLog skips, so they reach only the other
            // handlers.
            get_handler().LogStructured(level, message, fields);
        }

        /// Structured logs at different levels
        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public static void LogStructured(LogLevel l, string message, LogFields fields)
        {
            get_handler().LogStructured(l, message, fields);
        }


        // strings formatted (and colored) logs
        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public static void LogReport(string format, params object[] args)
        {
            get_handler().Log(LogLevel.Report, null, format, args);
        }

        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public static void LogReport(UnityEngine.Object context, string format, params object[] args)
        {
            get_handler().Log(LogLevel.Report, context, format, args);
        }

        public static void LogReportFormat(string format, params object[] args)
        {
        }

        public static void LogReportFormat(UnityEngine.Object context, string format, params object[] args)
        {
        }

        // log release report - allow this to be in release
        public static void ReleaseLogReport(string format, params object[] args)
        {
            // This has no Conditional attribute, so it stays in every build.
            get_handler().Log(LogLevel.Report, null, format, args);
        }


        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public static void LogError(string format, params object[] args)
        {
            get_handler().Log(LogLevel.Panic, null, format, args);
        }

        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public static void LogError(UnityEngine.Object context, string format, params object[] args)
        {
            get_handler().Log(LogLevel.Panic, context, format, args);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
        }

        public static void LogErrorFormat(UnityEngine.Object context, string format, params object[] args)
        {
        }

        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public static void LogWarning(string format, params object[] args)
        {
            get_handler().Log(LogLevel.Warning, null, format, args);
        }

        [System.Diagnostics.Conditional("DORNEMEX_ENABLE_LOGGING")]
        public static void LogWarning(UnityEngine.Object context, string format, params object[] args)
        {
            get_handler().Log(LogLevel.Warning, context, format, args);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
        }

        public static void LogWarningFormat(UnityEngine.Object context, string format, params object[] args)
        {
        }

        [System.Diagnostics.Conditional("VERBOSE_LOG")]
        public static void LogVerbose(string format, params object[] args){
        }


        ///////////////////////////////////////////////////////////////////////////////
        // private members

        private MultiLog m_handler;
        private MemoryStreamLog m_memory_log;
    }
}
