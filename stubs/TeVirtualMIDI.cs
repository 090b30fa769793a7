// Stands in for the teVirtualMIDI driver SDK's .NET binding (TobiasErichsen.teVirtualMIDI,
// teVirtualMIDI.cs over teVirtualMIDI64.dll), which is Windows only and not served by NuGet.
// The stand-in port is one no DAW can see: nothing arrives on it, and what is sent is dropped.
using System;
using System.Threading;

namespace TobiasErichsen.teVirtualMIDI
{
    public class TeVirtualMIDIException : Exception
    {
        public TeVirtualMIDIException(string message) : base(message)
        {
        }
    }

    public class TeVirtualMIDI
    {
        public const uint TE_VM_DEFAULT_SYSEX_SIZE = 65535;
        public const uint TE_VM_FLAGS_PARSE_RX = 1;
        public const uint TE_VM_FLAGS_PARSE_TX = 2;
        public const uint TE_VM_FLAGS_INSTANTIATE_RX_ONLY = 4;
        public const uint TE_VM_FLAGS_INSTANTIATE_TX_ONLY = 8;
        public const uint TE_VM_FLAGS_INSTANTIATE_BOTH = 12;

        private readonly ManualResetEvent m_shutdown = new ManualResetEvent(false);

        public TeVirtualMIDI(string portName, uint maxSysexLength, uint flags)
        {
            PortName = portName;
        }

        public string PortName { get; }

        /// <summary>
        /// Blocks until a command arrives; throws once the port is shut down.
        /// </summary>
        public byte[] getCommand()
        {
            m_shutdown.WaitOne();
            throw new TeVirtualMIDIException($"Port \"{PortName}\" was shut down.");
        }

        public void sendCommand(byte[] command)
        {
        }

        public void shutdown()
        {
            m_shutdown.Set();
        }
    }
}
