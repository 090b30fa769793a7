/*
 * Keeps one set of assigner functions per DAW host regular and hosted plugin type, all built in
 * the constructor. It also keeps a ConnectedPluginManager for each pair, which exists only while
 * that host is active. PluginHostOnIsActiveChanged creates or tears down the managers for a host's
 * expected plugin types, reusing the stored functions. The instance-added, functions-created and
 * instance-removed handlers route each event to the matching manager as queued update data rather
 * than acting directly. The slot-list and slot-manipulator ID lookups read only the function sets,
 * so they answer even for hosts with no manager. A terminal command level lets an operator show,
 * move and renumber plugin slots through the same update queue.
 */
using JetBrains.Annotations;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Plugin.Comms;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class ConnectedPluginManagerStore
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ConnectedPluginManagerStore), SourceLevels.Information);

        public ConnectedPluginManagerStore()
        {
            // One function set is built for each host regular in PluginDawHostRegulars and each
            // valid plugin type. A host whose regular is not in that list can never get a manager,
            // because AddPluginManagersForHost finds no functions for it.
            foreach (int hostRegular in ControlRoomConstants.PluginDawHostRegulars)
            {
                // Built once per host and shared by that host's entries, but only the ChannelStrip
                // entry below receives it; every other plugin type's set gets null in its place.
                ReadonlyBoolAssignerFunction supportsPluginWrapperConfigFunc = new ReadonlyBoolAssignerFunction("CurrentPluginsSupportVst3Extensions", AssignerRegularity.Local, hostRegular);

                foreach (HostedPluginType pluginType in HostedPluginTypeEx.ValidHostedPluginTypes)
                {
                    var hostAndPlugin = new HostAndPlugin(hostRegular, pluginType);

                    //  Make functions for this host/pluginType pair.
                    ReadonlyPluginInformationListAssignerFunction pluginInformationListFunc =
                        new ReadonlyPluginInformationListAssignerFunction(new FunctionId($"ConnectedPluginManager.{pluginType}", AssignerRegularity.Local, hostRegular));

                    // Function IDs embed the plugin type name and are local to this host regular,
                    // so each host/type pair has its own distinct list and manipulator functions.
                    PluginSlotManipulatorAssignerFunction controlFunc =
                        new PluginSlotManipulatorAssignerFunction(new FunctionId($"PluginSlotManipulator.{pluginType}", AssignerRegularity.Local, hostRegular));

                    ReadonlyStringAssignerFunction pluginFilenameFuncForMismatch =
                        new ReadonlyStringAssignerFunction($"PluginWrapperMismatch.{pluginType}", AssignerRegularity.Local, hostRegular);

                    // Dictionary.Add throws on a repeated key, so PluginDawHostRegulars and
                    // ValidHostedPluginTypes must each be free of duplicates.
                    m_perHostAndPluginFunctions.Add(hostAndPlugin,
                        new ConfigAndInfoFunctions(pluginInformationListFunc,
                            controlFunc, pluginFilenameFuncForMismatch,
                            pluginType == HostedPluginType.ChannelStrip ? supportsPluginWrapperConfigFunc : null));
                }
            }

            // Registers the PluginPositions commands on the shared interpreter each time a store
            // is constructed.
            AddTerminalCommands();
        }

        /// <summary>
        /// Wraps the event in a PluginInformationControlsAndFunctions bound to the manager, then
        /// queues it with the instance's regular, host, wrapper, code version and instantiation
        /// time. Events from senders that are not PerDawHostPluginInfo, from unmapped regularities,
        /// or for hosts without a manager are dropped.
        /// </summary>
        public void PluginHostOnPluginInstanceAdded(
            [CanBeNull] [UsedImplicitly(ImplicitUseKindFlags.Access)] object sender,
            PluginInstanceValueEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"PluginHostOnPluginInstanceAdded called with {e}");

            if (sender is PerDawHostPluginInfo host)
            {
                var pluginManager = GetConnectedPluginManager(host, e.Regularity);

                if (pluginManager != null)
                {
                    var infoAssigner = new PluginInformationControlsAndFunctions(e, pluginManager);
                    pluginManager.EnqueueUpdateData(new PluginInstantiationData(e.RegularAndRegularity, e.Host, e.HostWrapper, e.PluginCodeVersion, e.InstantiationTime, infoAssigner));
                }
            }
        }

        public void PluginHostOnPluginFunctionsCreated([CanBeNull] [UsedImplicitly(ImplicitUseKindFlags.Access)] object sender, PluginInstanceValueEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"PluginHostOnPluginFunctionsCreated called with {e}");

            if (sender is PerDawHostPluginInfo host)
            {
                // The null-conditional drops the event when the host has no manager for this
                // plugin type or the regularity maps to no type.
                GetConnectedPluginManager(host, e.Regularity)?.EnqueueUpdateData(new PluginFunctionsCreatedData(e.RegularAndRegularity));
            }
        }

        public void PluginHostOnPluginInstanceRemoved(
            [CanBeNull] [UsedImplicitly(ImplicitUseKindFlags.Access)] object sender,
            PluginDisconnectingEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"PluginHostOnPluginInstanceRemoved called with {e}");

            if (sender is PerDawHostPluginInfo host)
            {
                // The disconnection is queued together with its close reason; as with the other
                // handlers, nothing happens if no manager matches.
                GetConnectedPluginManager(host, e.Regularity)?.EnqueueUpdateData(new PluginDisconnectionData(e.RegularAndRegularity, e.ConnectionCloseReason));
            }
        }

        /// <summary>
        /// Maps the plugin's regularity to a HostedPluginType and looks up the manager for that
        /// type on the sender's host regular. A NotSet type returns null without any trace. A known
        /// type with no manager, for example an event that arrives after the host went inactive,
        /// logs a warning and returns null.
        /// </summary>
        private ConnectedPluginManager GetConnectedPluginManager(PerDawHostPluginInfo host, AssignerRegularity pluginRegularity)
        {
            var pluginType = HostedPluginTypeEx.GetHostedPluginTypeFromPluginRegularity(pluginRegularity);
            if (pluginType != HostedPluginType.NotSet)
            {
                var hostAndPlugin = new HostAndPlugin(host.Regular, pluginType);

                if (m_perHostAndPluginManagers.TryGetValue(hostAndPlugin, out var connectedPluginManager))
                {
                    return connectedPluginManager;
                }

                s_trace.TraceEvent(TraceEventType.Warning, 0, $"GetConnectedPluginManager: No plugin manager for [{hostAndPlugin}] [{pluginRegularity}]");
            }

            return null;
        }

        /// <summary>
        /// Reads IsActive when the event is handled: an active host gets managers for each expected
        /// plugin type, and an inactive host loses them. A repeated event with the same state
        /// reaches the duplicate or could-not-remove error traces instead of changing anything.
        /// </summary>
        public void PluginHostOnIsActiveChanged(
            [CanBeNull] [UsedImplicitly(ImplicitUseKindFlags.Access)] object sender,
            EventArgs e)
        {
            var info = sender as PerDawHostPluginInfo;
            if (info != null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"PluginHostOnIsActiveChanged called with {info}");

                if (info.IsActive)
                {
                    AddPluginManagersForHost(info);
                }
                else
                {
                    RemovePluginManagerForHost(info);
                }
            }
        }

        private void RemovePluginManagerForHost(PerDawHostPluginInfo info)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"RemovePluginManagerForHost called with {info}");

            foreach (HostedPluginType pluginType in info.ExpectedPluginTypes)
            {
                var hostAndPlugin = new HostAndPlugin(info.Regular, pluginType);

                if (m_perHostAndPluginManagers.TryGetValue(hostAndPlugin, out var connectedPluginManager))
                {
                    // The manager is unsubscribed from its functions before it is removed from the
                    // dictionary and disposed, so later events for this pair find no manager and
                    // are dropped in GetConnectedPluginManager.
                    connectedPluginManager.UnsubscribeFromFunctions();
                    m_perHostAndPluginManagers.Remove(hostAndPlugin);
                    connectedPluginManager.Dispose();

                    connectedPluginManager.ClearSlotListFunctionValue();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "RemovePluginManagerForHost: Could not remove for {0}", hostAndPlugin);
                }
            }
        }

        /// <summary>
        /// Creates a manager for each expected plugin type of the host, using the function set
        /// prebuilt in the constructor. An existing manager for a pair is kept and an error traced,
        /// not replaced. A pair with no function set, because its host regular or type was not
        /// covered by the constructor, gets no manager.
        /// </summary>
        private void AddPluginManagersForHost(PerDawHostPluginInfo info)
        {
            foreach (HostedPluginType pluginType in info.ExpectedPluginTypes)
            {
                var hostAndPlugin = new HostAndPlugin(info.Regular, pluginType);

                if (!m_perHostAndPluginManagers.ContainsKey(hostAndPlugin))
                {
                    var functions = GetFunctionsForHostAndPlugin(hostAndPlugin);

                    if (functions != null)
                    {
                        var manager = new ConnectedPluginManager(hostAndPlugin.PluginType, hostAndPlugin.HostRegular, info.HostType,
                            functions);
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "AddPluginManagersForHost: adding {0} for {1}", manager, hostAndPlugin);
                        m_perHostAndPluginManagers.Add(hostAndPlugin, manager);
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

        /// <summary>
        /// Returns null when the pair was not built in the constructor; callers treat null as a
        /// reason to skip the pair.
        /// </summary>
        private ConfigAndInfoFunctions GetFunctionsForHostAndPlugin(HostAndPlugin hostAndPluginRegular)
        {
            if (m_perHostAndPluginFunctions.TryGetValue(hostAndPluginRegular, out var functions))
            {
                return functions;
            }
            s_trace.TraceEvent(TraceEventType.Error, 0, $"Cannot get a valid set of functions for {hostAndPluginRegular}");
            return null;
        }

        /// <summary>
        /// Collects this plugin type's slot-list function ID for every configured host regular,
        /// whether or not that host is active, in PluginDawHostRegulars order. Example: with two
        /// host regulars configured and a valid type, two IDs come back; for a type outside
        /// ValidHostedPluginTypes the list is empty.
        /// </summary>
        public IEnumerable<FunctionId> GetSlotListFunctionIdsForPlugin(HostedPluginType pluginType)
        {
            var functionIds = new List<FunctionId>();
            foreach (int hostRegular in ControlRoomConstants.PluginDawHostRegulars)
            {
                var hostAndPlugin = new HostAndPlugin(hostRegular, pluginType);
                if (GetFunctionsForHostAndPlugin(hostAndPlugin) is ConfigAndInfoFunctions functions)
                {
                    functionIds.Add(functions.SlotListFunc.Id);
                }
            }
            return functionIds;
        }

        /// <summary>
        /// Walks the host regulars in the same way as GetSlotListFunctionIdsForPlugin but collects
        /// slot-manipulator function IDs, and returns them as an array.
        /// </summary>
        public FunctionId[] GetSlotManipulatorFunctionIdsForPlugin(HostedPluginType pluginType)
        {
            var functionIds = new List<FunctionId>();
            foreach (int hostRegular in ControlRoomConstants.PluginDawHostRegulars)
            {
                var hostAndPlugin = new HostAndPlugin(hostRegular, pluginType);
                if (GetFunctionsForHostAndPlugin(hostAndPlugin) is ConfigAndInfoFunctions functions)
                {
                    functionIds.Add(functions.SlotManipulatorFunc.Id);
                }
            }
            return functionIds.ToArray();
        }

        /// <summary>
        /// The argument names registered here, HostNum, PluginType, SourceSlot and DestSlot, are
        /// the keys the handlers read back from UserArgumentValues, so renaming one means changing
        /// both places.
        /// </summary>
        private void AddTerminalCommands()
        {
            var posLevel = Singleton<Interp>.Instance.FindOrAddLevel("PluginPositions", "Plugin Position Commands");

            posLevel.AddCmd(new Cmd("Show", "Show details on a host and type.", ShowCmd,
                 new MandatoryArgument("HostNum", "DAW host number"),
                 new MandatoryArgument("PluginType", "Plugin Type")));

            posLevel.AddCmd(new Cmd("Move", "Move a plugin.", SetCmd, new MandatoryArgument("HostNum", "DAW host number"),
                 new MandatoryArgument("PluginType", "Plugin Type"), new MandatoryArgument("SourceSlot", "slot source"),
                 new MandatoryArgument("DestSlot", "slot dest")));

            posLevel.AddCmd(new Cmd("Reset", "Reset positions.", ResetCmd,
                new MandatoryArgument("HostNum", "DAW host number"), new MandatoryArgument("PluginType", "Plugin Type")));

            posLevel.AddCmd(new Cmd("ShowAll", "Show all information on the terminal", ShowAllCmd));
        }

        /// <summary>
        /// Prints every active manager with no indent.
        /// </summary>
        private void ShowAllCmd()
        {
            Show("");
        }

        /// <summary>
        /// Prints each active manager under a heading for its host regular and plugin type,
        /// indenting its details four spaces beyond the caller's preamble. With no active hosts,
        /// only the title line appears.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine(preamble + "Plugin Managers:");
            foreach (var entry in m_perHostAndPluginManagers)
            {
                Console.WriteLine();
                Console.WriteLine($"{preamble}  Manager for HostRegular:{entry.Key.HostRegular} PluginType:{entry.Key.PluginType}:");
                entry.Value.Show(preamble + "    ");
            }
        }

        /// <summary>
        /// Checks the host and type, the source slot, the destination slot and finally the manager,
        /// stopping with a console message at the first failure. It then only queues the move; the
        /// manager performs the actual reordering when it processes the update.
        /// </summary>
        private void SetCmd(UserArgumentValues args)
        {
            var hostAndPlugin = GetHostAndPluginFromUserArgs(args);
            if (hostAndPlugin == null)
            {
                return;
            }

            if (!args.GetInt32ValueForArgument("SourceSlot", out var sourceSlot))
            {
                Console.WriteLine("Bad/missing source");
                return;
            }

            if (!args.GetInt32ValueForArgument("DestSlot", out var destSlot))
            {
                Console.WriteLine("Bad/missing dest");
                return;
            }

            if (!m_perHostAndPluginManagers.TryGetValue(hostAndPlugin, out var pluginManager))
            {
                Console.WriteLine("Unknown host/plugin!");
                return;
            }
            pluginManager.EnqueueUpdateData(new PluginMoveData(sourceSlot, destSlot));
        }

        /// <summary>
        /// Prints the manager's ToString, then its detailed Show output with no indent.
        /// </summary>
        private void ShowCmd(UserArgumentValues args)
        {
            var hostAndPlugin = GetHostAndPluginFromUserArgs(args);
            if (hostAndPlugin == null)
            {
                return;
            }

            if (!m_perHostAndPluginManagers.TryGetValue(hostAndPlugin, out var pluginManager))
            {
                Console.WriteLine("Unknown host/plugin!");
                return;
            }
            Console.WriteLine($"{pluginManager}");
            pluginManager.Show("");
        }

        /// <summary>
        /// Queues a renumbering of every plugin on the chosen manager by instantiation time; the
        /// console line only reports which manager was asked.
        /// </summary>
        private void ResetCmd(UserArgumentValues args)
        {
            var hostAndPlugin = GetHostAndPluginFromUserArgs(args);
            if (hostAndPlugin == null)
            {
                return;
            }

            if (!m_perHostAndPluginManagers.TryGetValue(hostAndPlugin, out var pluginManager))
            {
                Console.WriteLine("Unknown host/plugin!");
                return;
            }

            Console.WriteLine($"Renumbering: {pluginManager}");
            pluginManager.EnqueueUpdateData(new NumberAllPluginsByInstantiationTimeData());
        }

        /// <summary>
        /// HostNum is used directly as the host regular, and PluginType must parse as a
        /// HostedPluginType. On either failure a message is printed and null returned, which each
        /// caller treats as a reason to stop.
        /// </summary>
        private HostAndPlugin GetHostAndPluginFromUserArgs(UserArgumentValues args)
        {
            if (!args.GetInt32ValueForArgument("HostNum", out var host))
            {
                Console.WriteLine("Bad/missing host number");
                return null;
            }

            if (!args.GetEnumValueForArgument<HostedPluginType>("PluginType", out var pluginType))
            {
                Console.WriteLine("Bad/missing plugin type");
                return null;
            }

            return new HostAndPlugin(host, pluginType);
        }

        /// <summary>
        /// Holds managers only for currently active hosts; its keys change with IsActive events.
        /// </summary>
        readonly Dictionary<HostAndPlugin, ConnectedPluginManager> m_perHostAndPluginManagers = new Dictionary<HostAndPlugin, ConnectedPluginManager>();
        /// <summary>
        /// Filled once in the constructor and not changed afterwards, so function sets outlive the
        /// managers that use them.
        /// </summary>
        private readonly Dictionary<HostAndPlugin, ConfigAndInfoFunctions> m_perHostAndPluginFunctions = new Dictionary<HostAndPlugin, ConfigAndInfoFunctions>();

        /// <summary>
        /// Dictionary key for a host regular and plugin type pair, with value equality over both
        /// fields rather than reference equality.
        /// </summary>
        class HostAndPlugin
        {
            public HostAndPlugin(int hostRegular, HostedPluginType pluginType)
            {
                HostRegular = hostRegular;
                PluginType = pluginType;
            }

            public int HostRegular { get; }
            public HostedPluginType PluginType { get; }

            [Obfuscation(Exclude = true, Feature = "renaming")]
            public bool Equals(HostAndPlugin other)
            {
                if (other == null)
                {
                    return false;
                }
                // Requiring the same runtime type keeps an instance of a derived type from
                // comparing equal to a plain HostAndPlugin.
                if (other.GetType() != GetType())
                {
                    return false;
                }
                return PluginType.Equals(other.PluginType) && HostRegular.Equals(other.HostRegular);
            }

            [Obfuscation(Exclude = true, Feature = "renaming")]
            public override bool Equals(object obj)
            {
                return ReferenceEquals(this, obj) || Equals(obj as HostAndPlugin);
            }

            [Obfuscation(Exclude = true, Feature = "renaming")]
            public override int GetHashCode()
            {
                // Equal keys always give equal hashes, as Dictionary requires, while distinct keys
                // may share one. Example: a plugin type whose value is 2 on host regular 1 gives 2
                // shifted left by 11, which is 4096.
                return (int)PluginType << (10 + HostRegular);
            }

            [Obfuscation(Exclude = true, Feature = "renaming")]
            public override string ToString()
            {
                // Used in the trace and error messages, for example "ChannelStrip 1".
                return PluginType + " " + HostRegular;
            }
        }
    }
}
