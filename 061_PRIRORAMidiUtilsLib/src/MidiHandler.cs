using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.MidiUtilsLib
{
    /// <summary>
    /// Joins a MIDI port to the interface that speaks a protocol over it: decodes the bytes the
    /// port receives into the interface's Receive calls, and sends sequences on the port. The
    /// decoder keeps its state between calls, so a message split across two reads, running status
    /// and system exclusive of any length are decoded whole. Real-time bytes (0xF8-0xFF) are
    /// dropped wherever they come.
    /// </summary>
    public class MidiHandler
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(MidiHandler), SourceLevels.Warning);

        private readonly object m_receiveLock = new object();
        private readonly object m_sendLock = new object();

        /// <summary>
        /// The status the next data bytes belong to; 0 when there is none (after a system common
        /// message, or before the first status byte).
        /// </summary>
        private byte m_runningStatus;
        private readonly byte[] m_data = new byte[2];
        private int m_dataCount;

        /// <summary>
        /// Non-null between 0xF0 and 0xF7.
        /// </summary>
        private List<byte> m_sysExData;

        /// <summary>
        /// Attaches itself to the interface, whose sends then go out on this port.
        /// </summary>
        public MidiHandler(IMidiPort midiPort, IMidiInterface midiInterface)
        {
            MidiPort = midiPort;
            MidiInterface = midiInterface;
            MidiInterface.MidiHandler = this;
        }

        public IMidiPort MidiPort { get; }

        public IMidiInterface MidiInterface { get; }

        /// <summary>
        /// Decodes bytes received on the port and passes each complete message to the interface.
        /// </summary>
        public void ReceiveBytes(byte[] data)
        {
            if (data == null)
                return;

            lock (m_receiveLock)
            {
                foreach (byte b in data)
                {
                    ReceiveByte(b);
                }
            }
        }

        private void ReceiveByte(byte b)
        {
            if (b >= 0xF8)
            {
                // Real-time messages carry no data and may come between any two bytes.
                return;
            }

            if (b == MidiMessage.SysExStart)
            {
                m_runningStatus = 0;
                m_sysExData = new List<byte>();
                return;
            }

            if (b == MidiMessage.SysExEnd)
            {
                if (m_sysExData != null)
                {
                    byte[] sysEx = m_sysExData.ToArray();
                    m_sysExData = null;
                    Dispatch(() => DispatchSysEx(sysEx));
                }
                return;
            }

            if (b >= 0x80)
            {
                if (m_sysExData != null)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"Port {MidiPort.Index}: system exclusive of {m_sysExData.Count} bytes ended by status 0x{b:X2} without 0xF7; dropped.");
                    m_sysExData = null;
                }

                m_runningStatus = b;
                m_dataCount = 0;
                if (b == MidiMessage.TuneRequest || b == 0xF4 || b == 0xF5)
                {
                    // No data bytes, and nothing the interface takes.
                    m_runningStatus = 0;
                }
                return;
            }

            if (m_sysExData != null)
            {
                m_sysExData.Add(b);
                return;
            }

            if (m_runningStatus == 0)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Port {MidiPort.Index}: data byte 0x{b:X2} with no status; dropped.");
                return;
            }

            m_data[m_dataCount++] = b;
            if (m_dataCount < DataLength(m_runningStatus))
                return;

            m_dataCount = 0;
            byte status = m_runningStatus;
            int data1 = m_data[0];
            int data2 = m_data[1];
            if (status >= 0xF0)
            {
                // System common messages do not set a running status.
                m_runningStatus = 0;
            }

            Dispatch(() => DispatchMessage(status, data1, data2));
        }

        private static int DataLength(byte status)
        {
            switch (status & 0xF0)
            {
                case MidiMessage.ProgramChangeStatus:
                case MidiMessage.ChannelPressureStatus:
                    return 1;
                case 0xF0:
                    return status == MidiMessage.SongPositionPointer ? 2 : 1;
                default:
                    return 2;
            }
        }

        private void DispatchMessage(byte status, int data1, int data2)
        {
            int channel = status & 0x0F;
            switch (status & 0xF0)
            {
                case MidiMessage.NoteOffStatus:
                    MidiInterface.ReceiveNoteOff(channel, data1, data2);
                    break;
                case MidiMessage.NoteOnStatus:
                    // A note-on with velocity 0 stays a note-on: the DAW protocols give it its own
                    // meaning (an LED off, or the HUI ping).
                    MidiInterface.ReceiveNoteOn(channel, data1, data2);
                    break;
                case MidiMessage.PolyKeyPressureStatus:
                    MidiInterface.ReceiveAfterTouch(channel, data1, data2);
                    break;
                case MidiMessage.ControlChangeStatus:
                    MidiInterface.ReceiveController(channel, data1, data2);
                    break;
                case MidiMessage.ChannelPressureStatus:
                    MidiInterface.ReceiveChannelPressure(channel, data1);
                    break;
                case MidiMessage.PitchWheelStatus:
                    MidiInterface.ReceivePitchWheel(channel, data1, data2);
                    break;
                default:
                    if (status == MidiMessage.QuarterFrame)
                    {
                        MidiInterface.ReceiveQuarterFrame(new[] { status, (byte)data1 });
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Port {MidiPort.Index}: status 0x{status:X2} not passed on.");
                    }
                    break;
            }
        }

        private void DispatchSysEx(byte[] sysEx)
        {
            if (sysEx.Length > 0 && sysEx[0] == 0x7F)
            {
                MidiInterface.ReceiveRealtimeSystemExclusive(sysEx);
            }
            else
            {
                MidiInterface.ReceiveDawSystemExclusive(sysEx);
            }
        }

        /// <summary>
        /// A fault in the receiver ends that message only; the bytes after it are still decoded.
        /// </summary>
        private void Dispatch(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Port {MidiPort.Index}: receiving a message threw: {ex}");
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }

        /// <summary>
        /// Sends the messages of the sequence in order, waiting where it holds a delay. A sequence
        /// goes out whole before the next one starts.
        /// </summary>
        public void SendMidiSequence(MidiSequence sequence)
        {
            if (sequence == null)
                return;

            lock (m_sendLock)
            {
                foreach (MidiMessage message in sequence.Messages)
                {
                    if (message is PriroraMidiTxDelayMessage delay)
                    {
                        Thread.Sleep(delay.DelayMs);
                        continue;
                    }

                    byte[] bytes = message.ToBinary();
                    if (bytes.Length == 0)
                        continue;

                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Port {MidiPort.Index} sending {HexDump.Dump(bytes)}");

                    MidiPort.Send(bytes);
                }
            }
        }
    }
}
