using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioServer.Common.AudioUtils
{
    /// <summary>
    /// Lays a list of regularities out as consecutive slots of a processor table (gains, meters),
    /// in the order given: each regularity takes (number of regulars x slots per regular) slots,
    /// starting at FirstSlot. A regular with one slot is a single leg, so the second leg of a stereo
    /// pair is the next regular's slot; a regular with several slots holds all its own legs.
    /// Worked example: regularities A (4 regulars) then B (1 regular, 2 slots) from slot 0 give A 1-4
    /// slots 0-3, B 1 legs 0 and 1 slots 4 and 5.
    /// </summary>
    public class GainListAddresser
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GainListAddresser", SourceLevels.Information);

        private readonly string m_name;
        private readonly IReadOnlyList<AssignerRegularity> m_orderedRegularities;
        private readonly Dictionary<AssignerRegularity, RegularityLayout> m_layouts = new Dictionary<AssignerRegularity, RegularityLayout>();

        /// <summary>
        /// The first slot of the table this addresser covers.
        /// </summary>
        public int FirstSlot { get; }

        /// <summary>
        /// The number of slots over all the regularities.
        /// </summary>
        public int TotalNumSlots { get; }

        /// <param name="orderedRegularities">The regularities in table order.</param>
        /// <param name="firstRegulars">First regular per regularity; a regularity not listed starts at its minimum.</param>
        /// <param name="numRegulars">Number of regulars per regularity; a regularity not listed has all its regulars.</param>
        /// <param name="numAddressSlotsPerRegular">Slots per regular; a regularity not listed has one.</param>
        /// <param name="name">Shown in traces.</param>
        /// <param name="firstSlot">The table slot of the first regularity's first regular.</param>
        public GainListAddresser(IReadOnlyList<AssignerRegularity> orderedRegularities,
                                 IDictionary<AssignerRegularity, int> firstRegulars,
                                 IDictionary<AssignerRegularity, int> numRegulars,
                                 IDictionary<AssignerRegularity, int> numAddressSlotsPerRegular,
                                 string name,
                                 int firstSlot = 0)
        {
            m_name = name;
            m_orderedRegularities = orderedRegularities;
            FirstSlot = firstSlot;

            int offset = 0;
            foreach (AssignerRegularity regularity in orderedRegularities)
            {
                var layout = new RegularityLayout
                {
                    FirstSlot = firstSlot + offset,
                    FirstRegular = firstRegulars.TryGetValue(regularity, out int firstRegular) ? firstRegular : regularity.Min(),
                    NumRegulars = numRegulars.TryGetValue(regularity, out int count) ? count : regularity.NumRegulars(),
                    SlotsPerRegular = numAddressSlotsPerRegular.TryGetValue(regularity, out int slots) ? slots : 1,
                };

                // A regularity listed twice keeps its first layout.
                if (m_layouts.ContainsKey(regularity))
                {
                    PriroraAssert.Fail($"{name}: regularity {regularity} listed twice");
                    continue;
                }

                m_layouts.Add(regularity, layout);
                offset += layout.NumSlots;
            }

            TotalNumSlots = offset;
        }

        /// <summary>
        /// The table slot of one leg of a regular, or null when the leg falls outside the slots of
        /// that regularity (or the regularity is not in this table). The leg offset counts from the
        /// regular's own first slot, so for one-slot regulars leg 1 is the following regular.
        /// </summary>
        public int? GetAddressSlot(AssignerRegularity regularity, int regular, int legOffset)
        {
            if (!m_layouts.TryGetValue(regularity, out RegularityLayout layout))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "{0}: no slots for {1}", m_name, regularity);
                return null;
            }

            int slotInRegularity = ((regular - layout.FirstRegular) * layout.SlotsPerRegular) + legOffset;
            if (slotInRegularity < 0 || slotInRegularity >= layout.NumSlots)
            {
                s_trace.TraceEvent(TraceEventType.Error, "{0}: {1} {2} leg offset {3} is outside its slots", m_name, regularity, regular, legOffset);
                return null;
            }

            return layout.FirstSlot + slotInRegularity;
        }

        /// <summary>
        /// The number of slots taken by the given regularity and every regularity after it in the
        /// table; 0 for a regularity not in the table.
        /// </summary>
        public int NumSlotsAfterAndIncludingRegularity(AssignerRegularity regularity)
        {
            int numSlots = 0;
            bool found = false;
            foreach (AssignerRegularity curRegularity in m_orderedRegularities)
            {
                found |= curRegularity == regularity;
                if (found && m_layouts.TryGetValue(curRegularity, out RegularityLayout layout))
                {
                    numSlots += layout.NumSlots;
                }
            }

            return numSlots;
        }

        public override string ToString() => m_name;

        private class RegularityLayout
        {
            public int FirstSlot;
            public int FirstRegular;
            public int NumRegulars;
            public int SlotsPerRegular;

            public int NumSlots => NumRegulars * SlotsPerRegular;
        }
    }
}
