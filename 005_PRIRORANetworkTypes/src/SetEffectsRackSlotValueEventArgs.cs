/*
 * Carries a request to set an effects rack slot as a serializable value event. It holds the effect
 * type, the number of slaves, the legs per slave and a format id. All are fixed at construction
 * and tagged 1 to 4 for protobuf.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class SetEffectsRackSlotValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly EffectsRackType m_effectsRackType;


        [DataMember]
        [ProtoMember(2)]
        private readonly int             m_numSlaves;

        [DataMember]
        [ProtoMember(3)]
        private readonly int             m_numLegsPerSlave;


        [DataMember]
        [ProtoMember(4)]
        private readonly FormatId        m_formatId;

        public EffectsRackType EffectsRackType => m_effectsRackType;

        public int NumSlaves => m_numSlaves;

        public int NumLegsPerSlave => m_numLegsPerSlave;

        public FormatId FormatId => m_formatId;


        public SetEffectsRackSlotValueEventArgs( EffectsRackType effectsRackType,
                                                 int numSlaves,
                                                 int numLegsPerSlave,
                                                 FormatId formatId )
        {
            m_effectsRackType       = effectsRackType;
            m_numSlaves             = numSlaves;
            m_numLegsPerSlave       = numLegsPerSlave;
            m_formatId              = formatId;
        }


        /// <summary>
        /// Leaves every field at its default value, including zero slaves and zero legs.
        /// </summary>
        public SetEffectsRackSlotValueEventArgs()
        {
        }


        public override string ToString()
        {
            // Adds the effect type and slave count to the base text; the legs per slave and the
            // format id are left out.
            return base.ToString() + " "
                 + m_effectsRackType.ToString() + " "
                 + m_numSlaves.ToString();
        }
    }
}
