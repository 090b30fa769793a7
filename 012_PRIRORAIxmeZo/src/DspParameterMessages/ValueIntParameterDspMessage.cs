using System.Diagnostics;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.DspParameterMessages
{
    /// <summary>
    /// Parses an incoming integer parameter value, together with its initial value, its allowed
    /// range, and two validity flags. Registration with DspMessageFactory happens in the static
    /// constructor, which Initialise triggers. Create rejects buffers of the wrong size with an
    /// error trace and a null result, and otherwise runs the private constructor.
    /// </summary>
    public class ValueIntParameterDspMessage : ParameterDspMessage
    {
        /// <summary>
        /// The wire order is value, initial, minimum and maximum as Int32, then the two bools,
        /// which differs from the property declaration order. The fields span 16 + 2 = 18 bytes
        /// after the six-byte header, so 24 bytes in total.
        /// </summary>
        private ValueIntParameterDspMessage(byte[] buffer)                
            : base(buffer)
        {
            Value = BufferBinaryReader.ReadInt32();
            InitialValue = BufferBinaryReader.ReadInt32();
            MinAllowedValue = BufferBinaryReader.ReadInt32();
            MaxAllowedValue = BufferBinaryReader.ReadInt32();
            InputValid = BufferBinaryReader.ReadBoolean();
            OutputValid = BufferBinaryReader.ReadBoolean();
        }

        static ValueIntParameterDspMessage()
        {
            // Register factory with DspMessage factory
            DspMessageFactory.RegisterCreator(MessageCode, Create);
        }

        // Call this method to ensure the static constructor has been executed and the creator registered.
        public static void Initialise() {}

        private static ValueIntParameterDspMessage Create(byte[] buffer)
        {
            // Reached through the factory only; the size check must pass before any field is read.
            if(!DspMessageCodesHelper.ValidMessageSize(MessageCode, buffer.Length))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Create: Expected message length of {DspMessageCodesHelper.MinMessageSize(MessageCode)} bytes but got {buffer.Length} bytes.");
                return null;
            }

            return new ValueIntParameterDspMessage(buffer);
        }

        public int Value { get; }
        
        public bool InputValid { get; }

        public bool OutputValid { get; }
        
        public int InitialValue { get; }

        public int MinAllowedValue { get; }

        public int MaxAllowedValue { get; }

        private const DspMessageCodes MessageCode = DspMessageCodes.PARAM_VALUE_INT;
    
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ValueIntParameterDspMessage", SourceLevels.Information);
    }
}
