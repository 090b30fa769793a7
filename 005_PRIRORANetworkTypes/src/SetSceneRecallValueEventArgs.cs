/*
 * Adds a nullable recall value to a scene filter batch of FilterUpdateItem entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes 
{
    [DataContract]
    [ProtoContract]
    public class SetSceneRecallValueEventArgs : SetSceneFilterValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private bool? m_recall;

        public SetSceneRecallValueEventArgs(FilterUpdateMode mode, IEnumerable<FilterUpdateItem> batchItems, bool? recall)
            : base(mode, batchItems)
        {
            m_recall = recall;
        }

        /// <summary>
        /// Wraps one regular, regularity and section, each of which may be null, into a one-item
        /// batch; FilterUpdateItem later reads those nulls as 0 or NotSet.
        /// </summary>
        public SetSceneRecallValueEventArgs(FilterUpdateMode mode, int? regular, AssignerRegularity? regularity, AutoSection? section, bool? recall)
            : this(mode, new List<FilterUpdateItem> {new FilterUpdateItem(regular, regularity, section)}, recall)  
        {
        }

        public SetSceneRecallValueEventArgs()
        {
        }

        public bool? Recall { get { return m_recall; } }
    }
}
