/*
 * Keeps a set of callbacks for one port, keyed by DawControlMessage and port channel, and runs
 * them when a value for that message and channel arrives. RegisterCallback fills a two-level
 * dictionary under a lock. ExecuteAction copies the matching list under the same lock and then
 * calls each callback outside it. Each callback's own IncomingMessagePortBehaviour, or the
 * caller's default when it has none, decides whether it runs at once or whether the value is first
 * accepted only on the DAW's first port and then replayed on every port of that DAW through
 * IManagesDawPorts.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    public class CallbackDawActionHandler : IDawActionHandler
    {
        /// <summary>
        /// portNum must lie within the PerDawChan range from AssignerRegularityHelper. It is
        /// checked through PriroraAssert, and the fields are assigned after that check.
        /// </summary>
        public CallbackDawActionHandler(IManagesDawPorts dawPortManager, int portNum)
        {
            int min = AssignerRegularityHelper.Min(AssignerRegularity.PerDawChan);
            int max = AssignerRegularityHelper.Max(AssignerRegularity.PerDawChan);
            PriroraAssert.Assert(portNum >= min && portNum <= max, $"DawControlActionHandler: You must provide a valid port number. {portNum} is out-of-range.");

            m_portNum = portNum;
            m_dawPortManager = dawPortManager;
        }

        public void RegisterCallback (DawControlMessage msg, int portChan, ValueCallback valueCallback, IncomingMessagePortBehaviour? incomingMessagePortBehaviour)
        {
            // Wraps a value-only callback in a lambda that drops the port and channel, so that
            // both overloads share one store.
            RegisterCallback(msg, portChan, (port, chan, value) => valueCallback(value), incomingMessagePortBehaviour);
        }

        public void RegisterCallback(DawControlMessage msg, int portChan, PortChanValueCallback portChanValueCallback, IncomingMessagePortBehaviour? incomingMessagePortBehaviour)
        {
            lock (m_callbackStoreLock)
            {
                Dictionary<int, List< CallbackAndBehaviourInfo>> portChanValueCallbacksForMsgs;

                // The inner dictionaries and lists are created on first use for each message and
                // channel. Registering the same callback twice adds it twice, and it will then run
                // twice for each message. A null behaviour is stored as it is and is resolved to
                // the caller's default only when a message arrives.
                if (!m_callbacks.TryGetValue(msg, out portChanValueCallbacksForMsgs))
                {
                    portChanValueCallbacksForMsgs = new Dictionary<int, List< CallbackAndBehaviourInfo>>();
                    m_callbacks[msg] = portChanValueCallbacksForMsgs;
                }

                List< CallbackAndBehaviourInfo> callbacks;

                if (!portChanValueCallbacksForMsgs.TryGetValue(portChan, out callbacks))
                {
                    callbacks = new List<CallbackAndBehaviourInfo>();
                    portChanValueCallbacksForMsgs.Add(portChan, callbacks);
                }

                var callbackInfo = new CallbackAndBehaviourInfo
                {
                    PortChanValueCallback = portChanValueCallback,
                    IncomingMessagePortBehaviour = incomingMessagePortBehaviour
                };

                callbacks.Add(callbackInfo);
            }
        }

        public void ExecuteAction (DawControlMessage msg, int portChan, DawControlValue value, IncomingMessagePortBehaviour defaultIncomingMessagePortBehaviour)
        {
            // Marks the call as coming directly in on this port, so the first-port rules in
            // ExecuteActionAcrossPorts apply.
            ExecuteActionAcrossPorts(msg, portChan, value, defaultIncomingMessagePortBehaviour, true);
        }

        /// <summary>
        /// Generally the surface shouldn't mind if several ports say they're coming from a particular track.
        /// e.g. if a track has an instrument in slot 1, track control from either port should work. But you don't want
        /// the event duplicated in the host - duplicated track selection for example.
        /// Keep in mind that different surfaces may want to use different ports for different things,
        /// they may not want to treat all ports as one things.
        /// So - the idea is that UF8 & including surface decides what's sent to and from the surface, but what goes into
        /// the DAW remains more or less 1:1.
        /// </summary>
        private void ExecuteActionAcrossPorts(DawControlMessage msg, int portChan, DawControlValue value, IncomingMessagePortBehaviour defaultIncomingMessagePortBehaviour, bool invokedDirectlyFromDaw)
        {
            CallbackAndBehaviourInfo[] callbacksToInvoke = null;

            // Only the lookup and the copy happen under the lock. Callbacks run after the lock is
            // released, and any callback registered in the meantime first runs on the next
            // message.
            lock (m_callbackStoreLock)
            {
                if (m_callbacks.TryGetValue(msg, out Dictionary<int, List<CallbackAndBehaviourInfo>> portChanValueCallbacksForMsg))
                {
                    if (portChanValueCallbacksForMsg.TryGetValue(portChan, out List<CallbackAndBehaviourInfo> callbacks))
                        callbacksToInvoke = callbacks.ToArray(); //avoids collection modified issue.
                    else
                        s_trace.TraceEvent(TraceEventType.Error, 0, "No registered handler for portChan {0} for msg {1} on port {2}.", portChan, msg, m_portNum);
                }
                else
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "No registered handler(s) for msg {0} on port {1}.", msg, m_portNum);
            }

            if (callbacksToInvoke != null)
            {
                IReadOnlyList<int> portNumsOnSameDaw = null;

                foreach (CallbackAndBehaviourInfo callbackAndBehaviourInfo in callbacksToInvoke)
                {
                    // The behaviour is resolved per callback, so callbacks on one port and channel
                    // can follow different behaviours for the same message. Enum values other than
                    // the two cases below match no case and their callbacks are skipped.
                    IncomingMessagePortBehaviour behaviour = callbackAndBehaviourInfo.IncomingMessagePortBehaviour ?? defaultIncomingMessagePortBehaviour;

                    switch (behaviour)
                    {
                        case IncomingMessagePortBehaviour.StraightThrough:
                            // StraightThrough callbacks run only on the direct call, so the replay
                            // pass below does not run them again.
                            if (invokedDirectlyFromDaw)
                                callbackAndBehaviourInfo.PortChanValueCallback(m_portNum, portChan, value);
                            break;

                        case IncomingMessagePortBehaviour.FirstPortUpdatesAll:
                            // Nothing runs on the direct call itself: only the DAW's first port
                            // accepts the value, and any other port logs it and drops it. Example:
                            // ports 3, 4 and 5 are on one DAW. A value arriving on port 3 is
                            // replayed on ports 3, 4 and 5, and each of them runs its
                            // FirstPortUpdatesAll callbacks once. The same value arriving on port
                            // 4 is rejected.
                            if (invokedDirectlyFromDaw)
                            {
                                IReadOnlyList<int> ports = m_dawPortManager.GetAllPortsOnSameDawAsPort(m_portNum);

                                if (m_portNum == ports[0])
                                {
                                    portNumsOnSameDaw = ports; // make a note to do this same update on the other ports on this DAW.
                                }
                                else
                                    s_trace.TraceEvent(TraceEventType.Information, "Received value for msg {0} on port {1}, but rejecting as that is not DAW's first port.", msg, m_portNum);
                            }
                            else
                                callbackAndBehaviourInfo.PortChanValueCallback(m_portNum, portChan, value);
                            break;
                    }
                }

                // The replay passes false, and the noted port list is set only on a direct call,
                // so the replay cannot start another replay. The list includes this port, which is
                // how its own FirstPortUpdatesAll callbacks get to run. The caller's default
                // behaviour is passed on to every port.
                if (portNumsOnSameDaw != null && invokedDirectlyFromDaw)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, "ExecuteActionAcrossPorts for msg {0} calling all ports on DAW from update on port {1}.", msg, m_portNum);

                    foreach (var portNum in portNumsOnSameDaw)
                    {
                        CallbackDawActionHandler dawCallbackHandler = m_dawPortManager.GetCallbackDawActionHandler(portNum);

                        // Ports for which the manager returns no handler are skipped.
                        if (dawCallbackHandler != null)
                            dawCallbackHandler.ExecuteActionAcrossPorts(msg, portChan, value, defaultIncomingMessagePortBehaviour, invokedDirectlyFromDaw: false);
                    }
                }
            }
        }

        private struct CallbackAndBehaviourInfo
        {
            public IncomingMessagePortBehaviour? IncomingMessagePortBehaviour;
            public PortChanValueCallback PortChanValueCallback;
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(CallbackDawActionHandler), SourceLevels.Information);
        /// <summary>
        /// Nested as message, then port channel, then callbacks in the order they were registered.
        /// It is read and written only under m_callbackStoreLock.
        /// </summary>
        private readonly Dictionary<DawControlMessage, Dictionary<int, List<CallbackAndBehaviourInfo>>> m_callbacks = new Dictionary<DawControlMessage, Dictionary<int, List<CallbackAndBehaviourInfo>>>();
        private readonly object m_callbackStoreLock = new object();
        private readonly int m_portNum;
        private readonly IManagesDawPorts m_dawPortManager;
    }
}
