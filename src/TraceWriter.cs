using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using Realisable.Log;
using Realisable.Utils;

namespace ObviNo.Connectors45.BigCommerce
{
    /// <summary>
    /// Debugging helper class.
    /// </summary>
    static internal class TraceWriter
    {
        private const string FILE_NAME = "BigCommerceLog.txt";
        private const string TRACE_FLAG = "BIGCOMMERCEDEBUG";
        private const string MESSAGE_FORMAT = "{0} ({1}) - {2} - {3} - {4}";

        /// <summary>
        /// The flag is read from configuration once and then cached. Later changes to the setting
        /// are ignored for the life of the process.
        /// </summary>
        private static bool _trace;
        private static bool _initialized;

        private static bool Trace
        {
            get
            {
                if (!_initialized)
                {
                    // When the setting is absent, tracing stays off.
                    if (ConfigurationUtil.HasConfigSetting(TRACE_FLAG))
                        _trace = Converter.ConvertTo<bool>(ConfigurationUtil.ConfigurationSetting(TRACE_FLAG));
                    _initialized = true;
                }

                return _trace;
            }
        }

        /// <summary>
        /// Writes an Exceptions message to the tracer file.
        /// </summary>
        /// <param name="e">An Exceptions value containing the message to log.  Message field necessary, stacktrace more for information purposes.</param>
        public static void WriteException(Exception e)
        {
            Write(e.Message);
        }

        /// <summary>
        /// Writes an error message to the tracer file.
        /// </summary>
        /// <param name="message">A string containing the error message to write to the file.  
        /// Posible to include format symbols for the additnon of string.Format.
        ///  Typically this is a static message that should not change across
        /// debugs and will more likely be used in code to support a specific requirement.</param>
        /// <param name="values">Values to use if string requires string.Formatting.</param>
        public static void WriteError(string message, params object[] values)
        {
            // message is used as a format string, so literal braces must be doubled, as in "{{".
            WriteError(string.Format(message, values));
        }

        /// <summary>
        /// Writes an error message to the tracer file.
        /// </summary>
        /// <param name="message">A string containing the error message to write to the file.
        /// Typically this is a static message that should not change across
        /// debugs and will more likely be used in code to support a specific requirement.</param>
        public static void WriteError(string message, [CallerMemberName] string memberName = "",
        [CallerFilePath] string sourceFilePath = "",
        [CallerLineNumber] int sourceLineNumber = 0)
        {
            Write(string.Format("ERROR - {0}", message), memberName, sourceFilePath, sourceLineNumber);
        }

        /// <summary>
        /// Writes a message to the tracer file.
        /// </summary>
        /// <param name="message">A string containing the message to write to the file.
        /// Typically this is a dynamic message that will change across
        /// debugs (e.g. Updating entity with Debtor No: X)</param>
        public static void Write(string message, [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (Trace)
            {
                // Each line holds the thread id, the caller's file path and line, the member name
                // and the message.
                string traceLine = string.Format("{0} ({1} - Line {2}) - {3} - {4}",
                    Thread.CurrentThread.ManagedThreadId, sourceFilePath, sourceLineNumber, memberName, message);

                // While a debugger is attached, the line also goes to debug output, in addition to
                // the trace file.
                if (Debugger.IsAttached)
                    Debug.WriteLine(traceLine);

                try
                {
                    // Failures to write the trace are absorbed, so tracing can never interrupt an
                    // import.
                    TraceUtility.WriteToTrace(FILE_NAME, traceLine);
                }
                catch
                {
                    // Can't seem to log, absorb for production
                }
            }
        }
    }
}
