/*
 * An assigner control view model over an enum type T that shows a meter configuration. When a
 * display event carries MeterConfigurationValueEventArgs, it turns the raw data type into a T and
 * stores it, together with the number of enabled values, in two properties. Any other event type
 * is logged as an error and leaves both properties unchanged. The prepare step does nothing.
 */
using System.Diagnostics;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public class MeterConfigurationViewModel<T> : LgxAssignerControlViewModel where T : System.Enum
    {
        /// <summary>
        /// The trace source name includes the enum's type name, so each closed generic type logs
        /// under its own name.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource($"{nameof(MeterConfigurationViewModel<T>)}<{typeof(T).Name}>", SourceLevels.Information);

        private readonly string m_name;

        public LgxProperty<T> MeterDataType { get; }
        public LgxProperty<int> NumEnabledValues { get; }

        public MeterConfigurationViewModel(string name)
        {
            m_name = name;

            AddProperty(MeterDataType = new LgxProperty<T>(), PropertyName.MeterDataType);
            AddProperty(NumEnabledValues = new LgxProperty<int>(), PropertyName.NumEnabledValues);
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is MeterConfigurationValueEventArgs meterConfigurationValueEventArgs)
            {
                // Enum.ToObject maps the raw number onto T without checking it against T's defined
                // members. A number with no named member is still stored.
                var endianMeterDataType = (T)System.Enum.ToObject(typeof(T), meterConfigurationValueEventArgs.MeterDataType);

                MeterDataType.SetValue(endianMeterDataType);
                NumEnabledValues.SetValue(meterConfigurationValueEventArgs.NumEnabledValues);

                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{m_name} HandleDisplay received new {nameof(MeterConfigurationValueEventArgs)} values [{nameof(MeterDataType)}: {MeterDataType.GetValue()}, {nameof(NumEnabledValues)}: {NumEnabledValues.GetValue()}].");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{m_name} HandleDisplay received null or incorrect {nameof(ValueEventArgs)} type, should be {nameof(MeterConfigurationValueEventArgs)}.");
            }
        }

        /// <summary>
        /// Prepare events are accepted and ignored.
        /// </summary>
        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
        }
    }
}
