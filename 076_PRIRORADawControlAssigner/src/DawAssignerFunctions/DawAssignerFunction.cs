using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.Severity;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    /// <summary>
    /// A function that stands for one DAW control of one DAW control port: what the surface gives
    /// it goes to the DAW as DawControlMessages, and what the DAW sends for those messages comes
    /// to ProcessDawInput. The port and the channel on the port come from the function id: a
    /// PerDawChan regular is a strip (eight to a port), any other regular is the port itself
    /// (channel 0).
    /// </summary>
    public abstract class DawAssignerFunction : AssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DawAssignerFunction), SourceLevels.Warning);

        private readonly bool m_showSentValueWithoutTally;
        private readonly bool m_showSentValueIfTallyUnknown;
        private readonly OutgoingMessagePortBehaviour? m_outputBehaviour;

        /// <param name="dawControlMessages">The messages from the DAW this function takes.</param>
        /// <param name="showSentValueWithoutTally">When the DAW does not answer a value sent to it
        /// with a tally, the function shows the value itself.</param>
        /// <param name="showSentValueIfTallyUnknown">As above, for messages whose tally the
        /// protocol does not know.</param>
        /// <param name="outputBehaviour">Overrides the protocol's choice of ports for what this
        /// function sends.</param>
        /// <param name="inputBehaviour">Overrides the protocol's choice of ports for what this
        /// function takes.</param>
        protected DawAssignerFunction(FunctionId functionId,
                                      DisplayAs displayAs,
                                      IReadOnlyList<string> legends,
                                      ValueEventArgs defaultValue,
                                      IEnumerable<DawControlMessage> dawControlMessages,
                                      bool showSentValueWithoutTally = false,
                                      bool showSentValueIfTallyUnknown = false,
                                      OutgoingMessagePortBehaviour? outputBehaviour = null,
                                      IncomingMessagePortBehaviour? inputBehaviour = null,
                                      InputValidity inputValid = InputValidity.Valid)
            : base(functionId, displayAs, defaultValue, inputValid, OutputValidity.Valid)
        {
            DefaultValue = defaultValue;
            m_showSentValueWithoutTally = showSentValueWithoutTally;
            m_showSentValueIfTallyUnknown = showSentValueIfTallyUnknown;
            m_outputBehaviour = outputBehaviour;

            if (legends != null)
            {
                AddLegends(legends.ToArray());
            }

            if (functionId.Regularity == AssignerRegularity.PerDawChan)
            {
                // E.g. regular 18 is the second strip of port 3 (eight strips to a port).
                int zeroBasedChan = functionId.Regular - AssignerRegularity.PerDawChan.Min();
                Port = AssignerRegularity.PerDawControlMidiPort.Min() + zeroBasedChan / Sizes.NumDawChannelsPerMidiPort;
                PortChan = zeroBasedChan % Sizes.NumDawChannelsPerMidiPort;
            }
            else
            {
                Port = functionId.Regular;
                PortChan = 0;
            }

            CallbackDawActionHandler actionHandler = DawControlManager.TheDawControlManager?.GetCallbackDawActionHandler(Port);
            if (actionHandler == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{functionId}: no DAW control port {Port}; nothing from the DAW will reach it.");
                return;
            }

            foreach (DawControlMessage dawControlMessage in dawControlMessages)
            {
                DawControlMessage message = dawControlMessage;
                actionHandler.RegisterCallback(message, PortChan, (ValueCallback)(value => ProcessDawInput(message, value)), inputBehaviour);
            }
        }

        /// <summary>
        /// The DAW control port the function belongs to.
        /// </summary>
        public int Port { get; }

        /// <summary>
        /// The channel on the port, 0 to 7: the strip, or 0 for the port's other controls.
        /// </summary>
        public int PortChan { get; }

        /// <summary>
        /// What the function shows before the DAW says anything, and again after a reset.
        /// </summary>
        protected ValueEventArgs DefaultValue { get; }

        /// <summary>
        /// Takes a value the DAW sent for one of the function's messages.
        /// </summary>
        protected abstract void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess);

        /// <summary>
        /// Forgets what the DAW said, as when the port is given to another DAW.
        /// </summary>
        public virtual void ResetToDefaultValue()
        {
            if (DefaultValue != null)
            {
                SendToDisplays(DefaultValue);
            }
        }

        /// <summary>
        /// Sends to the DAW; when the DAW will not tally the value (or nobody knows whether it
        /// will, if the function was asked to cover that), the function shows valueToShow itself.
        /// </summary>
        protected bool? SendToDaw(DawControlMessage dawControlMessage, DawControlValue value, ValueEventArgs valueToShow = null)
        {
            return SendToDaw(dawControlMessage, value, valueToShow, out _);
        }

        protected bool? SendToDaw(DawControlMessage dawControlMessage, DawControlValue value, ValueEventArgs valueToShow, out DawControlValue valueForTally)
        {
            valueForTally = null;
            DawControlManager dawControlManager = DawControlManager.TheDawControlManager;
            if (dawControlManager == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{Id}: no DAW control manager to send {dawControlMessage} with.");
                return null;
            }

            bool? tallyExpected = dawControlManager.SendMessageToDaw(Port, PortChan, dawControlMessage, value, out valueForTally, m_outputBehaviour);
            if (valueToShow != null && ShouldShowSentValue(tallyExpected))
            {
                SendToDisplays(valueToShow);
            }
            return tallyExpected;
        }

        /// <summary>
        /// Whether the function shows what it sent itself, given what the DAW will tally.
        /// </summary>
        protected bool ShouldShowSentValue(bool? tallyExpected)
        {
            return tallyExpected.HasValue ? !tallyExpected.Value && m_showSentValueWithoutTally : m_showSentValueIfTallyUnknown;
        }
    }
}
