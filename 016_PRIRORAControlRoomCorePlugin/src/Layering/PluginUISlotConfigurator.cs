/*
 * Coordinates plugin slot handling for every DAW host and plugin type. The constructor builds a
 * slot-list function and a slot-manipulator function for each valid hosted plugin type on each
 * host regular, and keeps them keyed by a host/plugin-type pair. When a host becomes active, a
 * ConnectedPluginManager is created for each plugin type it expects and is handed the prebuilt
 * functions for that pair; when the host goes inactive, those managers are unsubscribed, removed
 * and disposed. Plugin added, functions-created and removed events from a host are turned into
 * update data and queued on the matching manager, so events for pairs without a manager are
 * dropped. Terminal commands let an operator list managers, move a plugin between slots or
 * renumber by instantiation time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

using PluginInstanceValueEventArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs.PluginInstanceValueEventArgs;
using PRIRORA.ControlRoomCore.Plugin.Comms;
using PRIRORA.ControlRoomCore.Constants;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class PluginUiSlotConfigurator
    {
        private static readonly SeverityTraceSource s_trace =new SeverityTraceSource("PluginUISlotConfigurator", SourceLevels.Information);
        /// <summary>
        /// Function objects exist for every host/type pair from construction, before any host is
        /// active, so the Get...FunctionIdsForPlugin methods can report ids at any time. A repeated
        /// type or host regular in the source lists would make Dictionary.Add throw here.
        /// </summary>
        public PluginUiSlotConfigurator()
        {
            foreach (HostedPluginType hostedPluginType in HostedPluginTypeEx.ValidHostedPluginTypes)
            {
                foreach (int hostRegular in ControlRoomConstants.PluginDawHostRegulars)
                {
                    HostAndPlugin hostAndPlugin = new HostAndPlugin(hostRegular, hostedPluginType);
                    // The id name embeds the plugin type and the id carries the host regular, so
                    // each pair gets its own slot-list and manipulator id.
                    FunctionId slotListFunctionId = new FunctionId($"ConnectedPluginManager.{hostedPluginType}", AssignerRegularity.ROHost, hostRegular);
                    ReadonlyPluginInformationListAssignerFunction slotFun = new ReadonlyPluginInformationListAssignerFunction(slotListFunctionId);
                    FunctionId slotManipulatorFunctionId = new FunctionId($"PluginSlotManipulator.{hostedPluginType}", AssignerRegularity.ROHost, hostRegular);
                    PluginSlotManipulatorAssignerFunction manipFun = new PluginSlotManipulatorAssignerFunction(slotManipulatorFunctionId);
                    m_perHostAndPluginFunctions.Add(hostAndPlugin, new ConfigAndInfoFunctions(slotFun, manipFun));
                }
            }
            AddTerminalCommands();
        }

        /// <summary>
        /// Senders that are not PerDawHostPluginInfo are ignored without a trace. The instantiation
        /// data is only queued here; the manager applies it later.
        /// </summary>
        public void PluginHostOnPluginInstanceAdded(object sender, PluginInstanceValueEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"PluginHostOnPluginInstanceAdded called with {e}");
            PerDawHostPluginInfo info = sender as PerDawHostPluginInfo;

            if (info != null)
            {
                ConnectedPluginManager manager = GetConnectedPluginManager(info, e.Regularity);
                if (manager != null)
                {
                    PluginInformationControlsAndFunctions controlsAndFunctions = new PluginInformationControlsAndFunctions(e, manager);
                    // The controls-and-functions object is built against this manager before
                    // queuing, so the queued data already carries the manager it belongs to.
                    manager.EnqueueUpdateData(new PluginInstantiationData(e.RegularAndRegularity, e.DawHost, e.HostWrapper, e.PluginCodeVersion, e.InstantiationTime, controlsAndFunctions));
                }
            }
        }

        /// <summary>
        /// Carries only the plugin identity; the manager decides what to do once the plugin's
        /// functions exist.
        /// </summary>
        public void PluginHostOnPluginFunctionsCreated(object sender, PluginInstanceValueEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"PluginHostOnPluginFunctionsCreated called with {e}");
            PerDawHostPluginInfo info = sender as PerDawHostPluginInfo;

            if (info != null)
            {
                ConnectedPluginManager manager = GetConnectedPluginManager(info, e.Regularity);
                if (manager != null)
                {
                    manager.EnqueueUpdateData(new PluginFunctionsCreatedData(e.RegularAndRegularity));
                }
            }
        }

        /// <summary>
        /// Passes the close reason through so the manager can tell why the plugin disconnected.
        /// </summary>
        public void PluginHostOnPluginInstanceRemoved(object sender, PluginDisconnectingEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"PluginHostOnPluginInstanceRemoved called with {e}");
            PerDawHostPluginInfo info = sender as PerDawHostPluginInfo;

            if (info != null)
            {
                ConnectedPluginManager manager = GetConnectedPluginManager(info, e.Regularity);
                if (manager != null)
                {
                    manager.EnqueueUpdateData(new PluginDisconnectionData(e.RegularAndRegularity, e.ConnectionCloseReason));
                }
            }
        }

        /// <summary>
        /// Returns null in two cases: the regularity maps to no hosted type (NotSet, no trace), or
        /// the pair has no manager because its host is not active (warning trace).
        /// </summary>
        private ConnectedPluginManager GetConnectedPluginManager(PerDawHostPluginInfo host, AssignerRegularity pluginRegularity)
        {
            HostedPluginType hostedPluginType = HostedPluginTypeEx.GetHostedPluginTypeFromPluginRegularity(pluginRegularity);
            if (hostedPluginType != HostedPluginType.NotSet)
            {
                HostAndPlugin hostAndPlugin = new HostAndPlugin(host.Regular, hostedPluginType);
                if (m_perHostAndPluginManagers.TryGetValue(hostAndPlugin, out ConnectedPluginManager manager))
                {
                    return manager;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"GetConnectedPluginManager: No plugin manager for [{hostAndPlugin}] [{pluginRegularity}]");
                }
            }
            return null;
        }

        /// <summary>
        /// Toggles managers with host activity. A repeated active notification logs a duplicate
        /// error per type and keeps the existing managers; a repeated inactive one logs a "could
        /// not remove" error per type.
        /// </summary>
        public void PluginHostOnIsActiveChanged(object sender, EventArgs e)
        {
            PerDawHostPluginInfo host = sender as PerDawHostPluginInfo;

            if (host != null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"PluginHostOnIsActiveChanged called with {host}");
                if (host.IsActive)
                {
                    AddPluginManagersForHost(host);
                }
                else
                {
                    RemovePluginManagerForHost(host);
                }
            }
        }

        /// <summary>
        /// The manager is unsubscribed, removed from the map and disposed, then its slot-list value
        /// is cleared. The function objects stay in m_perHostAndPluginFunctions and are handed to
        /// the next manager created for the same pair.
        /// </summary>
        private void RemovePluginManagerForHost(PerDawHostPluginInfo info)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"RemovePluginManagerForHost called with {info}");
            foreach (HostedPluginType type in info.ExpectedPluginTypes)
            {
                HostAndPlugin hostAndPlugin = new HostAndPlugin(info.Regular, type);
                if (m_perHostAndPluginManagers.TryGetValue(hostAndPlugin, out ConnectedPluginManager manager))
                {
                    manager.UnsubscribeFromFunctions();
                    m_perHostAndPluginManagers.Remove(hostAndPlugin);
                    manager.Dispose();
                    manager.ClearSlotListFunctionValue();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "RemovePluginManagerForHost: Could not remove for {0}", hostAndPlugin);
                }
            }
        }

        /// <summary>
        /// Creates at most one manager per expected type. Pairs that already have a manager, or
        /// whose host regular has no prebuilt functions because it is not in PluginDawHostRegulars,
        /// are skipped with an error trace.
        /// </summary>
        private void AddPluginManagersForHost(PerDawHostPluginInfo info)
        {
            foreach (HostedPluginType type in info.ExpectedPluginTypes)
            {
                HostAndPlugin hostAndPlugin = new HostAndPlugin(info.Regular, type);
                if (m_perHostAndPluginManagers.ContainsKey(hostAndPlugin) == false)
                {
                    ConfigAndInfoFunctions fun = GetFunctionsForHostAndPlugin(hostAndPlugin);
                    if (fun != null)
                    {
                        ConnectedPluginManager newManager = new ConnectedPluginManager(hostAndPlugin.PluginType, hostAndPlugin.HostRegular, info.DawHostType, fun);
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "AddPluginManagersForHost: adding {0} for {1}", newManager, hostAndPlugin);
                        m_perHostAndPluginManagers.Add(hostAndPlugin, newManager);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"AddPluginManagersForHost: Not adding slot config for {hostAndPlugin} as functions are missing...");
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "AddPluginManagersForHost: Cannot add a duplicate instance for {0}", hostAndPlugin);
                }
            }
        }

        private ConfigAndInfoFunctions GetFunctionsForHostAndPlugin(HostAndPlugin hostAndPlugin)
        {
            if (m_perHostAndPluginFunctions.TryGetValue(hostAndPlugin, out ConfigAndInfoFunctions fun))
            {
                return fun;
            }
            s_trace.TraceEvent(TraceEventType.Error, 0, $"Cannot get a valid set of functions for {hostAndPlugin}");
            return null;
        }

        /// <summary>
        /// Walks the configured host regulars, not the active hosts, so ids are returned whether or
        /// not a manager exists. A type with no prebuilt functions yields an empty array and one
        /// error trace per host.
        /// </summary>
        public FunctionId[] GetSlotListFunctionIdsForPlugin(HostedPluginType pluginType)
        {
            List<FunctionId> idList = new List<FunctionId>();
            foreach (int hostRegular in ControlRoomConstants.PluginDawHostRegulars)
            {
                HostAndPlugin hostAndPlugin = new HostAndPlugin(hostRegular, pluginType);
                ConfigAndInfoFunctions fun = GetFunctionsForHostAndPlugin(hostAndPlugin);
                if (fun != null)
                {
                    idList.Add(fun.SlotListFunc.Id);
                }
            }
            return idList.ToArray();
        }

        /// <summary>
        /// Mirrors GetSlotListFunctionIdsForPlugin but returns the manipulator function ids.
        /// </summary>
        public FunctionId[] GetSlotManipulatorFunctionIdsForPlugin(HostedPluginType pluginType)
        {
            List<FunctionId> idList = new List<FunctionId>();
            foreach (int hostRegular in ControlRoomConstants.PluginDawHostRegulars)
            {
                HostAndPlugin hostAndPlugin = new HostAndPlugin(hostRegular, pluginType);
                ConfigAndInfoFunctions fun = GetFunctionsForHostAndPlugin(hostAndPlugin);
                if (fun != null)
                {
                    idList.Add(fun.SlotManipulatorFunc.Id);
                }
            }
            return idList.ToArray();
        }

        /// <summary>
        /// Registers the commands under the "PluginPositions" level of the shared interpreter. The
        /// argument names given here must match the names the handlers read back.
        /// </summary>
        private void AddTerminalCommands()
        {
            CmdLevel cmdLevel = Singleton<Interp>.Instance.FindOrAddLevel("PluginPositions", "Plugin Position Commands");
            cmdLevel.AddCmd(new Cmd("Info", "Show some info.", InfoCmd));
            cmdLevel.AddCmd(new Cmd("Show", "Show details on a host and type.", ShowCmd,
                                    new MandatoryArgument("HostNum", "DAW host number"),
                                    new MandatoryArgument("PluginType", "Plugin Type")));
            cmdLevel.AddCmd(new Cmd("Move", "Move a plugin.", SetCmd,
                                    new MandatoryArgument("HostNum", "DAW host number"),
                                    new MandatoryArgument("PluginType", "Plugin Type"),
                                    new MandatoryArgument("SourceSlot", "slot source"),
                                    new MandatoryArgument("DestSlot", "slot dest")));
            cmdLevel.AddCmd(new Cmd("Reset", "Reset positions.", ResetCmd,
                                    new MandatoryArgument("HostNum", "DAW host number"),
                                    new MandatoryArgument("PluginType", "Plugin Type")));
            cmdLevel.AddCmd(new Cmd("ShowAll", "Show all information on the terminal", ShowAllCmd));
        }

        void ShowAllCmd()
        {
            Show("");
        }

        /// <summary>
        /// Prints every active manager, passing a deeper indent to each manager's own Show.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine($"{preamble}Plugin Managers:");
            foreach (KeyValuePair<HostAndPlugin, ConnectedPluginManager> kvp in m_perHostAndPluginManagers)
            {
                Console.WriteLine();
                Console.WriteLine($"{preamble}  Manager for HostRegular:{kvp.Key.HostRegular} PluginType:{kvp.Key.PluginType}:");
                kvp.Value.Show(preamble + "    ");
            }
        }

        void InfoCmd()
        {
            Console.WriteLine($"There are {m_perHostAndPluginManagers.Count} configs");
            foreach (ConnectedPluginManager manager in m_perHostAndPluginManagers.Values)
            {
                Console.WriteLine($"{manager.SlotListFunctionId}");
            }
        }

        /// <summary>
        /// Arguments are checked in order (host, type, source, destination), and the first bad one
        /// prints a message and stops. The move is queued rather than applied, and slot numbers are
        /// not range-checked here.
        /// </summary>
        void SetCmd(UserArgumentValues args)
        {
            HostAndPlugin hostAndPlugin = GetHostAndPluginFromUserArgs(args);
            if (hostAndPlugin != null)
            {
                if (args.GetInt32ValueForArgument("SourceSlot", out int src))
                {
                    if (args.GetInt32ValueForArgument("DestSlot", out int dest))
                    {
                        if (m_perHostAndPluginManagers.TryGetValue(hostAndPlugin, out ConnectedPluginManager manager))
                        {
                            manager.EnqueueUpdateData(new PluginMoveData(src, dest));
                        }
                        else
                        {
                            Console.WriteLine("Unknown host/plugin!");
                        }
                    }
                    else
                    {
                        Console.WriteLine("Bad/missing dest");
                    }
                }
                else
                {
                    Console.WriteLine("Bad/missing source");
                }
            }
        }

        /// <summary>
        /// Finds only active managers; a valid pair whose host is inactive prints "Unknown
        /// host/plugin!".
        /// </summary>
        void ShowCmd(UserArgumentValues args)
        {
            HostAndPlugin hostAndPlugin = GetHostAndPluginFromUserArgs(args);

            if (hostAndPlugin != null)
            {

                if (m_perHostAndPluginManagers.TryGetValue(hostAndPlugin, out ConnectedPluginManager manager))
                {
                    Console.WriteLine($"{manager.SlotListFunctionId}:{manager.ToString()}");
                }
                else
                {
                    Console.WriteLine("Unknown host/plugin!");
                }
            }
        }

        /// <summary>
        /// Queues a renumbering of all plugins by instantiation time on the chosen manager; the
        /// work happens when the manager processes its queue.
        /// </summary>
        void ResetCmd(UserArgumentValues args)
        {
            HostAndPlugin hostAndPlugin = GetHostAndPluginFromUserArgs(args);
            if (hostAndPlugin != null)
            {
                if (m_perHostAndPluginManagers.TryGetValue(hostAndPlugin, out ConnectedPluginManager manager))
                {
                    Console.WriteLine($"Renumbering: {manager.SlotListFunctionId}");
                    manager.EnqueueUpdateData(new NumberAllPluginsByInstantiationTimeData());
                }
                else
                {
                    Console.WriteLine("Unknown host/plugin!");
                }
            }
        }

        /// <summary>
        /// Returns null after printing which argument was bad, so callers only need to check for
        /// null.
        /// </summary>
        private HostAndPlugin GetHostAndPluginFromUserArgs(UserArgumentValues args)
        {
            if (args.GetInt32ValueForArgument("HostNum", out int host))
            {
                if (args.GetEnumValueForArgument("PluginType", out HostedPluginType pluginType))
                {
                    return new HostAndPlugin(host, pluginType);
                }
                else
                {
                    Console.WriteLine("Bad/missing plugin type");
                }
            }
            else
            {
                Console.WriteLine("Bad/missing host number");
            }
            return null;
        }

        /// <summary>
        /// Dictionary key for a host regular and plugin type. Lookups build a new instance each
        /// time, so the value-based Equals and GetHashCode are what make them find existing
        /// entries.
        /// </summary>
        private class HostAndPlugin
        {
            public HostAndPlugin(int hostRegular, HostedPluginType pluginType)
            {
                HostRegular = hostRegular;
                PluginType = pluginType;
            }

            public int HostRegular { get; }
            public HostedPluginType PluginType { get; }

            public bool Equals(HostAndPlugin other)
            {
                if (other != null)
                {
                    // Requires the exact same runtime type, so an instance of a derived type never
                    // equals a base instance.
                    if (other.GetType() != GetType())
                    {
                        return false;
                    }

                    return PluginType.Equals(other.PluginType) && HostRegular.Equals(other.HostRegular);
                }
                else
                {
                    return false;
                }
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(this, obj)) return true;
                return Equals(obj as HostAndPlugin);
            }

            public override int GetHashCode()
            {
                // Shifts the type left by ten bits and adds the host; for example, type value 2
                // with host 3 gives 2048 + 3 = 2051. Equal keys always hash alike; any collisions
                // only slow lookups.
                return (((int)PluginType) << 10) + HostRegular;
            }

            public override string ToString()
            {
                return PluginType.ToString() + " " + HostRegular.ToString();
            }
        }

        /// <summary>
        /// Holds entries only for pairs whose host is currently active; AddPluginManagersForHost
        /// adds them and RemovePluginManagerForHost removes them.
        /// </summary>
        private readonly Dictionary<HostAndPlugin, ConnectedPluginManager> m_perHostAndPluginManagers = new Dictionary<HostAndPlugin, ConnectedPluginManager>();
        /// <summary>
        /// Filled once in the constructor and never changed afterwards.
        /// </summary>
        private readonly Dictionary<HostAndPlugin, ConfigAndInfoFunctions> m_perHostAndPluginFunctions = new Dictionary<HostAndPlugin, ConfigAndInfoFunctions>();
    }
}
