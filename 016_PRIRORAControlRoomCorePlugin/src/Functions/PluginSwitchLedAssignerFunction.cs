/*
 * Handles on/off switch parameters. Plugin messages decode to LED value args for display, while
 * assigner input is repackaged as plugin switch args to send back. No prepare decoder is
 * overridden here, so prepare handling comes from the base.
 */
using System.Diagnostics;
using System.IO;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    public class PluginSwitchLedAssignerFunction : AudioParameterAssignerFunction
    {
        protected override DisplayAs DefaultDisplayAs => DisplayAs.Switch;
        public PluginSwitchLedAssignerFunction(FunctionId functionId) : base(functionId)
        {
        }

        public override ValueEventArgs DecodeValueMemoryStream(MemoryStream memStream)
        {
            // Decodes PluginLedValueEventArgs, while ProcessInputForPlugin builds
            // PluginSwitchValueEventArgs, so the two directions use different message types.
            return (Serializer.Deserialize<PluginLedValueEventArgs>(memStream) as PluginDataBridge).GetAsAssignerArgs() as ValueEventArgs;
        }

        protected override PluginDataBridge ProcessInputForPlugin(ValueEventArgs assignerValueEventArgs)
        {
            // A new switch args object is filled from whatever assigner value arrives.
            var pluginValueEventArgs = new PluginSwitchValueEventArgs();
            pluginValueEventArgs.ConfigureFromAssignerArgs(assignerValueEventArgs);
            return pluginValueEventArgs;
        }

        public override void ProcessPluginInput(ValueEventArgs valueToProcess)
        {
            // This is only called when the Plugin has been told via a requested callback to issue a value.

            if (valueToProcess is LedValueEventArgs)
            {
                // LED values are shown and then logged at Verbose level; other types are logged as
                // errors and dropped.
                SendToDisplays(valueToProcess);
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "PluginSwitchLedAssignerFunction {0} received Plugin input {1} for message", Id, valueToProcess);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "PluginSwitchLedAssignerFunction.ProcessPluginInput received input of unsupported type {0}.",
                    valueToProcess.GetType());
            }
        }
    }
}
