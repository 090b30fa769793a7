/*
 * Keeps the connected DAW plugin proxies for one host and maintains their shared session state.
 * That state is a random session id and the expected plugin count, which are pushed to every
 * plugin whenever the stored values stop matching the plugins; plugins whose unique id is not
 * valid also get a fresh one. The store also tracks the ordering scheme, which switches from
 * ManualByGui to AutomaticByDaw when any proxy reports that change. In manual mode it records
 * removed plugins in the per-host DeletedPluginCache. AddPluginProxy subscribes each proxy's
 * OrderingChanged event and OnPluginRemoved unsubscribes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public abstract class ConnectedDawPluginStore : ConnectedPluginStore
    {
        /// <summary>
        /// Builds a new list on every read, so callers get a snapshot, and each read inside a loop
        /// casts and copies all stored plugins again.
        /// </summary>
        public IReadOnlyCollection<DawPluginProxy> ConnectedPlugins => AllPlugins.Cast<DawPluginProxy>().ToList();

        /// <summary>
        /// Changed only by ProxyOnOrderingSchemeChanged, and only from ManualByGui to
        /// AutomaticByDaw; no shown path switches it back.
        /// </summary>
        public OrderingScheme PluginOrdering { get; private set; }

        /// <summary>
        /// Supplies replacement unique ids handed out by UpdateSessionDataIfChanged; it uses the
        /// same upper bound as the session id range in GetNewSessionId.
        /// </summary>
        private readonly RandomIdCache m_pluginUniqueIdCache = new RandomIdCache(
            8388607,
            ConnectedPluginStore.s_trace);

        private readonly Random m_sessionIdGenerator = new Random();

        public event EventHandler PluginOrderingChanged;

        internal DeletedPluginCache DeletedPluginCache { get; }

        /// <summary>
        /// Zero means no session has been issued yet; SessionDataIsConsistent treats zero here or
        /// in ExpectedPluginsInSession as inconsistent, which makes UpdateSessionDataIfChanged
        /// issue a session.
        /// </summary>
        internal int CurrentSessionId { get; private set; }
        internal int ExpectedPluginsInSession { get; private set; }

        protected abstract DawPluginProxy GetPluginProxyInstance(PluginInstantiationData instantiationData);

        protected ConnectedDawPluginStore(HostInfo info) : base(info)
        {
            // The cache is looked up from the singleton manager by host info rather than created
            // by this store.
            DeletedPluginCache = Singleton<DeletedPluginCacheManager>.Instance.GetCache(info);
        }

        public bool AddPluginProxy(PluginInstantiationData instantiationData)
        {
            // Data meant for another host is rejected: an error is logged and false is returned
            // without creating a proxy.
            if (instantiationData.Host == Info.Host)
            {
                var proxy = GetPluginProxyInstance(instantiationData);
                // The ordering handler is attached before the keyed base add, whose result is
                // returned as is; OnPluginRemoved detaches it.
                proxy.OrderingChanged += ProxyOnOrderingSchemeChanged;

                return AddPluginProxy(instantiationData.PluginRegularAndRegularity, proxy);
            }

            ConnectedPluginStore.s_trace.TraceEvent(
                TraceEventType.Error,
                $"AddPluginProxy: Bad host {instantiationData.Host}");
            return false;
        }

        public DawPluginProxy GetPreExistingDuplicate(DawPluginProxy newPlugin)
        {
            // Computed once over the current plugins; while session counts are not valid, any
            // match counts as a duplicate whatever the track names are.
            var haveCompleteSessionData = PluginProxyEx.PluginsSessionCountValid(ConnectedPlugins);
            foreach (var plugin in ConnectedPlugins)
            {
                if (!plugin.Equals(newPlugin))
                {
                    // ignore incompletely specified plugins
                    var correctHost = plugin.Host == PluginHost.Metering ? plugin.TrackName != null : true;
                    if (correctHost && plugin.InitialisedForDisplaying && !plugin.HasInvalidData)
                    {
                        if (PluginProxyEx.UniqueIdPositionAndGroupIdMatches(plugin, newPlugin))
                        {
                            // if they are valid and the same except for track name, something's wrong - don't
                            // let this happen...
                            if (!haveCompleteSessionData || (plugin.TrackName != newPlugin.TrackName))
                            {
                                ConnectedPluginStore.s_trace.TraceEvent(
                                    TraceEventType.Warning,
                                    0,
                                    $"GetPreExistingDuplicate {DebugPrefix}: the session data of " +
                                    $"{newPlugin} is a duplicate of {plugin}");
                                return plugin;
                            }
                        }
                    }
                }
            }

            return null;
        }

        public bool PluginsHaveCorrectContiguousGuiPositionValues()
        {
            // Under DAW-driven ordering the GUI positions are not checked and the result is always
            // false.
            if (PluginOrdering == OrderingScheme.AutomaticByDaw)
            {
                return false;
            }

            var positions = GetDisplayablePlugins().Select(p => p.GuiPosition).ToList();
            // All three flags of the sequence check must hold, taken over displayable plugins
            // only.
            StatsCollector.CheckPluginPositionSequenceIsCorrect(
                positions, out var validNumbers, out var validSerialNumbers, out var validRange);
            return (validNumbers && validRange && validSerialNumbers);
        }

        public void UpdateSessionDataIfChanged()
        {
            // Skipped entirely while a derived store reports initialisation in progress, and also
            // when the stored session values already match the plugins.
            if (!PluginInitialisationInProgress())
            {
                if (!SessionDataIsConsistent())
                {
                    var expectedPlugins = ConnectedPlugins.Count;
                    // With no plugins nothing is sent and the stored session values stay as they
                    // were.
                    if (expectedPlugins > 0)
                    {
                        var sessionId = GetNewSessionId();
                        ConnectedPluginStore.s_trace.TraceEvent(
                            TraceEventType.Information,
                            0,
                            $"UpdateSessionDataIfChanged {DebugPrefix}: " +
                            $"Session ID is {sessionId}, " +
                            $"total is {expectedPlugins}");

                        // Plugins are updated oldest first; each gets the new count and session
                        // id, and only those whose id PluginUidIsValid rejects against the whole
                        // set get a fresh unique id.
                        foreach (var plugin in ConnectedPlugins.OrderBy(p => p.InstantiationTime))
                        {
                            plugin.UpdateSessionCount(expectedPlugins);
                            plugin.SendIntParamValueToPlugin(PluginParam.SessionId, sessionId);
                            if (!PluginProxyEx.PluginUidIsValid(plugin, ConnectedPlugins))
                            {
                                plugin.SendIntParamValueToPlugin(PluginParam.UniqueId, GetNewUniqueId());
                            }
                        }

                        // Stored only after every plugin has been sent the values, so the next
                        // SessionDataIsConsistent call compares against this session.
                        CurrentSessionId = sessionId;
                        ExpectedPluginsInSession = expectedPlugins;
                    }
                }
            }
        }

        public IReadOnlyCollection<DawPluginProxy> GetDisplayablePlugins()
        {
            return ConnectedPlugins.Where(plugin => plugin.IsDisplayable()).ToList();
        }

        protected virtual bool PluginInitialisationInProgress()
        {
            return false;
        }

        private void ProxyOnOrderingSchemeChanged(object sender, EventArgs e)
        {
            if (sender is DawPluginProxy proxy)
            {
                // Only the switch from manual GUI ordering to DAW ordering is applied; a proxy
                // reporting manual ordering, or any report while already automatic, changes
                // nothing and raises no event.
                if (PluginOrdering == OrderingScheme.ManualByGui && proxy.Ordering == OrderingScheme.AutomaticByDaw)
                {
                    ConnectedPluginStore.s_trace.TraceEvent(
                        TraceEventType.Information,
                        $"ProxyOnOrderingSchemeChanged {Info}: changing ordering to {proxy.Ordering}");
                    PluginOrdering = proxy.Ordering;
                    PluginOrderingChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnPluginRemoved(PluginProxy proxy)
        {
            if (proxy is DawPluginProxy daw)
            {
                // Detaches the handler attached in AddPluginProxy.
                daw.OrderingChanged -= ProxyOnOrderingSchemeChanged;
                if (PluginOrdering == OrderingScheme.ManualByGui)
                {
                    // In manual mode, the deleted plugin's details are stored with the displayable
                    // plugins that have a positive display position, sorted by that position; this
                    // happens before the base removal handling runs.
                    var positionedPlugins = GetDisplayablePlugins().Where(p => p.DisplayPosition > 0)
                        .OrderBy(p => p.DisplayPosition).ToList();
                    DeletedPluginCache.StoreDeletedPluginDetails(daw, positionedPlugins);
                }
            }

            base.OnPluginRemoved(proxy);
        }

        private int GetNewSessionId()
        {
            // Random.Next excludes its upper bound, so ids fall from 1 to 8388606 and are never
            // zero, which keeps them apart from the unset CurrentSessionId.
            return m_sessionIdGenerator.Next(1, 8388607);
        }

        private int GetNewUniqueId()
        {
            return m_pluginUniqueIdCache.GetNewId();
        }

        private bool SessionDataIsConsistent()
        {
            // An empty store counts as consistent, so UpdateSessionDataIfChanged does nothing when
            // there are no plugins.
            if (AllPlugins.Count == 0)
            {
                return true;
            }

            if (CurrentSessionId == 0 || ExpectedPluginsInSession == 0)
            {
                return false;
            }

            // All three checks must pass: session values equal the stored id and count, unique ids
            // are valid, and plugin data is valid.
            var consistent = PluginProxyEx.PluginsHaveCorrectSessionValues(ConnectedPlugins, CurrentSessionId, ExpectedPluginsInSession) &&
                             PluginProxyEx.PluginsHaveValidUniqueIds(ConnectedPlugins) &&
                             PluginProxyEx.PluginsHaveValidData(ConnectedPlugins);
            if (!consistent)
            {
                ConnectedPluginStore.s_trace.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    $"SessionDataIsConsistent {DebugPrefix}: some plugins did not have correct session data.");
            }
            return consistent;
        }

        public override void Show(string preamble)
        {
            // Prints this store's ordering and deleted-plugin cache before the base store's
            // output, all with the same preamble.
            Console.WriteLine($"{preamble}Ordering: {PluginOrdering}");
            Console.WriteLine($"{preamble}DeletedPluginCache:");
            DeletedPluginCache.Show(preamble);
            base.Show(preamble);
        }
    }
}
