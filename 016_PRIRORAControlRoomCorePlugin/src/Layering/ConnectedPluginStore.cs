/*
 * Keeps the live set of plugin proxies for one host, keyed by RegularAndRegularity, and raises
 * PluginAdded or PluginRemoved after each change to that set. Subclasses insert through
 * AddPluginProxy, while any caller may look up or remove by key. Both add and remove refuse the
 * call, log an error and return false when the key is already present or is missing. The gap
 * between successive additions is recorded for diagnostics and printed by Show, along with the
 * plugins sorted by instantiation time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using PRIRORA.DrameTia;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public abstract class ConnectedPluginStore

    {
        protected static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(ConnectedPluginStore), SourceLevels.Information);

        /// <summary>
        /// Live view over the dictionary's values, so it reflects later adds and removes;
        /// enumeration order is not guaranteed, which is why Show sorts by InstantiationTime.
        /// </summary>
        protected IReadOnlyCollection<PluginProxy> AllPlugins => PluginsByRegularRegularity.Values;

        public event EventHandler<PluginProxyEventArgs> PluginAdded;
        public event EventHandler<PluginProxyEventArgs> PluginRemoved;

        private Dictionary<RegularAndRegularity, PluginProxy> PluginsByRegularRegularity { get; } =
            new Dictionary<RegularAndRegularity, PluginProxy>();


        /// <summary>
        /// Timestamp of the latest successful add and the gap before it in milliseconds; the gap is
        /// 0 whenever the add left the store holding exactly one plugin.
        /// </summary>
        private DateTime m_lastPluginAdditionTime;
        private double m_lastPluginAdditionTimeDeltaMs;


        protected ConnectedPluginStore(HostInfo info)
        {
            Info = info;
            DebugPrefix = Info.ToString();
        }

        public string DebugPrefix { get; }

        public HostInfo Info { get; }


        /// <summary>
        /// Returns null rather than throwing when no proxy is stored under the key.
        /// </summary>
        public PluginProxy GetPluginProxy(RegularAndRegularity regularAndRegularity)
        {
            return PluginsByRegularRegularity.TryGetValue(regularAndRegularity, out PluginProxy proxy)
                       ? proxy
                       : null;
        }

        /// <summary>
        /// Internal method to add a new plugin instance of specific type
        /// </summary>
        /// <param name="regularAndRegularity">
        /// Unique plugin and regularity id pair
        /// </param>
        /// <param name="proxy">The DAW specific proxy</param>
        protected bool AddPluginProxy(RegularAndRegularity regularAndRegularity, PluginProxy proxy)
        {
            // A duplicate key is rejected without replacing the stored proxy and without raising
            // PluginAdded.
            if (!PluginsByRegularRegularity.TryGetValue(regularAndRegularity, out PluginProxy _))
            {
                PluginsByRegularRegularity.Add(regularAndRegularity, proxy);
                DateTime now = DateTime.Now;
                // Example: adds at 10.000 s and 10.250 s give 250; if the store emptied in
                // between, Count is 1 again and the gap resets to 0.
                m_lastPluginAdditionTimeDeltaMs = PluginsByRegularRegularity.Count == 1
                                                      ? 0
                                                      : (now - m_lastPluginAdditionTime).TotalMilliseconds;
                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                   $"AddPluginProxy {DebugPrefix} called with {regularAndRegularity}. Delta was {m_lastPluginAdditionTimeDeltaMs} ms.");
                m_lastPluginAdditionTime = DateTime.Now;
                // Raised after the insert, so handlers can already find the proxy through
                // GetPluginProxy.
                PluginAdded?.Invoke(this, new PluginProxyEventArgs(proxy));
                return true;
            }

            s_trace.TraceEvent(TraceEventType.Error, 0,
                               $"AddPluginProxy {DebugPrefix}: cannot add duplicate plugin: {regularAndRegularity}");
            return false;
        }


        public bool RemovePluginProxy(RegularAndRegularity regularAndRegularity, ConnectionCloseReason reason)
        {
            // Unknown keys, including a second removal of the same key, only log an error and
            // return false.
            if (!PluginsByRegularRegularity.TryGetValue(regularAndRegularity, out PluginProxy proxy))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                                   $"RemovePluginProxy {DebugPrefix} called with invalid arg {regularAndRegularity}");
                return false;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0,
                               $"RemovePluginProxy {DebugPrefix} called with {proxy}, reason {reason}");

            // Removed before OnPluginRemoved runs, so handlers see a store that no longer holds
            // the proxy.
            PluginsByRegularRegularity.Remove(regularAndRegularity);


            OnPluginRemoved(proxy);

            return true;
        }


        /// <summary>
        /// Overrides that do not call this base method skip the PluginRemoved event.
        /// </summary>
        protected virtual void OnPluginRemoved(PluginProxy proxy)
        {
            PluginRemoved?.Invoke(this, new PluginProxyEventArgs(proxy));
        }


        public virtual void Show(string preamble)
        {
            Console.WriteLine($"{preamble}Last Plugin Add Time: {m_lastPluginAdditionTime}");
            Console.WriteLine($"{preamble}Last Plugin Add Time Delta: {m_lastPluginAdditionTimeDeltaMs}ms");
            Console.WriteLine($"{preamble}Plugins By Regular & Regularity, Count={AllPlugins.Count}:");
            StringBuilder sb = new StringBuilder();
            foreach (PluginProxy psi in AllPlugins.OrderBy(psi => psi.InstantiationTime))
            {
                sb.AppendLine($"{psi}");
            }

            Console.WriteLine(sb);
        }

        public override string ToString()
        {
            return DebugPrefix + " Count=" + PluginsByRegularRegularity.Count;
        }
    }
}
