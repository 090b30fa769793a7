/*
 * Builds pairs of init steps that share one AutoResetEvent: the signal step sets it and the wait
 * step blocks until it is set, so a section on one thread can hold until another thread reaches a
 * given point. Outside this assembly the pair can only be created through CreateSignalAndWaitPair,
 * because both constructors are internal.
 */
using System.Text;
using System.Threading;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik
{
    public class InitEventSignal : IPerformsInit
    {
        SeverityTraceSource InitTrace { get; }
        AutoResetEvent AutoResetEvent { get; }
        public string Name { get; }

        public void PerformInit(InitParameters parameters)
        {
            InitTrace.TraceInformation(Name + ": signalling");
            // If no waiter has arrived yet the event stays set, so the signal step may run before
            // the wait step.
            AutoResetEvent.Set();
        }

        public void Print(StringBuilder stringBuilder, string prefix = "")
        {
            stringBuilder.Append(prefix).AppendLine(Name);
        }

        internal InitEventSignal(SeverityTraceSource initTrace, string eventName, AutoResetEvent autoResetEvent)
        {
            InitTrace = initTrace;
            Name = "InitEventSignal: " + eventName;
            AutoResetEvent = autoResetEvent;
        }
    }

    public static class InitEventSignalWait{
        public static void CreateSignalAndWaitPair(SeverityTraceSource initTrace, string eventName, out InitEventSignal initEventSignal, out InitEventWait initEventWait)
        {
            var autoResetEvent = new AutoResetEvent(false);
            initEventSignal = new InitEventSignal(initTrace, eventName, autoResetEvent);
            initEventWait = new InitEventWait(initTrace, eventName, autoResetEvent);
        }
    }
}
