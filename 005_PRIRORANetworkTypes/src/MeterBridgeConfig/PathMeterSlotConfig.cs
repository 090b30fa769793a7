using System;
using System.Reflection;
using System.Xml.Serialization;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    /// <summary>
    /// Configuration for a slot in the meter bridge.
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "renaming"), DataContract, ProtoContract]
    public class PathMeterSlotConfig : SlotConfig
    {
        /// <summary>
        /// The key the meter will use to discriminate its source state.
        /// </summary>
        [XmlIgnore, DataMember, ProtoMember(1)]
        public AssignerRegularity SourceRegularity { get; set; }

        /// <summary>
        /// Pickle helper string.
        /// </summary>
        [XmlAttribute("SourceRegularity"), DataMember, ProtoMember(2)]
        public string SourceRegularityString
        {
            get { return SourceRegularity.ToString(); }
            // Enum.Parse throws on a null or unknown name.
            set { SourceRegularity = (AssignerRegularity)Enum.Parse(typeof(AssignerRegularity), value); }
        }

        /// <summary>
        /// The regular within the regularity that will controls a meter's source state.
        /// </summary>
        [XmlAttribute, DataMember, ProtoMember(3)]
        public int SourceRegular { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PathMeterSlotConfig() : base()
        {
            // nothing here
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PathMeterSlotConfig(int row, int column, int rowSpan = 1, int columnSpan = 1,
            AssignerRegularity sourceRegularity = AssignerRegularity.NotSet, int sourceRegular = 0)
        {
            // The span defaults of 1 by 1 and an unset source match what the version upgrade
            // supplies from the old slot fields.
            Row = row;
            Column = column;
            RowSpan = rowSpan;
            ColumnSpan = columnSpan;
            SourceRegularity = sourceRegularity;
            SourceRegular = sourceRegular;
        }
    }
}
