using System.Diagnostics;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.VirtualMidi
{
    /// <summary>
    /// What the platforms' virtual MIDI ports share: the port number and label, its mode, and the
    /// handler of the protocol configured on it. What the port receives from the DAW goes to that
    /// handler (dropped while there is none); what the protocol sends goes out through Send.
    /// </summary>
    public abstract class VirtualMidiPort : IVirtualMidiPort, IMidiPort
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(VirtualMidiPort), SourceLevels.Warning);

        private readonly VirtualMidiPortModeInhibitor m_modeInhibitor;
        private volatile MidiHandler m_midiHandler;

        protected VirtualMidiPort(string label, int portNum, VirtualMidiPortModeInhibitor modeInhibitor, MidiPortMode mode)
        {
            Label = label;
            Index = portNum;
            m_modeInhibitor = modeInhibitor;
            Mode = mode;
        }

        public string Label { get; }

        public int Index { get; }

        public MidiPortMode Mode { get; private set; }

        public bool TryResetPort(MidiPortMode mode)
        {
            return m_modeInhibitor.TryChangeMode(Index, mode, () =>
            {
                DetachHandler();
                Mode = mode;
            });
        }

        public bool TryConfigurePort(MidiPortMode newMode, IMidiInterface midiInterface)
        {
            return m_modeInhibitor.TryChangeMode(Index, newMode, () =>
            {
                DetachHandler();
                m_midiHandler = new MidiHandler(this, midiInterface);
                Mode = newMode;
            });
        }

        /// <summary>
        /// The protocol that was configured no longer sends on this port.
        /// </summary>
        private void DetachHandler()
        {
            MidiHandler midiHandler = m_midiHandler;
            m_midiHandler = null;
            if (midiHandler != null && midiHandler.MidiInterface.MidiHandler == midiHandler)
            {
                midiHandler.MidiInterface.MidiHandler = null;
            }
        }

        /// <summary>
        /// Bytes the port received from the DAW.
        /// </summary>
        protected void ReceiveFromDaw(byte[] data)
        {
            MidiHandler midiHandler = m_midiHandler;
            if (midiHandler == null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Port {Index}: {data?.Length} bytes received with no protocol configured; dropped.");
                return;
            }
            midiHandler.ReceiveBytes(data);
        }

        /// <summary>
        /// Puts the bytes of one message out to the DAW.
        /// </summary>
        public abstract void Send(byte[] data);
    }
}
