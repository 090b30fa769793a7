/*
 * Parses an incoming linear gain value, with its initial value, its allowed range and two validity
 * flags. Each gain arrives as an unsigned Q-format word and is converted to a double. Registration
 * with DspMessageFactory happens in the static constructor, which Initialise triggers. Create
 * guards the buffer size and returns null with an error trace on a mismatch.
 */
using System.Diagnostics;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IxmeZo.DspParameterMessages
{
    public class ValueLinearGainParameterDspMessage : ParameterDspMessage
    {
        private ValueLinearGainParameterDspMessage(byte[] buffer)                
            : base(buffer)
        {
            // All reads follow the byte order on the wire: four uints, then the two bools. Only
            // after that are the raw words converted.
            var rxValue = BufferBinaryReader.ReadUInt32();
            var rxInitialValue = BufferBinaryReader.ReadUInt32();
            var rxMinAllowedValue = BufferBinaryReader.ReadUInt32();
            var rxMaxAllowedValue = BufferBinaryReader.ReadUInt32();
            InputValid = BufferBinaryReader.ReadBoolean();
            OutputValid = BufferBinaryReader.ReadBoolean();
            // The 25 matches the one used in UpdateLinearGainParameterDspMessage, so values
            // round-trip with the same scaling.
            Value = QNumberConversion.FromQFormatUint(rxValue, 25);
            InitialValue = QNumberConversion.FromQFormatUint(rxInitialValue, 25);
            MinAllowedValue = QNumberConversion.FromQFormatUint(rxMinAllowedValue, 25);
            MaxAllowedValue = QNumberConversion.FromQFormatUint(rxMaxAllowedValue, 25);
        }

        static ValueLinearGainParameterDspMessage()
        {
            // Register factory with DspMessage factory
            DspMessageFactory.RegisterCreator(MessageCode, Create);
        }

        // Call this method to ensure the static constructor has been executed and the creator registered.
        public static void Initialise() {}

        private static ValueLinearGainParameterDspMessage Create(byte[] buffer)
        {
            // Four uints plus two bools after the six-byte header means 16 + 2 + 6 = 24 bytes are
            // read once this check passes.
            if(!DspMessageCodesHelper.ValidMessageSize(MessageCode, buffer.Length))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Create: Expected message length of {DspMessageCodesHelper.MinMessageSize(MessageCode)} bytes but got {buffer.Length} bytes.");
                return null;
            }

            return new ValueLinearGainParameterDspMessage(buffer);
        }

        public double Value { get; }
        
        public bool InputValid { get; }

        public bool OutputValid { get; }
        
        public double InitialValue { get; }

        public double MinAllowedValue { get; }

        public double MaxAllowedValue { get; }

        private const DspMessageCodes MessageCode = DspMessageCodes.PARAM_VALUE_LINEAR_GAIN;
    
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ValueLinearGainParameterDspMessage", SourceLevels.Information);
    }
}
