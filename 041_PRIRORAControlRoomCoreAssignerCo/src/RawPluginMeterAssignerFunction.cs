/*
 * Presents plugin meter values as a meter function that applies no per-source formatting. Two
 * controls are bound by name to a slot-number function and a meter-info function at this
 * function's regularity, regular and index, and they feed the two change handlers. Each handler
 * stores what it received, recomputes output validity and calls PrepareAgain. CollatePrepareData
 * then lists one format-unaware source per enabled value, whatever the count.
 */
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.Severity;

using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Metering;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public class RawPluginMeterAssignerFunction : DisableableAssignerFunction
    {
        public RawPluginMeterAssignerFunction(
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

            // Each handler is attached before AssignByName binds its control, and both controls
            // use this function's own address.
            DisplayIfValidEventAssignerControl slotControl = new DisplayIfValidEventAssignerControl(functionName + ".SlotControl", regularity, regular, index);
            slotControl.DisplayIfValidChanged += PluginSlotValueChanged;
            Assigner.TheAssigner.AssignByName(slotControl, pluginSlotFunctionName, regularity, regular, index);

            DisplayIfValidEventAssignerControl infoControl = new DisplayIfValidEventAssignerControl(functionName + ".InfoControl", regularity, regular, index);
            infoControl.DisplayIfValidChanged += PluginInfoChanged;
            Assigner.TheAssigner.AssignByName(infoControl, pluginMeterInfoFunctionName, regularity, regular, index);
        }

        /// <summary>
        /// Empty override, so values sent to this function are dropped.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
        }

        private void PluginSlotValueChanged(object sender, ValueEventArgs e)
        {
            // A null event clears the slot without logging, and any non-int event clears it and
            // logs an error.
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

            // Validity is updated before the prepare data is rebuilt, so a lost slot or
            // configuration shows as INVALID alongside an empty source list.
            SetOutputValidity(GetRequiredOutputValidity(), false);

            UpdateMeterPrepareData();
        }

        private void PluginInfoChanged(object sender, ValueEventArgs e)
        {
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
            // Both inputs must be present before validity leaves INVALID, and even then it becomes
            // only UNKNOWN.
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
            // An existing MeterPrepareEventArgs is reused, and PrepareData is replaced only when
            // it is missing or of another type.
            if (PrepareData is not MeterPrepareEventArgs prepareData)
            {
                prepareData = new MeterPrepareEventArgs();
                PrepareData = prepareData;
            }

            prepareData.MeterOverloadDisplayMode = m_overloadDisplayMode;
            prepareData.BallisticsAlreadyApplied = true;
            prepareData.ValuesAlreadydB = true;

            MeterConfigurationValueEventArgs pluginMeterConfigArgs = m_pluginMeterConfigArgs;
            int? pluginMeterSlotNumber = m_pluginMeterSlotNumber;
            // No configuration gives no sources. A configuration without a slot also gives none,
            // because num then only sizes the list.
            int num = pluginMeterConfigArgs?.NumEnabledValues ?? 0;

            List<MeterPrepareEventArgs.SourceInfo> sourceInfoList = new List<MeterPrepareEventArgs.SourceInfo>(num);

            if (pluginMeterConfigArgs != null && pluginMeterSlotNumber.HasValue)
            {
                for (int i = 0; i < num; ++i)
                {
                    // A stereo configuration still yields two unlabelled sources. Slot 2 with two
                    // values, for example, gives entries for (2,0) and (2,1), both format-unaware.
                    sourceInfoList.Add(
                        new MeterPrepareEventArgs.SourceInfo(
                            PluginMeterUtils.GetMeterEntryFromPluginSlotInfo(m_pluginType, pluginMeterConfigArgs.MeterDataType, pluginMeterSlotNumber.Value, i),
                            s_unformattedMeterSourceFormattingInfo));
                }
            }

            prepareData.SourceInfoList = sourceInfoList;

            base.CollatePrepareData();
        }

        // Fields
        private int? m_pluginMeterSlotNumber;
        /// <summary>
        /// Null until the info function reports a meter configuration, and cleared again on any
        /// other report.
        /// </summary>
        private MeterConfigurationValueEventArgs m_pluginMeterConfigArgs;
        private readonly MeterOverloadDisplayMode m_overloadDisplayMode;
        private readonly PluginType m_pluginType;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RawPluginMeterAssignerFunction", SourceLevels.Warning);

        private static readonly MeterSourceFormattingInfo s_unformattedMeterSourceFormattingInfo = MeterSourceFormattingInfo.FormatUnawareFormattingInfo;
    }
}
