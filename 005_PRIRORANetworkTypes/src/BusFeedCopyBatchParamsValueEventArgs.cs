using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// defines parameters of bus feed copy batch operation
    /// </summary>
    [DataContract, ProtoContract]
    public class BusFeedCopyBatchParamsValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private List<AssignerRegularity> m_assignerRegularities;

        /// <summary>
        /// Assigner Regularities(Selected Assigners)
        /// </summary>
        public List<AssignerRegularity> AssignerRegularities
        {
            get { return m_assignerRegularities; }
        }

       /// <summary>
       /// Contsructor
       /// </summary>
       /// <param name="assignerRegularities">List Regularities</param>
        public BusFeedCopyBatchParamsValueEventArgs(List<AssignerRegularity> assignerRegularities)
        {
            m_assignerRegularities = assignerRegularities;
        }

        /// <summary>
        /// default Contructor
        /// </summary>
        public BusFeedCopyBatchParamsValueEventArgs()
        {
            // The default constructor gives an empty list; the other constructor keeps the
            // caller's list by reference and may hold null.
            m_assignerRegularities = new List<AssignerRegularity>();
        }
    }
}
