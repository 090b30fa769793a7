using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Copy Commands For Feed Copy Bus Format
    /// For example if You Want to Implement 
    /// Command <Cmd A : source feed bus footprint copied from channel Strip CH1> <Cmd A : target feed bus footprint paste to CH2> <Cmd A : target feed bus footprint paste to CH4> it will be desplied in Bus Format as following
    /// BusStructure:
    /// <1 32> - Target/Source For CmdA<1,CH1; 2 ,CH2> ,Destination <3, CH4>
    /// </summary>
    [DataContract, ProtoContract]
    public class BusFeedCopyCmdValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// The five fields are only set through the constructor; the tags 1 to 5 fix the wire
        /// layout.
        /// </summary>
        [DataMember, ProtoMember(1)] private AssignerRegularity m_routingSourcePathRegularity;
        [DataMember, ProtoMember(2)] private AssignerRegularity m_copySourceBusRegularity;
        [DataMember, ProtoMember(3)] private int m_copySourceBusRegular;
        [DataMember, ProtoMember(4)] private AssignerRegularity m_copyDestBusRegularity;
        [DataMember, ProtoMember(5)] private int m_copyDestBusRegular;

        public AssignerRegularity RoutingSourcePathRegularity
        {
            get { return m_routingSourcePathRegularity; }
        }

        /// <summary>
        /// Worked out on each read from the routing regularity; it is not stored or sent.
        /// </summary>
        public IEnumerable<int> RoutingSourcePathRegulars
        {
            get { return AssignerRegularityHelper.AllRegulars(RoutingSourcePathRegularity); }
        }

        public AssignerRegularity CopySourceBusRegularity
        {
            get { return m_copySourceBusRegularity; }
        }

        public int CopySourceBusRegular
        {
            get { return m_copySourceBusRegular; }
        }

        public AssignerRegularity CopyDestBusRegularity
        {
            get { return m_copyDestBusRegularity; }
        }
        public int CopyDestBusRegular
        {
            get { return m_copyDestBusRegular; }
        }

        public BusFeedCopyCmdValueEventArgs(AssignerRegularity routingSourcePathRegularity,
            AssignerRegularity copySourceBusRegularity, int copySourceBusRegular,
            AssignerRegularity copyDestBusRegularity, int copyDestBusRegular)
        {
            m_routingSourcePathRegularity = routingSourcePathRegularity;
            m_copySourceBusRegularity = copySourceBusRegularity;
            m_copySourceBusRegular = copySourceBusRegular;
            m_copyDestBusRegularity = copyDestBusRegularity;
            m_copyDestBusRegular = copyDestBusRegular;
        }

        public BusFeedCopyCmdValueEventArgs() {}
    }
}
