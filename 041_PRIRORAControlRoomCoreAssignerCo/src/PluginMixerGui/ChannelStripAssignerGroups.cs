/*
 * Maintains the channel strip slots of the plugin mixer GUI, growing their assigner groups on
 * demand as the plugin slot order changes. HandlePluginSlotOrderChanged walks the slot regulars
 * from the first up to the larger of the existing slot count and the new order length. Missing
 * slots get a new control/function group pair registered with GroupManager. Each slot's single
 * swap point is filled with the cached plugin function group for its entry, or blanked when the
 * order has no entry for it. Nothing here removes a slot, and plugin function groups are cached by
 * type and regular under their own lock.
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
    public class ChannelStripAssignerGroups
    {
        // Map SlotRegular => FunctionGroup
        private readonly Object m_slotFunctionGroupsLock = new Object();
        /// <summary>
        /// The count of this map is treated as the number of slots. That relies on slots being
        /// added contiguously from the first ChannelStripSlot regular, which the loop below does.
        /// </summary>
        private readonly Dictionary<int, FunctionGroup> m_slotFunctionGroupsBySlotRegular = new Dictionary<int, FunctionGroup>();

        // Map ValidChannelstripPluginRegularities - FunctionGroup 
        private readonly Object m_pluginFunctionGroupsLock = new object();
        private readonly ChannelStripPluginGroupBuilder m_groupBuilder = new ChannelStripPluginGroupBuilder();
        /// <summary>
        /// Cache of plugin function groups keyed by plugin type and regular. A plugin moving
        /// between slots reuses its group rather than getting a new one.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, FunctionGroup> m_pluginFunctionGroupsByRegularAndRegularity 
            = new Dictionary<RegularAndRegularity, FunctionGroup>();
        
        private readonly List<AssignerRegularity> m_validChannelStripPluginRegularities = ControlRoomConstants.ValidChannelStripPluginRegularities.ToList();

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ChannelStripAssignerGroups), 
            SourceLevels.Information);

        public ChannelStripAssignerGroups()
        {
            AddTerminalCommands();
        }
        
        public void HandlePluginSlotOrderChanged(List<RegularAndRegularity> pluginSlotOrder)
        {
            PriroraAssert.Assert(pluginSlotOrder != null, "pluginSlotOrder is null");
            PriroraAssert.Assert(m_validChannelStripPluginRegularities != null, "m_validChannelStripPluginRegularities is null");

            var firstChannelStripSlotRegular = AssignerRegularityHelper.Min(AssignerRegularity.ChannelStripSlot);

            int numCurrentSlots;
            lock (m_slotFunctionGroupsLock)
            {
                numCurrentSlots = m_slotFunctionGroupsBySlotRegular.Count;
            }
            // Example: if Min is 1, there are 3 existing slots and the new order has 5 entries,
            // then lastCurrentSlot is 3, lastNewSlot is 5 and processThrough is 5. Slots 4 and 5
            // are created and slots 1 to 3 are reused. With a 2-entry order instead,
            // processThrough is 3 and slot 3 is blanked.
            var lastCurrentSlot = numCurrentSlots + firstChannelStripSlotRegular - 1; //This is the last slot when it is integrated
            var numNewSlots = pluginSlotOrder.Count;
            var lastNewSlot = numNewSlots + firstChannelStripSlotRegular - 1; //This is the last slot when changed channelstrip plugins
            var processThrough = Math.Max(lastCurrentSlot, lastNewSlot);

            s_trace.TraceEvent(TraceEventType.Verbose, $"About to process slots {firstChannelStripSlotRegular} - {processThrough}, numCurrentSlots {numCurrentSlots}, numNewSlots {numNewSlots}");

            // For each thing on the new list of things, find a matching thing,
            // if not, create one. Swap in new plugins, removing all others
            for (var slotRegular = firstChannelStripSlotRegular;
                slotRegular <= processThrough;
                slotRegular++)
            {
                // This index also selects the slot's entry in pluginSlotOrder, so order position
                // and slot are tied through ToIndex.
                var index = AssignerRegularityHelper.ToIndex(AssignerRegularity.ChannelStripSlot, slotRegular);

                FunctionGroup slotFunctionGroup;
                // Find existing matching thing or create a new one
                if (numCurrentSlots == 0 || slotRegular > lastCurrentSlot)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"Creating new slot with slotRegular {slotRegular}");
                    var newSlotControlGroup = new ControlGroup(
                            "ChannelStripSlotControlGroup",
                            AssignerRegularity.ChannelStripSlot,
                            slotRegular,
                            0);
                    slotFunctionGroup = new FunctionGroup(
                            "ChannelStripSlotFunctionGroup",
                            AssignerRegularity.ChannelStripSlot,
                            slotRegular);

                    var pluginSlotControlGroup =
                        m_groupBuilder.BuildControlGroup(slotRegular);
                    newSlotControlGroup.AddControlGroup(pluginSlotControlGroup);

                    // Each channel strip slot has one swap point, unlike the one-per-plugin-type
                    // points for bus comp, so a swap replaces whatever plugin was there.
                    var swapPoint = ChannelStripPluginGroupBuilder.BuildSwapPoint();
                    slotFunctionGroup.AddBlankFunctionGroup(swapPoint);

                    lock (m_slotFunctionGroupsLock)
                    {
                        // The slot is added under the lock shared with the list command, so a
                        // listing never reads the map mid-update.
                        m_slotFunctionGroupsBySlotRegular.Add(slotRegular, slotFunctionGroup);
                    }

                    Singleton<GroupManager>.Instance.Assign(newSlotControlGroup, slotFunctionGroup);
                    s_trace.TraceEvent(TraceEventType.Verbose, $"Built and assigning {newSlotControlGroup.Id} to {slotFunctionGroup.Id}");
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"Using existing slot with slotRegular {slotRegular}");
                    lock (m_slotFunctionGroupsLock)
                    {
                        // A missing slot here breaks the contiguous-slots rule behind
                        // numCurrentSlots, which the assert reports.
                        if (!m_slotFunctionGroupsBySlotRegular.TryGetValue(slotRegular, out slotFunctionGroup))
                        {
                            PriroraAssert.Assert(false, $"Slot FunctionGroup for regular {slotRegular} doesn't exist.");
                        }
                    }
                }

                // Now create the new plugin if it is in the NewPluginSlotOrder
                FunctionGroup pluginFunctionGroup = null;
                if (numNewSlots > 0 && slotRegular <= lastNewSlot)
                {// Note some slots won't have an associated plugin, because the channel strip doesn't necessarily have a plugin in every slot
                    bool created = false;
                    // Takes the order entry at this slot's index. Its type and regular form the
                    // cache key.
                    var pluginTypeAndRegular = pluginSlotOrder[index];
                    lock (m_pluginFunctionGroupsLock)
                    {
                        if (!m_pluginFunctionGroupsByRegularAndRegularity.TryGetValue(pluginTypeAndRegular, 
                            out pluginFunctionGroup))
                        {
                            // The builder takes the plugin type as well as the regular, so one
                            // cache serves every channel strip plugin type.
                            pluginFunctionGroup = m_groupBuilder.BuildFunctionGroup(pluginTypeAndRegular.Regularity, pluginTypeAndRegular.Regular);
                            m_pluginFunctionGroupsByRegularAndRegularity.Add(pluginTypeAndRegular, pluginFunctionGroup);
                            created = true;
                        }
                    }

                    s_trace.TraceEvent(TraceEventType.Verbose,
                        created 
                            ? $"Created new plugin FunctionGroup [Type: {pluginTypeAndRegular.Regularity}, Regular {pluginTypeAndRegular.Regular}]" 
                            : $"Found existing plugin FunctionGroup [Type: {pluginTypeAndRegular.Regularity}, Regular {pluginTypeAndRegular.Regular}]");
                }

                var swapPointName = ChannelStripPluginGroupBuilder.BuildSwapPoint();
                // Swap somethingFunctionGroup into somethingSlotFunctionGroup
                if (numNewSlots > 0 && slotRegular <= lastNewSlot)
                {
                    PriroraAssert.Assert(pluginFunctionGroup != null, "pluginFunctionGroup is null, should exist if the current slot is in the new plugin slot order.");
                    
                    // Places the plugin group itself into the slot's swap point. Slots without an
                    // entry take the blank branch below instead.
                    slotFunctionGroup.Swap(swapPointName, pluginFunctionGroup);
                }
                else
                {
                    // Create a blank in the destinationFunctionGroup to replace this one
                    slotFunctionGroup.Swap(swapPointName, FunctionGroup.BlankFunctionGroupId);
                }
            }
        }

        public void HandleSelectedChannelStripChanged(RegularityRegularValueEventArgs args)
        {
            PriroraAssert.Assert(args != null, "args is null");

            // Selection changes are only traced here. Slot contents are changed only by
            // HandlePluginSlotOrderChanged.
            if (args.Equals(RegularityRegularValueEventArgs.NotSet))
            {
                s_trace.TraceEvent(TraceEventType.Information, "Empty slot for the selected channel strip.");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, 
                    $"Selected channel strip plugin changed to {args.Regularity} {args.Regular}.");
            }
        }

        private void AddTerminalCommands()
        {
            var guiGroupsLevel = Singleton<Interp>.Instance.FindOrAddLevel("PluginMixerGuiGroups",
                "Plugin Mixer GUI Group Assigner Diagnostics");

            // Passes the map together with its lock, so the command synchronises on the same
            // object as the slot updates.
            var listChannelStripSlotGroupsCommand =
                new ListChannelStripSlotGroupsCommand(m_slotFunctionGroupsBySlotRegular, m_slotFunctionGroupsLock);
            guiGroupsLevel.AddCmd(listChannelStripSlotGroupsCommand.Cmd);
        }
    }

    public sealed class ListChannelStripSlotGroupsCommand
    {
        public delegate void Callback();

        private const string Name = "ListChannelStrips";
        private const string Help = "List all channel strip slots created.";

        private readonly Dictionary<int, FunctionGroup> m_slotFunctionGroupsBySlotRegular;
        private readonly object m_slotFunctionGroupsLock;

        public ListChannelStripSlotGroupsCommand(Dictionary<int, FunctionGroup> slotFunctionGroupsBySlotRegular, object slotFunctionGroupsLock)
        {
            m_slotFunctionGroupsBySlotRegular = slotFunctionGroupsBySlotRegular;
            m_slotFunctionGroupsLock = slotFunctionGroupsLock;

            Cmd = new Cmd(Name, Help, CommandCallback);
        }

        public Cmd Cmd { get; }

        private void CommandCallback(UserArgumentValues args)
        {
            List<FunctionGroup> slotFunctionGroups;
            lock (m_slotFunctionGroupsLock)
            {
                // Takes a snapshot sorted by slot regular while holding the lock. The console
                // output below then runs without holding it.
                slotFunctionGroups = m_slotFunctionGroupsBySlotRegular.OrderBy(slot => slot.Key).Select(
                    keyValue => keyValue.Value).ToList();
            }

            foreach (var slotFunctionGroup in slotFunctionGroups)
            {
                var slotFunctGroupShortString = slotFunctionGroup.Id.ToShortString();
                var slotControlGroup = slotFunctionGroup.GetControlGroups().FirstOrDefault();
                // A slot function group with no control group assigned is reported and skipped,
                // and listing continues with the next slot.
                if (slotControlGroup == null)
                {
                    Console.WriteLine($"No slot ControlGroup found for slotFunctionGroup [{slotFunctGroupShortString}]");
                    continue;
                }
                Console.WriteLine(
                    $"[{slotControlGroup.Id.ToShortString()}] => [{slotFunctGroupShortString}] (Swap points: \"{string.Join(", ", slotFunctionGroup.GetSwapPoints().Keys)}\")");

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
