/*
 * Adds a nullable store value to a scene filter batch of FilterUpdateItem entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes 
{
    [DataContract]
    [ProtoContract]
    public class SetSceneStoreValueEventArgs : SetSceneFilterValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private bool? m_store;

        public SetSceneStoreValueEventArgs(FilterUpdateMode mode, IEnumerable<FilterUpdateItem> batchItems, bool? store)
            : base(mode, batchItems)
        {
            m_store = store;
        }

        /// <summary>
        /// Shortcut for a single item: the three nullable values become one FilterUpdateItem,
        /// passed on as a one-element batch that the base constructor copies.
        /// </summary>
        public SetSceneStoreValueEventArgs(FilterUpdateMode mode, int? regular, AssignerRegularity? regularity, AutoSection? section, bool? store)
            :this(mode, new List<FilterUpdateItem> {new FilterUpdateItem(regular, regularity, section)}, store)
        {
        }

        public SetSceneStoreValueEventArgs()
        {
        }

        public bool? Store { get { return m_store; } }
    }
}
