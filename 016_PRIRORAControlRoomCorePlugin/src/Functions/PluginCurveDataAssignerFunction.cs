/*
 * Decodes protobuf-serialized EQ curve messages from a plugin into assigner arguments and forwards
 * curve values to displays. Prepare decoding also reports the undoable and automatable flags taken
 * from the embedded prepare args. Input from the assigner side produces nothing for the plugin.
 */
using System.Diagnostics;
using System.IO;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    internal class PluginCurveDataAssignerFunction : AudioParameterAssignerFunction
    {
        protected override DisplayAs DefaultDisplayAs => DisplayAs.EqCurve;
        public PluginCurveDataAssignerFunction(FunctionId functionId) : base(functionId)
        {
        }

        /// <summary>
        /// The stream must hold a PluginEQCurveDataPrepareEventArgs. Both out flags are read from
        /// its PrepareEventArgs before the converted args are returned, and the as-cast yields null
        /// if the conversion is not a PrepareEventArgs.
        /// </summary>
        public override PrepareEventArgs DecodePrepareMemoryStream(MemoryStream memStream, out bool isUndoable, out bool isAutomatable)
        {
            var curveParamAssigner = Serializer.Deserialize<PluginEQCurveDataPrepareEventArgs>(memStream);

            isUndoable = curveParamAssigner.PrepareEventArgs.ParameterIsUndoable;
            isAutomatable = curveParamAssigner.PrepareEventArgs.ParameterIsAutomatable;

            return curveParamAssigner.GetAsAssignerArgs() as PrepareEventArgs;
        }

        public override ValueEventArgs DecodeValueMemoryStream(MemoryStream memStream)
        {
            // The as-cast returns null when the converted args are not EQCurveDataValueEventArgs.
            return (Serializer.Deserialize<PluginEQCurveDataValueEventArgs>(memStream) as PluginDataBridge).GetAsAssignerArgs() as EQCurveDataValueEventArgs;
        }

        protected override PluginDataBridge ProcessInputForPlugin(ValueEventArgs assignerValueEventArgs)
        {
            // No plugin data is built from assigner input here; null is returned for every value.
            return null;
        }

        public override void ProcessPluginInput(ValueEventArgs valueToProcess)
        {
            // This is only called when the Plugin has been told via a requested callback to issue a value.

            if (valueToProcess is EQCurveDataValueEventArgs)
            {
                SendToDisplays(valueToProcess);
            }
            else
            {
                // Any other type is logged as an error and not forwarded to displays.
                s_trace.TraceEvent(TraceEventType.Error, 0, "PluginEQCurveDataAssignerFunction.ProcessPluginInput received input of unsupported type {0}.",
                    valueToProcess.GetType());
            }
        }
    }
}
