/*
 * Maps hosted plug-in kinds to the assigner regularities they may occupy, and tracks which plug-in
 * instances are connected for one DAW host regular. HostedPluginTypeEx gives lookups in both
 * directions and a display label, and PerDawHostPluginInfo uses them when it is built to fix the
 * regularities it will accept. Instances come in through AddInstance, are marked once their
 * functions exist, and leave through RemoveInstanceByRegularAndRegularity. Each add or remove
 * re-runs the version check, the wrapper-mix check and the active flag, and pushes the results to
 * read-only assigner functions for the displays. The first accepted instance fixes the host type,
 * which is cleared again when the last one leaves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public static class HostedPluginTypeEx {
        /// <summary>
        /// Checks ChannelStrip, BusCompressor and Meter in turn; any other value, NotSet included,
        /// trips the assert.
        /// </summary>
        public static IReadOnlyCollection<AssignerRegularity> GetExpectedRegularities(this HostedPluginType pluginType) {
            if (pluginType == HostedPluginType.ChannelStrip)
                return ControlRoomConstants.ValidChannelStripPluginRegularities;
            else if (pluginType == HostedPluginType.BusCompressor)
                return ControlRoomConstants.ValidBusCompPluginRegularities;
            else if (pluginType == HostedPluginType.Meter)
                return ControlRoomConstants.ValidMeterPluginRegularities;
            PriroraAssert.Fail("Bad HostedPluginType");
            // Reached only after the assert fails, giving a one-element array holding the enum's
            // default value.
            return new AssignerRegularity[1];
        }


        /// <summary>
        /// Concatenates the sets in ValidHostedPluginTypes order (bus comp, channel strip, meter);
        /// a regularity found in two sets appears twice.
        /// </summary>
        public static IReadOnlyCollection<AssignerRegularity> GetAllExpectedRegularities() {
            List<AssignerRegularity> regularities = new();
            foreach (var type in ValidHostedPluginTypes)
            {
                regularities.AddRange(type.GetExpectedRegularities());
            }
            return regularities;
        }

        /// <summary>
        /// Reverse of GetExpectedRegularities: the first set containing the regularity wins, tested
        /// channel strip, bus comp, meter, and a regularity in none of them gives NotSet.
        /// </summary>
        public static HostedPluginType GetHostedPluginTypeFromPluginRegularity(AssignerRegularity pluginRegularity) {
            if (ControlRoomConstants.ValidChannelStripPluginRegularities.Contains(pluginRegularity))
                return HostedPluginType.ChannelStrip;
            else if (ControlRoomConstants.ValidBusCompPluginRegularities.Contains(pluginRegularity))
                return HostedPluginType.BusCompressor;
            else if (ControlRoomConstants.ValidMeterPluginRegularities.Contains(pluginRegularity))
                return HostedPluginType.Meter;
            return HostedPluginType.NotSet;
        }

        public static bool IsValidPluginRegularityForHostedPluginType(this HostedPluginType hostedPluginType, AssignerRegularity pluginRegularity) {
            return hostedPluginType.GetExpectedRegularities().Contains(pluginRegularity);
        }

        /// <summary>
        /// Upper-case labels for the displays; NotSet and any unlisted value give "?".
        /// </summary>
        public static string GetUpperCaseDescriptionString(this HostedPluginType pluginType) {
            switch (pluginType)
            {
                case HostedPluginType.BusCompressor:
                    return "BUS COMP";
                case HostedPluginType.ChannelStrip:
                    return "CHANNEL STRIP";
                case HostedPluginType.Meter:
                    return "METER";
                default:
                    return "?";
            }
        }

        /// <summary>
        /// The order of this array sets the order of GetAllExpectedRegularities.
        /// </summary>
        public static IReadOnlyList<HostedPluginType> ValidHostedPluginTypes { get; } = new HostedPluginType[] { HostedPluginType.BusCompressor, HostedPluginType.ChannelStrip, HostedPluginType.Meter };

    }


    /// <summary>
    /// Tracks the plug-in instances connected under one DAW host regular, keyed by their regular
    /// and regularity, and reports host type, activity and wrapper warnings through read-only
    /// assigner functions.
    /// </summary>
    public class PerDawHostPluginInfo {
        /// <summary>
        /// ExpectedPluginTypes must be assigned before GetExpectedPluginRegularitiesCollection
        /// runs, and that list must exist before the version checker is built, so these assignments
        /// cannot be reordered.
        /// </summary>
        public PerDawHostPluginInfo(IReadOnlyList<HostedPluginType> expectedPluginTypes, int regular) {
            Regular = regular;
            ExpectedPluginTypes = expectedPluginTypes;
            HostType = PluginHost.NotSet;
            m_pluginRegularsAndRegularitiesFunction = new ReadonlyRegularAndRegularityListAssignerFunction(new FunctionId("DawRegularAndRegularityList", AssignerRegularity.AllRegulars, regular, 0));
            m_groupInfoFunction = new ReadonlyStringAssignerFunction("HostInfoString", AssignerRegularity.AllRegulars, Regular, 0, string.Empty, null);
            m_groupActiveFunction = new ReadonlyLedAssignerFunction("HostActive", AssignerRegularity.AllRegulars, Regular, 0, LedStatus.Off, null, LedColourType.NotSet);
            m_invalidPluginsConnectedWarningTextFunction = new ReadonlyStringAssignerFunction("HostInvalidPluginMixWarningText", AssignerRegularity.AllRegulars, Regular, 0, string.Empty, null);
            m_expectedPluginRegularities = GetExpectedPluginRegularitiesCollection();
            m_pluginVersionChecker = new PluginVersionChecker(regular, m_expectedPluginRegularities);
        }

        public int Regular { get; }
        public PluginHost HostType { get; private set; }
        public IEnumerable<HostedPluginType> ExpectedPluginTypes { get; }
        public bool IsActive { get; private set; }

        public bool ContainsRegularAndRegularity(RegularAndRegularity regularAndRegularity) {
            return m_pluginInstances.ContainsKey(regularAndRegularity);
        }

        /// <summary>
        /// An instance is taken only if its regularity is expected and its host matches HostType or
        /// HostType is still NotSet; a duplicate key is logged and ignored, and an invalid one is
        /// logged as an error.
        /// </summary>
        public void AddInstance(LogitonixAssignerArgs.PluginInstanceValueEventArgs instance) {
            if (IsValidPluginTypeForAdding(instance)) {
                var regularAndRegularity = instance.RegularAndRegularity;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"AddInstance called with {instance}");
                if (!ContainsRegularAndRegularity(regularAndRegularity)) {
                    // Its FunctionsCreated flag is not set here, so the instance is left out of
                    // the regular/regularity list until OnFunctionsCreatedByRegularAndRegularity
                    // marks it.
                    m_pluginInstances.Add(regularAndRegularity, new PluginInstanceAndFunctionCreatedStatus(instance));
                    // The first accepted instance fixes HostType, after which instances from any
                    // other host fail IsValidPluginTypeForAdding.
                    SetDawHost(instance.Host);
                    OnInstancesChanged();
                    PluginInstanceAdded?.Invoke(this, instance);
                }
                else {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"AddInstance: group {this} already contains an instance \"{instance}\"");
                }
            }
            else {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"AddInstance: plugin \"{instance}\" is not valid for group {this}");
            }
        }
        public event EventHandler<LogitonixAssignerArgs.PluginInstanceValueEventArgs> PluginInstanceAdded;

        /// <summary>
        /// Marks the matching instance's functions as created, resends the list of ready instances,
        /// then raises PluginInstanceFunctionsCreated; an unknown key only logs a warning.
        /// </summary>
        public void OnFunctionsCreatedByRegularAndRegularity(RegularityRegularValueEventArgs regularityRegularValueEventArgs) {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"OnFunctionsCreatedByRegularAndRegularity called with {regularityRegularValueEventArgs}");
            if (m_pluginInstances.TryGetValue(regularityRegularValueEventArgs.RegularAndRegularity, out var status)) {
                status.FunctionsCreated = true;
                UpdateRegularsAndRegularitiesFunction();
                PluginInstanceFunctionsCreated?.Invoke(this, status.Instance);
            }
            else {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"OnFunctionsCreatedByRegularAndRegularity: No instance matching [{regularityRegularValueEventArgs}] found.");
            }
        }
        public event EventHandler<LogitonixAssignerArgs.PluginInstanceValueEventArgs> PluginInstanceFunctionsCreated;

        /// <summary>
        /// On removal the event is raised first, then activity and the list are recomputed; once
        /// the last instance has gone IsActive is false and HostType returns to NotSet, so a
        /// different host can be accepted again.
        /// </summary>
        public void RemoveInstanceByRegularAndRegularity(Comms.PluginDisconnectingEventArgs disconnectionArgs) {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"RemoveInstanceByRegularAndRegularity called with {disconnectionArgs}");
            var rnr = disconnectionArgs.RegularAndRegularity;
            if (m_pluginInstances.ContainsKey(rnr)) {
                m_pluginInstances.Remove(rnr);
                PluginInstanceRemoved?.Invoke(this, disconnectionArgs);
                OnInstancesChanged();
                UpdateRegularsAndRegularitiesFunction();
                if (!IsActive) {
                    SetDawHost(PluginHost.NotSet);
                }
            }
            else {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"RemoveInstanceByRegularAndRegularity: No instance matching [{disconnectionArgs}] found.");
            }
        }
        public event EventHandler<Comms.PluginDisconnectingEventArgs> PluginInstanceRemoved;     

        public event EventHandler IsActiveChanged;

        private bool IsValidPluginTypeForAdding(LogitonixAssignerArgs.PluginInstanceValueEventArgs instance) {
            // For example, with HostType still NotSet, any instance whose regularity is expected
            // passes; once HostType is set, a second host's instance of the same regularity is
            // rejected.
            return m_expectedPluginRegularities.Contains(instance.Regularity) && (HostType == instance.Host || HostType == PluginHost.NotSet);
        }

        /// <summary>
        /// Runs the version check and wrapper check on every change, but updates the active LED and
        /// raises IsActiveChanged only when the count crosses between zero and non-zero.
        /// </summary>
        private void OnInstancesChanged() {
            m_pluginVersionChecker.PluginRegularitiesChanged(m_pluginInstances.Values);
            CheckForInvalidPluginWrappers();
            bool isActive = m_pluginInstances.Count > 0;
            if (IsActive != isActive) {
                IsActive = isActive;
                m_groupActiveFunction.SendLedStatusToDisplays(IsActive ? LedStatus.On : LedStatus.Off);
                OnIsActiveChanged();
            }
        }

        private void CheckForInvalidPluginWrappers() {
            // Distinct wrappers across all connected instances; more than one means formats are
            // mixed.
            var hostWrappers = m_pluginInstances.Values.Select(val => val.Instance.HostWrapper).Distinct().ToList();
            var errorStr = string.Empty;
            if (hostWrappers.Count > 1)
                errorStr = GetInvalidWrapperMixErrorString(m_pluginInstances.Select(i => i.Value.Instance).ToList());
            // An empty string is sent to clear an earlier warning; nothing is sent unless the last
            // displayed value is text that differs from the new one.
            if (m_invalidPluginsConnectedWarningTextFunction.LastDisplayedValue is TextValueEventArgs strValue && strValue.TxtValue != errorStr)
                m_invalidPluginsConnectedWarningTextFunction.SendValue(errorStr);
        }

        /// <summary>
        /// Two distinct wrappers are named by their descriptions, e.g. "X and Y"; three or more use
        /// the fixed "VST and AU" wording; fewer than two give an empty string.
        /// </summary>
        private string GetInvalidWrapperMixErrorString(IReadOnlyList<LogitonixAssignerArgs.PluginInstanceValueEventArgs> instances) {
            var resultStr = new List<string>();
            var hostWrappers = instances.Select(i => i.HostWrapper).Distinct().ToList();
            string wrapperStr = "";
            if (hostWrappers.Count == 2)
                wrapperStr = hostWrappers[0].ToDescription() + " and " + hostWrappers[1].ToDescription();
            else if (hostWrappers.Count > 2)
                wrapperStr = "VST and AU";
            if (wrapperStr.Length > 0)
                resultStr.Add("WARNING - Mixture of " + wrapperStr + " Plug-Ins found, this will cause ordering issues. To resolve, please use one format only.");
            // resultStr holds at most one entry, so this is either the warning or empty.
            return resultStr.Count > 0 ? resultStr[0] : string.Empty;
        }

        /// <summary>
        /// Sends only the keys whose functions are created: with three instances of which two are
        /// marked, a two-item list goes out, and it is sent on each call even when unchanged.
        /// </summary>
        private void UpdateRegularsAndRegularitiesFunction() {
            var rnr = m_pluginInstances.Keys.ToList();
            var regularAndRegularities = new List<RegularAndRegularity>(rnr.Count);
            foreach (var rar in rnr) {
                if (m_pluginInstances[rar].FunctionsCreated) {
                    regularAndRegularities.Add(rar);
                }
            }

            m_pluginRegularsAndRegularitiesFunction.SendValue(regularAndRegularities);
        }

        private void SetDawHost(PluginHost host) {
            if (HostType != host) {
                // A direct switch between two set hosts is logged as a warning but still applied.
                if (HostType != PluginHost.NotSet && host != PluginHost.NotSet) {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"SetDawHost: Changing host from {HostType} to {host}!");
                }
                HostType = host;
                // NotSet is shown as a blank info string rather than its description.
                m_groupInfoFunction.SendValue(HostType == PluginHost.NotSet ? "" : HostType.ToDescription());
            }
        }

        /// <summary>
        /// Concatenates the regularities of each expected type in the order the types were given;
        /// an empty type list yields an empty list, so every add would be rejected.
        /// </summary>
        private IReadOnlyList<AssignerRegularity> GetExpectedPluginRegularitiesCollection() {
            var regularities = new List<AssignerRegularity>();
            foreach (var type in ExpectedPluginTypes) {
                var regularityForType = type.GetExpectedRegularities();
                regularities.AddRange(regularityForType);
            }
            return regularities;
        }

        private void OnIsActiveChanged() => IsActiveChanged?.Invoke(this, EventArgs.Empty);

        public override string ToString()
        {
            var sb = new StringBuilder();
            // A header line followed by each instance's text, appended with no separator between
            // instances.
            sb.AppendFormat(CultureInfo.InvariantCulture, $"Type={HostType} Reg={Regular} Active={IsActive}  {ExpectedPluginTypes.AsString()}");
            sb.AppendLine();
            foreach (var item in m_pluginInstances.Values)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, $"{item}");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Console dump: the header line, then one indented line per instance, each prefixed with
        /// the preamble.
        /// </summary>
        public void Show(string preamble) {
            Console.WriteLine($"{preamble}Daw Host Type:{HostType} Regular:{Regular} IsActive:{IsActive} Expecting:[{ExpectedPluginTypes.AsString()}]");
            foreach (var pair in m_pluginInstances) {
                Console.WriteLine($"  {preamble}{pair.Value}");
            }
        }

        /// <summary>
        /// Maps each connected instance's regular and regularity to the instance plus its
        /// functions-created flag; its key count decides IsActive.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, PluginInstanceAndFunctionCreatedStatus> m_pluginInstances = new ();
        private readonly ReadonlyRegularAndRegularityListAssignerFunction m_pluginRegularsAndRegularitiesFunction;

        private readonly ReadonlyStringAssignerFunction m_groupInfoFunction;

        private readonly ReadonlyLedAssignerFunction m_groupActiveFunction;

        private readonly ReadonlyStringAssignerFunction m_invalidPluginsConnectedWarningTextFunction;

        private readonly IReadOnlyList<AssignerRegularity> m_expectedPluginRegularities;

        /// <summary>
        /// Shared by every PerDawHostPluginInfo, so all groups log under one source name.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new("PerDawHostPluginInfo", SourceLevels.Information);
        private readonly PluginVersionChecker m_pluginVersionChecker;
    }
}
