/*
 * Sends scroll values from the assigner to the plugin and decodes scroll value and prepare
 * messages coming back. Assigner input is repackaged as plugin scroll args. Values the plugin
 * pushes through ProcessPluginInput are logged as errors and never shown.
 */
using System.Diagnostics;
using System.IO;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    public class PluginScrollAssignerFunction : AudioParameterAssignerFunction
    {
        protected override DisplayAs DefaultDisplayAs => DisplayAs.Scroll;
        public PluginScrollAssignerFunction(FunctionId functionId) : base(functionId)
        {
        }

        public override ValueEventArgs DecodeValueMemoryStream(MemoryStream memStream)
        {
            // Deserializes a protobuf PluginScrollValueEventArgs; the as-cast gives null when the
            // converted args are not ScrollValueEventArgs.
            return (Serializer.Deserialize<PluginScrollValueEventArgs>(memStream) as PluginDataBridge).GetAsAssignerArgs() as ScrollValueEventArgs;
        }

        public override PrepareEventArgs DecodePrepareMemoryStream(MemoryStream memStream, out bool isUndoable, out bool isAutomatable)
        {
            var scrollAssigner = Serializer.Deserialize<PluginScrollPrepareEventArgs>(memStream);

            // The undoable and automatable flags come from the nested prepare args and are set
            // before the converted args are returned.
            isUndoable = scrollAssigner.PrepareEventArgs.ParameterIsUndoable;
            isAutomatable = scrollAssigner.PrepareEventArgs.ParameterIsAutomatable;

            return scrollAssigner.GetAsAssignerArgs() as PrepareEventArgs;
        }

        protected override PluginDataBridge ProcessInputForPlugin(ValueEventArgs assignerValueEventArgs)
        {
            // Any assigner value is handed to ConfigureFromAssignerArgs, which fills the plugin
            // scroll args.
            var pluginValueEventArgs = new PluginScrollValueEventArgs();
            pluginValueEventArgs.ConfigureFromAssignerArgs(assignerValueEventArgs);
            return pluginValueEventArgs;
        }

        /// <summary>
        /// Nothing is forwarded to displays here, whatever the input type.
        /// </summary>
        public override void ProcessPluginInput(ValueEventArgs valueToProcess)
        {
            // Scroll windows don't support input, just output.
            s_trace.TraceEvent(TraceEventType.Error, 0, "PluginScrollAssignerFunction.ProcessPluginInput received input of type {0}, but doesn't support input.",
                valueToProcess.GetType());
        }
    }
}
