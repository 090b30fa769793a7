/*
 * Keeps meter plugin FunctionGroups swapped into assigner slots in step with two inputs: the
 * ordered list of meter plugins, which fills one per-slot FunctionGroup per position, and the
 * selected meter, which fills a separate selected-slot FunctionGroup. The constructor pairs the
 * selected-slot ControlGroup with its FunctionGroup in GroupManager once.
 * HandlePluginSlotOrderChanged creates and assigns per-slot group pairs on demand, then swaps
 * plugin or blank groups into them. Plugin FunctionGroups are built lazily by
 * MeterPluginGroupBuilder and cached by RegularAndRegularity in one dictionary that both handlers
 * share, so the same plugin group object is reused wherever that plugin appears. Each dictionary
 * is read and written only under its own lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui.GroupBuilders;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui
{
    public class MeterPluginAssignerGroups
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("MeterPluginAssignerGroups", SourceLevels.Information);

        /// <summary>
        /// Regular used by the selected-slot groups. It is the lowest PerMeterPluginSlot regular,
        /// the same value the slot loop starts from, so the selected-slot groups and the first
        /// per-slot groups share a regular and differ only by name.
        /// </summary>
        private static readonly int s_selectedMeterPluginSlotRegular =
            AssignerRegularity.PerMeterPluginSlot.Min();

        /// <summary>
        /// Wrapper groups for the selected meter plugin. The constructor fills them and assigns one
        /// to the other, and HandleSelectedMeterChanged swaps plugin groups into the function side.
        /// </summary>
        private readonly ControlGroup m_selectedMeterPluginSlotControlGroup = new ControlGroup(
                "SelectedMeterPluginSlotControlGroup",
                AssignerRegularity.PerMeterPluginSlot,
                s_selectedMeterPluginSlotRegular
                );

        private readonly FunctionGroup m_selectedMeterPluginSlotFunctionGroup = new FunctionGroup(
                "SelectedMeterPluginSlotFunctionGroup",
                AssignerRegularity.PerMeterPluginSlot,
                s_selectedMeterPluginSlotRegular
                );

        private readonly object m_slotFunctionGroupsLock = new object();

        /// <summary>
        /// Holds one FunctionGroup per slot ever created, keyed by slot regular. Entries are only
        /// added, never removed, and always at the next regular above the existing keys. Its Count
        /// is therefore the highest slot count seen, and the keys run contiguously from the minimum
        /// regular.
        /// </summary>
        private readonly Dictionary<int, FunctionGroup> m_slotFunctionGroupsBySlotRegular =
            new Dictionary<int, FunctionGroup>();

        private readonly object m_pluginFunctionGroupsLock = new object();

        private readonly MeterPluginGroupBuilder m_groupBuilder = new MeterPluginGroupBuilder();

        /// <summary>
        /// Cache of plugin FunctionGroups keyed by RegularAndRegularity, filled by both handlers
        /// under m_pluginFunctionGroupsLock. Entries are never removed, so a plugin that moves to
        /// another slot or is selected again reuses its group.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity,
                FunctionGroup> m_pluginFunctionGroupsByRegularAndRegularity =
                new Dictionary<RegularAndRegularity, FunctionGroup>();

        /// <summary>
        /// Copy of the valid meter plugin regularities; its order sets the order of swaps in
        /// HandleSelectedMeterChanged.
        /// </summary>
        private readonly List<AssignerRegularity> m_validMeterPluginRegularities =
            ControlRoomConstants.ValidMeterPluginRegularities.ToList();

        public MeterPluginAssignerGroups()
        {
            // The selected slot's controls come from the same builder call as each per-slot
            // ControlGroup, differing only by regular and by the name passed in.
            var slotControlGroup =
                    m_groupBuilder.BuildControlGroup(s_selectedMeterPluginSlotRegular,
                        "SelectedMeterPluginSlot");
            m_selectedMeterPluginSlotControlGroup.AddControlGroup(slotControlGroup);

            // A blank FunctionGroup is placed at the swap point first, so the swap point exists
            // before HandleSelectedMeterChanged swaps into it.
            var swapPointId = MeterPluginGroupBuilder.BuildSwapPoint();
            m_selectedMeterPluginSlotFunctionGroup.AddBlankFunctionGroup(swapPointId);

            // Assigned once here. The handlers below only swap within
            // m_selectedMeterPluginSlotFunctionGroup and never call Assign for it again.
            GroupManager.Instance.Assign(m_selectedMeterPluginSlotControlGroup,
                m_selectedMeterPluginSlotFunctionGroup);
        }

        /// <summary>
        ///     Handle a new meter plugin slot order.
        ///     The order of the meter plugin slots has changed and so we need to rebuild the
        ///     assignments.
        /// </summary>
        /// <param name="pluginSlotOrder">The new plugin slot order.</param>
        public void HandlePluginSlotOrderChanged(List<RegularAndRegularity> pluginSlotOrder)
        {
            PriroraAssert.Assert(pluginSlotOrder != null, "pluginSlotOrder is null");
            PriroraAssert.Assert(m_validMeterPluginRegularities != null, "m_validMeterPluginRegularities is null");

            //  NOTE: This implements the assumption that the count of slots will
            //  never decrease, i.e. the maximum number of slots will always be the number that
            //  have ever been entered for this instance. Slots beyond the current order are
            //  assigned to a blank FunctionGroup.

            var firstSlotRegular = AssignerRegularity.PerMeterPluginSlot.Min();
            int numCurrentSlots;
            lock (m_slotFunctionGroupsLock)
            {
                // Count equals the number of slots built so far, because slots are only ever added
                // contiguously from firstSlotRegular.
                numCurrentSlots = m_slotFunctionGroupsBySlotRegular.Count;
            }
            // Example with first regular F: 3 existing slots and a new order of 5 give
            // lastSlotRegular F+2 and maxNewSlotRegular F+4, so the loop covers F..F+4 and creates
            // F+3 and F+4. A new order of 2 instead loops over F..F+2 and blanks F+2. With no
            // slots yet, lastSlotRegular is F-1.
            var lastSlotRegular = numCurrentSlots + firstSlotRegular - 1;
            var numNewSlots = pluginSlotOrder.Count;
            var maxNewSlotRegular = numNewSlots + firstSlotRegular - 1;
            // Taking the larger end keeps slots beyond the new order in the loop, so they get
            // blanked rather than keep a stale plugin.
            var lastSlotToProcess = Math.Max(lastSlotRegular, maxNewSlotRegular);
            s_trace.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    $"About to process slots {firstSlotRegular} - {lastSlotToProcess}, " +
                    $"numCurrentSlots {numCurrentSlots}, numNewSlots {numNewSlots}"
                    );

            for (var slotRegular = firstSlotRegular; slotRegular <= lastSlotToProcess; slotRegular++)
            {
                // Position of this slot within pluginSlotOrder; it is read only when the slot lies
                // within the new order.
                var newSlotOrderIndex = AssignerRegularity.PerMeterPluginSlot.ToIndex(slotRegular);

                // A slot is new when its regular is past the last built one. With no slots built,
                // lastSlotRegular is below firstSlotRegular, so every slot counts as new.
                var isNewSlot = numCurrentSlots == 0 || slotRegular > lastSlotRegular;
                FunctionGroup slotFunctionGroup;

                if (isNewSlot)
                {
                    //  Create the Controls and all that.
                    s_trace.TraceEvent(
                            TraceEventType.Verbose,
                            0,
                            $"Creating new slot with slotRegular {slotRegular}"
                            );

                    //  Create a ControlGroup and a FunctionGroup for this slot.
                    var slotControlGroup = new ControlGroup(
                            "MeterSlotControlGroup",
                            AssignerRegularity.PerMeterPluginSlot,
                            slotRegular
                            );
                    slotFunctionGroup = new FunctionGroup(
                            "MeterSlotFunctionGroup",
                            AssignerRegularity.PerMeterPluginSlot,
                            slotRegular
                            );

                    //  Add the Controls to our new ControlGroup.
                    var meterSlotControlGroup =
                            m_groupBuilder.BuildControlGroup(slotRegular, "MeterPluginSlot");
                    slotControlGroup.AddControlGroup(meterSlotControlGroup);

                    //  Add a swap point to the new FunctionGroup
                    var swapPointId = MeterPluginGroupBuilder.BuildSwapPoint();
                    // The blank group at this swap point is replaced by the swap at the end of
                    // this same iteration.
                    slotFunctionGroup.AddBlankFunctionGroup(swapPointId);

                    //  Add the slot FunctionGroup to the collection of slot FunctionGroups.
                    lock (m_slotFunctionGroupsLock)
                    {
                        // Dictionary.Add throws on a duplicate key. The isNewSlot test keeps this
                        // regular above every existing key.
                        m_slotFunctionGroupsBySlotRegular.Add(slotRegular, slotFunctionGroup);
                    }

                    //  Assign this
                    GroupManager.Instance.Assign(slotControlGroup, slotFunctionGroup);

                    s_trace.TraceEvent(
                            TraceEventType.Verbose,
                            0,
                            $"Built and assigning {slotControlGroup.Id} to {slotFunctionGroup.Id}"
                            );
                }
                else
                {
                    s_trace.TraceEvent(
                            TraceEventType.Verbose,
                            0,
                            $"Using existing slot with slotRegular {slotRegular}"
                            );

                    //  Get an existing slot's FunctionGroup.
                    lock (m_slotFunctionGroupsLock)
                    {
                        // Every existing slot was added by an earlier call with contiguous
                        // regulars, so this lookup is expected to succeed; the assert reports the
                        // case where it does not.
                        if (!m_slotFunctionGroupsBySlotRegular.TryGetValue(slotRegular, out slotFunctionGroup))
                        {
                            PriroraAssert.Assert(false, $"Slot FunctionGroup for regular {slotRegular} doesn't exist.");
                        }
                    }
                }

                FunctionGroup pluginFunctionGroup = null;
                // Only slots inside the new order get a plugin group. With an empty order, every
                // slot, old or new, falls through to the blank swap below.
                if (numNewSlots > 0 && slotRegular <= maxNewSlotRegular)
                {
                    var isNewPluginFunctionGroup = false;

                    //  Get the plugin FunctionGroup for the new slot. Create it if it doesn't exist.
                    var newRegularAndRegularity = pluginSlotOrder[newSlotOrderIndex];
                    lock (m_pluginFunctionGroupsLock)
                    {
                        if (!m_pluginFunctionGroupsByRegularAndRegularity
                            .TryGetValue(newRegularAndRegularity, out pluginFunctionGroup))
                        {
                            // Built on first use and kept in the cache, so a plugin's group is
                            // created once however often the order changes or the meter selection
                            // refers to it.
                            pluginFunctionGroup =
                                    m_groupBuilder.BuildFunctionGroup(newRegularAndRegularity.Regularity,
                                            newRegularAndRegularity.Regular);
                            m_pluginFunctionGroupsByRegularAndRegularity.Add(newRegularAndRegularity,
                                    pluginFunctionGroup);
                            isNewPluginFunctionGroup = true;
                        }
                    }

                    s_trace.TraceEvent(
                            TraceEventType.Verbose,
                            0,
                            isNewPluginFunctionGroup
                                    ? $@"Created new plugin FunctionGroup [Type: {newRegularAndRegularity.Regularity}, Regular {
                                            newRegularAndRegularity.Regular}]"
                                    : $@"Found existing plugin FunctionGroup [Type: {newRegularAndRegularity.Regularity}, Regular {
                                            newRegularAndRegularity.Regular}]"
                            );
                }

                //  Swap the slot FunctionGroup
                var swapId = MeterPluginGroupBuilder.BuildSwapPoint();
                // Same condition as above, so whenever this branch runs, pluginFunctionGroup was
                // set earlier in this iteration.
                if (numNewSlots > 0 && slotRegular <= maxNewSlotRegular)
                {
                    PriroraAssert.Assert(pluginFunctionGroup != null,
                            "pluginFunctionGroup is null, should exist if the current slot is in the new plugin slot order.");
                    // Every slot in range is swapped on each call even if its plugin did not
                    // change, so the outcome depends only on the latest order.
                    slotFunctionGroup.Swap(swapId, pluginFunctionGroup);
                }
                else
                {
                    //  The maximum number of meter plugin slots available currently exceeds the number
                    //  of slots required, so assign this one to a blank FunctionGroup.
                    slotFunctionGroup.Swap(swapId, FunctionGroup.BlankFunctionGroupId);
                }
            }
        }

        /// <summary>
        /// Shows the plugin named by args in the selected-slot FunctionGroup, or blanks it when
        /// args equals NotSet. The plugin group comes from the same cache the slot order uses, so a
        /// plugin already shown in a slot reuses that group.
        /// </summary>
        public void HandleSelectedMeterChanged(RegularityRegularValueEventArgs args)
        {
            PriroraAssert.Assert(args != null, "args is null.");
            PriroraAssert.Assert(m_selectedMeterPluginSlotFunctionGroup != null,
                    "m_selectedMeterPluginSlotFunctionGroup is null.");

            // NotSet leads to a single blank swap and skips the cache, so no plugin group is built
            // for an empty selection.
            if (args.Equals(RegularityRegularValueEventArgs.NotSet))
            {
                var swapPointId = MeterPluginGroupBuilder.BuildSwapPoint();
                m_selectedMeterPluginSlotFunctionGroup.Swap(swapPointId, FunctionGroup.BlankFunctionGroupId);
                s_trace.TraceEvent(TraceEventType.Information, 0, "Empty slot for the selected meter plugin.");
                return;
            }

            // The cache key pairs the event's regularity and regular, in the same form as the keys
            // written by HandlePluginSlotOrderChanged.
            var fullRegularAndRegularity = new RegularAndRegularity(args.Regularity, args.Regular);

            FunctionGroup meterPluginFunctionGroup;
            var isNew = false;
            lock (m_pluginFunctionGroupsLock)
            {
                if (!m_pluginFunctionGroupsByRegularAndRegularity.TryGetValue(
                        fullRegularAndRegularity,
                        out meterPluginFunctionGroup))
                {
                    meterPluginFunctionGroup = m_groupBuilder.BuildFunctionGroup(fullRegularAndRegularity.Regularity,
                        fullRegularAndRegularity.Regular);
                    m_pluginFunctionGroupsByRegularAndRegularity.Add(fullRegularAndRegularity,
                            meterPluginFunctionGroup);
                    isNew = true;
                }
            }

            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                isNew
                        ? "Created new meter plugin FunctionGroup: " + args.ToDisplayString()
                        : "Re-used previously created meter plugin FunctionGroup: " + args.ToDisplayString()
                );

            // One swap per valid meter plugin regularity up to the matching one, which gets the
            // plugin group and ends the loop; the others are blanked, so no earlier selection of
            // another type stays behind the swap point.
            foreach (var regularity in m_validMeterPluginRegularities)
            {
                // Example: with valid regularities [A, B, C] and args.Regularity B, A's swap gets
                // the blank group, B's gets the plugin group and C is not swapped. If
                // args.Regularity matches none of them, every regularity gets a blank swap and the
                // plugin group is built but never swapped in.
                var fgId = regularity == args.Regularity
                        ? meterPluginFunctionGroup.Id
                        : FunctionGroup.BlankFunctionGroupId;

                var swapPointId = MeterPluginGroupBuilder.BuildSwapPoint();
                m_selectedMeterPluginSlotFunctionGroup.Swap(swapPointId, fgId);
                if (regularity == args.Regularity)
                {
                    break;
                }
            }

            s_trace.TraceEvent(TraceEventType.Information, 0,
                    $"Selected meter plugin changed to {args.Regular}.");
        }
    }
}
