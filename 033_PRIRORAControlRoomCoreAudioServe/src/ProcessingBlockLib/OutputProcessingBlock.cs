namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using AssignerLib;
    using ControlRoomCore.DspComms;
    using DisplayUtils;
    using GenericFunctionLib;
    using NetworkTypes;
    using Severity;
    using SimpleControlProtocol.Assigner;
    using SimpleControlProtocol.DspCoefficients;
    using SimpleControlProtocol.DspManagement;
    using PRIRORA.AudioServer.Common.ProcessingBlockLib;
    using UtilsLib;

    /// <summary>
    /// A processing block representing stereo bus output on a piece of hardware supported (at time of writing) by Prirora12. Depending on constructor parameters this contains
    /// various adornments.
    /// </summary>
    internal class OutputProcessingBlock : ProcessingBlock
    {
        /// <summary>
        /// Our trace source.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("OutputBlock", SourceLevels.Information);

        /// <summary>
        /// The configurable output mode section of this block, if configured with one.
        /// </summary>
        private readonly ConfigurableOutputModeSection m_configurableOutputModeSection;

        /// <summary>
        /// If this node has a configurable output mode, this will be its <see cref="ConfigurableOutputModeSection"/>, otherwise it will be null.
        /// </summary>
        public IConfiguresOutputMode ConfigurableOutputMode => m_configurableOutputModeSection;

        /// <summary>
        /// Create a new instance, configured as specified.
        /// </summary>
        /// <param name="hasConfigurableOutputMode">True to configure the output mode, false if the output mode is presumed de-configured (because it's analogue).</param>
        /// <param name="createOutputLevelParameter">True to create an oputput level parameter as per the <see cref="LineOutputProcessingBlock"/>.</param>
        /// <param name="createUnbalancedOutputFunction">True to create an Unbalanced Output function control, false to not create one.</param>
        /// <param name="unbalancedOutputOnlyValidWhenForcedMono">True to only attempt to make it behave as unbalanced when <see cref="IConfiguresOutputMode.SetOutputToBehaveAsMono"/> is true,
        /// e.g. because the outputs are actually balanced but can only be mono. The <paramref name="createUnbalancedOutputFunction"/> parameter must also be true to have any effect.</param>
        /// <param name="createHeadphoneGainModeFunction">True to create a headphone gain mode function, false to not create one.</param>
        public OutputProcessingBlock(AssignerRegularity regularity, int regular, bool hasConfigurableOutputMode, bool createOutputLevelParameter,
                                     bool createUnbalancedOutputFunction = false, bool unbalancedOutputOnlyValidWhenForcedMono = false,
            bool createHeadphoneGainModeFunction = false)
            : base(
                  regularity,
                  regular,
                  AutoSection.Negative,
                  LedColourType.FixedColour, false, false)
        {
            // Without a configurable output mode, ConfigurableOutputMode stays null and neither
            // the unbalanced function nor the headphone function is created, whatever the other
            // flags say.
            if (hasConfigurableOutputMode)
            {
                m_configurableOutputModeSection = new ConfigurableOutputModeSection(this, createUnbalancedOutputFunction, unbalancedOutputOnlyValidWhenForcedMono, createHeadphoneGainModeFunction);
            }

            if (createOutputLevelParameter)
            {
                DspItemNumber outputLevel = null;
                // Only the Prirora12 family has an output level parameter number. For others, the
                // lookup below is skipped and an error is traced.
                if (RegularityProductFamilyHelpers.IsPrirora12Regularity(Regularity))
                {
                    outputLevel = new Prirora12DspParameterNumber(Prirora12DspParameters.OUTPUT_LEVEL);
                }
                else
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, string.Format("No parameter numbers known for regularity {0}", Regularity));
                }

                // Get Parameter Function to view and modify the output level parameter for this output.
                if (outputLevel != null && Singleton<DspManagerStore>.Instance.GetParameterLinearGainGenericFunction(
                                    outputLevel, new FunctionId("OutputLevel", regularity, regular),
                                    StandardLegends.LevelLegends, GenericFunctionStorageClass.ProductAndFactoryDefaults,
                                    OnConnectionDataFlow.SendOurValueToDsp, out var parameterFunction))
                {
                    StoreFunction(parameterFunction, null);
                }
                else
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, string.Format("Failed to get Parameter Function for output level on Path {0} {1}", Regularity, Regular));
                }
            }
        }
    }

    /// <summary>
    /// A boolean control which controls the unbalanced setting.
    /// </summary>
    internal class UnbalancedOutputFunction : BoolGenericFunction, IHasReplaceableGenericGrouping
    {
        /// <summary>
        /// Outputs start as balanced until a stored value is recalled.
        /// </summary>
        private static readonly BoolValueEventArgs s_initValue = BoolValueEventArgs.False;

        private static readonly string[] s_legends = {"UBal", "UnBal", "Unbalanced"};

        /// <summary>
        /// The parent section of this block which knows how to set the output balance values.
        /// </summary>
        private readonly ConfigurableOutputModeSection m_parentSection;

        public UnbalancedOutputFunction(string name, AssignerRegularity regularity, int regular, int index, ConfigurableOutputModeSection parentSection) : base(s_initValue, false)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index, s_legends, this),
                new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.FunctionFactoryDefault, false),
                ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(GenericGroupingPurpose.GenericFunction));

            m_parentSection = parentSection;
        }

        GenericGrouping IHasReplaceableGenericGrouping.BuildGenericGrouping(GenericGroupingPurpose groupingPurpose)
        {
            // A format-instance grouping is locked to the format. Any other purpose gets a
            // grouping that links to nothing, so each output's setting stays its own.
            return (groupingPurpose == GenericGroupingPurpose.FormatInstance)
                ? FormatLockableGroupingBuilder.BuildFormatLockedGrouping(this)
                : (GenericGrouping)new NoGroupingMasterSlaveGenericGrouping(this);
        }


        protected override void UpdateHardware()
        {
            // Every hardware update goes through the parent section, which combines this value
            // with the forced-mono state before sending.
            m_parentSection.UpdateUnbalancedState();
        }
    }

    /// <summary>
    /// An enumerated control which selects the headphone gain mode.
    /// </summary>
    internal class HeadphoneGainModeFunction : EnumGenericFunction<HeadphoneGainMode>, IHasReplaceableGenericGrouping
    {
        private static readonly string[] s_legends = {"Mode", "Headphones Gain Mode"};

        /// <summary>
        /// The seed value for this function.
        /// </summary>
        private static readonly EnumValueEventArgs<HeadphoneGainMode> s_initVal = EnumValueEventArgs<HeadphoneGainMode>.GetEnumValueEventArgs(HeadphoneGainMode.Mode0_10dB);

        /// <summary>
        /// All valid modes for the headphone gain mode function.
        /// </summary>
        private static readonly IReadOnlyList<HeadphoneGainMode> s_validHeadphoneGainModes = new []{HeadphoneGainMode.Mode0_10dB, HeadphoneGainMode.Mode0_20dB, HeadphoneGainMode.Mode0_40dB};

        /// <summary>
        /// The parent section of this block which knows how to set the headphone gain mode.
        /// </summary>
        private readonly ConfigurableOutputModeSection m_parentSection;

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public HeadphoneGainModeFunction(string name, AssignerRegularity regularity, int regular, int index, ConfigurableOutputModeSection parentSection) : base(s_initVal, s_validHeadphoneGainModes, false)
        {
            SetFunctions(
                new EnumGenericAssignerFunction<HeadphoneGainMode>(name, regularity, regular, index, s_legends, this, DisplayAs.HiLevel),
                new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.FunctionMmixDefault, false),
                ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(GenericGroupingPurpose.GenericFunction));

            m_parentSection = parentSection;
        }

        GenericGrouping IHasReplaceableGenericGrouping.BuildGenericGrouping(GenericGroupingPurpose groupingPurpose)
        {
            return (groupingPurpose == GenericGroupingPurpose.FormatInstance)
                ? FormatLockableGroupingBuilder.BuildFormatLockedGrouping(this)
                : (GenericGrouping) new NoGroupingMasterSlaveGenericGrouping(this);
        }

        protected override void UpdateHardware()
        {
            m_parentSection.UpdateHeadphoneGainMode();
        }
    }
}
