/*
 * Base payload for setting a global store or recall filter on one regularity and section, kept in
 * a FilterUpdateItem with no regular value.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes 
{
    /// <summary>
    /// Tags 100 and 101 name the two subclasses on the wire and must differ from this class's own
    /// member tag 1.
    /// </summary>
    [KnownType(typeof(SetGlobalStoreValueEventArgs))]
    [KnownType(typeof(SetGlobalRecallValueEventArgs))]
    [ProtoInclude(100, typeof(SetGlobalStoreValueEventArgs))]
    [ProtoInclude(101, typeof(SetGlobalRecallValueEventArgs))]
    [DataContract]
    [ProtoContract]
    public class SetGlobalFilterValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private FilterUpdateItem m_updateItem;

        public AssignerRegularity Regularity { get { return m_updateItem.Regularity; } }

        public AutoSection Section { get { return m_updateItem.Section; } }

        public SetGlobalFilterValueEventArgs(AssignerRegularity regularity, AutoSection section)
        {
            m_updateItem = new FilterUpdateItem(null, regularity, section);
        }

        /// <summary>
        /// Leaves m_updateItem null, so Regularity and Section throw NullReferenceException until
        /// the field is set.
        /// </summary>
        public SetGlobalFilterValueEventArgs()
        {
        }
    }
}
