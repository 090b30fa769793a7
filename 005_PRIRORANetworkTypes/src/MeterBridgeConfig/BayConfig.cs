/*
 * Describes one bay of the meter bridge: which slots it shows, which display it sits on, and which
 * assigner key picks the meter it focuses on. The same object goes through XML, data-contract and
 * protobuf serialization, so the focus regularity is kept as an enum for the latter two and as a
 * string attribute for XML. MeterBridgeConfiguration.UpdateForCurrentVersion moves older
 * MeterSlots entries into Slots, then nulls MeterSlots.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    /// <summary>
    /// A Bay configuration
    /// </summary>
    [Serializable, Obfuscation(Exclude = true, Feature = "renaming"), DataContract, ProtoContract]
    public class BayConfig
    {
        #region Properties

        /// <summary>
        /// Older slot form; it has no XmlIgnore, so it is still read from XML where
        /// UpdateForCurrentVersion can convert it.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public MeterSlotConfig[] MeterSlots { get; set; }

        /// <summary>
        /// Meter bridge display number.
        /// </summary>
        [XmlAttribute, DataMember, ProtoMember(2)]
        public int Screen { get; set; }

        /// <summary>
        /// The key the bay will use to discriminate which meter to focus on.
        /// </summary>
        [XmlIgnore, DataMember, ProtoMember(3)]
        public AssignerRegularity FocusMeterRegularity { get; set; }

        /// <summary>
        /// Pickle helper string.
        /// </summary>
        [XmlAttribute("FocusMeterRegularity"), DataMember, ProtoMember(4)]
        public string FocusMeterRegularityString
        {
            get { return FocusMeterRegularity.ToString(); }
            // Enum.Parse here is case-sensitive and throws on null or on a name not in
            // AssignerRegularity, so a bad attribute fails the whole XML load.
            set { FocusMeterRegularity = (AssignerRegularity)Enum.Parse(typeof(AssignerRegularity), value); }
        }

        /// <summary>
        /// The regular within the regularity the bay will use to focus on a meter.
        /// </summary>
        [XmlAttribute, DataMember, ProtoMember(5)]
        public int FocusMeterRegular { get; set; }

        /// <summary>
        /// Ignored by XML, so a bay read from XML keeps 0 until something such as TryGetRemappedBay
        /// assigns it.
        /// </summary>
        [XmlIgnore, DataMember, ProtoMember(6)]
        public int Id { get; set; }

        private SlotConfig[] m_slots;
        [DataMember, ProtoMember(7)]
        public SlotConfig[] Slots
        {
            get { return m_slots; }
            set
            {
                m_slots = value;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public BayConfig()
        {
            Slots = Array.Empty<SlotConfig>();
            MeterSlots = Array.Empty<MeterSlotConfig>();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public BayConfig(SlotConfig[] slots, AssignerRegularity focusRegularity, int focusRegular, int screen)
        {
            Slots = slots;
            FocusMeterRegularity = focusRegularity;
            FocusMeterRegular = focusRegular;
            Screen = screen;
            // Id starts equal to the screen number; MeterSlots is left null here, unlike in the
            // parameterless constructor.
            Id = screen;
        }
        #endregion

        #region Statics

        /// <summary>
        /// With MeterSlots null, UpdateForCurrentVersion skips this bay and keeps its empty Slots.
        /// </summary>
        public static BayConfig GetDefault(int screen)
        {
            return new BayConfig
            {
                MeterSlots = null,
                Screen = screen,
                Slots = Array.Empty<SlotConfig>(),
                FocusMeterRegularity = AssignerRegularity.NotSet,
                FocusMeterRegular = AssignerRegularityHelper.Min(AssignerRegularity.NotSet),
                Id = screen,
            };
        }
        #endregion
    }
}
