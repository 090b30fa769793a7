/*
 * Event payload identifying one Kvm card by its serial string and host surface id. The setters are
 * private, so only the constructor or deserialization assigns them; the surfaceId argument is
 * stored as HostSurfaceId.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class KvmCardValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public string Serial { get; private set; }

        [DataMember, ProtoMember(2)]
        public short HostSurfaceId { get; private set; }

        public KvmCardValueEventArgs(string serial, short surfaceId)
        {
            Serial = serial;
            HostSurfaceId = surfaceId;
        }

        public KvmCardValueEventArgs()
        {

        }
    }
}
