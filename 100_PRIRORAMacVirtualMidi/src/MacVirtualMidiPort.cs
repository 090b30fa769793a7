using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using CFUtils = PRIRORA.CoreFoundation.Utils;
using PRIRORA.UtilsLib;
using PRIRORA.VirtualMidi;

namespace PRIRORA.MacVirtualMidi
{
    /// <summary>
    /// A virtual MIDI port on macOS, made with CoreMIDI: a virtual source (what the program sends,
    /// which the DAW reads) and a virtual destination (what the DAW sends) under the port's label.
    /// CoreMIDI hands what arrives to the read callback on its own thread; the port's poll thread
    /// passes it on. Runs only on macOS.
    /// </summary>
    public class MacVirtualMidiPort : VirtualMidiPort, IDisposable
    {
        private const string CoreMidiLibrary = "/System/Library/Frameworks/CoreMIDI.framework/CoreMIDI";

        /// <summary>
        /// MIDIPacket: a 64-bit time stamp, a 16-bit length, then the bytes (packed on 4 bytes).
        /// </summary>
        private const int PacketListHeaderSize = 4;
        private const int PacketHeaderSize = 10;
        private const int MaxPacketDataSize = 256;

        private static readonly object s_clientLock = new object();
        private static uint s_client;

        private readonly BlockingCollection<byte[]> m_received = new BlockingCollection<byte[]>();

        /// <summary>
        /// Held so the callback CoreMIDI keeps a pointer to is not collected.
        /// </summary>
        private readonly MidiReadProc m_readProc;

        private readonly uint m_source;
        private readonly uint m_destination;

        public MacVirtualMidiPort(string label, int portNum, VirtualMidiPortModeInhibitor modeInhibitor, MidiPortMode mode)
            : base(label, portNum, modeInhibitor, mode)
        {
            uint client = GetClient();
            m_readProc = ReadProc;

            IntPtr name = CFUtils.ToStringRef(label);
            try
            {
                Check(NativeMethods.MIDISourceCreate(client, name, out m_source), "MIDISourceCreate");
                Check(NativeMethods.MIDIDestinationCreate(client, name, m_readProc, IntPtr.Zero, out m_destination), "MIDIDestinationCreate");
            }
            finally
            {
                CFUtils.Release(name);
            }

            var pollThread = new Thread(Poll) { IsBackground = true, Name = $"MacVirtualMidiPort {portNum}" };
            ThreadManager.Add(pollThread);
            pollThread.Start();
        }

        /// <summary>
        /// One CoreMIDI client serves every port of the program.
        /// </summary>
        private static uint GetClient()
        {
            lock (s_clientLock)
            {
                if (s_client == 0)
                {
                    IntPtr name = CFUtils.ToStringRef("ControlRoomCore");
                    try
                    {
                        Check(NativeMethods.MIDIClientCreate(name, IntPtr.Zero, IntPtr.Zero, out s_client), "MIDIClientCreate");
                    }
                    finally
                    {
                        CFUtils.Release(name);
                    }
                }
                return s_client;
            }
        }

        private static void Check(int status, string call)
        {
            if (status != 0)
            {
                throw new InvalidOperationException($"{call} failed with OSStatus {status}.");
            }
        }

        /// <summary>
        /// Copies each packet's bytes out of the list CoreMIDI lends for the call.
        /// </summary>
        private void ReadProc(IntPtr packetList, IntPtr readProcRefCon, IntPtr srcConnRefCon)
        {
            int numPackets = Marshal.ReadInt32(packetList);
            int offset = PacketListHeaderSize;
            for (int i = 0; i < numPackets; i++)
            {
                int length = (ushort)Marshal.ReadInt16(packetList, offset + 8);
                var data = new byte[length];
                Marshal.Copy(packetList + offset + PacketHeaderSize, data, 0, length);
                m_received.Add(data);

                offset += PacketHeaderSize + length;
                if (RuntimeInformation.ProcessArchitecture == System.Runtime.InteropServices.Architecture.Arm64)
                {
                    // MIDIPacketNext keeps packets 4-byte aligned on ARM.
                    offset = (offset + 3) & ~3;
                }
            }
        }

        private void Poll()
        {
            ThreadManager.Add((string)null);
            foreach (byte[] data in m_received.GetConsumingEnumerable())
            {
                ReceiveFromDaw(data);
            }
        }

        /// <summary>
        /// Sends the message as one packet from the port's virtual source.
        /// </summary>
        public override void Send(byte[] data)
        {
            if (data.Length > MaxPacketDataSize)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Port {Index}: a message of {data.Length} bytes is longer than one packet; not sent.");
                return;
            }

            IntPtr packetList = Marshal.AllocHGlobal(PacketListHeaderSize + PacketHeaderSize + MaxPacketDataSize);
            try
            {
                Marshal.WriteInt32(packetList, 1);
                Marshal.WriteInt64(packetList, PacketListHeaderSize, 0);
                Marshal.WriteInt16(packetList, PacketListHeaderSize + 8, (short)data.Length);
                Marshal.Copy(data, 0, packetList + PacketListHeaderSize + PacketHeaderSize, data.Length);
                Check(NativeMethods.MIDIReceived(m_source, packetList), "MIDIReceived");
            }
            finally
            {
                Marshal.FreeHGlobal(packetList);
            }
        }

        public void Dispose()
        {
            NativeMethods.MIDIEndpointDispose(m_destination);
            NativeMethods.MIDIEndpointDispose(m_source);
            m_received.CompleteAdding();
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void MidiReadProc(IntPtr packetList, IntPtr readProcRefCon, IntPtr srcConnRefCon);

        private static class NativeMethods
        {
            [DllImport(CoreMidiLibrary)]
            public static extern int MIDIClientCreate(IntPtr name, IntPtr notifyProc, IntPtr notifyRefCon, out uint outClient);

            [DllImport(CoreMidiLibrary)]
            public static extern int MIDISourceCreate(uint client, IntPtr name, out uint outSrc);

            [DllImport(CoreMidiLibrary)]
            public static extern int MIDIDestinationCreate(uint client, IntPtr name, MidiReadProc readProc, IntPtr refCon, out uint outDest);

            [DllImport(CoreMidiLibrary)]
            public static extern int MIDIReceived(uint src, IntPtr packetList);

            [DllImport(CoreMidiLibrary)]
            public static extern int MIDIEndpointDispose(uint endpoint);
        }
    }
}
