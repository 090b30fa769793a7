/*
 * Parses a PROTOCOL_VERSION_INFORMATION reply into major and minor version numbers. The class
 * registers its parser with DspMessageFactory when it is first used.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.DspMessages
{
    internal class ProtocolVersionInformationDspMessage : DspMessage
    {
        private const DspMessageCodes MessageCode = DspMessageCodes.PROTOCOL_VERSION_INFORMATION;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ProtocolVersionInformationDspMessage");
        
        public int MajorVersion { get; }
        public int MinorVersion { get; }

        public ProtocolVersionInformationDspMessage(Byte[] buffer) : base(buffer)
        {
            // Read the remaining message fields from the message buffer 
            MajorVersion = this.BufferBinaryReader.ReadUInt16();
            // Read after MajorVersion because the fields are read in buffer order.
            MinorVersion = this.BufferBinaryReader.ReadUInt16();
        }

        /// <summary>
        /// Runs once per process, so this class never triggers the factory's duplicate-registration
        /// error.
        /// </summary>
        static ProtocolVersionInformationDspMessage()
        {
            DspMessageFactory.RegisterCreator(DspMessageCodes.PROTOCOL_VERSION_INFORMATION, Create);
        }

        public static void Initialise()
        {
            // Do nothing, but calling this method ensures the static constructor is called.
        }

        private static ProtocolVersionInformationDspMessage Create(byte[] buffer)
        {
            if (DspMessageCodes.PROTOCOL_VERSION_INFORMATION.ValidMessageSize(buffer.Length))
            {
                return new ProtocolVersionInformationDspMessage(buffer);
            }

            // The bounds are both 6 bytes, so the minimum alone reports the expected length.
            s_trace.TraceEvent(TraceEventType.Error, 0, "Create: Expected message length of {0} bytes but got {1} bytes.", DspMessageCodes.PROTOCOL_VERSION_INFORMATION.MinMessageSize(), buffer.Length);

            return null;
        }
    }
}
