/*
 * Message payloads for preparing and updating graph displays (meter, Lissajous and jellyfish) and
 * for showing or changing the processing order of elements, each serializable through both
 * DataContract and protobuf attributes. The Clone overrides start from the base class copy and
 * then give the clone its own lists, so editing a clone's collections leaves the original
 * unchanged. JellyfishSelectedLegsValueEventArgs keeps at most two selected legs and yields a new
 * instance for each selection. ProcessingOrderElememtEx supplies short display labels for
 * processing elements and falls back to the element's own string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// KnownType and ProtoInclude tag 100 register the derived meter graph type, so both
    /// serializers can carry it where this base type is declared.
    /// </summary>
    [KnownType(typeof(RegularityRegularMeterGraphPrepareEventArgs))]
    [DataContract]
    [ProtoBuf.ProtoInclude(100, typeof(RegularityRegularMeterGraphPrepareEventArgs))]
    [ProtoBuf.ProtoContract]
    public class MeterGraphPrepareEventArgs : PrepareEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private List<SourceInfo> m_sourceInfoList = new List<SourceInfo>();

        /// <summary>
        /// Counts sources, not meters; each SourceInfo carries its own NumMeters.
        /// </summary>
        public int NumGraphSources => m_sourceInfoList.Count;

        public MeterGraphPrepareEventArgs() {}

        public List<SourceInfo> SourceInfoList => m_sourceInfoList;

        /// <summary>
        /// The list is rebuilt from clones of each SourceInfo, so adding, removing or changing
        /// sources on the clone does not reach the original. SourceInfo.Clone is member-wise, so a
        /// source's own fields are copied as they stand and not cloned in turn.
        /// </summary>
        public override object Clone()
        {
            object result = base.Clone(); // gets all the other member variables
            var clone = result as MeterGraphPrepareEventArgs;
            // If the base copy is not of this type, it is returned without the list being rebuilt.
            if (clone != null)
            {
                clone.m_sourceInfoList = new List<SourceInfo>(m_sourceInfoList.Count);
                m_sourceInfoList.ForEach(
                    delegate(SourceInfo item) { clone.m_sourceInfoList.Add((SourceInfo) item.Clone()); });

                return clone;
            }
            return result;
        }

        /// <summary>
        /// One graph source: a first meter entry, a meter count and formatting info, kept together
        /// and copied as a unit.
        /// </summary>
        [DataContract]
        [ProtoBuf.ProtoContract]
        public class SourceInfo : ICloneable
        {
            [DataMember]
            [ProtoBuf.ProtoMember(1)]
            private MeterEntry m_firstMeter;
            [DataMember]
            [ProtoBuf.ProtoMember(2)]
            private int m_numMeters;
            [DataMember]
            [ProtoBuf.ProtoMember(3)]
            private MeterSourceFormattingInfo m_formattingInfo;

            public MeterEntry FirstMeter => m_firstMeter;
            public int NumMeters => m_numMeters;

            public MeterSourceFormattingInfo FormattingInfo => m_formattingInfo;

            public SourceInfo(MeterEntry firstMeter, int numMeters, MeterSourceFormattingInfo sourceFormattingInfo)
            {
                m_firstMeter = firstMeter;
                m_numMeters = numMeters;
                m_formattingInfo = sourceFormattingInfo;
            }

            public SourceInfo() {}

            public virtual object Clone() => MemberwiseClone();
        }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class LissajousGraphPrepareEventArgs : PrepareEventArgs
    {
        public LissajousGraphPrepareEventArgs()
        {}

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public string XLabel { get; set; }

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public string YLabel { get; set; }

        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        public MeterEntry FirstGraphMeterEntry { get; set; }

        [DataMember]
        [ProtoBuf.ProtoMember(4)]
        public int NumGraphPoints { get; set; }
    }

    /// <summary>
    /// Occurs when a new jellyfish graph connection is created.
    /// This event will be fired even if only one of the two legs is viewed on the Graph Form.
    /// The core will remember connections after they are made, and will publish this event
    /// when completing the connection. 
    /// 
    /// If an existing graph is changed to display different meter information, then
    /// a JellyfishGraphNodeModified event will be fired instead.
    /// 
    /// Jellyfish connections cannot be changed via a GUI drag and drop operation.
    /// The user must disconnect a leg and go through the connection process again.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class JellyfishGraphPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>
        /// The setter is private; the list is assigned in the constructor and replaced in Clone.
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public List<NodeInfo> NodeInfoList { get; private set; }

        /// <summary>
        /// Reports 0 rather than throwing when the list is null.
        /// </summary>
        public int NumNodes => NodeInfoList != null ? NodeInfoList.Count : 0;

        public JellyfishGraphPrepareEventArgs()
        {
            NodeInfoList = new List<NodeInfo>();
        }

        /// <summary>
        /// Copies the node list node by node, as MeterGraphPrepareEventArgs does for sources, so
        /// the clone's list and nodes are independent of the original's.
        /// </summary>
        public override object Clone()
        {
            object result = base.Clone(); // gets all the other member variables
            var clone = result as JellyfishGraphPrepareEventArgs;
            clone.NodeInfoList = new List<NodeInfo>(NumNodes);
            NodeInfoList.ForEach(delegate(NodeInfo item) { clone.NodeInfoList.Add((NodeInfo)item.Clone()); });

            return clone;
        }

        [DataContract]
        [ProtoBuf.ProtoContract]
        public class NodeInfo : ICloneable
        {
            public NodeInfo() {}
            [DataMember]
            [ProtoBuf.ProtoMember(1)]
            public int LegNum { get; set; }
            [DataMember]
            [ProtoBuf.ProtoMember(2)]
            public string Label { get; set; }
            [DataMember]
            [ProtoBuf.ProtoMember(3)]
            public double DisplayAngle { get; set; }
            [DataMember]
            [ProtoBuf.ProtoMember(4)]
            public FormatComponentType ComponentType { get; set; }
            [DataMember]
            [ProtoBuf.ProtoMember(5)]
            public MeterEntry MeterEntry { get; set; }

            public object Clone() => MemberwiseClone();

            /// <summary>
            /// Value equality over all five properties. The GetType check means an instance of a
            /// subclass never equals a plain NodeInfo. Labels are compared ordinally and two null
            /// labels count as equal. double.Equals treats NaN as equal to NaN, so nodes with NaN
            /// angles can still match.
            /// </summary>
            public override bool Equals(object obj) => Equals(obj as NodeInfo);
            protected bool Equals(NodeInfo other)
            {
                if (other == null) return false;
                if (ReferenceEquals(other, this)) return true;
                if (other.GetType() != this.GetType()) return false;

                return LegNum == other.LegNum
                && string.Equals(Label, other.Label, StringComparison.Ordinal)
                && DisplayAngle.Equals(other.DisplayAngle)
                && (ComponentType == other.ComponentType)
                && MeterEntry.Equals(other.MeterEntry);
            }

            /// <summary>
            /// Combines the same fields Equals compares, each step multiplying by 397 and XOR-ing
            /// in the next field's hash. The unchecked block lets the multiplication wrap around
            /// instead of throwing. A null label adds 0.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    var hashCode = LegNum;
                    hashCode = (hashCode * 397) ^ (Label != null ? Label.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ DisplayAngle.GetHashCode();
                    hashCode = (hashCode * 397) ^ (int)ComponentType;
                    hashCode = (hashCode * 397) ^ MeterEntry.GetHashCode();
                    return hashCode;
                }
            }
        }
    }

    /// <summary>
    /// Occurs when the user selects and deselects a jellyfish graph leg num.
    /// This event will be fired even if only one leg is currently being viewed on the Graph Form.
    /// 
    /// The core will process the event, but to change the desired leg displayed, the instruction
    /// Jellyfish Graph Connect Leg Request should be issued with a valid leg number.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class JellyfishSelectedLegsValueEventArgs : ValueEventArgs
    {
        private JellyfishSelectedLegsValueEventArgs()
        {}

        /// <summary>
        /// Returns a new instance and leaves this one unchanged. The chosen leg always becomes the
        /// newest. If it was already the newest, the oldest stays; otherwise the previous newest
        /// drops to oldest. Example: from (newest 3, oldest 1), selecting 5 gives (5, 3), selecting
        /// 3 gives (3, 1), and selecting 1 gives (1, 3).
        /// </summary>
        public JellyfishSelectedLegsValueEventArgs ProcessSelection(int legNum)
        {
            return legNum == NewestSelectedLegNum
                         ? new JellyfishSelectedLegsValueEventArgs(legNum, OldestSelectedLegNum)
                         : new JellyfishSelectedLegsValueEventArgs(legNum, NewestSelectedLegNum);
        }

        /// <summary>
        /// True for either of the two remembered legs.
        /// </summary>
        public bool IsSelected(int legNum)
        {
            return legNum == NewestSelectedLegNum || legNum == OldestSelectedLegNum;
        }

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public int NewestSelectedLegNum { get; private set; }

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public int OldestSelectedLegNum { get; private set; }

        public JellyfishSelectedLegsValueEventArgs(int newestSelectedLegNum, int oldestSelectedLegNum)
        {
            NewestSelectedLegNum = newestSelectedLegNum;
            OldestSelectedLegNum = oldestSelectedLegNum;
        }

        public override bool Equals(object obj) => Equals(obj as JellyfishSelectedLegsValueEventArgs);

        protected bool Equals(JellyfishSelectedLegsValueEventArgs other)
        {
            if (other == null) return false;
            if (ReferenceEquals(other, this)) return true;
            if (other.GetType() != this.GetType()) return false;

            return NewestSelectedLegNum == other.NewestSelectedLegNum
                && OldestSelectedLegNum == other.OldestSelectedLegNum;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplication binds tighter than XOR, so this is (newest * 397) ^ oldest. (3,
                // 1) and (1, 3) therefore usually hash differently, matching Equals, which treats
                // leg order as significant.
                return NewestSelectedLegNum * 397 ^ OldestSelectedLegNum;
            }
        }
    }

    public static class ProcessingOrderElememtEx
    {
        /// <summary>
        /// Elements not in the table fall back to ToString(). BusTrim and SimpleBusTrim both show
        /// as "Trim".
        /// </summary>
        public static string DisplayName(this ProcessingOrderElement el)
        {
            if (s_elemNames.ContainsKey(el))
            {
                return s_elemNames[el];
            }
            return el.ToString();
        }

        /// <summary>
        /// The InsertA label is read from Options.Options.IsBroadcastFamily once, when this static
        /// table is initialised. A later change to that option does not alter the label.
        /// </summary>
        private static Dictionary<ProcessingOrderElement, string> s_elemNames = new Dictionary
        <ProcessingOrderElement, string>
        {
            {ProcessingOrderElement.AllPass, "All Pass"},
            {ProcessingOrderElement.Fader2, "Fader 2"},
            {ProcessingOrderElement.Dynamics1, "Dyn 1"},
            {ProcessingOrderElement.Dynamics2, "Dyn 2"},
            {ProcessingOrderElement.TalkbackInject, "TB Inj"},
            {ProcessingOrderElement.BusTrim, "Trim"},
            {ProcessingOrderElement.InsertA, Options.Options.IsBroadcastFamily ? "Ins" : "Ins A"},
            {ProcessingOrderElement.InsertB, "Ins B"},
            {ProcessingOrderElement.SimpleBusTrim, "Trim"},
            {ProcessingOrderElement.BusSummer, "Sum"}
        };
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class ProcessingOrderPrepareEventArgs : PrepareEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private List<ProcessingOrderElement> m_validElements = new List<ProcessingOrderElement>();

        public ProcessingOrderPrepareEventArgs() { }

        /// <summary>
        /// The setter keeps the caller's list reference rather than copying it, so later edits to
        /// that list show up here.
        /// </summary>
        public List<ProcessingOrderElement> ValidElements
        {
            get { return m_validElements; }
            set { m_validElements = value; }
        } 

        /// <summary>
        /// Gives the clone its own list with the same elements, so adding or removing elements on
        /// one side does not affect the other.
        /// </summary>
        public override object Clone()
        {
            var clone = (ProcessingOrderPrepareEventArgs)base.Clone();
            clone.m_validElements = new List<ProcessingOrderElement>(m_validElements);
            return clone;
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder().Append(base.ToString());
            foreach (var el in m_validElements)
            {
                sb.Append(" ").Append(el);
            }
            return sb.ToString();
        }
    }

    [DataContract]
    [ProtoBuf.ProtoInclude(100, typeof(ProcessingOrderDisplayValueEventArgs))]
    [ProtoBuf.ProtoContract]
    public class ProcessingOrderValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private List<ProcessingOrderElement> m_elements;
        /// <summary>
        /// A read-only wrapper over the live list. Callers cannot modify it, but it reflects any
        /// later change to m_elements.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<ProcessingOrderElement> ProcessingOrder
            => m_elements.AsReadOnly();

        /// <summary>
        /// Copies the sequence, so later changes to the caller's collection are not seen here.
        /// </summary>
        public ProcessingOrderValueEventArgs(IEnumerable<ProcessingOrderElement> elements)
        {
            m_elements = new List<ProcessingOrderElement>(elements);
        }

        public ProcessingOrderValueEventArgs()
        {
            m_elements = new List<ProcessingOrderElement>();
        }

        public override object Clone()
        {
            var clone = (ProcessingOrderValueEventArgs)base.Clone();
            clone.m_elements = new List<ProcessingOrderElement>(m_elements);
            return clone;
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder().Append(base.ToString());
            foreach (var el in m_elements)
            {
                sb.Append(" ").Append(el);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Order-sensitive comparison: the same elements in a different order are not equal. The
        /// GetType check keeps a base instance from equalling a derived one. MovedElements in
        /// ProcessingOrderDisplayValueEventArgs is not part of the comparison.
        /// </summary>
        public bool Equals(ProcessingOrderValueEventArgs other)
        {
            if (other == null) return false;
            if (other.GetType() != this.GetType()) return false;
            return m_elements.SequenceEqual(other.m_elements);
        }

        public override bool Equals(object obj)
        {
            // Reference shortcut; obj and this are both typed object here, so == compares
            // references.
            if (obj == this) return true;
            return Equals(obj as ProcessingOrderValueEventArgs);
        }

        /// <summary>
        /// Order-dependent rolling hash, result = result * 17 + element hash. Elements hashing to a
        /// then b give 17a + b, while b then a gives 17b + a. An empty list hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 0;
            foreach (var element in m_elements)
            {
                result *= 17;
                result += element.GetHashCode();
            }
            return result;
        }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class ProcessingOrderDisplayValueEventArgs : ProcessingOrderValueEventArgs
    {
        /// <summary>
        /// MovedElements returns a copy on each call, so callers cannot change this stored set.
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private readonly HashSet<ProcessingOrderElement> m_movedElements;

        public HashSet<ProcessingOrderElement> MovedElements => new HashSet<ProcessingOrderElement>(m_movedElements);

        public ProcessingOrderDisplayValueEventArgs(
            IEnumerable<ProcessingOrderElement> elements,
            IEnumerable<ProcessingOrderElement> movedElements)
            : base(elements)
        {
            m_movedElements = new HashSet<ProcessingOrderElement>(movedElements);
        }

        public ProcessingOrderDisplayValueEventArgs()
        {
            m_movedElements = new HashSet<ProcessingOrderElement>();
        }
    }

    #region Graph Message

    /// <summary>
    /// A meter graph for one regularity and regular number. The parameterless constructor sets
    /// AssignerRegularity.NotSet and regular 0.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class RegularityRegularMeterGraphPrepareEventArgs : MeterGraphPrepareEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public AssignerRegularity Regularity { get; set; }
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public int Regular { get; set; }

        public RegularityRegularMeterGraphPrepareEventArgs()
        {
            Regularity = AssignerRegularity.NotSet;
            Regular = 0;
        }

        public RegularityRegularMeterGraphPrepareEventArgs(AssignerRegularity regularity, int regular)
        {
            Regularity = regularity;
            Regular = regular;
        }

        public override string ToString() => $"{base.ToString()} {Regularity} {Regular}";
    }

    #endregion // Graph Message

}
