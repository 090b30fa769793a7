/*
 * Abstract base for grid slots holding row, column and spans; the ProtoInclude tags 100 and 101
 * and the XmlInclude entries register PathMeterSlotConfig and FxSlotConfig so serializers can
 * write and restore the concrete subtype.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    [Serializable]
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(PathMeterSlotConfig))]
    [ProtoInclude(101, typeof(FxSlotConfig))]
    [XmlInclude(typeof(PathMeterSlotConfig))]
    [XmlInclude(typeof(FxSlotConfig))]
    public abstract class SlotConfig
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
    }
}
