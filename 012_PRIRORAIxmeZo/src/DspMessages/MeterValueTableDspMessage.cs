using System;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.DspMessages
{
    /// <summary>
    /// Incoming meter table. The header fields are parsed, and the whole raw buffer is kept for the
    /// meter values.
    /// </summary>
    public class MeterValueTableDspMessage : DspMessage
    {
        private const DspMessageCodes MessageCode = DspMessageCodes.METER_VALUE_TABLE_15BIT;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MeterValueTableDspMessage");

        public byte[] RawMeterData { get; }

        public UInt16 TableNumber { get; }
        public UInt16 TableOffset { get; }
        public UInt16 TableSize { get; }

        /// <summary>
        /// The fields are read in wire order: number, offset, size. This consumes 6 bytes after the
        /// 2-byte code.
        /// </summary>
        private MeterValueTableDspMessage(Byte[] buffer) : base(buffer)
        {
            // Read the remaining message fields from the message buffer
            // Table number is the value of the combined First Segment and Second Segment DSP Parameters
            TableNumber = this.BufferBinaryReader.ReadUInt16();
            TableOffset = this.BufferBinaryReader.ReadUInt16();
            TableSize = this.BufferBinaryReader.ReadUInt16();
            // This is the full buffer, code and header included, and the same array instance, not
            // a copy. Readers must skip the first 8 bytes to reach the values.
            RawMeterData = buffer;
        }

        static MeterValueTableDspMessage()
        {
            DspMessageFactory.RegisterCreator(DspMessageCodes.METER_VALUE_TABLE_15BIT, Create);
        }

        /// <summary>
        /// This must be called before meter messages arrive, so the creator is registered.
        /// </summary>
        public static void Initialise()
        {
            // Do nothing, but calling this method ensures the static constructor is called.
        }

        /// <summary>
        /// Only METER_VALUE_TABLE_15BIT is registered here. The 7-bit and 3-bit codes have no
        /// creator in this class.
        /// </summary>
        private static MeterValueTableDspMessage Create(Byte[] buffer)
        {
            if (DspMessageCodes.METER_VALUE_TABLE_15BIT.ValidMessageSize(buffer.Length))
            {
                return new MeterValueTableDspMessage(buffer);
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "Create: Expected message length between {0} and {1} bytes but got {2} bytes.", DspMessageCodes.METER_VALUE_TABLE_15BIT.MinMessageSize(), DspMessageCodes.METER_VALUE_TABLE_15BIT.MaxMessageSize(), buffer.Length);

            return null;
        }
    }
}
