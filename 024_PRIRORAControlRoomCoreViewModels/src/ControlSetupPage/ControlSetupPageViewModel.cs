/*
 * Holds the assigner-backed controls of the control setup page: a global open-on-tab switch, a
 * label heading and a DAW type selection for each per-controlled-DAW regular, three transport
 * setup selections, a tile timecode display mode and a global brightness type. The constructor
 * creates every child view model and registers it under a name. LoadInScope then builds each
 * child's assigner control against the given scope, passing the same name the child was registered
 * under. The two per-DAW arrays are sized once from the regular count and filled through the
 * constructor's loop, and LoadInScope reads them back through the same index mapping.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.ViewModels.ControlSetupPage
{
    public class ControlSetupPageViewModel : LgxViewModel.LgxViewModel
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ControlSetupPageViewModel", SourceLevels.Information);

        private readonly LgxStringAssignerControlViewModel[] m_dawLabelHeadings;
        private readonly LgxEnumAssignerControlViewModel<DawType>[] m_dawConfigurationSelections;
        private LgxSwitchLedAssignerControlViewModel OpenAppOnControlSetupTab { get; }
        public LgxEnumAssignerControlViewModel<ConfiguredDawInstance> PluginMixerTransportSetup { get; }
        public LgxEnumAssignerControlViewModel<ConfiguredDawInstance> Prirora12TransportSetup { get; }
        public LgxEnumAssignerControlViewModel<ConfiguredDawInstance> MidiCcTransportSetup { get; }
        public LgxEnumAssignerControlViewModel<TileObjectDisplayMode> TileTimecodeDisplayMode { get; }
        public LgxEnumAssignerControlViewModel<GlobalBrightnessType> GlobalBrightnessType { get; }
        /// <summary>
        /// Static, so computed once per process; it sizes both per-DAW arrays, which are only ever
        /// indexed through ToIndex and never with the raw regular value.
        /// </summary>
        private static readonly int s_numRegulars = AssignerRegularityHelper.NumRegulars(AssignerRegularity.PerControlledDaw);

        public ControlSetupPageViewModel()
        {
            m_dawLabelHeadings = new LgxStringAssignerControlViewModel[s_numRegulars];
            m_dawConfigurationSelections = new LgxEnumAssignerControlViewModel<DawType>[s_numRegulars];
            AddChildViewModel(OpenAppOnControlSetupTab = new LgxSwitchLedAssignerControlViewModel(), "OpenAppOnControlSetupTab");
            // Each regular gets a label heading and a DAW selection whose registered names carry
            // its index, e.g. "DawLabelHeading[0]" and "DawConfigurationSelection[0]"; LoadInScope
            // rebuilds exactly these strings, so the two loops must keep the same naming.
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PerControlledDaw))
            {
                int i = AssignerRegularityHelper.ToIndex(AssignerRegularity.PerControlledDaw, regular);
                var labelHeading = m_dawLabelHeadings[i] = new LgxStringAssignerControlViewModel();
                AddChildViewModel(labelHeading, $"DawLabelHeading[{i}]");
                var selection = m_dawConfigurationSelections[i] = new LgxEnumAssignerControlViewModel<DawType>();
                AddChildViewModel(selection, $"DawConfigurationSelection[{i}]");
            }
            AddChildViewModel(PluginMixerTransportSetup = new LgxEnumAssignerControlViewModel<ConfiguredDawInstance>(), "PluginMixerTransportSetup");
            AddChildViewModel(Prirora12TransportSetup = new LgxEnumAssignerControlViewModel<ConfiguredDawInstance>(), "Prirora12TransportSetup");
            AddChildViewModel(MidiCcTransportSetup = new LgxEnumAssignerControlViewModel<ConfiguredDawInstance>(), "MidiCcTransportSetup");
            AddChildViewModel(TileTimecodeDisplayMode = new LgxEnumAssignerControlViewModel<TileObjectDisplayMode>(), "TileTimecodeDisplayMode");
            AddChildViewModel(GlobalBrightnessType = new LgxEnumAssignerControlViewModel<GlobalBrightnessType>(), "GlobalBrightnessType");

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Created ControlSetupPageViewModel.");
        }

        /// <summary>
        /// Builds assigner controls for every child in the given scope, in the same order and under
        /// the same names as the constructor registered them; it relies on the constructor having
        /// filled both arrays for every index ToIndex yields.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            OpenAppOnControlSetupTab.BuildAssignerControl(scope, "OpenAppOnControlSetupTab");
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PerControlledDaw))
            {
                // Same regular-to-index mapping as in the constructor, so each lookup hits the
                // element created there.
                int i = AssignerRegularityHelper.ToIndex(AssignerRegularity.PerControlledDaw, regular);
                m_dawLabelHeadings[i].BuildAssignerControl(scope, $"DawLabelHeading[{i}]");
                m_dawConfigurationSelections[i].BuildAssignerControl(scope, $"DawConfigurationSelection[{i}]");
            }
            PluginMixerTransportSetup.BuildAssignerControl(scope, "PluginMixerTransportSetup");
            Prirora12TransportSetup.BuildAssignerControl(scope, "Prirora12TransportSetup");
            MidiCcTransportSetup.BuildAssignerControl(scope, "MidiCcTransportSetup");
            TileTimecodeDisplayMode.BuildAssignerControl(scope, "TileTimecodeDisplayMode");
            GlobalBrightnessType.BuildAssignerControl(scope, "GlobalBrightnessType");

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"LoadedInScope ControlSetupPageViewModel at {scope.Name}.");
        }
    }
}
