/*
 * Maps each DAW layer option to its table of assignable commands and answers lookups both ways:
 * list position to function id or names, and function id to position or names. A list index is
 * just a position in that layer's ordered array. Index-based lookups all go through
 * GetFunctionIdAndNamesForDawCommandListIndex, which range-checks and returns null instead of
 * throwing. Layer options without a table give an empty array for display names and null
 * elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.Init
{
    public static class AssignableDawCommandsManager
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(AssignableDawCommandsManager));

        /// <summary>
        /// One shared instance per layer, created in the static initializer. A layer option missing
        /// here is not an error; every lookup treats it as having no commands.
        /// </summary>
        private static readonly Dictionary<LayerOption, IContainsAssignableDawCommands>
            s_assignableDawCommandsByLayerOption = new Dictionary<LayerOption, IContainsAssignableDawCommands>
            {
                {LayerOption.ProTools, new ProToolsAssignableDawCommands()},
                {LayerOption.LogicPro, new LogicProMcuAssignableDawCommands()},
                {LayerOption.CubaseLiveMcu, new CubaseMcuLiveMcuAssignableDawCommands()},
                {LayerOption.AbletonLiveMcu, new AbletonLiveMcuAssignableDawCommands()},
                {LayerOption.StudioOneMcu, new StudioOneMcuAssignableDawCommands()},
                {LayerOption.LunaMcu, new LunaMcuAssignableDawCommands()},
                {LayerOption.PyramixMcu, new PyramixMcuAssignableDawCommands()},
                {LayerOption.MixbusMcu, new MixbusMcuAssignableDawCommands()},
                {LayerOption.ReaperMcu, new ReaperMcuAssignableDawCommands()},
            };

        public static string[] GetAssignableDawCommandDisplayNamesByLayerOption(LayerOption layerOption)
        {
            // The assertion accepts None as well as DAW layers. None then returns an empty list
            // before the dictionary is touched.
            PriroraAssert.Assert(layerOption.IsDawBased() || layerOption == LayerOption.None,
                $"{nameof(layerOption)} must be a valid DAW based {nameof(LayerOption)} or {nameof(LayerOption)}.{nameof(LayerOption.None)} ");

            if (layerOption == LayerOption.None)
            {
                return new string[0];
            }

            if (!s_assignableDawCommandsByLayerOption.TryGetValue(layerOption, out var namesContainer))
            {
                return new string[0];
            }

            // The result keeps the table's order, so position i in the returned names is the same
            // index that GetFunctionIdForDawCommandListIndex accepts.
            return namesContainer.AssignableDawCommands.Select(funcAndName => funcAndName.Names.DisplayName).ToArray();
        }

        public static FunctionId GetFunctionIdForDawCommandListIndex(LayerOption layerOption, int listIndex)
        {
            // Yields null when the index is negative, out of range, or the layer has no table.
            return GetFunctionIdAndNamesForDawCommandListIndex(layerOption, listIndex)?.FunctionId;
        }

        public static int? GetDawCommandListIndexForFunctionId(LayerOption layerOption, FunctionId functionId)
        {
            // Unlike the display-name method, None fails this check and is logged as a warning.
            if (!layerOption.IsDawBased())
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"Received invalid LayerOption {layerOption}");
                return null;
            }

            if (!s_assignableDawCommandsByLayerOption.TryGetValue(layerOption, out var namesContainer))
            {
                return null;
            }

            // FindIndex takes the first entry whose FunctionId equals the argument, and returns -1
            // when none does; that -1 comes back as a value, not null.
            return Array.FindIndex(namesContainer.AssignableDawCommands, idAndName => idAndName.FunctionId.Equals(functionId));
        }

        public static DawCommandNames GetNamesForDawCommandFunctionId(LayerOption layerOption, FunctionId functionId)
        {
            // With an unknown id the index is -1 rather than null, so the call below hits the
            // negative-index branch, logs a warning and returns null.
            var listIndex = GetDawCommandListIndexForFunctionId(layerOption, functionId);
            if (listIndex == null)
            {
                return null;
            }

            return GetNamesForDawCommandListIndex(layerOption, listIndex.Value);
        }

        private static DawCommandNames GetNamesForDawCommandListIndex(LayerOption layerOption, int listIndex)
        {
            return GetFunctionIdAndNamesForDawCommandListIndex(layerOption, listIndex)?.Names;
        }

        private static DawCommandFunctionIdAndNames GetFunctionIdAndNamesForDawCommandListIndex(LayerOption layerOption, int listIndex)
        {
            // Checked before the dictionary lookup, so a negative index warns even for a layer
            // with no table.
            if (listIndex < 0)
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"{nameof(listIndex)} must be >= 0.");
                return null;
            }

            if (!s_assignableDawCommandsByLayerOption.TryGetValue(layerOption, out var namesContainer))
            {
                return null;
            }

            // For example, the 39-entry table accepts 0 to 38; index 39 logs this warning and
            // returns null.
            if (listIndex >= namesContainer.AssignableDawCommands.Length)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"Specified daw command list entry index {listIndex} greater than array length.");
                return null;
            }

            return namesContainer.AssignableDawCommands[listIndex];
        }
    }
}
