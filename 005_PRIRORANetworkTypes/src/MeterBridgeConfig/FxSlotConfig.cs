using PRIRORA.NetworkTypes;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using PRIRORA.UtilsLib;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    /// <summary>
    /// Configuration for a slot in the meter bridge.
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "renaming"), DataContract, ProtoContract]
    public class FxSlotConfig : SlotConfig
    {
        /// <summary>
        /// The RackSlot number to be bound to the Slot.
        /// </summary>
        [XmlAttribute, DataMember, ProtoMember(1)]
        public int RackSlot { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FxSlotConfig() : base()
        {
            // nothing here
        }
    }
}
