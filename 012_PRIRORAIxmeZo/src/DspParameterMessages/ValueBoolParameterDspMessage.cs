/*
 * Parses an incoming boolean parameter value. The static constructor registers Create with
 * DspMessageFactory, and it runs when Initialise is first called, as DspCommsInitialiser does.
 * Create checks the length of the raw bytes before the private constructor reads them after the
 * parameter header.
 */
using System.Diagnostics;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.DspParameterMessages
{
    public class ValueBoolParameterDspMessage : ParameterDspMessage
    {
        /// <summary>
        /// Reads three one-byte bools after the six-byte header, in this order: state, input valid,
        /// output valid.
        /// </summary>
        private ValueBoolParameterDspMessage(byte[] buffer)                
            : base(buffer)
        {
            State = BufferBinaryReader.ReadBoolean();
            InputValid = BufferBinaryReader.ReadBoolean();
            OutputValid = BufferBinaryReader.ReadBoolean();
        }

        /// <summary>
        /// Runs only once per type, so the creator is registered a single time.
        /// </summary>
        static ValueBoolParameterDspMessage()
        {
            // Register factory with DspMessage factory
            DspMessageFactory.RegisterCreator(MessageCode, Create);
        }

        // Call this method to ensure the static constructor has been executed and the creator registered.
        public static void Initialise() {}

        private static ValueBoolParameterDspMessage Create(byte[] buffer)
        {
            // A length rejected by DspMessageCodesHelper.ValidMessageSize is traced as an error
            // and yields null rather than a message, so no read past the buffer is attempted.
            if(!DspMessageCodesHelper.ValidMessageSize(MessageCode, buffer.Length))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Create: Expected message length of {DspMessageCodesHelper.MinMessageSize(MessageCode)} bytes but got {buffer.Length} bytes.");
                return null;
            }

            return new ValueBoolParameterDspMessage(buffer);
        }

        public bool State { get; }
        
        public bool InputValid { get; }

        public bool OutputValid { get; }

        private const DspMessageCodes MessageCode = DspMessageCodes.PARAM_VALUE_BOOL;
    
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ValueBoolParameterDspMessage", SourceLevels.Information);
    }
}
