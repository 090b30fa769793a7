/*
 * Declares the plugin mixer GUI's assigner wiring: one ControlGroup of controls under the
 * DataRoot.PluginMixer. path with InterfaceTab regularity, and one Global FunctionGroup of the
 * functions behind them. Both overrides follow the same layout: fixed entries, then two entries
 * per PerControlledDaw regular, a nested transport group, and more fixed entries. The two lists
 * are written in step, so each control sits at the same position as the function on the same
 * subject, such as ShowPageOptions with ShowPluginMixerPageOptions.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.ControlRoomCore.Plugin.Layering;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui
{
    public class PluginMixerGuiGroups : GroupBuilder
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("PluginMixerGuiGroups", SourceLevels.Information);

        /// <summary>
        /// The two group ids use different regularities: the controls are per interface tab, while
        /// the functions form a single global set.
        /// </summary>
        public static readonly ControlGroupId PluginMixerGuiControlGroupId = new ControlGroupId(
                "PluginMixerGuiControls",
                AssignerRegularity.InterfaceTab
                );

        public static readonly FunctionGroupId PluginMixerGuiFunctionGroupId = new FunctionGroupId(
                "PluginMixerGuiFunctions",
                AssignerRegularity.Global
                );

        /// <summary>
        /// Prefix for every control path added here; it is also passed to the transport helper so
        /// the transport controls share it.
        /// </summary>
        private const string StartPath = "DataRoot.PluginMixer.";

        protected override void BuildControlGroups()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "BuildControlGroups called.");

            var controlGroup = new ControlGroup(PluginMixerGuiControlGroupId);

            // Sits at the same position as the PerGuiPage function "Select Plugin Controller Page
            // GUI Toggler", the first entry in BuildFunctionGroups.
            controlGroup.AddControl(StartPath + "OpenAppOnPluginControllerTab");
            controlGroup.AddControl(StartPath + "ZoomPluginMixerPage");
            controlGroup.AddControl(StartPath + "ShowPageOptions");
            controlGroup.AddControl(StartPath + "ShowChannelStripOutputMeters");
            controlGroup.AddControl(StartPath + "ShowBusCompPanel");
            controlGroup.AddControl(StartPath + "AutoSelectChannelStrip");
            controlGroup.AddControl(StartPath + "IsFollowingSelectedChannelStrip");
            controlGroup.AddControl(StartPath + "MetersExpanded");
            controlGroup.AddControl(StartPath + "InputExpanded");
            controlGroup.AddControl(StartPath + "DynamicsExpanded");
            controlGroup.AddControl(StartPath + "FiltersExpanded");
            controlGroup.AddControl(StartPath + "EQExpanded");
            controlGroup.AddControl(StartPath + "TrackExpanded");
            controlGroup.AddControl(StartPath + "FadersExpanded");
            controlGroup.AddControl(StartPath + "ShowTrackColours");
            // The HostedPluginType value is formatted into the name, giving one drag-and-drop
            // control per plugin type listed here. The functions at the same positions use
            // CurrentDawHostSlotManipulation with the same two values.
            controlGroup.AddControl(StartPath + $"DragAndDrop{HostedPluginType.ChannelStrip}");
            controlGroup.AddControl(StartPath + $"DragAndDrop{HostedPluginType.BusCompressor}");
            controlGroup.AddControl(StartPath + "CurrentDawHostSoloClear");

            // Adds a select control and a host-name control for every PerControlledDaw regular, so
            // the group grows with the number of regulars AssignerRegularityHelper reports.
            // BuildFunctionGroups loops over the same regulars in the same order.
            foreach (var allRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PerControlledDaw))
            {
                controlGroup.AddControl(StartPath + "SelectPerControlledDaw", AssignerRegularity.PerControlledDaw, allRegular, 0);
                controlGroup.AddControl(StartPath + "HostNamePerControlledDaw", AssignerRegularity.PerControlledDaw, allRegular, 0);
            }

            // The transport controls are built by the shared helper with this file's path prefix
            // and the PluginMixer name. They sit between the per-DAW entries and the remaining
            // fixed controls, as the transport functions do in BuildFunctionGroups.
            controlGroup.AddControlGroup(
                    TransportGroupBuilderHelper.BuildTransportControlGroup(StartPath, "PluginMixer")
                    );
            controlGroup.AddControl(StartPath + "ShowTransportBar");
            controlGroup.AddControl(StartPath + "PluginTypesMismatchedError");
            controlGroup.AddControl(StartPath + "VisiblePluginStripsStartIndex");
            controlGroup.AddControl(StartPath + "VisiblePluginStripsCount");
            // Lines up with the Global function Uf1TileSelectedPlugin.ChannelStrip.Index.
            controlGroup.AddControl(StartPath + "Uf1SelectedChannelStripSlotIndex");
            // These two controls line up with the SelectNextMeterPlugin and SelectPrevMeterPlugin
            // functions, which use CpUf1Tile regularity rather than Global.
            controlGroup.AddControl(StartPath + "SelectNextMeterPlugin");
            controlGroup.AddControl(StartPath + "SelectPrevMeterPlugin");
            controlGroup.AddControl(StartPath + "MeterPluginOverviewParamPage");
            controlGroup.AddControl(StartPath + "MeterPluginAnalogueMetersParamPage");
            controlGroup.AddControl(StartPath + "MeterPluginRtaParamPage");
            controlGroup.AddControl(StartPath + "PanAndFaderLevelSetToPlugins");
            controlGroup.AddControl(StartPath + "SendsExpanded");
            controlGroup.AddControl(StartPath + "Vst3ExtensionsAvailable");
        }

        protected override void BuildFunctionGroups()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "BuildFunctionGroups called.");

            var functionGroup = new FunctionGroup(PluginMixerGuiFunctionGroupId);

            // The only function here with PerGuiPage regularity, given regular 0; it lines up with
            // the OpenAppOnPluginControllerTab control.
            functionGroup.AddFunction("Select Plugin Controller Page GUI Toggler", AssignerRegularity.PerGuiPage, 0, 0);
            functionGroup.AddFunction("ZoomPluginMixerPage");
            functionGroup.AddFunction("ShowPluginMixerPageOptions");
            functionGroup.AddFunction("ShowChannelStripOutputMeters");
            functionGroup.AddFunction("ShowBusCompPanel");
            functionGroup.AddFunction("AutoSelectChannelStrip");
            functionGroup.AddFunction("IsFollowingSelectedChannelStrip");
            functionGroup.AddFunction("PluginMixerMetersExpanded");
            functionGroup.AddFunction("PluginMixerInputExpanded");
            functionGroup.AddFunction("PluginMixerDynamicsExpanded");
            functionGroup.AddFunction("PluginMixerFiltersExpanded");
            functionGroup.AddFunction("PluginMixerEQExpanded");
            functionGroup.AddFunction("PluginMixerTrackExpanded");
            functionGroup.AddFunction("PluginMixerFadersExpanded");
            functionGroup.AddFunction("PluginMixerShowTrackColours");
            functionGroup.AddFunction($"CurrentDawHostSlotManipulation.{HostedPluginType.ChannelStrip}");
            functionGroup.AddFunction($"CurrentDawHostSlotManipulation.{HostedPluginType.BusCompressor}");
            functionGroup.AddFunction("CurrentDawHostChannelStripsSoloClear");

            // Same regulars and order as the control loop, so each per-DAW function gets the same
            // regular as its control.
            foreach (var allRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PerControlledDaw))
            {
                functionGroup.AddFunction("PluginDawHostSelect", AssignerRegularity.PerControlledDaw, allRegular, 0);
                functionGroup.AddFunction("HostInfoString", AssignerRegularity.PerControlledDaw, allRegular, 0);
            }

            // The transport functions use the PluginMixer. prefix rather than the control path,
            // and the second argument passed is null.
            functionGroup.AddFunctionGroup(
                    TransportGroupBuilderHelper.BuildTransportFunctionGroup("PluginMixer.", "PluginMixer"),
                    null
                    );
            functionGroup.AddFunction("ShowPluginMixerTransportBar");
            functionGroup.AddFunction("CurrentDawHostInvalidPluginMixWarningText");

            // From here on, several functions state Global regularity and regular 0 explicitly,
            // where the earlier ones give only a name.
            functionGroup.AddFunction("VisiblePluginStripsStartIndex", AssignerRegularity.Global, 0, 0);
            functionGroup.AddFunction("VisiblePluginStripsCount", AssignerRegularity.Global, 0, 0);
            functionGroup.AddFunction("Uf1TileSelectedPlugin.ChannelStrip.Index", AssignerRegularity.Global, 0, 0);
            // Both meter plugin step functions are the UF1 meter plugin tile's
            // (Uf1MeterPluginTileGroups), on the first CpUf1Tile regular only.
            functionGroup.AddFunction("SelectNextMeterPlugin", AssignerRegularity.CpUf1Tile, AssignerRegularityHelper.Min(AssignerRegularity.CpUf1Tile), 0);
            functionGroup.AddFunction("SelectPrevMeterPlugin", AssignerRegularity.CpUf1Tile, AssignerRegularityHelper.Min(AssignerRegularity.CpUf1Tile), 0);
            // The three page-number functions line up with the three MeterPlugin ParamPage
            // controls.
            functionGroup.AddFunction("MeterPluginOverview.CurPageNumber", AssignerRegularity.Global, 0, 0);
            functionGroup.AddFunction("MeterPluginAnalogueMeters.CurPageNumber", AssignerRegularity.Global, 0, 0);
            functionGroup.AddFunction("MeterPluginRta.CurPageNumber", AssignerRegularity.Global, 0, 0);
            functionGroup.AddFunction("PanAndFaderLevelSetToPlugins");
            functionGroup.AddFunction("PluginMixerSendsExpanded");
            functionGroup.AddFunction("CurrentDawHostCurrentPluginsSupportVst3Extensions");
        }
    }
}
