/*
 * Routes plugin instances reported by PluginManager to per-DAW-host PerDawHostPluginInfo objects,
 * one for each regular in ControlRoomConstants.PluginDawHostRegulars. Instances that no host
 * accepts are kept in an unallocated table. A created instance is placed by host type and plugin
 * type, while later connection-complete and disconnecting events find the host that already holds
 * it by its RegularAndRegularity. Each host's events are wired to ConnectedPluginManagerStore, and
 * any change in a host's active flag republishes the sorted list of active host regulars. Init
 * must be called once before TheInstance is used, and the three PluginManager handlers and the
 * Show command all serialise on one lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Plugin.Comms;
using PRIRORA.ControlRoomCore.Plugin.PluginManagement;
using PRIRORA.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.UtilsLib;

using PluginHost = PRIRORA.NetworkTypes.Enums.DawControl.PluginHost;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class PerDawHostPluginInfoManager
    {
        /// <summary>
        /// Sentinel for "no host found". Both lookup methods return it, and the event handlers test
        /// for it to choose between a host and the unallocated path.
        /// </summary>
        public const int InvalidDawHostRegular = 0;

        /// <summary>
        /// Serialises the PluginManager handlers and ShowStateCmd, which read and change host
        /// contents and m_unallocatedInstances.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Keyed by the regular each entry was built with. Entries are added only in the
        /// constructor, so lookups later in the object's life always see the complete set of hosts.
        /// </summary>
        private readonly Dictionary<int, PerDawHostPluginInfo> m_hostInfos = new Dictionary<int, PerDawHostPluginInfo>();
        /// <summary>
        /// Holds instances that matched no host on creation, keyed by RegularAndRegularity so a
        /// later disconnect can remove them. A duplicate key is logged and the first instance is
        /// kept.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, PluginInstanceValueEventArgs> m_unallocatedInstances = new Dictionary<RegularAndRegularity, PluginInstanceValueEventArgs>();
        /// <summary>
        /// Publishes the sorted active host regulars under the ID that PluginDawHostSelection binds
        /// its listener to. It starts as an empty list.
        /// </summary>
        private readonly ReadonlyIntListAssignerFunction m_activeHostsListFunction = new ReadonlyIntListAssignerFunction("ActivePluginDawHostRegulars", AssignerRegularity.AppInstance1, 0, 0, new List<int>());
        
        /// <summary>
        /// PluginManager subscriptions are made only after every host entry exists, so no plugin
        /// event reaches a handler before m_hostInfos is complete. Each host's IsActiveChanged gets
        /// two handlers, invoked in subscription order: the store's first, then the republisher
        /// below.
        /// </summary>
        private PerDawHostPluginInfoManager()
        {
            ManagerStore = new ConnectedPluginManagerStore();

            foreach (int hostRegular in ControlRoomConstants.PluginDawHostRegulars)
            {
                PerDawHostPluginInfo perDawHostPluginInfo = new PerDawHostPluginInfo(HostedPluginTypeEx.ValidHostedPluginTypes, hostRegular);
                m_hostInfos[hostRegular] = perDawHostPluginInfo;
                perDawHostPluginInfo.PluginInstanceAdded        += ManagerStore.PluginHostOnPluginInstanceAdded;
                perDawHostPluginInfo.PluginInstanceFunctionsCreated += ManagerStore.PluginHostOnPluginFunctionsCreated;
                perDawHostPluginInfo.PluginInstanceRemoved      += ManagerStore.PluginHostOnPluginInstanceRemoved;
                perDawHostPluginInfo.IsActiveChanged            += ManagerStore.PluginHostOnIsActiveChanged;
                perDawHostPluginInfo.IsActiveChanged            += PluginInfoOnIsActiveChanged;
            }

            PluginManager.PluginInstanceCreated        += OnPluginInstanceCreated;
            PluginManager.PluginInstanceFunctionsCreated += OnPluginInstanceConnectionComplete;
            PluginManager.PluginInstanceDisconnecting  += OnPluginInstanceDisconnecting;
            AddCmds();
            Singleton<ExportReport>.Instance.RegisterInfoAction("Plugin Information", ShowStateCmd);
        }

        private void AddCmds()
        {
            Singleton<Interp>.Instance.FindOrAddLevel("PerDawHostPlugins", "Info on registered plugins per host.").AddCmd(new Cmd("Show", "Show all info", ShowStateCmd));
        }


        public static PerDawHostPluginInfoManager TheInstance { get; private set; }
        public ConnectedPluginManagerStore ManagerStore { get; }
        

        /// <summary>
        /// Creates the single instance. A second call fails the assertion and otherwise leaves the
        /// first instance in place.
        /// </summary>
        public static void Init()
        {
            PriroraAssert.Assert(TheInstance == null);
            if (TheInstance == null)
            {
                TheInstance = new PerDawHostPluginInfoManager();
            }
        }


        /// <summary>
        /// Places a newly created instance either in a host whose type and expected plugin types
        /// match, or in the unallocated table. Holding m_lock keeps the lookup and the add
        /// together.
        /// </summary>
        private void OnPluginInstanceCreated(object sender, PluginInstanceValueEventArgs instance)
        {
            lock (m_lock)
            {
                int hostRegular = FindHostRegularForNewPlugin(instance);
                if (hostRegular == InvalidDawHostRegular)
                {
                    AddToUnallocatedInstances(instance);
                    return;
                }
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"OnPluginInstanceConnectionComplete: adding {instance} to host {hostRegular}");
                m_hostInfos[hostRegular].AddInstance(instance);
            }
        }
        
        /// <summary>
        /// Tells the host holding this instance that its functions now exist. Only instances
        /// already added to a host can be found, so one still in the unallocated table takes the
        /// error branch.
        /// </summary>
        private void OnPluginInstanceConnectionComplete(object sender, RegularityRegularValueEventArgs regularityRegularValueEventArgs)
        {
            lock (m_lock)
            {
                RegularAndRegularity regularAndRegularity = regularityRegularValueEventArgs.RegularAndRegularity;
                if (regularAndRegularity.Equals(RegularAndRegularity.Empty))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"OnPluginInstanceConnectionComplete: Invalid plugin Regular/Regularity:[{regularityRegularValueEventArgs}]");
                    return;
                }
                int hostRegular = FindHostRegularForExistingPlugin(regularAndRegularity);
                if (hostRegular != InvalidDawHostRegular)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"OnPluginInstanceConnectionComplete: removing {regularAndRegularity} from host {hostRegular}");
                    m_hostInfos[hostRegular].OnFunctionsCreatedByRegularAndRegularity(regularityRegularValueEventArgs);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"OnPluginInstanceConnectionComplete: bad plugin {regularityRegularValueEventArgs}");    
                }
            }
        }

        /// <summary>
        /// Removes a disconnecting instance from whichever host holds it. If no host has it, the
        /// instance is removed from the unallocated table, which logs an error when it is not there
        /// either.
        /// </summary>
        private void OnPluginInstanceDisconnecting(object sender, PluginDisconnectingEventArgs pluginDisconnectingEventArgs)
        {
            lock (m_lock)
            {
                RegularAndRegularity regularAndRegularity = pluginDisconnectingEventArgs.RegularAndRegularity;
                if (regularAndRegularity.Equals(RegularAndRegularity.Empty))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"OnPluginInstanceDisconnecting: Invalid plugin Regular/Regularity:[{pluginDisconnectingEventArgs}]");
                    return;
                }
                int hostRegular = FindHostRegularForExistingPlugin(regularAndRegularity);
                if (hostRegular != InvalidDawHostRegular)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"OnPluginInstanceDisconnecting: removing {regularAndRegularity} from host {hostRegular}");
                    m_hostInfos[hostRegular].RemoveInstanceByRegularAndRegularity(pluginDisconnectingEventArgs);
                }
                else
                {
                    RemoveFromUnallocatedInstances(regularAndRegularity);
                }
            }
        }

        
        /// <summary>
        /// Rebuilds the list from scratch on any host's change. For example, with hosts 1, 2 and 3
        /// where 3 and 1 are active, it sends [1, 3]. Sorting makes the first entry the lowest
        /// regular, which PluginDawHostSelection picks when the list first becomes non-empty.
        /// </summary>
        private void PluginInfoOnIsActiveChanged(object sender, EventArgs e)
        {
            var activeHosts = new List<int>();
            foreach (PerDawHostPluginInfo info in m_hostInfos.Values.Where(info=>info.IsActive))
            {
                activeHosts.Add(info.Regular);
            }
            activeHosts.Sort();
            m_activeHostsListFunction.SendValue(activeHosts);
        }

        private void AddToUnallocatedInstances(PluginInstanceValueEventArgs instance)
        {
            RegularAndRegularity pluginInstanceRegularAndRegularity = instance.RegularAndRegularity;
            if (!m_unallocatedInstances.ContainsKey(pluginInstanceRegularAndRegularity))
            {
                m_unallocatedInstances.Add(pluginInstanceRegularAndRegularity, instance);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "AddToUnallocatedInstances: there is already an instance with this ID {0}", instance);
            }
        }

        private void RemoveFromUnallocatedInstances(RegularAndRegularity regularAndRegularity)
        {
            if (!m_unallocatedInstances.Remove(regularAndRegularity))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "RemoveFromUnallocatedInstance: could not find this ID {0}", regularAndRegularity);
            }
        }

        /// <summary>
        /// Prefers the first host whose HostType equals the instance's Host and whose
        /// ExpectedPluginTypes contain the type derived from the instance's Regularity. Failing
        /// that, it takes the first host with HostType NotSet that expects the type, and otherwise
        /// returns the sentinel. "First" follows the dictionary's enumeration order.
        /// </summary>
        private int FindHostRegularForNewPlugin(PluginInstanceValueEventArgs args)
        {
            int hostRegular = InvalidDawHostRegular;
            HostedPluginType pluginType = HostedPluginTypeEx.GetHostedPluginTypeFromPluginRegularity(args.Regularity);
            PerDawHostPluginInfo specificHost = m_hostInfos.Values.FirstOrDefault(host => host.HostType == args.Host && host.ExpectedPluginTypes.Contains(pluginType));
            PerDawHostPluginInfo anyHost      = m_hostInfos.Values.FirstOrDefault(host => host.HostType == PluginHost.NotSet && host.ExpectedPluginTypes.Contains(pluginType));
            if (specificHost != null)
            {
                hostRegular = specificHost.Regular;
            }
            else if (anyHost != null)
            {
                hostRegular = anyHost.Regular;
            }
            return hostRegular;
        }

        /// <summary>
        /// Searches all hosts for one whose contents include the instance. It returns the sentinel
        /// when none does, which includes instances still sitting in the unallocated table.
        /// </summary>
        private int FindHostRegularForExistingPlugin(RegularAndRegularity pluginRegularAndRegularity)
        {
            PerDawHostPluginInfo hostInfo = m_hostInfos.Values.FirstOrDefault(group => group.ContainsRegularAndRegularity(pluginRegularAndRegularity));
            return hostInfo?.Regular ?? InvalidDawHostRegular;
        }

        /// <summary>
        /// Prints each host, then the unallocated instances, then the store, all under m_lock so
        /// the three parts reflect one moment. It is registered both as a terminal command and as
        /// an export report section.
        /// </summary>
        private void ShowStateCmd()
        {
            lock (m_lock)
            {
                Console.WriteLine("Daw Hosts:");
                foreach (PerDawHostPluginInfo perDawHostPluginInfo in m_hostInfos.Values)
                {
                    perDawHostPluginInfo.Show("    ");
                    Console.WriteLine("");
                }

                Console.WriteLine("Unallocated Plugins:");
                foreach (PluginInstanceValueEventArgs pluginInstanceValueEventArgs in m_unallocatedInstances.Values)
                {
                    Console.WriteLine($"    {pluginInstanceValueEventArgs}");
                }

                Console.WriteLine("");
                Console.WriteLine("ManagerStore:");
                ManagerStore.Show("    ");
            }
        }


        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PerDawHostPluginInfoManager), SourceLevels.Information);
    }
}
