/*
 * Identifies an effects rack slot in a serializable value event, either as a rack-slot regular or
 * as not set. It decodes the slot into a rack and element through EffectsRackMap.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class EffectsRackSlotIdValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly AssignerRegularity m_regularity;


        [DataMember]
        [ProtoMember(2)]
        private readonly int             m_regular;

        public AssignerRegularity Regularity => m_regularity;

        public int Regular => m_regular;


        public EffectsRackSlotIdValueEventArgs( int rackSlot )
        {
            m_regularity = AssignerRegularity.PerRackSlot;
            m_regular    = rackSlot;
        }


        public EffectsRackSlotIdValueEventArgs()
        {
            // This not-set state is what GetRackAndRackElement reports as rack 0, element 0.
            m_regularity = AssignerRegularity.NotSet;
            m_regular    = 0;
        }


        public void GetRackAndRackElement( out int rack, out int rackElement )
        {
            // Only NotSet is handled specially; any other regularity is decoded as a rack slot.
            // For example, slot 10 with 4 racks gives rack 2, element 3.
            if ( m_regularity == AssignerRegularity.NotSet )
            {
                rack        = 0;
                rackElement = 0;
            }
            else
                EffectsRackMap.GetRackAndRackElement( m_regular, out rack, out rackElement );
        }


        public override string ToString()
        {
            return base.ToString() + " "
                 + m_regularity.ToString() + " "
                 + m_regular.ToString();
        }
    }
}
