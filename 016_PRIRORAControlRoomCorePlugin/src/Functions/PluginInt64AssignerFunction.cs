/*
 * Carries 64-bit integer parameter values between the plugin and the assigner in both directions.
 * Value and prepare messages are deserialized from protobuf and converted to assigner args.
 * Assigner input is wrapped in plugin Int64 args for sending, and plugin values of the Int64 type
 * are passed on to displays.
 */
using System.Diagnostics;
using System.IO;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    public class PluginInt64AssignerFunction : AudioParameterAssignerFunction
    {
        protected override DisplayAs DefaultDisplayAs => DisplayAs.Int64;
        public PluginInt64AssignerFunction(FunctionId functionId) : base(functionId)
        {
        }

        public override ValueEventArgs DecodeValueMemoryStream(MemoryStream memStream)
        {
            // The as-cast yields null when the converted args are not Int64ValueEventArgs.
            return (Serializer.Deserialize<PluginInt64ValueEventArgs>(memStream) as PluginDataBridge).GetAsAssignerArgs() as Int64ValueEventArgs;
        }

        public override PrepareEventArgs DecodePrepareMemoryStream(MemoryStream memStream, out bool isUndoable, out bool isAutomatable)
        {
            // The prepare message carries the undoable and automatable flags inside its
            // PrepareEventArgs; they are copied to the out parameters before conversion.
            var int64Assigner = Serializer.Deserialize<PluginInt64PrepareEventArgs>(memStream);

            isUndoable = int64Assigner.PrepareEventArgs.ParameterIsUndoable;
            isAutomatable = int64Assigner.PrepareEventArgs.ParameterIsAutomatable;

            return int64Assigner.GetAsAssignerArgs() as PrepareEventArgs;
        }

        protected override PluginDataBridge ProcessInputForPlugin(ValueEventArgs assignerValueEventArgs)
        {
            // Any value type is passed to ConfigureFromAssignerArgs, which does the conversion.
            var pluginValueEventArgs = new PluginInt64ValueEventArgs();
            pluginValueEventArgs.ConfigureFromAssignerArgs(assignerValueEventArgs);
            return pluginValueEventArgs;
        }

        public override void ProcessPluginInput(ValueEventArgs valueToProcess)
        {
            // This is only called when the Plugin has been told via a requested callback to issue a value.
            if (valueToProcess is Int64ValueEventArgs)
            {
                SendToDisplays(valueToProcess);
            }
            else
            {
                // Other types are logged as errors and not forwarded to displays.
                s_trace.TraceEvent(TraceEventType.Error, 0, "PluginIntAssignerFunction.ProcessPluginInput received input of unsupported type {0}.",
                    valueToProcess.GetType());
            }
        }
    }
}
