/*
 * Base for real-valued plugin parameters. It decodes protobuf real value and prepare messages,
 * remembers the default value from the last prepare, and uses that default to answer reset
 * requests when building plugin args. The enum subclass reuses DecodePrepareMemoryStream and
 * DefaultValue, and values coming from the plugin go straight to displays.
 */
using System.Diagnostics;
using System.IO;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    internal class PluginRealAssignerFunction : AudioParameterAssignerFunction
    {
        /// <summary>
        /// Set on each prepare decode and 0 until the first one; read when a reset is sent.
        /// </summary>
        protected float DefaultValue;
        protected override DisplayAs DefaultDisplayAs => DisplayAs.Float;
        public PluginRealAssignerFunction(FunctionId functionId) : base(functionId)
        {
        }

        public override ValueEventArgs DecodeValueMemoryStream(MemoryStream memStream)
        {
            return (Serializer.Deserialize<PluginRealValueEventArgs>(memStream) as PluginDataBridge).GetAsAssignerArgs() as ValueEventArgs;
        }

        public override PrepareEventArgs DecodePrepareMemoryStream(MemoryStream memStream, out bool isUndoable, out bool isAutomatable)
        {
            var realAssigner = Serializer.Deserialize<PluginRealPrepareEventArgs>(memStream);

            isUndoable = realAssigner.PrepareEventArgs.ParameterIsUndoable;
            isAutomatable = realAssigner.PrepareEventArgs.ParameterIsAutomatable;

            // Stored so that a later ResetValueEventArgs can send it: a default of 0.5 makes a
            // reset send 0.5.
            DefaultValue = realAssigner.DefaultValue;

            return realAssigner.GetAsAssignerArgs() as PrepareEventArgs;
        }

        protected override PluginDataBridge ProcessInputForPlugin(ValueEventArgs assignerValueEventArgs)
        {
            var pluginValueEventArgs = new PluginRealValueEventArgs();
            pluginValueEventArgs.ConfigureFromAssignerArgs(assignerValueEventArgs);

            if (assignerValueEventArgs is ResetValueEventArgs)
            {
                // ConfigureFromAssignerArgs runs first, so the default overwrites whatever real
                // value it set.
                pluginValueEventArgs.RealValue = DefaultValue;
            }

            return pluginValueEventArgs;
        }

        public override void ProcessPluginInput(ValueEventArgs valueToProcess)
        {
            // This is only called when the Plugin has been told via a requested callback to issue a value.
            SendToDisplays(valueToProcess);

            // Values of any type are forwarded to displays, then logged at Verbose level.
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "PluginRealAssignerFunction {0} received plugin input {1}", Id, valueToProcess);
        }
    }
}
