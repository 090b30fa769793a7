/*
 * Carries text parameters in both directions. Protobuf text messages from the plugin become
 * TextValueEventArgs for displays, and assigner input is wrapped in plugin text args to send.
 * Prepare decoding is inherited from the base.
 */
using System.Diagnostics;
using System.IO;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    public class PluginTextAssignerFunction : AudioParameterAssignerFunction
    {
        protected override DisplayAs DefaultDisplayAs => DisplayAs.Meter;
        public PluginTextAssignerFunction(FunctionId functionId) : base(functionId)
        {
        }

        public override ValueEventArgs DecodeValueMemoryStream(MemoryStream memStream)
        {
            // The as-cast yields null when the converted args are not TextValueEventArgs.
            return (Serializer.Deserialize<PluginTextValueEventArgs>(memStream) as PluginDataBridge).GetAsAssignerArgs() as TextValueEventArgs;
        }

        protected override PluginDataBridge ProcessInputForPlugin(ValueEventArgs assignerValueEventArgs)
        {
            // Each call builds fresh plugin text args, filled from the assigner value by
            // ConfigureFromAssignerArgs.
            var pluginValueEventArgs = new PluginTextValueEventArgs();
            pluginValueEventArgs.ConfigureFromAssignerArgs(assignerValueEventArgs);
            return pluginValueEventArgs;
        }

        public override void ProcessPluginInput(ValueEventArgs valueToProcess)
        {
            // This is only called when the Plugin has been told via a requested callback to issue a value.

            if (valueToProcess is TextValueEventArgs)
            {
                // Only text values reach displays; other types are logged as errors.
                SendToDisplays(valueToProcess);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "PluginTextAssignerFunction.ProcessPluginInput received input of unsupported type {0}.",
                    valueToProcess.GetType());
            }
        }
    }
}
