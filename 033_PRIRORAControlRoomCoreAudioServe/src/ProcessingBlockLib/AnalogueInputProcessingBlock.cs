/*
 * Builds the analogue input stage of a path from DSP-backed boolean parameter functions: phantom
 * power, high-pass filter, line mode and, optionally, instrument mode. Each function is requested
 * from the DSP manager store with a Prirora12 parameter number, starts off, and sends its own
 * value to the DSP when a connection is made. Any function whose number or lookup is missing is
 * traced as an error and left out. The two constructor flags pick one of three outcomes for
 * instrument mode: a real parameter function, a read-only placeholder that always reads off, or no
 * function at all.
 */
using System.Diagnostics;
using System.Diagnostics.Contracts;
using PRIRORA.AssignerLib;
using PRIRORA.AudioServer.Common.PathLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.Assigner;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    internal class AnalogueInputProcessingBlock : ProcessingBlock
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AnalogueInputProcessingBlock");

        private static readonly string[] s_phantomLegends = { "48V" };
        private static readonly string[] s_hpfLegends = { "HPF" };
        private static readonly string[] s_lineModeLegends = { "Line" };
        private static readonly string[] s_instrumentModeLegends = { "Inst", "Instrument" };

        public AnalogueInputProcessingBlock(AssignerRegularity regularity, int regular, bool createInstrumentInputModeParameter, bool createInstrumentInputModeOffPlaceholderFunction)
			: base(regularity, regular, AutoSection.Auto4, ColourConstants.InputIoSourceControlColour)
        {
            // The caller may ask for the instrument parameter or for the off placeholder, never
            // both.
            PriroraAssert.Assert(!(createInstrumentInputModeParameter && createInstrumentInputModeOffPlaceholderFunction));

			DspItemNumber? phantomPowerDspParameterNumber = null;
            DspItemNumber? hpfDspParameterNumber = null;
            DspItemNumber? lineModeDspParameterNumber = null;
            DspItemNumber? instrumentModeDspParameterNumber = null;

			// Parameter numbers exist only for Prirora12 regularities. For any other regularity
			// no functions are created.
			if (base.Regularity.IsPrirora12Regularity())
			{
                phantomPowerDspParameterNumber = new Prirora12DspParameterNumber(Prirora12DspParameters.INPUT_PHANTOM_POWER);
                hpfDspParameterNumber = new Prirora12DspParameterNumber(Prirora12DspParameters.INPUT_HPF);
                lineModeDspParameterNumber = new Prirora12DspParameterNumber(Prirora12DspParameters.INPUT_LINE_INPUT);
                instrumentModeDspParameterNumber = new Prirora12DspParameterNumber(Prirora12DspParameters.INPUT_INSTRUMENT_INPUT);
            }
			else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"No coefficient/parameter numbers known for regularity {base.Regularity}");
            }

            // For a non-Prirora12 regularity each number here is null, so every lookup is skipped
            // and an error naming a null number is traced.
            if (phantomPowerDspParameterNumber is not null &&
                Singleton<DspManagerStore>.Instance.GetParameterBoolGenericFunction(phantomPowerDspParameterNumber, new FunctionId("PhantomPower", regularity, regular), BoolValueEventArgs.False, s_phantomLegends,
                    GenericFunctionStorageClass.InstrumentController, onConnectionFlow: OnConnectionDataFlow.SendOurValueToDsp, out var pp_fn))
            {
                // Phantom power is the only function here stored with the Mic LED colour type; the
                // others use the block's default.
                StoreFunction(pp_fn, LedColourType.Mic);
            }
            else
            {
                // This branch covers both a null parameter number and a failed store lookup.
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to get Parameter Function for {phantomPowerDspParameterNumber} on Path {base.Regularity} {base.Regular}");
            }

            if (hpfDspParameterNumber is not null &&
                Singleton<DspManagerStore>.Instance.GetParameterBoolGenericFunction(hpfDspParameterNumber, new FunctionId("HPF", regularity, regular), BoolValueEventArgs.False, s_hpfLegends,
                    GenericFunctionStorageClass.InstrumentController, onConnectionFlow: OnConnectionDataFlow.SendOurValueToDsp, out ParameterBoolGenericFunction? hpfFn))
            {
                StoreFunction(hpfFn);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to get Parameter Function for {hpfDspParameterNumber} on Path {base.Regularity} {base.Regular}");
            }

            if (lineModeDspParameterNumber is not null &&
                Singleton<DspManagerStore>.Instance.GetParameterBoolGenericFunction(lineModeDspParameterNumber, new FunctionId("LineMode", regularity, regular), BoolValueEventArgs.False, s_lineModeLegends,
                    GenericFunctionStorageClass.InstrumentController, onConnectionFlow: OnConnectionDataFlow.SendOurValueToDsp, out ParameterBoolGenericFunction? lineModeFn))
            {
                StoreFunction(lineModeFn);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to get Parameter Function for {lineModeDspParameterNumber} on Path {base.Regularity} {base.Regular}");
            }

            // The real function and the placeholder share this id, so either one occupies the same
            // "InstrumentMode" slot.
            var instrInputModeFunctionId = new FunctionId("InstrumentMode", regularity, regular);
            // When neither flag is set, no instrument-mode function is stored and nothing is
            // traced.
            if (createInstrumentInputModeParameter)
            {
                // Instrument mode is stored in its own storage class.
                if (instrumentModeDspParameterNumber is not null &&
                    Singleton<DspManagerStore>.Instance.GetParameterBoolGenericFunction(instrumentModeDspParameterNumber, instrInputModeFunctionId, BoolValueEventArgs.False, s_instrumentModeLegends,
                    GenericFunctionStorageClass.InputModeController, onConnectionFlow: OnConnectionDataFlow.SendOurValueToDsp, out ParameterBoolGenericFunction? instrumentModeFn))
                {
                    StoreFunction(instrumentModeFn);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, $"Failed to get Parameter Function for {instrumentModeDspParameterNumber} on Path {base.Regularity} {base.Regular}");
                }
            }
            else if (createInstrumentInputModeOffPlaceholderFunction)
            {
                // The placeholder does not use a DSP parameter number, so it is stored for any
                // regularity. It reports false with ReadPlaceholder validity.
                StoreFunction(new ReadonlyStateBoolGenericFunction(instrInputModeFunctionId, s_instrumentModeLegends, BoolValueEventArgs.False, OutputValidity.ReadPlaceholder, false));
            }
        }
    }
}
