/*
 * A fader whose gain and cut drive DSP coefficients that DspManagerStore looks up by coefficient
 * number, regularity and regular. When a lookup fails, an error is traced and that list stays
 * null, and each later send is skipped through the null-conditional call. The constructor ends by
 * sending the initial gain and cut, so the DSP matches the functions' starting values. After that,
 * the base class's functions call UpdateFaderGain and UpdateCutState, which send again.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspCoefficients;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary>
    /// Fader whose gain and cut are sent as DSP coefficients. Only Prirora12 regularities get
    /// coefficient numbers.
    /// </summary>
    class FirmwareFaderProcessingBlock : FaderProcessingBlock
    {
        private readonly IReadOnlyList<LinearGainDspCoefficient> m_faderGainDspCoefficients;        
        private readonly IReadOnlyList<BoolDspCoefficient> m_cutDspCoefficients;

        private readonly static SeverityTraceSource s_trace = new SeverityTraceSource(nameof(FirmwareFaderProcessingBlock), SourceLevels.Information);

        public FirmwareFaderProcessingBlock(AssignerRegularity regularity, int regular, bool createCutFunction = true, bool defaultToZeroDb = false)
            : base(regularity, regular, createCutFunction, defaultToZeroDb)
        {
            //NB: In the future this might not be symetrical across rack types, but for now the fader has only one coefficient so can be identified as a generic PRIRORA12 fader.
            DspItemNumber faderGainCoefficientNum = null;
            DspItemNumber cutCoefficientNum = null;
            // Only this regularity family gets coefficient numbers. For any other family both
            // numbers stay null, so both lookups below are skipped and report failure.
            if (RegularityProductFamilyHelpers.IsPrirora12Regularity(regularity))
            {
                faderGainCoefficientNum = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.OUTPUT_BUS_LEVEL);
                cutCoefficientNum = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.OUTPUT_BUSSES_CUT);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"No coefficient/parameter numbers known for regularity {regularity}");
            }

            // Short-circuit: when the number is null the store is not queried, and
            // m_faderGainDspCoefficients stays null.
            if (faderGainCoefficientNum == null
                || !Singleton<DspManagerStore>.Instance.GetLinearGainDspCoefficients(faderGainCoefficientNum, Regularity, Regular, out m_faderGainDspCoefficients))
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find fader coefficients for {faderGainCoefficientNum} on Path {Regularity} {Regular}");
            }

            // Cut coefficients are looked up only when a cut function exists; without one,
            // m_cutDspCoefficients stays null and CutState is null.
            if (createCutFunction)
            {
                if (cutCoefficientNum == null
                    || !Singleton<DspManagerStore>.Instance.GetBoolDspCoefficients(cutCoefficientNum, Regularity, Regular, out m_cutDspCoefficients))
                {
                    s_trace.TraceEvent(TraceEventType.Error, $"Failed to find cut coefficients for {cutCoefficientNum} on Path {Regularity} {Regular}");
                }
            }

            // The base constructor has already created the functions, so FaderGainFactor and
            // CutState can be read here.
            SendFaderGain();

            if (createCutFunction)
            {
                SendCutState();
            }
        }

        #region Methods

        #region Update Methods

        private void SendFaderGain()
        {
            // The coefficient receives the linear factor that FaderGainFactor derives from the dB
            // value, not the dB value itself.
            m_faderGainDspCoefficients?.SendCoefficient(FaderGainFactor);
        }

        private void SendCutState()
        {
            var cut = CutState;
            // A null cut means no cut function was created. The error is traced and nothing is
            // sent, because there is no value to send.
            if (!cut.HasValue)
            {
                FaderProcessingBlock.Trace.TraceEvent(TraceEventType.Error, $"{nameof(FirmwareFaderProcessingBlock)}.{nameof(SendCutState)}: request to send Cut state for block with no Cut value.");
                return;
            }

            m_cutDspCoefficients?.SendCoefficient(cut.Value);
        }
        #endregion

        #region UpdateHardware
        public override void UpdateFaderGain()
        {
            SendFaderGain();
        }

        public override void UpdateCutState()
        {
            SendCutState();
        }
        #endregion
        #endregion
    }
}
