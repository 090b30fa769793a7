/*
 * Drives a path's mono output enable. The constructor resolves the Prirora12 mono coefficient
 * list, stores a MonoFunction that calls back into UpdateMonoState, and listens for format changes
 * to set the function's override state. UpdateMonoState reads the function's current value and
 * sends it to the coefficients. Constructor order matters: the function must exist before the
 * overrider and the first format check use it, and the reporter field must be set before
 * BlockFormattingChanged reads it.
 */
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspCoefficients;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    class MonoProcessingBlock : ProcessingBlock, IHasMonoFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MonoBlock");

        private readonly MonoFunction m_monoFunction;
        private readonly ProcessingBlockFormattingReporter m_formatReporter;
        /// <summary>
        /// Stays null when no coefficient number is known; UpdateMonoState then only traces.
        /// </summary>
        private readonly IReadOnlyList<BoolDspCoefficient> m_monoEnableDspCoefficients;

        public BoolGenericFunctionOverrider MonoFunctionOverrideToMono
        {
            get;
        }

        public MonoProcessingBlock(AssignerRegularity regularity, int regular)
            : base(regularity, regular, AutoSection.section2, LedColourType.None, false, false)
        {
            DspItemNumber monoEnableCoefficientNumber = null;

            if (RegularityProductFamilyHelpers.IsPrirora12Regularity(regularity))
            {
                monoEnableCoefficientNumber = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.OUTPUT_BUS_MONO);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"No coefficient/parameter numbers known for regularity {regularity}");
            }

            if (monoEnableCoefficientNumber == null
                || !Singleton<DspManagerStore>.Instance.GetBoolDspCoefficients(monoEnableCoefficientNumber, Regularity, Regular, out m_monoEnableDspCoefficients))
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find Mono coefficients for {monoEnableCoefficientNumber} on Path {Regularity} {Regular}");
            }

            StoreFunction(m_monoFunction = new MonoFunction(StandardFunctionName.MonoOutput.ToString(), Regularity, Regular, 0, this));

            // Exposed publicly; nothing in this block uses it after creating it.
            MonoFunctionOverrideToMono = new BoolGenericFunctionOverrider(m_monoFunction, true, "OverrideToMono");

            m_formatReporter = new ProcessingBlockFormattingReporter(this);
            m_formatReporter.FormattingChanged += BlockFormattingChanged;
            // Called once directly so the override matches the current format before any
            // FormattingChanged event arrives.
            BlockFormattingChanged(this, EventArgs.Empty);

            // Pushes the starting value to the DSP.
            UpdateMonoState();
        }

        private void BlockFormattingChanged(object sender, EventArgs e)
        {
            // A format with exactly one component gives false. More components, or no format at
            // all (the null-conditional yields null, which is not equal to 1), give null; e.g.
            // NumComponents 2 passes null.
            bool? overrideToMono = m_formatReporter.Format?.NumComponents == 1 ? (bool?)false : null;
            m_monoFunction.SetOverrideState(overrideToMono);
        }

        public void UpdateMonoState()
        {
            bool mono = m_monoFunction.CurrentBoolValue.BoolValue;
            s_trace.TraceEvent(TraceEventType.Verbose, "{0} setting firmware mono state to {1}", this, mono);

            IReadOnlyList<BoolDspCoefficient> monoDspCoefficients = m_monoEnableDspCoefficients;
            if (monoDspCoefficients != null)
            {
                monoDspCoefficients.SendCoefficient(mono);
            }
        }
    }
}
