using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Prirora12Gui
{
    /// <summary>
    /// Declares the static GUI controls and functions for the Prirora12 page: the shared transport
    /// set plus the transport-bar and page-options toggles.
    /// </summary>
    public class Prirora12StaticGuiGroups : GroupBuilder
    {
        /// <summary>
        /// Prefix handed to the transport helper. The two extra control names below repeat it
        /// literally, so a change here must be made there too.
        /// </summary>
        private const string StartPath = "DataRoot.Prirora12Page.";

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Prirora12StaticGuiGroups", SourceLevels.Information);

        public static readonly ControlGroupId StaticPrirora12GuiControlGroupId = new ControlGroupId("Prirora12StaticGuiControls", AssignerRegularity.StaticGuiControls, 0, 0);
        public static readonly FunctionGroupId StaticPrirora12GuiFunctionGroupId = new FunctionGroupId("Prirora12StaticGuiFunctions", AssignerRegularity.StaticGuiFunctions, 0, 0);

        protected override void BuildControlGroups()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "BuildControlGroups called.");
            ControlGroup group = new ControlGroup(StaticPrirora12GuiControlGroupId);

            // The control side gets StartPath as its prefix, but the function side gets
            // "Prirora12.", so the two transport groups are keyed by different prefixes.
            group.AddControlGroup(TransportGroupBuilderHelper.BuildTransportControlGroup(StartPath, "Prirora12"));

            group.AddControl("DataRoot.Prirora12Page.ShowTransportBar");
            group.AddControl("DataRoot.Prirora12Page.ShowPageOptions");
        }

        protected override void BuildFunctionGroups()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "BuildFunctionGroups called.");
            FunctionGroup group = new FunctionGroup(StaticPrirora12GuiFunctionGroupId);

            group.AddFunctionGroup(TransportGroupBuilderHelper.BuildTransportFunctionGroup("Prirora12.", "Prirora12"));

            group.AddFunction("ShowPrirora12TransportBar");
            group.AddFunction("ShowPrirora12PageOptions");
        }
    }
}
