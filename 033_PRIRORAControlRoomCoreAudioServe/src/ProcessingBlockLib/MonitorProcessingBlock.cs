/*
 * Builds the monitor section of a path in one constructor pass. It first resolves coefficient and
 * parameter numbers from the regularity, then looks up the dim level gain coefficients, and asks
 * DspManagerStore for a bool parameter function per switch, storing each one it gets. The dim
 * level is the only control this block drives itself: MonitorDimLevelFunction calls back into
 * UpdateDimLevel, which converts the current dB value and sends it to the cached coefficient list.
 * The switch functions come ready-made from the store and are not touched again here.
 */
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.Assigner;
using PRIRORA.SimpleControlProtocol.DspCoefficients;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary>
    /// Monitor controls for one path: dim level, phase left, mono sum, dim, cut and the alternate
    /// feed. Only Prirora12 regularities have DSP numbers. Other regularities log errors and leave
    /// the affected controls out, except the dim level, which is always stored.
    /// </summary>
    class MonitorProcessingBlock : ProcessingBlock
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MonitorBlock");

        /// <summary>
        /// Stays null when the regularity has no coefficient number; UpdateDimLevel then sends
        /// nothing.
        /// </summary>
        private readonly IReadOnlyList<LinearGainDspCoefficient> m_dimLevelDspCoefficients;
        /// <summary>
        /// Kept so UpdateDimLevel can read the current dB value; the same instance is also stored
        /// in the block.
        /// </summary>
        private readonly RealGenericFunction m_dimLevelFunction;
        /// <summary>
        /// Legend for the alternate feed switch; the other switches take their legends from
        /// StandardLegends.
        /// </summary>
        private static readonly string[] s_feedAltOutputLegends = { "Alt" };

        public MonitorProcessingBlock(AssignerRegularity regularity, int regular)
            : base(regularity, regular, AutoSection.section59, LedColourType.None, false, false)
        {
            // All six numbers start null and are filled only for Prirora12 regularities; each null
            // later short-circuits its lookup into the matching error trace.
            DspItemNumber dimLevelCoefficientNumber = null;
            DspItemNumber phaseLeftParameterNumber = null;
            DspItemNumber monoSumParameterNumber = null;
            DspItemNumber dimParameterNumber = null;
            DspItemNumber cutParameterNumber = null;
            DspItemNumber feedAltOutputCoefficientNumber = null;

            if (RegularityProductFamilyHelpers.IsPrirora12Regularity(Regularity))
            {
                dimLevelCoefficientNumber = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.OUTPUT_BUS_DIM_LEVEL);
                phaseLeftParameterNumber = new Prirora12DspParameterNumber(Prirora12DspParameters.OUTPUT_BUS_PHASE_L);
                monoSumParameterNumber = new Prirora12DspParameterNumber(Prirora12DspParameters.OUTPUT_BUS_MONO);
                dimParameterNumber = new Prirora12DspParameterNumber(Prirora12DspParameters.OUTPUT_BUS_DIM);
                cutParameterNumber = new Prirora12DspParameterNumber(Prirora12DspParameters.OUTPUT_BUS_CUT);
                feedAltOutputCoefficientNumber = new Prirora12DspParameterNumber(Prirora12DspParameters.OUTPUT_BUS_ALT);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"No coefficient/parameter numbers known for regularity {Regularity}");
            }

            // The null check comes first, so the store is never queried with a missing number;
            // either failure is only logged and construction carries on.
            if (dimLevelCoefficientNumber == null
                || !Singleton<DspManagerStore>.Instance.GetLinearGainDspCoefficients(dimLevelCoefficientNumber, Regularity, Regular, out m_dimLevelDspCoefficients))
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find DimLevel coefficients for {dimLevelCoefficientNumber} on Path {Regularity} {Regular}");
            }

            // The dim level is created and stored even when no coefficients were found, starting
            // at -6 dB in a -60 to 0 range; passing this lets it call UpdateDimLevel.
            RealGenericFunction dimLevelFunction = m_dimLevelFunction = new MonitorDimLevelFunction(StandardFunctionName.DimLevel.ToString(), Regularity, Regular, 0, -6.0d, -60.0d, 0.0, this);
            StoreFunction(dimLevelFunction);

            // Reused as the out target for each of the five switch lookups; each result is stored
            // before the next call overwrites it.
            ParameterBoolGenericFunction tempBoolGenericFunction;

            // Each switch is requested under a FunctionId made from its standard name with index
            // 0, starting false, in preset storage, with SendOurValueToDsp as its connection data
            // flow.
            if (phaseLeftParameterNumber != null && Singleton<DspManagerStore>.Instance.GetParameterBoolGenericFunction(phaseLeftParameterNumber, new FunctionId(StandardFunctionName.PhaseLeft.ToString(), regularity, regular, 0), BoolValueEventArgs.False, StandardLegends.PhaseLeftLegends, GenericFunctionStorageClass.Preset, OnConnectionDataFlow.SendOurValueToDsp, out tempBoolGenericFunction))
            {
                StoreFunction(tempBoolGenericFunction);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to get Parameter Function for phase left on Path {Regularity} {Regular}");
            }

            if (monoSumParameterNumber != null && Singleton<DspManagerStore>.Instance.GetParameterBoolGenericFunction(monoSumParameterNumber, new FunctionId(StandardFunctionName.MonoSum.ToString(), regularity, regular, 0), BoolValueEventArgs.False, StandardLegends.MonoLegends, GenericFunctionStorageClass.Preset, OnConnectionDataFlow.SendOurValueToDsp, out tempBoolGenericFunction))
            {
                StoreFunction(tempBoolGenericFunction);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to get Parameter Function for Mono on Path {Regularity} {Regular}");
            }

            if (dimParameterNumber != null && Singleton<DspManagerStore>.Instance.GetParameterBoolGenericFunction(dimParameterNumber, new FunctionId(StandardFunctionName.Dim.ToString(), regularity, regular, 0), BoolValueEventArgs.False, StandardLegends.DimLegends, GenericFunctionStorageClass.Preset, OnConnectionDataFlow.SendOurValueToDsp, out tempBoolGenericFunction))
            {
                StoreFunction(tempBoolGenericFunction);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to get Parameter Function for Dim on Path {Regularity} {Regular}");
            }

            if (cutParameterNumber != null && Singleton<DspManagerStore>.Instance.GetParameterBoolGenericFunction(cutParameterNumber, new FunctionId(StandardFunctionName.Cut.ToString(), regularity, regular, 0), BoolValueEventArgs.False, StandardLegends.CutLegends, GenericFunctionStorageClass.Preset, OnConnectionDataFlow.SendOurValueToDsp, out tempBoolGenericFunction))
            {
                // Cut is the only switch stored with a red LED colour.
                StoreFunction(tempBoolGenericFunction, LedColourType.Red);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to get Parameter Function for Cut on Path {Regularity} {Regular}");
            }

            if (feedAltOutputCoefficientNumber != null && Singleton<DspManagerStore>.Instance.GetParameterBoolGenericFunction(feedAltOutputCoefficientNumber, new FunctionId(StandardFunctionName.FeedAltOutput.ToString(), regularity, regular, 0), BoolValueEventArgs.False, s_feedAltOutputLegends, GenericFunctionStorageClass.Preset, OnConnectionDataFlow.SendOurValueToDsp, out tempBoolGenericFunction))
            {
                StoreFunction(tempBoolGenericFunction);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to get Parameter Function for Feed Alt Output on Path {Regularity} {Regular}");
            }
        }

        /// <summary>
        /// Called from MonitorDimLevelFunction.UpdateHardware. It reads the dB value (for example
        /// the initial -6), converts it with DBToGain, and logs both, the gain to four decimals,
        /// before sending.
        /// </summary>
        public void UpdateDimLevel()
        {
            double dimLevelDb = m_dimLevelFunction.CurrentRealValue.RealValue;
            var dimLevel = ProcessingBlockUtils.DBToGain(dimLevelDb);

            s_trace.TraceEvent(TraceEventType.Verbose, "Sending DimLevel {0}dB {1:F4} for {2}", dimLevelDb, dimLevel, this);

            // Copied to a local before the null check; with no coefficients nothing is sent,
            // though the verbose trace has already run.
            var dimCoeffs = m_dimLevelDspCoefficients;
            if (dimCoeffs != null)
            {
                dimCoeffs.SendCoefficient(dimLevel);
            }
        }
    }
}
