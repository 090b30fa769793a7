/*
 * Drives a DSP output bus's alternative-speaker enable flag and trim gain from two user functions:
 * a switch that turns alt-speaker use on and a trim knob in dB. The constructor looks up the DSP
 * coefficient lists for both values, creates both functions, then pushes the initial state. Each
 * function's hardware update calls back into the block, so one pair of methods turns the current
 * switch and knob values into coefficient sends. When the switch changes, the enable and trim
 * sends are ordered so that a cut in gain goes out before the enable change and a boost goes out
 * after it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspCoefficients;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    internal class AltOutputProcessingBlock : ProcessingBlock
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AltOutputBlock");

        private static readonly string[] s_useAsAltLegends = { "ASpk", "Alt Spk", "Alt Spk Enable" };
        private static readonly string[] s_altTrimLegends = { "ATrm", "Alt Trim", "Alt Spk Trim" };

        /// <summary>
        /// Both functions hold a reference to this block and call back into it, so they must be
        /// created after the coefficient lookups that their callbacks use.
        /// </summary>
        private readonly UseAsAltOutputFunction m_useAsAltOutputFunction;
        private readonly AltOutputTrimFunction m_altOutputTrimFunction;
        /// <summary>
        /// These stay null when the regularity is not Prirora12 or the store lookup fails; every
        /// send goes through ?. so the block still works without them.
        /// </summary>
        private readonly IReadOnlyList<BoolDspCoefficient>? m_altSpeakerEnableDspCoefficients;
        private readonly IReadOnlyList<LinearGainDspCoefficient>? m_altTrimLevelDspCoefficients;

        private bool UseAsAltOutput => m_useAsAltOutputFunction.CurrentBoolValue.BoolValue;

        public AltOutputProcessingBlock(AssignerRegularity regularity, int regular)
            : base(regularity, regular, AutoSection.Auto2, LedColourType.None)
        {
            // These stay null for any regularity other than Prirora12, so the coefficient lookups
            // below are skipped and only an error is traced.
            DspItemNumber? altSpeakerEnableDspCoefficientNumber = null;
            DspItemNumber? altTrimLevelDspCoefficientNumber = null;
            if (regularity.IsPrirora12Regularity())
            {
                altSpeakerEnableDspCoefficientNumber = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.OUTPUT_BUS_ALT_SPK_ENABLE);
                altTrimLevelDspCoefficientNumber = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.OUTPUT_BUS_ALT_TRIM_LEVEL);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"No coefficient/parameter numbers known for regularity {regularity}");
            }

            if (altSpeakerEnableDspCoefficientNumber is null ||
                !Singleton<DspManagerStore>.Instance.GetBoolDspCoefficients(altSpeakerEnableDspCoefficientNumber, Regularity, Regular, out m_altSpeakerEnableDspCoefficients))
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find Alt Speaker Enable coefficients for {altSpeakerEnableDspCoefficientNumber} on Path {Regularity} {Regular}");
            }

            if (altTrimLevelDspCoefficientNumber is null ||
                !Singleton<DspManagerStore>.Instance.GetLinearGainDspCoefficients(altTrimLevelDspCoefficientNumber, Regularity, Regular, out m_altTrimLevelDspCoefficients))
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find Alt Trim Level coefficients for {altTrimLevelDspCoefficientNumber} on Path {Regularity} {Regular}");
            }

            StoreFunction(m_useAsAltOutputFunction = new UseAsAltOutputFunction("UseAsAltSpeaker", regularity, regular, 0, s_useAsAltLegends, this));
            StoreFunction(m_altOutputTrimFunction = new AltOutputTrimFunction("AltTrimLevel", regularity, regular, 0, s_altTrimLegends, this));

            // This runs last because it reads m_altOutputTrimFunction, which is only assigned on
            // the line above.
            UpdateUseAsAltOutputState();
        }
        /// <summary>
        /// The trim gain is applied only while alt use is on: DBToGain of the knob value when
        /// enabled, and unity gain 1.0 otherwise, whatever the knob shows.
        /// </summary>
        public void UpdateAltOutputTrim()
        {
            var gain = UseAsAltOutput ? ProcessingBlockUtils.DBToGain(m_altOutputTrimFunction.CurrentRealValue.RealValue) : 1.0;
            s_trace.TraceEvent(TraceEventType.Verbose, "{0} setting Alt Trim Level to {1:F6}", this, gain);
            m_altTrimLevelDspCoefficients?.SendCoefficient(gain);
        }

        public void UpdateUseAsAltOutputState()
        {
            var useAsAltLeft = UseAsAltOutput;
            var trimDb = m_altOutputTrimFunction.CurrentRealValue.RealValue;
            // This is true when enabling with a negative trim (for example -6 dB: true == true),
            // so the cut is sent before the enable. It is also true when disabling with a trim of
            // 0 dB or more, so the boost drops to unity before the disable. In the other two cases
            // the enable change goes first and the trim follows.
            var updateTrim = useAsAltLeft == trimDb < 0.0;
            if (updateTrim)
            {
                UpdateAltOutputTrim();
            }

            s_trace.TraceEvent(TraceEventType.Verbose, "{0} setting Alt Spk Enable to {1}", this, useAsAltLeft);
            m_altSpeakerEnableDspCoefficients?.SendCoefficient(useAsAltLeft);

            if (!updateTrim)
            {
                UpdateAltOutputTrim();
            }
        }
    }
}
