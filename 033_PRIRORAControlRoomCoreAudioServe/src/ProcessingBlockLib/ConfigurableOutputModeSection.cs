namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    using System.Collections.Generic;
    using ControlRoomCore.DspComms;
    using NetworkTypes;
    using Severity;
    using SimpleControlProtocol.Assigner;
    using SimpleControlProtocol.DspCoefficients;
    using SimpleControlProtocol.DspManagement;
    using PRIRORA.AudioServer.Common.ProcessingBlockLib;
    using UtilsLib;

    /// <summary>
    /// A class which contains a selection of unbalanced, balanced, and trim coefficients (which may be null if not available). This should contain all necessary code to select the driving
    /// coefficients, and is intended as a utility class which any block with configurable output characteristics can use.
    /// </summary>
    internal class ConfigurableOutputModeSection : IConfiguresOutputMode
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ConfigurableOutputModeSection", System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Function instance controlling whether the block should behave as if outputting unbalanced (e.g. the output VCA should be muted).
        /// </summary>
        private readonly UnbalancedOutputFunction m_unbalancedOutputFunction;

        /// <summary>
        /// Function instance determining the headphone gain mode. Note that this will only actually have an effect when produced in the context of a headphone output.
        /// </summary>
        private readonly HeadphoneGainModeFunction m_headphoneGainModeFunction;

        /// <summary>
        /// If the output is mono, and <see cref="IConfiguresOutputMode.SetOutputToBehaveAsMono"/> hasn't been called then the UnbalancedOutputFunction is ignored and we always treat
        /// this output as unbalanced (e.g. because the hardware outputs are actually balanced).
        /// </summary>
        private readonly bool m_unbalancedOutputOnlyValidWhenForcedMono;

        /// <summary>
        /// This is set true when a MonoStereoSwitch Monitor processing block configures all lower level blocks to behave as mono. This means blocks will be set to be behave
        /// as if balanced regardless of the <see cref="m_unbalancedOutputFunction"/> value (e.g. because the difference between unbalanced and balanced in balanced outputs is
        /// only present in stereo modes), however doesn't affect the value of the function itself (used for reporting).
        /// </summary>
        private bool m_outputSetToBehaveAsMono;

        /// <summary>
        /// The DspCoefficient used to set how the hardware block should set its outputs to appear unbalanced or balanced, if any. Set in constructor, and is not null when valid.
        /// </summary>
        private readonly IReadOnlyList<SelectionDspCoefficient> m_outputModeDspCoefficients;

        /// <summary>
        /// The DspCoefficient used to set the headphone gain mode, if any. Set in constructor, and is not null when valid.
        /// </summary>
        private readonly IReadOnlyList<SelectionDspCoefficient> m_headphoneGainModeDspCoefficients;

        /// <summary>
        /// Stored as a reference to be able to stringify this object inline.
        /// </summary>
        private readonly ProcessingBlock m_parentBlock;

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public ConfigurableOutputModeSection(ProcessingBlock parentBlock, bool createUnbalancedOutputFunction, bool unbalancedOutputOnlyValidWhenForcedMono, bool createHeadphoneGainModeFunction)
        {
            m_parentBlock = parentBlock;

            // Regularity and regular are read from the parent block so every coefficient lookup
            // and every created function addresses the same path.
            AssignerRegularity affectedRegularity = parentBlock.Regularity;
            int affectedRegular = parentBlock.Regular;

            DspItemNumber outputModeSelection = null;
            DspItemNumber headphoneGainModeSelection = null;
            // Only the Prirora12 family has known coefficient numbers. For any other regularity
            // both selections stay null and the lookups below are skipped.
            if (RegularityProductFamilyHelpers.IsPrirora12Regularity(affectedRegularity))
            {
                outputModeSelection = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.BUS_OUTPUT_MODE);
                if (createHeadphoneGainModeFunction)
                {
                    headphoneGainModeSelection = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.HEADPHONES_GAIN_MODE);
                }
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, string.Format("No coefficient/parameter numbers known for regularity {0}", affectedRegularity));
            }

            // Get Driving coefficients for output mode
            if (outputModeSelection == null || !Singleton<DspManagerStore>.Instance.GetSelectionDspCoefficients(outputModeSelection, affectedRegularity, affectedRegular, out m_outputModeDspCoefficients, 0))
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, string.Format("Failed to find OutputMode coefficients for {0} on Path {1} {2}", outputModeSelection, affectedRegularity, affectedRegular));
            }

            // Get Driving coefficients for headphone gain mode (only makes sense for Prirora12 at the time of creation, and generally the firmware will just ignore this update if it shouldn't be touching the outputs.
            if (headphoneGainModeSelection == null || !Singleton<DspManagerStore>.Instance.GetSelectionDspCoefficients(headphoneGainModeSelection, affectedRegularity, affectedRegular, out m_headphoneGainModeDspCoefficients, 0))
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, string.Format("Failed to find Headphone Gain Mode coefficients for {0} (regularity {1}, regular {2})", headphoneGainModeSelection, affectedRegularity, affectedRegular));
            }

            // Both flags must be set before the functions are created and ApplyBalancedStates
            // runs, because that method reads them.
            m_unbalancedOutputOnlyValidWhenForcedMono = unbalancedOutputOnlyValidWhenForcedMono;
            m_outputSetToBehaveAsMono = false;
            if (createUnbalancedOutputFunction)
            {
                // The function is assigned inside the call, so the field is already set when the
                // parent block stores it.
                parentBlock.StoreFunction(
                    m_unbalancedOutputFunction = new UnbalancedOutputFunction("UnbalancedOutput", affectedRegularity, affectedRegular, 0, this),
                    null);
            }

            if (createHeadphoneGainModeFunction)
            {
                parentBlock.StoreFunction(
                    m_headphoneGainModeFunction = new HeadphoneGainModeFunction("HeadphoneGainMode", affectedRegularity, affectedRegular, 0, this),
                    null);
            }

            // In case this is invoked when the function is null, update now.
            ApplyBalancedStates();
        }

        /// <summary>
        /// Called when the <see cref="m_unbalancedOutputFunction"/> is updated to force the correct (un)balanced setting in the lower-level blocks.
        /// </summary>
        public void UpdateUnbalancedState()
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, "UpdateUnbalancedState {0}, unbalanced function value: {1}",
                m_parentBlock, m_unbalancedOutputFunction?.CurrentBoolValue?.BoolValue);

            ApplyBalancedStates();
        }

        /// <summary>
        /// Called when the <see cref="m_headphoneGainModeFunction"/> is updated to force the correct gain mode.
        /// </summary>
        public void UpdateHeadphoneGainMode()
        {
            // This is only reached when the headphone function exists, because it is called from
            // that function's UpdateHardware. The check guards direct callers.
            if (m_headphoneGainModeFunction == null)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "UpdateHeadphoneGainMode {0} failed to find mode to apply",
                m_parentBlock);
                return;
            }

            var currentGainMode = m_headphoneGainModeFunction.CurrentEnumValue.EnumValue;

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, "UpdateHeadphoneGainMode {0}, gain mode function value: {1}",
                m_parentBlock, currentGainMode);

            // A null result means the enum value has no firmware mapping, and in that case nothing
            // is sent.
            ushort? firmwareValue = Prirora12HeadphoneGainModeHelpers.ToPrirora12DspValue(currentGainMode);
            if (firmwareValue.HasValue)
            {
                // It's valid for this to be null, the shouldn't-have-got-this-function protection in the constructor should prevent that.
                m_headphoneGainModeDspCoefficients?.SendCoefficient(firmwareValue.Value);
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, $"{this} Failed to convert {firmwareValue} to firmware value");
            }
        }

        /// <summary>
        /// The DSP selects a balanced coefficient by default set in the DSP framework, so this should only be called if for some reason a mono block wants to behave as balanced (or, conversely,
        /// if a mono block wants to behave as unbalanced ignoring how it would normally set the output).
        /// </summary>
        /// <param name="behaveAsMono">True if this block wants to behave as mono (e.g. because it was specified as stereo in a config where it was able to choose between mono and stereo).</param>
        public void SetOutputToBehaveAsMono(bool behaveAsMono)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, "{0} SetOutputToBehaveAsMono setting state to {1}",
                m_parentBlock, behaveAsMono);

            // Only the mode decision is changed here. The unbalanced function keeps its own value
            // for reporting.
            m_outputSetToBehaveAsMono = behaveAsMono;
            ApplyBalancedStates();
        }

        /// <summary>
        /// Determine the output mode to apply and send it to our DSP coefficients.
        /// </summary>
        private void ApplyBalancedStates()
        {
            // Unbalanced is chosen only when the function reads true and either the block is
            // forced mono or the unbalanced setting is not restricted to forced mono. A null
            // function or a null value counts as not unbalanced. For example, function true,
            // restricted, not forced mono gives BalancedStereo.
            OutputBalanceMode modeToApply = (m_unbalancedOutputFunction?.CurrentBoolValue?.BoolValue == true &&
                                             (m_outputSetToBehaveAsMono || !m_unbalancedOutputOnlyValidWhenForcedMono))
                ? OutputBalanceMode.Unbalanced
                : (m_outputSetToBehaveAsMono ? OutputBalanceMode.BalancedMono : OutputBalanceMode.BalancedStereo);

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, "{0} setting firmware output mode to {1}", m_parentBlock, modeToApply);

            // The mode is converted to a firmware value every time, so the same mode may be sent
            // again. Nothing compares it with the last value sent.
            ushort? firmwareValue = Prirora12BusOutputModeHelpers.ToPrirora12DspValue(modeToApply);
            if (firmwareValue.HasValue)
            {
                // It's valid for this to be null, the shouldn't-have-got-this-function protection in the constructor should prevent that.
                m_outputModeDspCoefficients?.SendCoefficient(firmwareValue.Value);
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, $"{m_parentBlock} Failed to convert mode {modeToApply} to firmware value");
            }
        }
    }
}
