/*
 * Init step that blocks its thread until the paired InitEventSignal sets the shared event.
 */
using System.Text;
using System.Threading;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik
{
    public class InitEventWait : IPerformsInit
    {
        SeverityTraceSource InitTrace { get; }
        public string Name { get; }
        AutoResetEvent AutoResetEvent { get; }

        public void PerformInit(InitParameters parameters)
        {
            InitTrace.TraceInformation(Name + ": waiting");
            // There is no timeout: if the signal step never runs, for instance because its section
            // failed earlier, this thread waits forever.
            AutoResetEvent.WaitOne();
            InitTrace.TraceInformation(Name + ": continuing");
            // Clears any further Set that arrived after the thread woke.
            AutoResetEvent.Reset();
        }

        public void Print(StringBuilder stringBuilder, string prefix = "")
        {
            stringBuilder.Append(prefix).AppendLine(Name);
        }

        internal InitEventWait(SeverityTraceSource initTrace, string eventName, AutoResetEvent autoResetEvent)
        {
            InitTrace = initTrace;
            Name = "InitEventWait: " + eventName;
            AutoResetEvent = autoResetEvent;
        }
    }
}
