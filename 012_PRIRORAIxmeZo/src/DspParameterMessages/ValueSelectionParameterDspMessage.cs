/*
 * Parses an incoming selection value and two validity flags. The static constructor registers
 * Create with DspMessageFactory, and Initialise triggers it. Create checks the buffer size and
 * yields null with an error trace when it does not match.
 */
using System.Diagnostics;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.DspParameterMessages
{
    public class ValueSelectionParameterDspMessage : ParameterDspMessage
    {
        /// <summary>
        /// Reads a ushort and two one-byte bools after the header, 6 + 2 + 2 = 10 bytes. Unlike the
        /// other value messages, this constructor is public, so a direct call skips Create's size
        /// check, and a short buffer makes the reader throw.
        /// </summary>
        public ValueSelectionParameterDspMessage(byte[] buffer)                
            : base(buffer)
        {
            Selection = BufferBinaryReader.ReadUInt16();
            InputValid = BufferBinaryReader.ReadBoolean();
            OutputValid = BufferBinaryReader.ReadBoolean();
        }

        static ValueSelectionParameterDspMessage()
        {
            // Register factory with DspMessage factory
            DspMessageFactory.RegisterCreator(MessageCode, Create);
        }

        // Call this method to ensure the static constructor has been executed and the creator registered.
        public static void Initialise() {}

        private static ValueSelectionParameterDspMessage Create(byte[] buffer)
        {
            if(!DspMessageCodesHelper.ValidMessageSize(MessageCode, buffer.Length))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Create: Expected message length of {DspMessageCodesHelper.MinMessageSize(MessageCode)} bytes but got {buffer.Length} bytes.");
                return null;
            }

            return new ValueSelectionParameterDspMessage(buffer);
        }

        public ushort Selection { get; }
        
        public bool InputValid { get; }

        public bool OutputValid { get; }

        private const DspMessageCodes MessageCode = DspMessageCodes.PARAM_VALUE_SELECTION;
    
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ValueSelectionParameterDspMessage", SourceLevels.Information);
    }
}
