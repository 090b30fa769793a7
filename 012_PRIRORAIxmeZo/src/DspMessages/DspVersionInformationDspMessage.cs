/*
 * Parses a DSP_VERSION_INFORMATION reply into major and minor version numbers. The class registers
 * its parser with DspMessageFactory when the class is first used.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.DspMessages
{
    internal class DspVersionInformationDspMessage : DspMessage
    {
        private const DspMessageCodes MessageCode = DspMessageCodes.DSP_VERSION_INFORMATION;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DspVersionInformationDspMessage");

        public int MajorVersion { get; }
        public int MinorVersion { get; }

        public DspVersionInformationDspMessage(Byte[] buffer) : base(buffer)
        {
            // Read the remaining message fields from the message buffer 
            MajorVersion = this.BufferBinaryReader.ReadUInt16();
            // Read after MajorVersion because the fields are read in buffer order.
            MinorVersion = this.BufferBinaryReader.ReadUInt16();
        }

        /// <summary>
        /// Runs once per process, so the factory sees no duplicate registration from this class.
        /// </summary>
        static DspVersionInformationDspMessage()
        {
            DspMessageFactory.RegisterCreator(DspMessageCodes.DSP_VERSION_INFORMATION, Create);
        }

        /// <summary>
        /// Must be called before replies are parsed, or the factory has no creator for this code.
        /// </summary>
        public static void Initialise()
        {
            // Do nothing, but calling this method ensures the static constructor is called.
        }

        private static DspVersionInformationDspMessage Create(byte[]  buffer)
        {
            if (DspMessageCodes.DSP_VERSION_INFORMATION.ValidMessageSize(buffer.Length))
            {
                return new DspVersionInformationDspMessage(buffer);
            }

            // The size bounds are both 6, so the minimum alone reports the expected length.
            s_trace.TraceEvent(TraceEventType.Error, 0, "Create: Expected message length of {0} bytes but got {1} bytes.", DspMessageCodes.DSP_VERSION_INFORMATION.MinMessageSize(), buffer.Length);

            return null;
        }
    }
}
