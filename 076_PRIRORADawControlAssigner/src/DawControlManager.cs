using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DawControl;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.VirtualMidi;

namespace PRIRORA.DawControlAssigner
{
    /// <summary>
    /// Runs the DAW control protocol of every DAW control MIDI port. Each port keeps one action
    /// handler for its life, so the DAW functions register their callbacks once, when they are
    /// built; setting a port's DAW type builds the HUI or MCU interface for it, installs that
    /// handler in the new protocol handler and configures the port with it. The functions send to
    /// the DAW through SendMessageToDaw, which spreads a message over the ports of the DAW as the
    /// protocol asks.
    /// </summary>
    public abstract class DawControlManager : IManagesDawPorts
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DawControlManager), SourceLevels.Warning);

        /// <summary>
        /// Ports are only ever reset and configured in the mode the program creates them in.
        /// </summary>
        private const MidiPortMode PortMode = MidiPortMode.PollOnly;

        private readonly object m_portsLock = new object();
        private readonly Dictionary<int, DawPort> m_ports = new Dictionary<int, DawPort>();

        private class DawPort
        {
            public CallbackDawActionHandler ActionHandler;
            public CallbackMidiCcActionHandler MidiCcActionHandler = new CallbackMidiCcActionHandler();
            public IDawControlInterface DawControlInterface;
            public DawType DawType = DawType.Generic;
            public bool UseHandshaking = true;
        }

        public static DawControlManager TheDawControlManager { get; private set; }

        protected DawControlManager()
        {
            PriroraAssert.Assert(TheDawControlManager == null, "DawControlManager: a second manager replaces the first.");
            TheDawControlManager = this;

            foreach (int portNum in AssignerRegularity.PerDawControlMidiPort.AllRegulars())
            {
                m_ports.Add(portNum, new DawPort { ActionHandler = new CallbackDawActionHandler(this, portNum) });
            }
        }

        public bool IsValidPortNumber(int portNum)
        {
            return m_ports.ContainsKey(portNum);
        }

        public abstract bool GetIsMasterPort(int portNum);

        public abstract IReadOnlyList<int> GetAllPortsOnSameDawAsPort(int portNum);

        /// <summary>
        /// Drops whatever protocol the port has; it keeps running with nothing attached.
        /// </summary>
        protected abstract bool TryResetPort(int portNum, MidiPortMode mode);

        /// <summary>
        /// Attaches the protocol handler to the port, so the port's bytes reach it and it sends on
        /// the port.
        /// </summary>
        protected abstract bool TryConfigurePort(int portNum, MidiPortMode newMode, IMidiInterface midiInterface);

        /// <summary>
        /// The port's action handler: the DAW functions of the port register their callbacks
        /// here. Null for a port number with no port.
        /// </summary>
        public CallbackDawActionHandler GetCallbackDawActionHandler(int portNum)
        {
            lock (m_portsLock)
            {
                return m_ports.TryGetValue(portNum, out DawPort port) ? port.ActionHandler : null;
            }
        }

        /// <summary>
        /// The HUI or MCU interface the port runs; null while its DAW type has no protocol.
        /// </summary>
        public IDawControlInterface GetDawControlInterface(int portNum)
        {
            lock (m_portsLock)
            {
                return m_ports.TryGetValue(portNum, out DawPort port) ? port.DawControlInterface : null;
            }
        }

        public DawType GetPortDawType(int portNum)
        {
            lock (m_portsLock)
            {
                return m_ports.TryGetValue(portNum, out DawPort port) ? port.DawType : DawType.Generic;
            }
        }

        /// <summary>
        /// Builds the protocol for the DAW type and runs it on the port, in place of what ran
        /// there before. A DAW type with no protocol (Generic) leaves the port reset.
        /// </summary>
        public void SetPortDawType(int portNum, DawType dawType, bool useHandshaking)
        {
            lock (m_portsLock)
            {
                if (!m_ports.TryGetValue(portNum, out DawPort port))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"SetPortDawType: bad port number {portNum}.");
                    return;
                }

                (port.DawControlInterface as IDisposable)?.Dispose();
                port.DawControlInterface = null;
                port.DawType = dawType;
                port.UseHandshaking = useHandshaking;

                IDawControlInterface dawControlInterface = CreateDawControlInterface(portNum, dawType, useHandshaking);
                if (dawControlInterface == null)
                {
                    // With no DAW protocol the port carries plain MIDI: its MIDI CC handler.
                    TryResetPort(portNum, PortMode);
                    TryConfigurePort(portNum, PortMode, port.MidiCcActionHandler);
                    return;
                }

                dawControlInterface.DawProtocolHandler.DawActionHandler = port.ActionHandler;
                port.DawControlInterface = dawControlInterface;

                if (TryConfigurePort(portNum, PortMode, dawControlInterface.DawProtocolHandler))
                {
                    dawControlInterface.DawControlProtocolConnectionManager.StartConnectionHandshaking();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"SetPortDawType: port {portNum} could not be configured for {dawType}.");
                }
            }
        }

        public void SetUseHandshakingForDawPort(int portNum, bool useHandshaking)
        {
            lock (m_portsLock)
            {
                if (!m_ports.TryGetValue(portNum, out DawPort port))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"SetUseHandshakingForDawPort: bad port number {portNum}.");
                    return;
                }

                port.UseHandshaking = useHandshaking;
                if (port.DawControlInterface != null)
                {
                    port.DawControlInterface.DawControlProtocolConnectionManager.ShouldProcessHandshakeMessages = useHandshaking;
                }
            }
        }

        /// <summary>
        /// The port's plain MIDI handler: MIDI CC functions of the port register for the
        /// controllers they follow here. Null for a port number with no port.
        /// </summary>
        public CallbackMidiCcActionHandler GetCallbackMidiCcActionHandler(int portNum)
        {
            lock (m_portsLock)
            {
                return m_ports.TryGetValue(portNum, out DawPort port) ? port.MidiCcActionHandler : null;
            }
        }

        /// <summary>
        /// Sends a MIDI CC (channel 0-15) on a port that carries plain MIDI.
        /// </summary>
        public void SendMessage(int portNum, int midiChannel, int controller, int value)
        {
            GetCallbackMidiCcActionHandler(portNum)?.Send(new ControlChangeMessage(midiChannel, controller, value));
        }

        /// <summary>
        /// Sends a program change (channel 0-15) on a port that carries plain MIDI: the bank as
        /// bank select MSB (CC 0), the sub-bank as bank select LSB (CC 32), then the program.
        /// </summary>
        public void SendProgramChangeMessage(int portNum, int midiChannel, int bank, int subBank, int programChange)
        {
            GetCallbackMidiCcActionHandler(portNum)?.Send(
                new ControlChangeMessage(midiChannel, 0, bank),
                new ControlChangeMessage(midiChannel, 32, subBank),
                new ProgramChangeMessage(midiChannel, programChange));
        }

        /// <summary>
        /// Plain MIDI on a port that runs no DAW protocol. Controller values arriving from the DAW
        /// go to the callbacks registered for their channel (1-16) and controller number.
        /// </summary>
        public sealed class CallbackMidiCcActionHandler : IMidiInterface
        {
            private readonly object m_callbacksLock = new object();
            private readonly Dictionary<(int channel, int controller), List<Action<int>>> m_callbacks = new Dictionary<(int channel, int controller), List<Action<int>>>();

            public MidiHandler MidiHandler { get; set; }

            public void RegisterCallback(int midiChannel, int controller, Action<int> valueCallback)
            {
                lock (m_callbacksLock)
                {
                    if (!m_callbacks.TryGetValue((midiChannel, controller), out List<Action<int>> callbacks))
                    {
                        callbacks = new List<Action<int>>();
                        m_callbacks.Add((midiChannel, controller), callbacks);
                    }
                    callbacks.Add(valueCallback);
                }
            }

            public void ReceiveController(int channel, int controller, int value)
            {
                Action<int>[] callbacks;
                lock (m_callbacksLock)
                {
                    if (!m_callbacks.TryGetValue((channel + 1, controller), out List<Action<int>> registered))
                    {
                        return;
                    }
                    callbacks = registered.ToArray();
                }
                foreach (Action<int> callback in callbacks)
                {
                    callback(value);
                }
            }

            internal void Send(params MidiMessage[] messages)
            {
                MidiHandler midiHandler = MidiHandler;
                if (midiHandler == null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "CallbackMidiCcActionHandler: the port carries no plain MIDI, nothing sent.");
                    return;
                }
                midiHandler.SendMidiSequence(new MidiSequence(messages));
            }

            public void ReceiveNoteOn(int channel, int note, int velocity) { }
            public void ReceiveNoteOff(int channel, int note, int velocity) { }
            public void ReceiveAfterTouch(int channel, int note, int pressure) { }
            public void ReceivePitchWheel(int channel, int controller, int value) { }
            public void ReceiveChannelPressure(int channel, int value) { }
            public void ReceiveQuarterFrame(byte[] data) { }
            public void ReceiveRealtimeSystemExclusive(byte[] data) { }
            public void ReceiveDawSystemExclusive(byte[] data) { }
        }

        private sealed class ProgramChangeMessage : MidiMessage
        {
            private readonly int m_channel;
            private readonly int m_program;

            public ProgramChangeMessage(int channel, int program)
            {
                m_channel = channel & 0x0F;
                m_program = program & 0x7F;
            }

            public override byte[] ToBinary()
            {
                return new[] { (byte)(ProgramChangeStatus | m_channel), (byte)m_program };
            }
        }

        private IDawControlInterface CreateDawControlInterface(int portNum, DawType dawType, bool useHandshaking)
        {
            bool isMaster = GetIsMasterPort(portNum);
            if (dawType.IsHuiProtocolBased())
            {
                return new HuiInterface(isMaster, useHandshaking);
            }
            if (dawType.IsMcuProtocolBased())
            {
                return new McuInterface(isMaster, dawType, useHandshaking);
            }
            return null;
        }

        /// <summary>
        /// Sends the message from a function of the port to the DAW, on the ports of the DAW that
        /// the protocol chooses for it: this port, the DAW's first port, or all of them. Answers
        /// whether the DAW will tally it (on this port, or the first port it went out on); null
        /// when the port runs no protocol.
        /// </summary>
        public bool? SendMessageToDaw(int portNum, int portChan, DawControlMessage msg, DawControlValue value)
        {
            return SendMessageToDaw(portNum, portChan, msg, value, out _);
        }

        /// <summary>
        /// As above; valueForTally is the value the tally will carry when the protocol rounds what
        /// was sent, and outputBehaviour, when given, chooses the ports in place of the protocol.
        /// </summary>
        public bool? SendMessageToDaw(int portNum, int portChan, DawControlMessage msg, DawControlValue value, out DawControlValue valueForTally,
                                      OutgoingMessagePortBehaviour? outputBehaviour = null)
        {
            valueForTally = null;
            DawProtocolHandler protocolHandler = GetDawControlInterface(portNum)?.DawProtocolHandler;
            if (protocolHandler == null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"SendMessageToDaw: no DAW protocol on port {portNum} for {msg}.");
                return null;
            }

            bool? tallyExpected = null;
            bool first = true;
            foreach (int targetPort in GetTargetPorts(portNum, outputBehaviour ?? protocolHandler.GetOutgoingMessagePortBehaviour(msg)))
            {
                DawProtocolHandler targetHandler = GetDawControlInterface(targetPort)?.DawProtocolHandler;
                if (targetHandler == null)
                {
                    continue;
                }

                bool? tally = targetHandler.SendMessageToDaw(portChan, msg, value, out DawControlValue targetValueForTally);
                if (first || targetPort == portNum)
                {
                    tallyExpected = tally;
                    valueForTally = targetValueForTally;
                    first = false;
                }
            }
            return tallyExpected;
        }

        private IEnumerable<int> GetTargetPorts(int portNum, OutgoingMessagePortBehaviour behaviour)
        {
            switch (behaviour)
            {
                case OutgoingMessagePortBehaviour.SendOnFirstPort:
                    return new[] { GetAllPortsOnSameDawAsPort(portNum)[0] };

                case OutgoingMessagePortBehaviour.SendOnAllPorts:
                    return GetAllPortsOnSameDawAsPort(portNum);

                case OutgoingMessagePortBehaviour.ModifierAlsoOnFirstPort:
                case OutgoingMessagePortBehaviour.InvertedModifier:
                    // A modifier goes on its own port and on the first port, where the keys it
                    // modifies go.
                    return new[] { portNum, GetAllPortsOnSameDawAsPort(portNum)[0] }.Distinct();

                default:
                    return new[] { portNum };
            }
        }
    }
}
