/*
 * Builds meter functions for plugin slots on demand and keeps each one's meter description in step
 * with two other assigner functions. A singleton builder, given a plugin regularity and regular,
 * creates a fixed set of meter functions once per pair and picks the set by regularity. Each meter
 * function listens, through two controls assigned by name, to a slot-number function and a
 * meter-info function at its own regularity, regular and index. When either of them reports, the
 * meter function recomputes its output validity and rebuilds its prepare data, with one meter
 * source per enabled value and mono or stereo labels.
 */
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.Severity;

using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.Metering;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.ControlRoomCore.Daw;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
	/// <summary>
	/// Its state comes only from the two watched functions, and its output validity stays INVALID
	/// until it has both a slot number and a meter configuration.
	/// </summary>
	public class PluginMeterAssignerFunction : DisableableAssignerFunction
	{
		public PluginMeterAssignerFunction(
			string functionName,
			AssignerRegularity regularity,
			int regular,
			int index,
            string pluginSlotFunctionName,
            string pluginMeterInfoFunctionName,
            PluginType pluginType,
            MeterOverloadDisplayMode overloadDisplayMode)
			: base(functionName, regularity, regular, index, DisplayAs.Meter, null, InputValidity.VALID, OutputValidity.UNKNOWN, DisplayUnits.None, LedColourType.Default)
		{
            m_pluginType = pluginType;
            m_overloadDisplayMode = overloadDisplayMode;

            // Both controls share this function's regularity, regular and index, so the slot and
            // info functions are looked up at the same address as this meter. Each handler is
            // attached before AssignByName binds its control.
            DisplayIfValidEventAssignerControl slotControl = new DisplayIfValidEventAssignerControl(functionName + ".SlotControl", regularity, regular, index);
            slotControl.DisplayIfValidChanged += PluginSlotValueChanged;
            Assigner.TheAssigner.AssignByName(slotControl, pluginSlotFunctionName, regularity, regular, index);

            DisplayIfValidEventAssignerControl infoControl = new DisplayIfValidEventAssignerControl(functionName + ".InfoControl", regularity, regular, index);
            infoControl.DisplayIfValidChanged += PluginInfoChanged;
            Assigner.TheAssigner.AssignByName(infoControl, pluginMeterInfoFunctionName, regularity, regular, index);
		}

        /// <summary>
        /// Empty override, so values sent into this meter function are dropped.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
        }

        private void PluginSlotValueChanged(object sender, ValueEventArgs e)
        {
            // Any int becomes the slot number. A null event clears it without logging, and a
            // non-int event clears it and logs an error.
            if (e is IntValueEventArgs intValueArgs)
            {
                m_pluginMeterSlotNumber = intValueArgs.IntValue;
            }
            else
            {
                m_pluginMeterSlotNumber = null;
                if (e != null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "PluginSlotValueChanged expecting int args but got {0}", e);
                }
            }

            // Validity is set before PrepareAgain. For example, losing the slot makes the output
            // INVALID while the prepare data is rebuilt with an empty source list.
            SetOutputValidity(GetRequiredOutputValidity(), false);

            UpdateMeterPrepareData();
        }

        private void PluginInfoChanged(object sender, ValueEventArgs e)
        {
            // The whole event object is kept because CollatePrepareData later reads its
            // NumEnabledValues and MeterDataType.
            if (e is MeterConfigurationValueEventArgs meterConfigArgs)
            {
                m_pluginMeterConfigArgs = meterConfigArgs;
            }
            else
            {
                m_pluginMeterConfigArgs = null;
                if (e != null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "PluginSlotValueChanged expecting MeterConfigurationValueEventArgs but got {0}", e);
                }
            }

            SetOutputValidity(GetRequiredOutputValidity(), false);

            UpdateMeterPrepareData();
        }

        private OutputValidity GetRequiredOutputValidity()
        {
            // UNKNOWN, not VALID, is returned once both inputs are present, which matches the base
            // constructor's initial value. For example, slot 3 with no configuration yet gives
            // INVALID.
            return ((m_pluginMeterConfigArgs == null) || !m_pluginMeterSlotNumber.HasValue)
                ? OutputValidity.INVALID
                : OutputValidity.UNKNOWN;
        }

        private void UpdateMeterPrepareData()
        {
            PrepareAgain();
        }

        protected override void CollatePrepareData()
        {
            // An existing MeterPrepareEventArgs is reused and is replaced only when PrepareData is
            // null or of another type. Every field set below is overwritten on each call.
            if (PrepareData is not MeterPrepareEventArgs prepareData)
            {
                prepareData = new MeterPrepareEventArgs();
                PrepareData = prepareData;
            }

            prepareData.MeterOverloadDisplayMode = m_overloadDisplayMode;
            // Always true here, so the plugin's values are marked as already processed by
            // ballistics and already in dB.
            prepareData.BallisticsAlreadyApplied = true;
            prepareData.ValuesAlreadydB = true;

            // The fields are copied to locals so that the checks and the loop below all use one
            // pair of values.
            MeterConfigurationValueEventArgs pluginMeterConfigArgs = m_pluginMeterConfigArgs;
            int? pluginMeterSlotNumber = m_pluginMeterSlotNumber;
            // With no configuration, num is 0 and the list is empty. With a configuration but no
            // slot, the list also stays empty, because num then only sets its capacity.
            int num = pluginMeterConfigArgs?.NumEnabledValues ?? 0;

            List<MeterPrepareEventArgs.SourceInfo> sourceInfoList = new List<MeterPrepareEventArgs.SourceInfo>(num);

            if (pluginMeterConfigArgs != null && pluginMeterSlotNumber.HasValue)
            {
                for (int i = 0; i < num; ++i)
                {
                    // Labels depend on the count. One value gives a single "M" source, and two
                    // values give "L" for index 0 and "R" for index 1. Zero, three or more values
                    // use the format-unaware info for every source.
                    MeterSourceFormattingInfo meterSourceFormattingInfo = num switch
                    {
                        1 => s_monoMeterSourceFormattingInfo,
                        2 => (i == 0 ? s_stereoLeftMeterSourceFormattingInfo : s_stereoRightMeterSourceFormattingInfo),
                        _ => s_unformattedMeterSourceFormattingInfo

                    };

                    // Each entry comes from the plugin type, the configuration's MeterDataType,
                    // the slot and the value index. A stereo meter in slot 5, for example,
                    // requests entries for (5,0) and (5,1).
                    sourceInfoList.Add(
                        new MeterPrepareEventArgs.SourceInfo(
                            PluginMeterUtils.GetMeterEntryFromPluginSlotInfo(m_pluginType, pluginMeterConfigArgs.MeterDataType, pluginMeterSlotNumber.Value, i),
                            meterSourceFormattingInfo));
                }
            }

            prepareData.SourceInfoList = sourceInfoList;

            base.CollatePrepareData();
        }

        // Fields
        private int? m_pluginMeterSlotNumber;
        /// <summary>
        /// Null until the info function reports a MeterConfigurationValueEventArgs, and reset to
        /// null when it reports anything else.
        /// </summary>
        private MeterConfigurationValueEventArgs m_pluginMeterConfigArgs;
        private readonly MeterOverloadDisplayMode m_overloadDisplayMode;
        private readonly PluginType m_pluginType;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginMeterAssignerFunction", SourceLevels.Warning);

        private static readonly MeterSourceFormattingInfo s_monoMeterSourceFormattingInfo = new("M", FormatComponentType.FormatAsValue, 0.0, 0.0, 0.0);
        private static readonly MeterSourceFormattingInfo s_stereoLeftMeterSourceFormattingInfo = new("L", FormatComponentType.FormatAsValue, -1.0, 0.0, 0.0);
        private static readonly MeterSourceFormattingInfo s_stereoRightMeterSourceFormattingInfo = new("R", FormatComponentType.FormatAsValue, 1.0, 0.0, 0.0);
        private static readonly MeterSourceFormattingInfo s_unformattedMeterSourceFormattingInfo = MeterSourceFormattingInfo.FormatUnawareFormattingInfo;
    }

    public class PluginMeterAssignerFunctionBuilder : PRIRORA.UtilsLib.Singleton<PluginMeterAssignerFunctionBuilder>
    {
        public void EnsureMeterFunctionsBuilt(AssignerRegularity pluginRegularity, int pluginRegular)
        {
            bool pluginRegularityRegularNotSeenPreviously;
            // Only the set update is locked. When two callers pass the same pair, Add returns true
            // for just one of them, and only that caller builds the functions, outside the lock.
            lock (m_dataLock)
            {
                pluginRegularityRegularNotSeenPreviously = m_allProcessedPluginRegularityRegulars.Add(new RegularAndRegularity(pluginRegularity, pluginRegular));
            }

            if (pluginRegularityRegularNotSeenPreviously)
            {
                // Every meter function below watches this same slot function, and each also
                // watches its own meter-info function.
                const string pluginSlotFunctionName = "MeterDataSlot";

                PluginType pluginType = Plugin.PluginManagement.PluginRegularityUtils.GetPluginTypeForRegularity(pluginRegularity);
                MeterOverloadDisplayMode normalOverloadDisplayMode = MeterOverloadDisplayMode.OverloadFlag;
                // Peak meters add AutoResetPeakOverloadFlag to the plain overload flag. The raw,
                // Lissajous, RTA and gain-reduction meters use None instead.
                MeterOverloadDisplayMode peakOverloadDisplayMode = MeterOverloadDisplayMode.OverloadFlag | MeterOverloadDisplayMode.AutoResetPeakOverloadFlag;

                switch (pluginRegularity)
                {
                    // These objects are constructed for the work their constructors do, such as
                    // binding controls, and no reference to them is kept here.
                    case AssignerRegularity.PluginEq:
                    case AssignerRegularity.PluginDynamics:
                    case AssignerRegularity.PluginUtility:
                        new PluginMeterAssignerFunction("InputMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "InputMeter", pluginType, normalOverloadDisplayMode);
                        new PluginMeterAssignerFunction("OutputMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "OutputMeter", pluginType, normalOverloadDisplayMode);
                        // The lambda turns the source's LED state into 1 for LED_ON_BRIGHT and 0
                        // otherwise. The list holds OutputMeterInfo first and InputMeterInfo
                        // second, so keep that order in step with the mapping.
                        new FunctionForwardingAssignerFunction<LedValueEventArgs>(
                            "InputOrOutputSignalMeter",
                            pluginRegularity,
                            pluginRegular,
                            0,
                            new FunctionId("SelectChanStripInputMeter", AssignerRegularity.AssignerConfig, 0, 0),
                            (ledValue) => ledValue.LedStatus == LedStatus.LED_ON_BRIGHT ? 1 : 0,
                            new[]
                            {
                                new FunctionId("OutputMeterInfo", pluginRegularity, pluginRegular, 0),
                                new FunctionId("InputMeterInfo", pluginRegularity, pluginRegular, 0)
                            });
                        new PluginMeterAssignerFunction("CompGainMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "CompGainMeter", pluginType, normalOverloadDisplayMode);
                        new PluginMeterAssignerFunction("GateGainMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "GateGainMeter", pluginType, normalOverloadDisplayMode);
                        break;

                    case AssignerRegularity.PluginMetering:
                        new PluginMeterAssignerFunction("VuPpmMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "VuPpm", pluginType, normalOverloadDisplayMode);
                        new PluginMeterAssignerFunction("TextVuPpmMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "TextVuPpm", pluginType, normalOverloadDisplayMode);
                        new PluginMeterAssignerFunction("BarPeakMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "BarPeak", pluginType, peakOverloadDisplayMode);
                        new PluginMeterAssignerFunction("TextBarPeakMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "TextPeak", pluginType, peakOverloadDisplayMode);
                        new PluginMeterAssignerFunction("BarRmsMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "BarRms", pluginType, normalOverloadDisplayMode);
                        new PluginMeterAssignerFunction("TextBarRmsMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "TextRms", pluginType, normalOverloadDisplayMode);
                        // Lissajous and both RTA meters use the raw variant, which gives every
                        // source format-unaware formatting instead of mono or stereo labels.
                        new RawPluginMeterAssignerFunction("LissajousMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "Lissajous", pluginType, MeterOverloadDisplayMode.None);
                        new PluginMeterAssignerFunction("CorrelationMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "Correlation", pluginType, normalOverloadDisplayMode);
                        new PluginMeterAssignerFunction("StereoBalanceMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "StereoBalance", pluginType, normalOverloadDisplayMode);
                        new RawPluginMeterAssignerFunction("RtaMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "Rta", pluginType, MeterOverloadDisplayMode.None);
                        new RawPluginMeterAssignerFunction("TextRtaMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "TextRta", pluginType, MeterOverloadDisplayMode.None);
                        break;

                    case AssignerRegularity.PluginDynamics3:
                        new PluginMeterAssignerFunction("GainReductionMeterInfo", pluginRegularity, pluginRegular, 0, pluginSlotFunctionName, "GainReductionMeter", pluginType, MeterOverloadDisplayMode.None);
                        break;

                    // The pair is already recorded, so an unsupported regularity is logged once
                    // and later calls for it do nothing.
                    default:
                        s_trace.TraceEvent(TraceEventType.Error, "EnsureMeterFunctionsBuilt doesn't know how to build meter functions for {0}", pluginRegularity);
                        break;
                }
            }
        }

        private readonly HashSet<RegularAndRegularity> m_allProcessedPluginRegularityRegulars = new();
        private readonly object m_dataLock = new();

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginMeterAssignerFunctionBuilder", SourceLevels.Warning);
    }
}
