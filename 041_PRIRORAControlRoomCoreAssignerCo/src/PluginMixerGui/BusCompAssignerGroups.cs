/*
 * Builds the assigner groups for the bus comp part of the plugin mixer GUI, then swaps plugin
 * function groups in and out of them as the selection or slot order changes. The constructor
 * builds one group pair for the selected slot and one pair per thumbnail slot, registers each pair
 * with GroupManager, and then adds the diagnostic terminal commands. Each of those function groups
 * holds one blank swap point per valid bus comp plugin type. Later, in
 * HandleSelectedBusCompChanged and HandlePluginSlotOrderChanged, the point for the matching plugin
 * type receives a cached plugin function group and every other point gets the blank id. Plugin
 * function groups are built on first need, cached by type and regular under a lock, and reused
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui.GroupBuilders;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui
{
    public class BusCompAssignerGroups
    {
        /// <summary>
        /// Function group for the single selected bus comp slot. It is built once at the first
        /// BusCompSlot regular and re-swapped on every selection change.
        /// </summary>
        private readonly FunctionGroup m_busCompSlotFunctionGroup = new FunctionGroup("BusCompSlotFunctionGroup",
            AssignerRegularity.BusCompSlot, s_busCompSlotRegular);

        /// <summary>
        /// Cache of selected-slot plugin function groups, keyed by plugin type and regular.
        /// Reselecting a plugin reuses its group instead of building another. Access is guarded by
        /// the lock below.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, FunctionGroup> m_busCompPluginFunctionGroupsByPluginTypeAndRegular
            = new Dictionary<RegularAndRegularity, FunctionGroup>();
        private readonly object m_busCompPluginFunctionGroupsLock = new object();

        /// <summary>
        /// Holds one function group per thumbnail slot, indexed by ToIndex of the slot regular. It
        /// is sized from the regular count, filled during construction, and shared by reference
        /// with the list command.
        /// </summary>
        private readonly FunctionGroup[] m_busCompThumbnailSlotFunctionGroups =
            new FunctionGroup[AssignerRegularityHelper.NumRegulars(AssignerRegularity.BusCompThumbnailSlot)];

        /// <summary>
        /// Separate cache for thumbnail plugin function groups. The builder makes thumbnail
        /// variants of these, so they cannot be shared with the selected-slot cache.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, FunctionGroup>
            m_busCompThumbnailPluginFunctionGroupsByPluginTypeAndRegular
                = new Dictionary<RegularAndRegularity, FunctionGroup>();

        private readonly object m_busCompThumbnailPluginFunctionGroupsLock = new object();

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(BusCompAssignerGroups), SourceLevels.Information);

        /// <summary>
        /// This is static, so it is already set when the instance field initializer for the
        /// selected slot function group reads it.
        /// </summary>
        private static readonly int s_busCompSlotRegular = AssignerRegularityHelper.Min(AssignerRegularity.BusCompSlot);

        private static readonly IReadOnlyCollection<AssignerRegularity> s_validBusCompPluginRegularities =
            ControlRoomConstants.ValidBusCompPluginRegularities;

        public BusCompAssignerGroups()
        {
            // The thumbnail array is filled here, before AddTerminalCommands hands it to the list
            // command.
            BuildAndAssignBusCompGroups();
            BuildAndAssignBusCompThumbnailGroups();
            AddTerminalCommands();
        }

        private void BuildAndAssignBusCompGroups()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "BuildAndAssignBusCompGroups called.");
            var busCompSlotControlGroup = new ControlGroup(
                "BusCompSlotControlGroup",
                AssignerRegularity.BusCompSlot,
                s_busCompSlotRegular);
            var busCompPluginSlotControlGroup =
                BusCompPluginGroupBuilders.GetBuilder(AssignerRegularity.BusCompPlugin).BuildPluginControlGroup(s_busCompSlotRegular);
            // The plugin control group is nested inside the slot control group, so the assignment
            // below covers both.
            busCompSlotControlGroup.AddControlGroup(busCompPluginSlotControlGroup);

            // Adds one blank swap point per plugin type. Later Swap calls then have a named point
            // to target for each type, even before any plugin is selected.
            foreach (var pluginType in s_validBusCompPluginRegularities)
            {
                var swapPoint = BusCompPluginGroupBuilders.BuildSwapPoint(pluginType);
                m_busCompSlotFunctionGroup.AddBlankFunctionGroup(swapPoint);
            }

            Singleton<GroupManager>.Instance.Assign(busCompSlotControlGroup, m_busCompSlotFunctionGroup);
        }

        private void BuildAndAssignBusCompThumbnailGroups()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "BuildAndAssignBusCompThumbnailGroups called.");
            // Repeats the selected-slot structure once per thumbnail slot regular, but each slot
            // gets its own function group, stored at its index for later swaps.
            foreach (var thumbnailSlotRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BusCompThumbnailSlot))
            {
                var busCompThumbnailSlotControlGroup = new ControlGroup(
                    "BusCompThumbnailSlotControlGroup",
                    AssignerRegularity.BusCompThumbnailSlot,
                    thumbnailSlotRegular);

                var busCompThumbnailPluginSlotControlGroup =
                    BusCompPluginGroupBuilders.GetBuilder(AssignerRegularity.BusCompPlugin)
                        .BuildPluginThumbnailControlGroup(thumbnailSlotRegular);
                busCompThumbnailSlotControlGroup.AddControlGroup(busCompThumbnailPluginSlotControlGroup);

                var index = AssignerRegularityHelper.ToIndex(AssignerRegularity.BusCompThumbnailSlot, thumbnailSlotRegular);
                var busCompThumbnailSlotFunctionGroup = new FunctionGroup(
                    "BusCompThumbnailSlotFunctionGroup",
                    AssignerRegularity.BusCompThumbnailSlot,
                    thumbnailSlotRegular);

                foreach (var pluginType in s_validBusCompPluginRegularities)
                {
                    var swapPoint = BusCompPluginGroupBuilders.BuildSwapPoint(pluginType);
                    busCompThumbnailSlotFunctionGroup.AddBlankFunctionGroup(swapPoint);
                }
                m_busCompThumbnailSlotFunctionGroups[index] = busCompThumbnailSlotFunctionGroup;

                Singleton<GroupManager>.Instance.Assign(busCompThumbnailSlotControlGroup, busCompThumbnailSlotFunctionGroup);
            }
        }

        public void HandlePluginSlotOrderChanged(List<RegularAndRegularity> pluginSlotOrder)
        {
            // The order may be shorter than the number of thumbnail slots, but it must not be
            // longer, because each entry is placed in the slot at the same index.
            PriroraAssert.Assert(pluginSlotOrder.Count <= AssignerRegularityHelper.NumRegulars(AssignerRegularity.BusCompThumbnailSlot));
            foreach (var thumbnailSlotRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BusCompThumbnailSlot))
            {
                var index = AssignerRegularityHelper.ToIndex(AssignerRegularity.BusCompThumbnailSlot, thumbnailSlotRegular);
                // Example: with four thumbnail slots and an order of two entries, indexes 0 and 1
                // get plugin groups and indexes 2 and 3 fall through to the blanking branch.
                if (index < pluginSlotOrder.Count)
                {
                    var regularAndRegularity = pluginSlotOrder[index];
                    var pluginTypeAndRegular = new RegularAndRegularity(regularAndRegularity.Regularity, regularAndRegularity.Regular);

                    var groupsThumbnailSlotFunctionGroup = m_busCompThumbnailSlotFunctionGroups[index];

                    FunctionGroup busCompThumbnailPluginFunctionGroup;
                    var created = false;
                    lock(m_busCompThumbnailPluginFunctionGroupsLock)
                    {
                        // Lookup and insertion share one lock, so two callers cannot build and add
                        // the same key twice.
                        if (!m_busCompThumbnailPluginFunctionGroupsByPluginTypeAndRegular.TryGetValue(pluginTypeAndRegular,
                                out busCompThumbnailPluginFunctionGroup))
                        {
                            busCompThumbnailPluginFunctionGroup = BusCompPluginGroupBuilders.GetBuilder(AssignerRegularity.BusCompPlugin)
                                .BuildPluginThumbnailFunctionGroup(pluginTypeAndRegular.Regular);
                            m_busCompThumbnailPluginFunctionGroupsByPluginTypeAndRegular.Add(pluginTypeAndRegular, busCompThumbnailPluginFunctionGroup);
                            created = true;
                        }
                    }
                    s_trace.TraceEvent(TraceEventType.Verbose,
                        created
                            ? $"Created new bus comp plugin thumbnail FunctionGroup: {pluginTypeAndRegular}"
                            : $"Retrieved previously created bus comp plugin thumbnail FunctionGroup: {pluginTypeAndRegular}");

                    foreach (var pluginType in s_validBusCompPluginRegularities)
                    {
                        var swapPoint = BusCompPluginGroupBuilders.BuildSwapPoint(pluginType);
                        // Only the swap point for this entry's plugin type receives the group.
                        // Every other type is blanked, so a slot shows at most one plugin.
                        var id = pluginType == regularAndRegularity.Regularity ? busCompThumbnailPluginFunctionGroup.Id : FunctionGroup.BlankFunctionGroupId;
                        groupsThumbnailSlotFunctionGroup.Swap(swapPoint, id);
                    }
                }
                else
                {
                    // Thumbnail slots past the end of the order are cleared by blanking every swap
                    // point.
                    var groupsThumbnailSlotFunctionGroup = m_busCompThumbnailSlotFunctionGroups[index];
                    foreach (var pluginType in s_validBusCompPluginRegularities)
                    {
                        var swapPoint = BusCompPluginGroupBuilders.BuildSwapPoint(pluginType);
                        groupsThumbnailSlotFunctionGroup.Swap(swapPoint, FunctionGroup.BlankFunctionGroupId);
                    }
                }
            }
        }

        public void HandleSelectedBusCompChanged(RegularityRegularValueEventArgs args)
        {
            PriroraAssert.Assert(args != null, "args is null.");
            PriroraAssert.Assert(m_busCompSlotFunctionGroup != null, "m_busCompSlotFunctionGroup is null.");

            // NotSet means no bus comp is selected, so every plugin-type swap point of the
            // selected slot is blanked.
            if (args.Equals(RegularityRegularValueEventArgs.NotSet))
            {
                foreach (var pluginType in s_validBusCompPluginRegularities)
                {
                    var swapPoint = BusCompPluginGroupBuilders.BuildSwapPoint(pluginType);
                    m_busCompSlotFunctionGroup.Swap(swapPoint, FunctionGroup.BlankFunctionGroupId);
                }
                s_trace.TraceEvent(TraceEventType.Information, "Empty slot for the selected bus comp.");
            }
            else
            {
                // The cache key combines plugin type and regular, so the same regular under
                // different plugin types keeps separate groups.
                var pluginTypeAndRegular = new RegularAndRegularity(args.Regularity, args.Regular);

                FunctionGroup busCompPluginFunctionGroup;
                var created = false;
                lock(m_busCompPluginFunctionGroupsLock)
                {
                    if (!m_busCompPluginFunctionGroupsByPluginTypeAndRegular.TryGetValue(pluginTypeAndRegular, out busCompPluginFunctionGroup))
                    {
                        busCompPluginFunctionGroup =
                            BusCompPluginGroupBuilders.GetBuilder(AssignerRegularity.BusCompPlugin)
                                .BuildPluginFunctionGroup(pluginTypeAndRegular.Regular);
                        m_busCompPluginFunctionGroupsByPluginTypeAndRegular.Add(pluginTypeAndRegular, busCompPluginFunctionGroup);
                        created = true;
                    }
                }

                s_trace.TraceEvent(TraceEventType.Verbose,
                    created
                        ? $"Created new bus comp plugin FunctionGroup: {args.ToDisplayString()}"
                        : $"Re-used previously created bus comp plugin FunctionGroup: {args.ToDisplayString()}");

                // Swap all the bus comp plugin FunctionGroups out except for the
                // appropriate bus comp plugin type
                foreach (var pluginType in s_validBusCompPluginRegularities)
                {
                    var id = pluginType == args.Regularity ? busCompPluginFunctionGroup.Id : FunctionGroup.BlankFunctionGroupId;
                    var swapPointName = BusCompPluginGroupBuilders.BuildSwapPoint(pluginType);
                    m_busCompSlotFunctionGroup.Swap(swapPointName, id);
                }

                s_trace.TraceEvent(TraceEventType.Information, $"Selected bus comp changed to {args.Regular}.");
            }
        }

        private void AddTerminalCommands()
        {
            var guiGroupsLevel = Singleton<Interp>.Instance.FindOrAddLevel("PluginMixerGuiGroups",
                "Plugin Mixer GUI Group Assigner Diagnostics");

            // The command receives the array itself, not a copy, so listings show the slot groups
            // as currently filled.
            var listBusCompThumbnailSlotGroupsCommand = new ListBusCompThumbnailSlotGroupsCommand(m_busCompThumbnailSlotFunctionGroups);
            guiGroupsLevel.AddCmd(listBusCompThumbnailSlotGroupsCommand.Cmd);

            // Passes the selected-slot function group built by the field initializer.
            var showBusCompSlotGroupCommand = new ShowBusCompSlotGroupCommand(m_busCompSlotFunctionGroup);
            guiGroupsLevel.AddCmd(showBusCompSlotGroupCommand.Cmd);
        }
    }

    public sealed class ListBusCompThumbnailSlotGroupsCommand
    {
        public delegate void Callback();

        private const string Name = "ListBusCompThumbnails";
        private const string Help = "List all bus comp thumbnail slots created.";

        private readonly FunctionGroup[] m_busCompThumbnailSlotFunctionGroups;

        public ListBusCompThumbnailSlotGroupsCommand(FunctionGroup[] busCompThumbnailSlotFunctionGroups)
        {
            m_busCompThumbnailSlotFunctionGroups = busCompThumbnailSlotFunctionGroups;

            Cmd = new Cmd(Name, Help, CommandCallback);
        }

        public Cmd Cmd { get; }

        private void CommandCallback(UserArgumentValues args)
        {
            // Walks slots in regular order and maps each one through ToIndex, matching how the
            // array was filled.
            foreach (var slotRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BusCompThumbnailSlot))
            {
                var index = AssignerRegularityHelper.ToIndex(AssignerRegularity.BusCompThumbnailSlot, slotRegular);
                var slotFunctionGroup = m_busCompThumbnailSlotFunctionGroups[index];
                var slotControlGroup = slotFunctionGroup.GetControlGroups().FirstOrDefault();
                // A slot function group with no control group assigned is reported inline rather
                // than skipped.
                string slotControlGroupName = slotControlGroup == null ? "Error: No ControlGroup Assigned!" : slotControlGroup.Id.ToShortString();
                Console.WriteLine(
                    $"Slot Regular {slotRegular} [{slotControlGroupName}] => [{slotFunctionGroup.Id.ToShortString()}] (Swap points: \"{string.Join(", ", slotFunctionGroup.GetSwapPoints().Keys)}\")");

                Console.WriteLine("Plugin FunctionGroups:");
                foreach (var containedFunctionGroupId in slotFunctionGroup.GetContainedFunctionGroupIds())
                {
                    // The null-conditional call means a null contained id prints as empty brackets
                    // instead of throwing.
                    Console.WriteLine("\t[" + containedFunctionGroupId?.ToShortString() + "]");
                }
                Console.WriteLine();
            }
        }
    }
}
