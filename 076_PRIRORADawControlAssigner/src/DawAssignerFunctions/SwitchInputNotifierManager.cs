using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    /// <summary>
    /// Passes the switch input of DAW key functions on to notifier functions, so controls assigned
    /// to a notifier see the key being used. Only the given switch event types are passed on.
    /// </summary>
    public abstract class SwitchInputNotifierManager
    {
        private readonly HashSet<SwitchEventType> m_notifiableSwitchEventTypes;

        protected SwitchInputNotifierManager(params SwitchEventType[] notifiableSwitchEventTypes)
        {
            m_notifiableSwitchEventTypes = new HashSet<SwitchEventType>(notifiableSwitchEventTypes);
        }

        public abstract void AddInputNotifierFunction(SwitchValueSenderAssignerFunction notifierFunction);

        /// <summary>
        /// sourceRegular is the DAW control port of the key the input came from.
        /// </summary>
        protected abstract void SendSwitchNotificationViaFunctions(int sourceRegular, SwitchValueEventArgs switchArgs);

        /// <summary>
        /// Called by a key function with the switch input it has taken.
        /// </summary>
        public void NotifySwitchInput(int sourcePort, SwitchValueEventArgs switchArgs)
        {
            if (m_notifiableSwitchEventTypes.Contains(switchArgs.SwitchValue))
            {
                SendSwitchNotificationViaFunctions(sourcePort, switchArgs);
            }
        }
    }

    /// <summary>
    /// One notifier function per DAW control port (its regular is the port): a key's input is
    /// passed on by the notifier of the key's port.
    /// </summary>
    public class DawPortSwitchInputNotifierManager : SwitchInputNotifierManager
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DawPortSwitchInputNotifierManager), SourceLevels.Warning);

        private readonly object m_lock = new object();
        private readonly Dictionary<int, SwitchValueSenderAssignerFunction> m_notifierFunctionsByPort = new Dictionary<int, SwitchValueSenderAssignerFunction>();

        public DawPortSwitchInputNotifierManager(params SwitchEventType[] notifiableSwitchEventTypes)
            : base(notifiableSwitchEventTypes)
        {
        }

        public override void AddInputNotifierFunction(SwitchValueSenderAssignerFunction notifierFunction)
        {
            lock (m_lock)
            {
                m_notifierFunctionsByPort[notifierFunction.Regular] = notifierFunction;
            }
        }

        protected override void SendSwitchNotificationViaFunctions(int sourceRegular, SwitchValueEventArgs switchArgs)
        {
            SwitchValueSenderAssignerFunction notifierFunction;
            lock (m_lock)
            {
                m_notifierFunctionsByPort.TryGetValue(sourceRegular, out notifierFunction);
            }

            if (notifierFunction == null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"No switch input notifier for port {sourceRegular}.");
                return;
            }
            notifierFunction.SendToDisplays(switchArgs);
        }
    }
}
