using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.Timing
{
    /// <summary>
    /// Times the block of a using statement: on dispose the elapsed milliseconds are added to the
    /// given list and traced, under the given name, to the given trace source. Either may be null.
    /// </summary>
    public sealed class UsingStopwatch : IDisposable
    {
        private readonly string m_name;
        private readonly SeverityTraceSource m_trace;
        private readonly List<float> m_timings;
        private readonly long m_startTimestamp;

        public UsingStopwatch(string name, SeverityTraceSource trace = null, List<float> timings = null)
        {
            m_name = name;
            m_trace = trace;
            m_timings = timings;
            m_startTimestamp = Stopwatch.GetTimestamp();
        }

        public void Dispose()
        {
            float elapsedMs = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - m_startTimestamp);
            m_timings?.Add(elapsedMs);
            m_trace?.TraceEvent(TraceEventType.Verbose, 0, $"{m_name} took {elapsedMs:F2}ms");
        }

        public static string GetAvgMinMaxAndCountString(IReadOnlyCollection<float> timings)
        {
            if (timings.Count == 0)
            {
                return "No timings recorded.";
            }
            return $"Avg:{timings.Average():F2}ms Min:{timings.Min():F2}ms Max:{timings.Max():F2}ms Count:{timings.Count}";
        }

        /// <summary>
        /// How many timings fall in each band of bucketWidthMs, one band a line, from the fastest
        /// band to the slowest; empty bands are left out.
        /// </summary>
        public static string GetDetailedTimingString(IReadOnlyCollection<float> timings, float bucketWidthMs)
        {
            var text = new StringBuilder();
            foreach (IGrouping<int, float> band in timings.GroupBy(ms => (int)(ms / bucketWidthMs)).OrderBy(band => band.Key))
            {
                text.AppendLine($"{band.Key * bucketWidthMs:F2}-{(band.Key + 1) * bucketWidthMs:F2}ms: {band.Count()}");
            }
            return text.ToString();
        }
    }
}
