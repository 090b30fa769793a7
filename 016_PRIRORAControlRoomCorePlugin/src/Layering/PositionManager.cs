/*
 * Sits between one host's plugin store and the UI plugin list: it follows store add and remove
 * events, keeps display order through a PluginOrderApplier set by subclasses, and sends the
 * ordered list to UpdateQueueAndFunctions. Plugins are accepted only for the matching host and for
 * the first wrapper type seen; others are parked until the store empties. A periodic
 * WatchdogCheckPlugins pass marks restored and duplicate plugins, repairs session data where all
 * plugins share one position and id, refreshes the list and writes data back. OrderApplier must be
 * set before removals, watchdog passes or list updates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.DrameTia;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public abstract class PositionManager : IDisposable
    {
        protected static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(PositionManager), SourceLevels.Information);

        /// <summary>
        /// Plugins whose wrapper type differs from m_pluginWrapperType, held here instead of in the
        /// store and keyed the same way as the store.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, PluginInstantiationData> m_mismatchedPlugins =
            new Dictionary<RegularAndRegularity, PluginInstantiationData>();

        protected HostInfo HostInfo { get; }
        protected ConnectedDawPluginStore PluginStore { get; }

        protected PluginOrderApplier OrderApplier { get; set; }

        protected IUpdateQueueAndFunctions UpdateQueueAndFunctions { get; }
        public PluginHost Host => HostInfo.Host;
        protected string DebugPrefix { get; }


        protected PositionManager(HostInfo hostInfo, IUpdateQueueAndFunctions queueAndFuncs,
                                  ConnectedDawPluginStore pluginStore)
        {
            HostInfo = hostInfo;
            DebugPrefix = HostInfo.ToString();
            UpdateQueueAndFunctions = queueAndFuncs;
            PluginStore = pluginStore;
            PluginStore.PluginAdded += PluginStoreOnPluginAdded;
            PluginStore.PluginRemoved += PluginStoreOnPluginRemoved;

            // BusCompressor hosts cap the UI list at the number of regulars in the 64-regular
            // compressor slot; other hosts use DefaultMaxToShow, which SetPluginInformationList
            // treats as no cap.
            m_maxPluginsToShow = HostInfo.PluginType == HostedPluginType.BusCompressor
                                     ? AssignerRegularityHelper.NumRegulars(AssignerRegularity.CompressorSlot_64_RegularPlugins)
                                     : DefaultMaxToShow;

            PluginStore.PluginOrderingChanged += OnPluginOrderingSchemeChanged;
        }


        public virtual void WatchdogCheckPlugins()
        {
            // Restored and duplicate flags are set first so that the list check and write-back
            // below see them; outside ManualByGui ordering this step only traces.
            CheckSessionDataOfPlugins(PluginStore.ConnectedPlugins);

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                PluginStore.Show("WatchdogCheckPlugins:");
            }

            // The || short-circuits: when the subclass already asks for an update, the
            // same-position repair and its renumbering are not run on this pass.
            if (PluginListUpdateNeededFromCheckPlugins() || InvalidSessionDataInPluginsWasFixed())
            {
                UpdatePluginList();
            }

            // Write-back runs on every pass, whether or not the list was refreshed.
            WriteParametersBackToPlugins();
            PluginStore.DeletedPluginCache.CheckAndRemoveUsedEntries();
        }

        private bool InvalidSessionDataInPluginsWasFixed()
        {
            IReadOnlyCollection<DawPluginProxy> displayablePlugins = PluginStore.GetDisplayablePlugins();

            if (displayablePlugins.Count > 0)
            {
                // Treated as invalid when every displayable plugin has the same position and the
                // same positive id, e.g. three plugins all at position 2 with id 7. A single
                // displayable plugin with a positive id also meets this test, and an id of 0 never
                // does.
                List<int> distinctPositions = displayablePlugins.Select(p => p.DisplayPosition).Distinct().ToList();
                List<int> distinctIds = displayablePlugins.Select(p => p.PluginUniqueId).Distinct().ToList();
                if (distinctPositions.Count == 1 && distinctIds.Count == 1 && distinctIds[0] > 0)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                                       $"InvalidSessionDataInPluginsWasFixed {DebugPrefix} for {displayablePlugins.Count} plugins");
                    // Renumbering is left to the subclass; returning true makes the watchdog
                    // refresh the UI list.
                    RenumberPluginsByInstantiationTime();
                    return true;
                }
            }

            return false;
        }


        protected void WriteParametersBackToPlugins()
        {
            WriteDisplayPositionsToPlugins();
            WriteSessionInformationToPlugins();
        }

        protected void WriteSessionInformationToPlugins()
        {
            foreach (DawPluginProxy plugin in PluginStore.ConnectedPlugins)
            {
                //Need to always reset the invalid data flag, so we don't accidentally save invalid data.
                plugin.ResetInvalidDataFlags();
                plugin.ResetRestoredStatus();
            }

            // Called once after the loop, so the flags cleared above are in place before session
            // data is compared and saved.
            PluginStore.UpdateSessionDataIfChanged();
        }

        protected virtual void PluginStoreOnPluginAdded(object sender, PluginProxyEventArgs e)
        {
            // Each added proxy is subscribed here and unsubscribed on removal, so a removed proxy
            // no longer reaches OnParameterChangedByPlugin.
            e.Proxy.ParameterChanged += OnParameterChangedByPlugin;
        }

        protected virtual void PluginStoreOnPluginRemoved(object sender, PluginProxyEventArgs e)
        {
            e.Proxy.ParameterChanged -= OnParameterChangedByPlugin;

            // Only under ManualByGui are the remaining plugins renumbered after the deletion;
            // other schemes leave positions to the DAW or the applier.
            if (PluginStore.PluginOrdering == OrderingScheme.ManualByGui)
            {
                OrderApplier.RenumberPluginsAfterDeletion(e.Proxy);
            }

            // The UI list is rebuilt on every removal, whatever the ordering scheme.
            UpdatePluginList();
        }


        public void AddNewPluginRegular(PluginInstantiationData instantiationData)
        {
            // Plugins from another host type are logged and dropped, not parked.
            if (Host != instantiationData.Host)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                                   $"AddNewPluginRegular {DebugPrefix}: cannot add DAW host plugin of type {instantiationData.Host} to this instance with type {Host}");
                return;
            }

            // The first plugin accepted while no wrapper type is set fixes the type for this
            // manager and notifies listeners.
            if (!m_pluginWrapperType.HasValue)
            {
                m_pluginWrapperType = instantiationData.WrapperType;
                DisplayPluginWrapperChanged?.Invoke(this,
                                                    EnumValueEventArgs<PluginWrapperType>.GetEnumValueEventArgs(
                                                        m_pluginWrapperType.Value));
            }

            if (m_pluginWrapperType == instantiationData.WrapperType)
            {
                PluginStore.AddPluginProxy(instantiationData);
            }
            else
            {
                // Dictionary.Add throws ArgumentException if the same key is parked twice.
                m_mismatchedPlugins.Add(instantiationData.PluginRegularAndRegularity, instantiationData);
            }
        }


        public void RemovePluginRegular(RegularAndRegularity pluginRegularAndRegularity, ConnectionCloseReason reason)
        {
            // Parked plugins never reached the store, so removing one needs no store call and
            // raises no event.
            if (m_mismatchedPlugins.ContainsKey(pluginRegularAndRegularity))
            {
                m_mismatchedPlugins.Remove(pluginRegularAndRegularity);
                return;
            }

            PluginStore.RemovePluginProxy(pluginRegularAndRegularity, reason);

            // Checked even when the store removal failed; once the store is empty the wrapper type
            // is cleared, listeners get null args, and parked plugins get a chance to join.
            if (PluginStore.ConnectedPlugins.Count == 0)

            {
                m_pluginWrapperType = null;
                DisplayPluginWrapperChanged?.Invoke(this, null);
                AddPreviouslyMismatchedPlugins();
            }
        }

        private void AddPreviouslyMismatchedPlugins()
        {
            // Iterates over a copy because matching entries are removed from the dictionary inside
            // the loop.
            foreach (KeyValuePair<RegularAndRegularity, PluginInstantiationData> kvp in m_mismatchedPlugins.ToList())
            {
                // The first entry in dictionary enumeration picks the new wrapper type; e.g.
                // parked A (type X), B (type Y), C (type X), enumerated from A, adds A and C and
                // leaves B parked.
                if (!m_pluginWrapperType.HasValue)
                {
                    m_pluginWrapperType = kvp.Value.WrapperType;
                    DisplayPluginWrapperChanged?.Invoke(this,
                                                        EnumValueEventArgs<PluginWrapperType>.GetEnumValueEventArgs(
                                                            m_pluginWrapperType.Value));
                }

                if (kvp.Value.WrapperType == m_pluginWrapperType)
                {
                    PluginStore.AddPluginProxy(kvp.Value);
                    // Controls are assigned right after the add, once the proxy can be found in
                    // the store.
                    AssignControlsToCreatedFunctions(new PluginFunctionsCreatedData(kvp.Key));
                    m_mismatchedPlugins.Remove(kvp.Key);
                }
            }
        }


        public event EventHandler<ValueEventArgs> DisplayPluginWrapperChanged;

        public void HandleParameterUpdateData(PluginParameterUpdateData data)
        {
            // Updates for keys not in the store, including parked plugins, are ignored without a
            // trace.
            PluginProxy proxy = PluginStore.GetPluginProxy(data.PluginRegularAndRegularity);
            proxy?.HandleParameterUpdateData(data);
        }


        public void AssignControlsToCreatedFunctions(PluginFunctionsCreatedData fnData)
        {
            PluginProxy proxy = PluginStore.GetPluginProxy(fnData.PluginRegularAndRegularity);
            if (proxy != null)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0,
                                   $"AssignControlsToCreatedFunctions {DebugPrefix} now assigning to functions for {fnData}.");
                // A missing proxy only produces an error trace; nothing is retried.
                proxy.ControlsAndFunctions.AssignControlsToFunctions();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                                   $"AssignControlsToCreatedFunctions {DebugPrefix} could not find plugin with data {fnData}.");
            }
        }

        /// <summary>
        /// int.MaxValue is the no-limit marker that SetPluginInformationList compares against.
        /// </summary>
        public const int DefaultMaxToShow = int.MaxValue;
        private readonly int m_maxPluginsToShow;
        /// <summary>
        /// Null until the first plugin is accepted, and null again after the store empties.
        /// </summary>
        private PluginWrapperType? m_pluginWrapperType;
        protected void CheckSessionDataOfPlugins(IReadOnlyCollection<DawPluginProxy> plugins)
        {
            foreach (DawPluginProxy proxy in plugins)
            {
                CheckSessionDataOfPlugin(proxy);
            }
        }

        protected void CheckSessionDataOfPlugin(DawPluginProxy proxy)
        {
            // Restored and duplicate detection only runs under ManualByGui ordering.
            if (PluginStore.PluginOrdering == OrderingScheme.ManualByGui)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                   $"CheckSessionDataOfPlugin {DebugPrefix} called with plugin {proxy}");
                CheckIfRestoredPlugin(proxy);
                CheckIfDuplicatePlugin(proxy);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                   $"CheckSessionDataOfPlugin {DebugPrefix} cannot be used in this ordering mode.");
            }
        }

        protected bool CheckIfRestoredPlugin(DawPluginProxy proxy)
        {
            // Only plugins that came up with session values and are not yet restored are matched
            // against the deleted-plugin cache; the return value reflects the flag whether or not
            // it was set by this call.
            if ((proxy.CurInitStatus == PluginInitStatus.InitialisedWithSessionValues) && !proxy.IsRestoredPlugin)
            {
                DeletedPluginData deletedData = PluginStore.DeletedPluginCache.FindDeletedPluginDataInCache(proxy);
                if (deletedData != null)

                {
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                                       $"CheckIfRestoredPlugin {DebugPrefix} setting restored status on {proxy.PluginRegularAndRegularity}");
                    proxy.SetRestoredStatus(deletedData);
                }
            }

            return proxy.IsRestoredPlugin;
        }

        protected DawPluginProxy CheckIfDuplicatePlugin(DawPluginProxy proxy)
        {
            // Null-safe; plugins already marked, or not initialised with session values, return
            // null without a lookup.
            if ((proxy != null) && (proxy.CurInitStatus == PluginInitStatus.InitialisedWithSessionValues)
                && !proxy.IsDuplicate)
            {
                DawPluginProxy foundPlugin = PluginStore.GetPreExistingDuplicate(proxy);
                if (foundPlugin != null)

                {
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                                       $"CheckIfDuplicatePlugin {DebugPrefix} setting duplicate status on {proxy.PluginRegularAndRegularity}");
                    // The new proxy is the one marked, and the earlier plugin it duplicates is
                    // returned to the caller.
                    proxy.MarkAsDuplicate();
                    return foundPlugin;
                }
            }

            return null;
        }


        public abstract void MovePlugin(int sourcePos, int destPos);


        protected bool BulkAddedPluginsWereGivenFinalOrder()
        {
            // Bulk-added plugins are those with id 0 and valid display information, taken in
            // instantiation order.
            List<DawPluginProxy> bulkAddedPlugins =
                PluginStore.ConnectedPlugins.Where(p => p.PluginUniqueId == 0 && p.HasValidDisplayInformation)
                           .OrderBy(p => p.InstantiationTime)
                           .ToList();

            if (bulkAddedPlugins.Count > 1)
            {
                var oldPos = bulkAddedPlugins.ConvertAll(p => p.DisplayPosition);
                List<int> newPos = bulkAddedPlugins.OrderBy(p => p.DisplayPosition)
                                                   .Select(p => p.DisplayPosition)
                                                   .ToList();
                // Example: instantiation-ordered positions 5, 3, 4 sort to 3, 4, 5; they differ,
                // so the list goes to OrderApplier with start position 3. Positions that are
                // already ascending, or fewer than two plugins, return false.
                if (!oldPos.SequenceEqual(newPos))
                {
                    int startPos = newPos[0];
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                                       $"BulkAddedPluginsWereGivenFinalOrder {DebugPrefix} called with {bulkAddedPlugins.Count} plugins at position {startPos}.");
                    OrderApplier.ApplyDisplayPositionToPlugins(bulkAddedPlugins, startPos);
                    return true;
                }
            }

            return false;
        }


        protected void UpdatePluginList()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                               $"UpdatePluginList {HostInfo} called with {PluginStore.PluginOrdering}");
            // OrderApplier supplies the plugins in display order; SetPluginInformationList drops
            // the list if it is unchanged.
            SetPluginInformationList(OrderApplier.GetDisplayOrderedPlugins());
        }

        protected virtual void OnPluginOrderingSchemeChanged(object sender, EventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                               $"OnPluginOrderingSchemeChanged {HostInfo} setting to {PluginStore.PluginOrdering}");

            // Pro Tools with AutomaticByDaw is only traced as an error; the validity update below
            // still runs.
            if ((Host == PluginHost.Avid_ProTools) && (PluginStore.PluginOrdering == OrderingScheme.AutomaticByDaw))
                s_trace.TraceEvent(TraceEventType.Error,
                                   $"{nameof(OnPluginOrderingSchemeChanged)}: invalid ordering scheme \"{PluginStore.PluginOrdering}\" for Pro Tools!");

            // Slot manipulation inputs are marked out of range under AutomaticByDaw and in range
            // under every other scheme.
            UpdateQueueAndFunctions.SetSlotManipulationFunctionInputValidity(
                (PluginStore.PluginOrdering == OrderingScheme.AutomaticByDaw) ? InputValidity.OutOfRange : InputValidity.InRange);
        }

        protected void SetPluginInformationList(List<LogitonixAssignerArgs.PluginInformation> list)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                               $"SetPluginInformationList {HostInfo} with \"{list.Count}\"");
            // Compared with the current UI list before the cap is applied, and an identical list
            // sends nothing.
            if (list.SequenceEqual(UpdateQueueAndFunctions.CurrentUiListValue()))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"SetPluginInformationList given identical list.");

                return;
            }

            // Keeps the first m_maxPluginsToShow entries in display order.
            if (m_maxPluginsToShow != DefaultMaxToShow)
            {
                list = list.Take(m_maxPluginsToShow).ToList();
            }

            // After Dispose the list is not sent, and the warning is the only effect.
            if (!m_disposed)
            {
                UpdateQueueAndFunctions.SendPluginListToUi(list);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                                   $"SetPluginInformationList {HostInfo} cannot update with \"{list.Count}\" plugins after disposal!");
            }
        }


        public void Show(string preamble)
        {
            Console.WriteLine($"PositionManager {GetType()}");
            Console.WriteLine($"{preamble}Max Plugins To Show: {m_maxPluginsToShow}");
            Console.WriteLine($"{preamble}Ordering: {PluginStore.PluginOrdering}");
            Console.WriteLine($"{preamble}Plugins:");
            PluginStore.Show(preamble + " ");
            StatsCollector.GetCollectionStats(PluginStore.ConnectedPlugins).Show(preamble + "  ");
            Console.WriteLine($"{preamble}Plugin Information List:");
            foreach (LogitonixAssignerArgs.PluginInformation info in UpdateQueueAndFunctions.CurrentUiListValue())
            {
                Console.WriteLine($"{preamble}  {info}");
            }
        }

        /// <summary>
        /// Called by the same-position repair in InvalidSessionDataInPluginsWasFixed.
        /// </summary>
        public abstract void RenumberPluginsByInstantiationTime();

        public abstract void OnParameterChangedByPlugin(object sender, PluginProxyParameterEventArgs e);


        /// <summary>
        /// Called on every watchdog pass, before session information is written.
        /// </summary>
        protected abstract void WriteDisplayPositionsToPlugins();

        /// <summary>
        /// Consulted by WatchdogCheckPlugins before the same-position repair is tried.
        /// </summary>
        protected abstract bool PluginListUpdateNeededFromCheckPlugins();


        protected abstract bool PluginRequiresOrdering(PluginProxy proxy);

        private bool m_disposed;

        /// <summary>
        /// Disposal only sets m_disposed, which stops SetPluginInformationList from sending; the
        /// false path does nothing.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
