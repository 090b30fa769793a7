/*
 * Receives preset lists from the plugin as text and forwards them to displays. The value decoder
 * reads protobuf text args, and input from the assigner side builds nothing for the plugin.
 */
using System.Diagnostics;
using System.IO;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    public class PluginPresetListAssignerFunction : AudioParameterAssignerFunction
    {
        protected override DisplayAs DefaultDisplayAs => DisplayAs.Meter;
        public PluginPresetListAssignerFunction(FunctionId functionId) : base(functionId)
        {
        }

        // Overridable functions to decode the byte arrays into the appropriate types.
        public override ValueEventArgs DecodeValueMemoryStream(MemoryStream memStream)
        {
            // The stream must hold a protobuf PluginTextValueEventArgs; the as-cast gives null if
            // its conversion is not TextValueEventArgs.
            return (Serializer.Deserialize<PluginTextValueEventArgs>(memStream) as PluginDataBridge).GetAsAssignerArgs() as TextValueEventArgs;
        }

        /// <summary>
        /// Returns null for every assigner value.
        /// </summary>
        protected override PluginDataBridge ProcessInputForPlugin(ValueEventArgs assignerValueEventArgs)
        {
            // This function shouldn't exist, b/c DAWs don't send us PresetLists, only Plugins do.
            return null;
        }

        public override void ProcessPluginInput(ValueEventArgs valueToProcess)
        {
            // Text values reach displays; any other type is logged as an error instead.
            if (valueToProcess is TextValueEventArgs)
            {
                SendToDisplays(valueToProcess);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "PluginPresetListAssignerFunction.ProcessPluginInput received input of unsupported type {0}.",
                    valueToProcess.GetType());
            }
        }
    }
}
