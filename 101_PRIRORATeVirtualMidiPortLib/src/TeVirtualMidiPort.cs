using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.VirtualMidi;
using TobiasErichsen.teVirtualMIDI;

namespace PRIRORA.TeVirtualMidiPortLib
{
    /// <summary>
    /// A virtual MIDI port on Windows, made with the teVirtualMIDI driver: the DAW sees one input
    /// and one output under the port's label. A thread polls the driver for what the DAW sends.
    /// </summary>
    public class TeVirtualMidiPort : VirtualMidiPort, IDisposable
    {
        private readonly TeVirtualMIDI m_driverPort;
        private volatile bool m_disposed;

        public TeVirtualMidiPort(string label, int portNum, VirtualMidiPortModeInhibitor modeInhibitor, MidiPortMode mode)
            : base(label, portNum, modeInhibitor, mode)
        {
            // The driver hands over whole MIDI messages (PARSE_RX).
            m_driverPort = new TeVirtualMIDI(label, TeVirtualMIDI.TE_VM_DEFAULT_SYSEX_SIZE,
                TeVirtualMIDI.TE_VM_FLAGS_PARSE_RX | TeVirtualMIDI.TE_VM_FLAGS_INSTANTIATE_BOTH);

            var pollThread = new Thread(PollDriver) { IsBackground = true, Name = $"TeVirtualMidiPort {portNum}" };
            ThreadManager.Add(pollThread);
            pollThread.Start();
        }

        private void PollDriver()
        {
            ThreadManager.Add((string)null);
            try
            {
                while (!m_disposed)
                {
                    ReceiveFromDaw(m_driverPort.getCommand());
                }
            }
            catch (TeVirtualMIDIException e)
            {
                // getCommand throws when the port is shut down.
                s_trace.TraceEvent(m_disposed ? TraceEventType.Verbose : TraceEventType.Error, 0, $"Port {Index}: polling ended: {e.Message}");
            }
        }

        public override void Send(byte[] data)
        {
            m_driverPort.sendCommand(data);
        }

        public void Dispose()
        {
            m_disposed = true;
            m_driverPort.shutdown();
        }
    }
}
