/*
 * Trace listener that looks up Console.Out at every write, so a later Console.SetOut redirects its
 * output. Each event that passes the optional Filter becomes one line built by FormatEvent.
 */
using System;
using System.Diagnostics;

namespace PRIRORA.Severity
{
    /// <summary>
    /// Writes trace events to whatever Console.Out is at the time, one line each in the severity
    /// format: "time | type | source | message".
    /// </summary>
    public class SeverityConsoleTraceListener : TextWriterTraceListener
    {
        /// <summary>
        /// These overrides send everything to the console rather than to the base listener's
        /// Writer.
        /// </summary>
        public override void Write(string message) => Console.Out.Write(message);

        public override void WriteLine(string message) => Console.Out.WriteLine(message);

        public override void Flush() => Console.Out.Flush();

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            if (Filter == null || Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
                WriteLine(FormatEvent(source, eventType, message));
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // string.Format runs only when arguments are given, so a message with literal braces
            // and no args is printed as is instead of throwing FormatException.
            if (Filter == null || Filter.ShouldTrace(eventCache, source, eventType, id, format, args, null, null))
                WriteLine(FormatEvent(source, eventType, args == null || args.Length == 0 ? format : string.Format(format, args)));
        }

        internal static string FormatEvent(string source, TraceEventType eventType, string message)
        {
            // Uses local time; the event type prints as its enum name, for example "<time> |
            // Warning | Net | link lost".
            return SeverityTimeFormatter.FormatTime(DateTime.Now) + " | " + eventType + " | " + source + " | " + message;
        }
    }
}
