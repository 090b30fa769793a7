/*
 * Places one meter in a grid by row, column and spans and names its source by regularity and
 * regular, in a form that XML, DataContract and protobuf-net serializers can all handle.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    [Serializable]
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [DataContract]
    [ProtoContract]
    public class MeterSlotConfig
    {
        [DataMember]
        [ProtoMember(1)]
        [XmlAttribute]
        public int Row { get; set; }
        [DataMember]
        [ProtoMember(2)]
        [XmlAttribute]
        public int Column { get; set; }
        [DataMember]
        [ProtoMember(3)]
        [XmlAttribute]
        public int RowSpan { get; set; }
        [DataMember]
        [ProtoMember(4)]
        [XmlAttribute]
        public int ColumnSpan { get; set; }
        [DataMember]
        [ProtoMember(5)]
        [XmlIgnore]
        public AssignerRegularity SourceRegularity { get; set; }

        /// <summary>
        /// Lets XML store the enum by name in an attribute called SourceRegularity while the enum
        /// property itself is ignored; DataContract and protobuf-net write both members, and both
        /// land on the same value.
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        [XmlAttribute("SourceRegularity")]
        public string SourceRegularityString
        {
            get { return SourceRegularity.ToString(); }
            // Enum.Parse throws on null or on a name the enum lacks, so a bad attribute makes XML
            // reading fail.
            set { SourceRegularity = (AssignerRegularity)Enum.Parse(typeof(AssignerRegularity), value); }
        }

        [DataMember]
        [ProtoMember(7)]
        [XmlAttribute]
        public int SourceRegular { get; set; }

        public MeterSlotConfig()
        {
        }

        /// <summary>
        /// Only row and column are required; spans default to 1 by 1, the source to NotSet and the
        /// regular to 0.
        /// </summary>
        public MeterSlotConfig(int row, int column, int rowSpan = 1, int columnSpan = 1,
            AssignerRegularity sourceRegularity = AssignerRegularity.NotSet, int sourceRegular = 0)
        {
            Row = row;
            Column = column;
            RowSpan = rowSpan;
            ColumnSpan = columnSpan;
            SourceRegularity = sourceRegularity;
            SourceRegular = sourceRegular;
        }
    }
}
