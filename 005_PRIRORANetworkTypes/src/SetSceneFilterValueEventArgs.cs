/*
 * Base payload for scene-level store or recall filter updates: an update mode plus a batch of
 * FilterUpdateItem entries, with two subclasses that add the store or recall value.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes 
{
    [KnownType(typeof(SetSceneStoreValueEventArgs))]
    [KnownType(typeof(SetSceneRecallValueEventArgs))]
    [ProtoInclude(100, typeof(SetSceneStoreValueEventArgs))]
    [ProtoInclude(101, typeof(SetSceneRecallValueEventArgs))]
    [DataContract]
    [ProtoContract]
    public class SetSceneFilterValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private List<FilterUpdateItem> m_batchList;

        [DataMember]
        [ProtoMember(2)]
        private FilterUpdateMode m_mode;

        /// <summary>
        /// Provides the batch filter items.
        /// </summary>
        /// <returns>Batch filter items.</returns>
        public IEnumerable<FilterUpdateItem> BatchList { get { return m_batchList; } }

        /// <summary>
        /// Provides the update mode.
        /// </summary>
        public FilterUpdateMode UpdateMode { get { return m_mode; } }

        public SetSceneFilterValueEventArgs(FilterUpdateMode mode, IEnumerable<FilterUpdateItem> batchItems)
        {
            // Copies the items into a new list, so later changes to the caller's collection are
            // not seen; a null batchItems makes the List constructor throw ArgumentNullException.
            m_batchList = new List<FilterUpdateItem>(batchItems);
            m_mode = mode;
        }

        public SetSceneFilterValueEventArgs()
        {
            // Starts empty so that BatchList is not null; the mode keeps its default value.
            m_batchList = new List<FilterUpdateItem>();
        }
    }
}
