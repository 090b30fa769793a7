/*
 * Keeps the latest ordered list of plugin information for one hosted plugin type on one DAW host.
 * The list arrives through an automatic assigner control that is bound to a per-type
 * ordered-plugins function. When that control's display changes, the list and its host are swapped
 * under the lock, and OrderedPluginsChanged is raised after the lock is released. Every query
 * takes the same lock and looks plugins up by their regularity/regular pair. Queries return new
 * lists or the current list reference; none of them changes the stored list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.SelectedPlugin
{
    public class OrderedPluginInformationTracker
    {
        public event EventHandler OrderedPluginsChanged;
        private readonly object m_lock = new object();
        /// <summary>
        /// Starts as an empty list, so callers that read before the first display update get an
        /// empty sequence rather than null.
        /// </summary>
        private IReadOnlyList<PluginInformation> m_currentOrderedPlugins = new List<PluginInformation>();

        public OrderedPluginInformationTracker(HostedPluginType hostedPluginType, int dawHostRegular)
        {
            // Used only as a prefix that identifies this tracker's type and host in the verbose
            // trace.
            m_infoStr = $"{hostedPluginType}.{dawHostRegular}";
            // The handler is attached before the assignment, so the tracker is listening from the
            // moment the control is bound to the function.
            var autoEventAssignerControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.PerAutomatic, 0);
            autoEventAssignerControl.DisplayChanged += OrderedPluginInfoOnDisplayChanged;
            Assigner.TheAssigner.AssignById(
                autoEventAssignerControl.Id,
                new FunctionId($"{nameof(ConnectedPluginManager)}.{hostedPluginType}", AssignerRegularity.OrderedPluginsFunctions, dawHostRegular, 0)
            );
        }

        public PluginHost CurrentHostType
        {
            get
            {
                lock (m_lock)
                {
                    return m_curPluginHostType;
                }
            }
        }

        public IReadOnlyList<PluginInformation> CurrentOrderedPluginInfos
        {
            get
            {
                lock (m_lock)
                {
                    return m_currentOrderedPlugins;
                }
            }
        }

        public List<RegularityRegularValueEventArgs> CurrentOrderedPlugins
        {
            get
            {
                lock (m_lock)
                {
                    // Projects each stored entry to a key and keeps the list order; three stored
                    // plugins yield three keys in the same order.
                    return m_currentOrderedPlugins.Select(pi => new RegularityRegularValueEventArgs(pi.PluginRegularity, pi.PluginRegular)).ToList();
                }
            }
        }

        public List<RegularityRegularValueEventArgs> GetAllPluginsSharingDawTrack(RegularityRegularValueEventArgs args)
        {
            lock (m_lock)
            {
                List<RegularityRegularValueEventArgs> rList = new List<RegularityRegularValueEventArgs>();
                var pluginInfo = GetPluginInformation(args);
                // A plugin that is not found gives null here, and null > 0 is false, so the result
                // is empty. A track index of 0 or less also gives an empty result. When a match is
                // made, the requested plugin appears in its own result.
                if (pluginInfo?.DawTrackIndex > 0)
                {
                    foreach (var plugin in m_currentOrderedPlugins)
                    {
                        if (plugin.DawTrackIndex == pluginInfo.DawTrackIndex)
                        {
                            rList.Add(new RegularityRegularValueEventArgs(plugin.PluginRegularity, plugin.PluginRegular));
                        }
                    }
                }
                return rList;
            }
        }

        public IReadOnlyList<PluginInformation> GetOrderedPluginInformationList(IReadOnlyList<RegularityRegularValueEventArgs> pluginKeys)
        {
            lock (m_lock)
            {
                List<PluginInformation> pluginInfoList = new List<PluginInformation>();
                foreach (var pluginInfo in m_currentOrderedPlugins)
                {
                    var regKey = new RegularityRegularValueEventArgs(pluginInfo.PluginRegularity, pluginInfo.PluginRegular);
                    // Matching depends on how RegularityRegularValueEventArgs defines equality.
                    // The output follows the tracker's order, not the order of pluginKeys.
                    if (pluginKeys.Contains(regKey))
                    {
                        pluginInfoList.Add(pluginInfo);
                    }
                }
                return pluginInfoList;
            }
        }

        public PluginInformation GetPluginInformation(RegularityRegularValueEventArgs args)
        {
            lock (m_lock)
            {
                // A null key returns null instead of searching.
                if (args == null)
                {
                    return null;
                }
                // If the same pair appears twice, only the first entry in list order is returned.
                return m_currentOrderedPlugins.FirstOrDefault(p => p.PluginRegularity.Equals(args.Regularity) && p.PluginRegular.Equals(args.Regular));
            }
        }

        public List<PluginInformation> GetPluginInformationList(List<RegularityRegularValueEventArgs> args)
        {
            lock (m_lock)
            {
                List<PluginInformation> pluginInfoList = new List<PluginInformation>();
                foreach (var arg in args)
                {
                    // This re-enters m_lock on the same thread, which Monitor allows. Keys with no
                    // match are skipped after an error trace, so the result can be shorter than
                    // args.
                    PluginInformation pi = GetPluginInformation(arg);
                    if (pi != null)
                    {
                        pluginInfoList.Add(pi);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"GetPluginInformation failed to find any info for plugin {arg}");
                    }
                }
                return pluginInfoList;
            }
        }

        private void OrderedPluginInfoOnDisplayChanged(object sender, ValueEventArgs e)
        {
            // Only plugin-information list values are accepted. Any other value type trips the
            // assertion and leaves the state unchanged.
            if (e is PluginInformationListValueEventArgs listValue)
            {
                lock (m_lock)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{m_infoStr} OrderedPluginInfoOnDisplayChanged called with {listValue.PluginInfoList.Count} plugins from {listValue.Host}");
                    // The list reference is replaced as a whole. A list returned earlier by
                    // CurrentOrderedPluginInfos keeps pointing at the old list.
                    m_currentOrderedPlugins = listValue.PluginInfoList;
                    m_curPluginHostType = listValue.Host;
                }
                // The event is raised after the lock is released, so handlers run without m_lock
                // held and other threads reading the getters are not blocked by them.
                OrderedPluginsChanged?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                PriroraAssert.Assert(false, "Bad display args " + e.GetType());
            }
        }

        private readonly string m_infoStr;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(OrderedPluginInformationTracker), SourceLevels.Information);
        private PluginHost m_curPluginHostType;
    }
}
