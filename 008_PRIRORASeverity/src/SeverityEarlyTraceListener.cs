using System.Diagnostics;
using System.IO;

namespace PRIRORA.Severity
{
    /// <summary>
    /// Keeps trace events from before the console and log file exist, in the severity format, in
    /// the stream it is given; SeveritySetter.DumpEarlyTraceInfo replays them later.
    /// </summary>
    public class SeverityEarlyTraceListener : TextWriterTraceListener
    {
        public SeverityEarlyTraceListener(Stream stream) : base(stream) { }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            if (Filter == null || Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
            {
                WriteLine(SeverityConsoleTraceListener.FormatEvent(source, eventType, message));
                Flush();
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            TraceEvent(eventCache, source, eventType, id, args == null || args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
