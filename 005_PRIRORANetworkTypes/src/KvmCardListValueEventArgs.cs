/*
 * Event payload holding a settable list of KvmCardValueEventArgs, which starts empty but can be
 * replaced by any list, including null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class KvmCardListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public List<KvmCardValueEventArgs> KvmCardList { get; set; }

        public KvmCardListValueEventArgs()
        {
            KvmCardList = new List<KvmCardValueEventArgs>();
        }

    }
}
