using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    /// <summary>
    /// Turns a plugin parameter type into the assigner function that drives it from the console,
    /// along with any companion objects. All creation goes through one shared instance and one
    /// lock, so two callers never build functions at the same time.
    /// </summary>
    public class PluginAudioParameterAssignerFunctionBuilder
    {
        /// <summary>
        /// Obtains the instance of the class: converts the class into a singleton, since there is no need to create more instances (in case control room ever uses more than one surface one day)
        /// </summary>
        public static PluginAudioParameterAssignerFunctionBuilder Instance
        {
            // The first read builds the instance, and every later read returns that same object.
            get
            {
                // Return the instance
                return s_lazy.Value;
            }
        }

        /// <summary>
        /// Builds the function from the specified parameters
        /// </summary>
        /// <param name="functionType"> Type of function </param>
        /// <param name="functionId"> Unique ID of function </param>
        /// <returns> The function that was built </returns>
        public AudioParameterAssignerFunction CreateFunction(PluginAssignerFunctionType functionType, FunctionId functionId)
        {
            // Bracket contents
            lock (m_lock)
            {
                // Assume that there is no function by default
                AudioParameterAssignerFunction function = null;

                // Create the appropriate function class
                switch (functionType)
                {
                    // A switch gets no companion objects. Unlike most other types, it has no
                    // Reset. switch.
                    case PluginAssignerFunctionType.PAFT_SwitchLed:
                        function = new PluginSwitchLedAssignerFunction(functionId);

                        // Legacy clear latch function removed - this is now handled internally (errors are cleared on next revert or next selection change - a legacy reset will only do the first part)

                        // Done
                        break;

                    // Real is the only plain value type that gets a Reset. companion. Int, Int64
                    // and Text get none. The companions are built with "new" and the results are
                    // discarded. They are keyed only by function.Id plus a name prefix such as
                    // "Reset.", so two functions that share a name would also share companion
                    // names.
                    case PluginAssignerFunctionType.PAFT_RealValue:
                        function = new PluginRealAssignerFunction(functionId);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Text needs no coupling.
                    case PluginAssignerFunctionType.PAFT_Text:
                        function = new PluginTextAssignerFunction(functionId);

                        // Done
                        break;

                    // The bus and 4k compressor and gate list choices are coupled to a knob with
                    // the default step scaling, not the tenth-of-travel scaling used by the meter
                    // lists further down. Changing them to the custom scaling would alter how far
                    // each knob turn moves.
                    case PluginAssignerFunctionType.PAFT_BusCompAttack:
                        function = new PluginEnumFromRealAssignerFunction<PluginBusCompAttack>(functionId, PluginProtobufTypeUtils.GetValidPluginBusCompAttackEntries());

                        // Configure real for this enum
                        new EnumToReal<PluginBusCompAttack>(function.Id, $"Real.{function.Id.Name}");

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same pattern as attack: a list choice, a knob with default scaling, and a
                    // reset.
                    case PluginAssignerFunctionType.PAFT_BusCompRelease:
                        function = new PluginEnumFromRealAssignerFunction<PluginBusCompRelease>(functionId, PluginProtobufTypeUtils.GetValidPluginBusCompReleaseEntries());

                        // Configure real for this enum
                        new EnumToReal<PluginBusCompRelease>(function.Id, $"Real.{function.Id.Name}");

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same pattern as attack: a list choice, a knob with default scaling, and a
                    // reset.
                    case PluginAssignerFunctionType.PAFT_BusCompRatio:
                        function = new PluginEnumFromRealAssignerFunction<PluginBusCompRatio>(functionId, PluginProtobufTypeUtils.GetValidPluginBusCompRatioEntries());

                        // Configure real for this enum
                        new EnumToReal<PluginBusCompRatio>(function.Id, $"Real.{function.Id.Name}");

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // The 4k compressor ratio follows the bus compressor pattern with its own list
                    // of valid entries.
                    case PluginAssignerFunctionType.PAFT_4kBCompRatio:
                        function = new PluginEnumFromRealAssignerFunction<Plugin4kBCompRatio>(functionId, PluginProtobufTypeUtils.GetValidPlugin4kBCompRatioEntries());

                        // Configure real for this enum
                        new EnumToReal<Plugin4kBCompRatio>(function.Id, $"Real.{function.Id.Name}");

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same pattern as the 4k ratio.
                    case PluginAssignerFunctionType.PAFT_4kBCompRelease:
                        function = new PluginEnumFromRealAssignerFunction<Plugin4kBCompRelease>(functionId, PluginProtobufTypeUtils.GetValidPlugin4kBCompReleaseEntries());

                        // Configure real for this enum
                        new EnumToReal<Plugin4kBCompRelease>(function.Id, $"Real.{function.Id.Name}");

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // The 4k gate release follows the same pattern as the compressor list choices.
                    case PluginAssignerFunctionType.PAFT_4kBGateRelease:
                        function = new PluginEnumFromRealAssignerFunction<Plugin4kBGateRelease>(functionId, PluginProtobufTypeUtils.GetValidPlugin4kBGateReleaseEntries());

                        // Configure real for this enum
                        new EnumToReal<Plugin4kBGateRelease>(function.Id, $"Real.{function.Id.Name}");

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Routing type is the only list choice built with no knob coupling and no
                    // reset. It can only be changed through the function itself, and it has no
                    // Real. or Reset. companion.
                    case PluginAssignerFunctionType.PAFT_ChannelStripRouting:
                        function = new PluginEnumFromRealAssignerFunction<ChannelStripRoutingType>(functionId, PluginProtobufTypeUtils.GetValidPluginChannelStripRoutingTypeEntries());

                        // No legacy clear latch function or Real coupling
                        // Done
                        break;

                    // From here on, the list choices also get a knob coupling. Each step of the
                    // knob moves EnumEncoderTravelFractionPerStep of its travel, so a full turn
                    // covers about ten entries instead of the default scaling. For example, with
                    // 0.1 per step, four steps of the knob move four entries down the list.
                    case PluginAssignerFunctionType.PAFT_MeterPluginAnalogueMetersMode:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginAnalogueMetersMode>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginAnalogueMetersModeEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginAnalogueMetersMode>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginAnalogueMetersVUOffset:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginAnalogueMetersVUOffset>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginAnalogueMetersVUOffsetEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginAnalogueMetersVUOffset>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginAnalogueMetersPeakHold:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginAnalogueMetersPeakHold>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginAnalogueMetersPeakHoldEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginAnalogueMetersPeakHold>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginAnalogueMetersDualFormat:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginAnalogueMetersDualFormat>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginAnalogueMetersDualFormatEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginAnalogueMetersDualFormat>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginDigitalMetersPeakHold:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginDigitalMetersPeakHold>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginDigitalMetersPeakHoldEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginDigitalMetersPeakHold>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginDigitalMetersType:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginDigitalMetersType>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginDigitalMetersTypeEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginDigitalMetersType>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginLissajousFadeTime:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginLissajousFadeTime>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginLissajousFadeTimeEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginLissajousFadeTime>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginRtaPeakHold:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginRtaPeakHold>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginRtaPeakHoldEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginRtaPeakHold>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginRtaSource:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginRtaSource>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginRtaSourceEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginRtaSource>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginRtaWeighting:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginRtaWeighting>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginRtaWeightingEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginRtaWeighting>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginRtaAveraging:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginRtaAveraging>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginRtaAveragingEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginRtaAveraging>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginRtaScaleTop:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginRtaScaleTop>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginRtaScaleTopEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginRtaScaleTop>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginRtaScaleBottom:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginRtaScaleBottom>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginRtaScaleBottomEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginRtaScaleBottom>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPluginRTASelectedBand:
                        function = new PluginEnumFromRealAssignerFunction<MeterPluginRtaSelectedBand>(functionId, PluginProtobufTypeUtils.GetValidMeterPluginRtaSelectedBandEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPluginRtaSelectedBand>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Same meter pattern: tenth-of-travel knob plus reset.
                    case PluginAssignerFunctionType.PAFT_MeterPlugin360View:
                        function = new PluginEnumFromRealAssignerFunction<MeterPlugin360View>(functionId, PluginProtobufTypeUtils.GetValidMeterPlugin360ViewEntries());

                        // Custom mode for the discrete real coupling to reduce the step change to about 10% of the spin range
                        new EnumToReal<MeterPlugin360View>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Plain integer values need no coupling and no reset.
                    case PluginAssignerFunctionType.PAFT_IntValue:
                        function = new PluginIntAssignerFunction(functionId);

                        // Done
                        break;

                    // Same as Int: no coupling and no reset.
                    case PluginAssignerFunctionType.PAFT_Int64Value:
                        function = new PluginInt64AssignerFunction(functionId);

                        // Done
                        break;

                    // Preset lists get no companions.
                    case PluginAssignerFunctionType.PAFT_PresetList:
                        function = new PluginPresetListAssignerFunction(functionId);

                        // Done
                        break;

                    // Scroll pairs with a switch named "Next." that feeds a delta of 1 for each
                    // press. The switch only ever steps forward, so a backward step would need a
                    // second coupling.
                    case PluginAssignerFunctionType.PAFT_ScrollValue:
                        function = new PluginScrollAssignerFunction(functionId);

                        // Plus direction button coupling to deltas
                        new ScrollToDeltaSwitch(function.Id, $"Next.{function.Id.Name}", 1);

                        // Done
                        break;

                    // Meter configuration gets no companions.
                    case PluginAssignerFunctionType.PAFT_MeterConfiguration:
                        function = new PluginMeterConfigAssignerFunction(functionId);

                        // Done
                        break;
                    // Curve data gets no companions.
                    case PluginAssignerFunctionType.PAFT_CurveData:
                        function = new PluginCurveDataAssignerFunction(functionId);

                        // Done
                        break;
                    // This is the only list choice whose switch uses the legacy LED hints legend
                    // mode. Its switch, knob and reset companions are all created from the same
                    // function Id, each under a different name. The order is switch, then real,
                    // then reset.
                    case PluginAssignerFunctionType.PAFT_4kEEqColour:
                        function = new PluginEnumFromRealAssignerFunction<Plugin4kEEqColour>(functionId, PluginProtobufTypeUtils.GetValid4kEEqColours());

                        // Configure switch for this enum (the legacy LED hints legend mode, to show "scrolling causes auditioning", is not in EnumToSwitch)
                        new EnumToSwitch<Plugin4kEEqColour>(function.Id, $"{function.Id.Name}.Switch");

                        // Configure real for this enum
                        new EnumToReal<Plugin4kEEqColour>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;

                    // Width mode gets a switch with the default legend mode, plus the same
                    // tenth-of-travel knob and the reset companion that the meter lists use.
                    case PluginAssignerFunctionType.PAFT_ChanStripsWidthMode:
                        function = new PluginEnumFromRealAssignerFunction<ChanStripsWidthMode>(functionId, PluginProtobufTypeUtils.GetValidChannelStripWidthModeEntries());

                        // Configure switch for this enum
                        new EnumToSwitch<ChanStripsWidthMode>(function.Id, $"{function.Id.Name}.Switch");

                        // Configure real for this enum
                        new EnumToReal<ChanStripsWidthMode>(function.Id, $"Real.{function.Id.Name}", customDeltaOffsetScaling: EnumEncoderTravelFractionPerStep);

                        // Plus legacy clear latch function
                        new FuncToResetSwitch(function.Id, $"Reset.{function.Id.Name}");

                        // Done
                        break;
                }

                // Return the function we built
                return function;
            }
        }

        #region Private Constants

        // Fraction of the encoder travel used for each step of an enum coupled to a real
        private const double EnumEncoderTravelFractionPerStep = 0.1;

        #endregion // Private Constants

        #region Private Static Classes

        // Lazy is thread safe by default, so no locking is needed to access it
        private static readonly Lazy<PluginAudioParameterAssignerFunctionBuilder> s_lazy = new Lazy<PluginAudioParameterAssignerFunctionBuilder>(() => new PluginAudioParameterAssignerFunctionBuilder());

        #endregion // Private Static Classes

        #region Private Members

        /// <summary>
        /// This guards CreateFunction only. Because the builder is a single shared instance, this
        /// one lock orders every function creation across all callers.
        /// </summary>
        private readonly object m_lock = new object();

        #endregion // Private Members
    }
}
