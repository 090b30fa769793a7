/*
 * Event payload naming one Kvm card proxy by its serial string and host surface id, both set once
 * by the constructor or by deserialization.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class KvmCardProxyValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public string Serial { get; private set; }

        [DataMember, ProtoMember(2)]
        public short HostSurfaceId { get; private set; }

        /// <summary>
        /// The surfaceId argument is stored as HostSurfaceId.
        /// </summary>
        public KvmCardProxyValueEventArgs(string serial, short surfaceId)
        {
            Serial = serial;
            HostSurfaceId = surfaceId;
        }

        public KvmCardProxyValueEventArgs()
        {

        }
    }
}
