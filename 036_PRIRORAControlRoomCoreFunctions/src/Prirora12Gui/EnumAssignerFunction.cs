using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;


namespace PRIRORA.ControlRoomCore.Functions.Prirora12Gui
{
    // The DigitalAudioProtocolEnumAssignerFunction is an EnumAssignerFunction with the validity checks (such as they are) built in.
    // The Gui Classes should be expecting DigitalAudioProtocol (or maybe null) enumeration args in - but when encoding/decoding you either pass the enumeration strings directly
    // to use the whole gamut of available enumeration types, or the enumeration type directly - but you may only want to use a few of them.
    public class DigitalAudioProtocolEnumAssignerFunction : EnumAssignerFunction<DigitalAudioProtocol>
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("DigitalAudioProtocolEnumAssignerFunction", SourceLevels.Information);

        public DigitalAudioProtocolEnumAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
                                                        DigitalAudioProtocol initialValue,
                                                        DigitalAudioProtocol[] validEntries = null)
            : base(name, regularity, regular, index, initialValue, validEntries)
        {
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Matched values go to displays without a check against validEntries. Any other args
            // are only logged as a warning.
            if (e is EnumValueEventArgs<DigitalAudioProtocol> enumValueEventArgs)
            {
                // Just pass this through for now.
                SendToDisplays(enumValueEventArgs);
                // The trace is written after sending, so a failure while sending skips this log
                // line.
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Sent value {enumValueEventArgs.EnumValue} to displays.");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"Input Received unexpected args {e}. Expected EnumValueEventArgs<DigitalAudioProtocol> args.");
            }
        }
    }

    // The SampleRateEnumAssignerFunction is an EnumAssignerFunction with the validity checks (such as they are) built in.
    // The Gui Classes should be expecting SampleRate (or maybe null) enumeration args in - but when encoding/decoding you either pass the enumeration strings directly
    // to use the whole gamut of available enumeration types, or the enumeration type directly - but you may only want to use a few of them.
    public class SampleRateEnumAssignerFunction : EnumAssignerFunction<SampleRate>
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("SampleRateEnumAssignerFunction", SourceLevels.Information);

        public SampleRateEnumAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, SampleRate initialValue,
                                              SampleRate[] validEntries = null)
            : base(name, regularity, regular, index, initialValue, validEntries)
        {
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Same pass-through as the protocol function: the value is not checked against
            // validEntries here.
            if (e is EnumValueEventArgs<SampleRate> enumValueEventArgs)
            {
                // Just pass this through for now.
                SendToDisplays(enumValueEventArgs);
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Sent value {enumValueEventArgs.EnumValue} to displays.");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"Input Received unexpected args {e}. Expected EnumValueEventArgs<SampleRate> args.");
            }
        }
    }
}
