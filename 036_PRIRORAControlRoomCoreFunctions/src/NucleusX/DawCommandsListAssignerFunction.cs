/*
 * A read-only string-list assigner for a layer's DAW command names. It is named from the layer
 * option followed by "DawCommands", starts from the given list, and writes a verbose trace entry
 * naming the function when it is created.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
	internal class DawCommandsListAssignerFunction : ReadonlyStringListAssignerFunction
	{
		private const string FunctionNamePostFix = "DawCommands";
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DawCommandsListAssignerFunction", SourceLevels.Information);


		internal DawCommandsListAssignerFunction(
			LayerOption layerOption,
			AssignerRegularity	regularity,
			int regular,
			int index,
			StringListValueEventArgs initialValue) :
			base(
				$"{layerOption} {FunctionNamePostFix}",
				regularity,
				regular,
				index,
				initialValue)
		{
			s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Creating daw command names list function called: {layerOption} {FunctionNamePostFix}");
		}
	}
}
