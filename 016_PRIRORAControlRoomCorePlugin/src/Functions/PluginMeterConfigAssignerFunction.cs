/*
 * Receives meter configuration from the plugin and passes it to displays. Values are decoded from
 * protobuf into MeterConfigurationValueEventArgs, while input from the assigner side yields no
 * plugin data.
 */
using System.Diagnostics;
using System.IO;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    public class PluginMeterConfigAssignerFunction : AudioParameterAssignerFunction
    {
        protected override DisplayAs DefaultDisplayAs => DisplayAs.Meter;
        public PluginMeterConfigAssignerFunction(FunctionId functionId) : base(functionId)
        {
        }

        public override ValueEventArgs DecodeValueMemoryStream(MemoryStream memStream)
        {
            // The as-cast yields null if the converted args are not
            // MeterConfigurationValueEventArgs.
            return (Serializer.Deserialize<PluginMeterConfigurationValueEventArgs>(memStream) as PluginDataBridge).GetAsAssignerArgs() as MeterConfigurationValueEventArgs;
        }

        /// <summary>
        /// Returns null for any input, so nothing is built to send to the plugin.
        /// </summary>
        protected override PluginDataBridge ProcessInputForPlugin(ValueEventArgs assignerValueEventArgs)
        {
            // This function shouldn't exist, b/c DAWs don't send us MeterConfigs, only Plugins do.
            return null;
        }

        public override void ProcessPluginInput(ValueEventArgs valueToProcess)
        {
            // Only meter configuration values reach displays; other types are logged as errors.
            if (valueToProcess is MeterConfigurationValueEventArgs)
            {
                SendToDisplays(valueToProcess);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "PluginMeterConfigAssignerFunction.ProcessPluginInput received input of unsupported type {0}.",
                    valueToProcess.GetType());
            }
        }
    }
}
