using System;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.AudioServer.BusFeeds
{
    /// <summary>
    /// SeverityTraceSource.TraceVerboseIfEnabled as the gain appliers call it; 008's trace source
    /// does not have it (it belongs there, 041 calls it too).
    /// </summary>
    internal static class SeverityTraceSourceExtensions
    {
        /// <summary>
        /// Builds and traces the message only when the source traces verbose events, so costly
        /// messages cost nothing otherwise.
        /// </summary>
        public static void TraceVerboseIfEnabled(this SeverityTraceSource traceSource, Func<string> buildMessage)
        {
            if (traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                traceSource.TraceEvent(TraceEventType.Verbose, buildMessage());
            }
        }
    }
}
