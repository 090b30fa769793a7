/*
 * Routes meter table messages from a DspConnection to per-table callbacks. It registers as the
 * ordinary handler for MeterValueTableDspMessage, so meter data flows only once the connection is
 * ready. Each message's raw bytes go to the callback registered for its table number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspMessages;

namespace PRIRORA.SimpleControlProtocol.Connection
{
    public class MeterDataHandler
    {
        private readonly Dictionary<int, Action<byte[]>> m_handlers = new Dictionary<int, Action<byte[]>>();

        internal MeterDataHandler(DspConnection dspConnection)
        {
            dspConnection.RegisterMessageHandler(typeof(MeterValueTableDspMessage), HandleMeterData);
        }

        private void HandleMeterData(DspMessage message)
        {
            if (message is MeterValueTableDspMessage meter)
            {
                // A table with no registered callback is dropped silently.
                if (m_handlers.TryGetValue(meter.TableNumber, out var handler))
                {
                    handler(meter.RawMeterData);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"HandleMeterData: Expected message of type {typeof(MeterValueTableDspMessage)} but got message of type {message.GetType()}");
            }
        }

        public void RegisterMeterDataHandler(int tableNumber, Action<byte[]> handler)
        {
            // A second registration for the same table is traced and ignored, and the first
            // callback is kept.
            if (m_handlers.ContainsKey(tableNumber))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"RegisterMeterDataHandler: Handler already registered for table:{tableNumber}.");
                return;
            }
            m_handlers.Add(tableNumber, handler);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(MeterDataHandler), SourceLevels.Information);
    }
}
