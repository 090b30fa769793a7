using System;

namespace PRIRORA.VirtualMidi
{
    /// <summary>
    /// The program's port where no operating system MIDI driver is used (SoftwarePlatform.Test,
    /// and Linux): no DAW sees it. What the protocol sends is raised as Sent; Receive hands the
    /// port bytes as if a DAW had sent them.
    /// </summary>
    public class MockVirtualMidiPort : VirtualMidiPort
    {
        public MockVirtualMidiPort(string label, int portNum, VirtualMidiPortModeInhibitor modeInhibitor, MidiPortMode mode)
            : base(label, portNum, modeInhibitor, mode)
        {
        }

        /// <summary>
        /// Raised with the bytes of each message sent on the port.
        /// </summary>
        public event EventHandler<byte[]> Sent;

        public void Receive(byte[] data)
        {
            ReceiveFromDaw(data);
        }

        public override void Send(byte[] data)
        {
            Sent?.Invoke(this, data);
        }
    }
}
