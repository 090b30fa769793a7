/*
 * Event payload holding a settable list of KvmCardProxyValueEventArgs; the constructor starts it
 * empty, and the public setter lets callers swap in another list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class KvmCardProxyListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public List<KvmCardProxyValueEventArgs> KvmCardList { get; set; }

        public KvmCardProxyListValueEventArgs()
        {
            KvmCardList = new List<KvmCardProxyValueEventArgs>();
        }

    }
}
