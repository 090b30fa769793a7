namespace PRIRORA.DawControl
{
    using System.Collections.Generic;
    using System.Diagnostics;

    using PRIRORA.Severity;

    /// <summary>
    /// Handles metering data sent over HUI controller protocol.
    /// </summary>
    public class HuiMetersHandler
    {
        #region Static Fields

        /// <summary>
        /// The default level is Error, so the Information traces below only appear if that level is
        /// raised.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(HuiMetersHandler), SourceLevels.Error);

        /// <summary>
        /// This is static, so the de-duplication is shared across every handler and meter channel.
        /// </summary>
        private static string s_lastTraceStr;

        #endregion

        #region Fields

        private readonly HuiProtocolHandler m_handler;

        /// <summary>
        /// Holds the last signal level per normalized channel. The peak path reads it, and the
        /// signal path writes it after its adjustment.
        /// </summary>
        private readonly Dictionary<int, int> m_lastReceivedLevels = new Dictionary<int, int>();

        #endregion

        #region Constructors and Destructors

        /// <summary>Initializes a new instance of the <see cref="HuiMetersHandler"/> class.</summary>
        /// <param name="huiProtocolHandler">
        /// The HUI protocol handler instance that owns this HUI mter handler.
        /// </param>
        public HuiMetersHandler(HuiProtocolHandler huiProtocolHandler)
        {
            m_handler = huiProtocolHandler;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Handles HUI metering packets over MIDI after-touch messages.
        /// </summary>
        /// <param name="noteVal">
        /// The note value (after masking out controller data)
        /// </param>
        /// <param name="pressureVal">
        /// The presseure value in the after touch message from an HUI meter-bridge.
        /// </param>
        /// <remarks>
        /// Bits 0-2 of the note value are the channel on the HUI meter bridge that the signal refers to.
        /// In the pressure value, bits 0-3 are the meter level, bit 4 is set if the signal is the "right"
        /// channel of a stereo-signal and cleared if it is the "left" channel, bit 5 is set if the meter is
        /// showing peak and bit 6 is set if the signal has exceeded the maximum allowable level.
        /// </remarks>
        public void HandleMeteringMessageFromAfterTouch(int noteVal, int pressureVal)
        {
            // Only 8 meter strips are addressable here; higher bits of the note value are ignored.
            int chan = noteVal & 0x07;
            bool isLeftSignal = (pressureVal & 0x10) == 0;
            bool isPeak = (pressureVal & 0x20) != 0;
            bool isOverLimit = (pressureVal & 0x40) != 0;

            int level = pressureVal & 0x0F;

            // Construct a unique channel index for each L & R signal for each MB
            int normalizedChan = chan | (isLeftSignal ? 0x00 : 0x08);

            if (s_trace.Switch.ShouldTrace(TraceEventType.Information))
            {
                string traceStr = string.Format(
                    "MeterMessage chan {0} {1} {2} Level={3} {4}",
                    chan,
                    isLeftSignal ? "L" : "R",
                    isPeak ? "PK" : "SIG",
                    level,
                    isOverLimit ? "OVL" : "");

                // This trace can be quite frequent so we de-dup the traces we print - trace to the window only if we didn't trace last time we met this code...
                if (!string.Equals(traceStr, s_lastTraceStr))
                {
                    s_lastTraceStr = traceStr;
                    s_trace.TraceEvent(TraceEventType.Information, 0, s_lastTraceStr);
                }
            }

            if (isPeak)
            {
                // A peak is passed on unchanged. If it is above the last signal level, where an
                // unseen channel counts as 0, it is also raised as the signal level, so the signal
                // meter never shows less than the peak.
                m_handler.InvokeActionHandler(
                    isLeftSignal ? DawControlMessage.MeterPeakL : DawControlMessage.MeterPeakR,
                    chan,
                    new IntDawControlValue(level));

                int lastLevel;
                m_lastReceivedLevels.TryGetValue(normalizedChan, out lastLevel);

                // The stored level is not updated here, so repeated peaks keep being compared with
                // the last signal value.
                if (level > lastLevel)
                {
                    m_handler.InvokeActionHandler(
                        isLeftSignal ? DawControlMessage.MeterSignalL : DawControlMessage.MeterSignalR,
                        chan,
                        new IntDawControlValue(level));
                }
            }
            else
            {
                // A non-zero signal level moves up one step while zero stays zero, so raw levels 1
                // to 15 become 2 to 16. For example, raw 10 gives 11.
                if (level != 0)
                {
                    level++;
                }

                // A level that reaches 11 after the shift, which is raw 10, becomes 12 when the
                // overload bit is set. Other levels keep their shifted value.
                if (level == 11)
                {
                    if (isOverLimit)
                    {
                        level = 12;
                    }
                }

                m_handler.InvokeActionHandler(
                    isLeftSignal ? DawControlMessage.MeterSignalL : DawControlMessage.MeterSignalR,
                    chan,
                    new IntDawControlValue(level));

                m_handler.InvokeActionHandler(
                    isLeftSignal ? DawControlMessage.MeterOverL : DawControlMessage.MeterOverR,
                    chan,
                    new BoolDawControlValue(isOverLimit));

                // The shifted value is what gets stored, so a later peak is compared against it.
                m_lastReceivedLevels[normalizedChan] = level;
            }
        }

        #endregion
    }
}
